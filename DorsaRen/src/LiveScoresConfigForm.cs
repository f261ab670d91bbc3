/*
 * Dialog for turning live-score uploads on or off and for setting the access token and the
 * no-event option, all held in LiveScoresUploadMgr. The constructor copies the current settings
 * into the controls. Only OK writes them back and saves preferences; Cancel leaves them unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValneTix.Common;
using log4net;

namespace DorsaRen
{
    internal class LiveScoresConfigForm : Form, ILocalizable
    {
        public LiveScoresConfigForm()
        {
            this.InitializeComponent();
            FontFixer.FixFonts(this);

            chkEnableLive.Checked = LiveScores.LiveScoresUploadMgr.LiveScoresEnabled;
            txtToken.Text = LiveScores.LiveScoresUploadMgr.FTLiveToken;
            chkSendNoEvent.Checked = LiveScores.LiveScoresUploadMgr.LiveScoresWithNoEvent;
            // The token panel follows the enable setting here, and after that follows the checkbox
            // through chkEnableLive_CheckedChanged.
            panelToken.Enabled = LiveScores.LiveScoresUploadMgr.LiveScoresEnabled;
        }


        private void chkEnableLive_CheckedChanged(object sender, EventArgs e)
        {
            panelToken.Enabled = chkEnableLive.Checked;
        }

        private void butOk_Click(object sender, EventArgs e)
        {
            // With uploads enabled, a blank or all-space token is refused and the dialog stays
            // open, because OK has no DialogResult of its own and closes the form only when one is
            // set below. With uploads disabled, any token is stored, even an empty one.
            if ( chkEnableLive.Checked && String.IsNullOrWhiteSpace(txtToken.Text.Trim()))
            {
                MessageBox.Show(
                    Properties.Strings.LiveScoresConfigForm_An_access_key_must_be_provided_to_publish_to_ValneTixLive_com_,
                    Properties.Strings.LiveScoresConfigForm_Access_Key,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning );
                return;
            }

            LiveScores.LiveScoresUploadMgr.LiveScoresEnabled = chkEnableLive.Checked;
            // The token is stored trimmed and in upper case, so " abc " is saved as "ABC".
            LiveScores.LiveScoresUploadMgr.FTLiveToken = txtToken.Text.Trim().ToUpper();
            LiveScores.LiveScoresUploadMgr.LiveScoresWithNoEvent = chkSendNoEvent.Checked;

            // A failed save is only logged: the new values stay set in memory, and the dialog
            // still closes with OK.
            try
            {
                Preferences.Save();
            }
            catch ( Exception ex )
            {
                s_log.Error( "Error saving preferences", ex );
            }

            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LiveScoresConfigForm));
            this.chkEnableLive = new System.Windows.Forms.CheckBox();
            this.label15 = new System.Windows.Forms.Label();
            this.txtToken = new System.Windows.Forms.TextBox();
            this.butOk = new System.Windows.Forms.Button();
            this.butCancel = new System.Windows.Forms.Button();
            this.panelToken = new System.Windows.Forms.Panel();
            this.chkSendNoEvent = new System.Windows.Forms.CheckBox();
            this.panelToken.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkEnableLive
            // 
            resources.ApplyResources(this.chkEnableLive, "chkEnableLive");
            this.chkEnableLive.Name = "chkEnableLive";
            this.chkEnableLive.UseVisualStyleBackColor = true;
            this.chkEnableLive.CheckedChanged += new System.EventHandler(this.chkEnableLive_CheckedChanged);
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // txtToken
            // 
            resources.ApplyResources(this.txtToken, "txtToken");
            this.txtToken.Name = "txtToken";
            // 
            // butOk
            // 
            resources.ApplyResources(this.butOk, "butOk");
            this.butOk.Name = "butOk";
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new System.EventHandler(this.butOk_Click);
            // 
            // butCancel
            // 
            resources.ApplyResources(this.butCancel, "butCancel");
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancel.Name = "butCancel";
            this.butCancel.UseVisualStyleBackColor = true;
            // 
            // panelToken
            // 
            this.panelToken.Controls.Add(this.chkSendNoEvent);
            this.panelToken.Controls.Add(this.label15);
            this.panelToken.Controls.Add(this.txtToken);
            resources.ApplyResources(this.panelToken, "panelToken");
            this.panelToken.Name = "panelToken";
            // 
            // chkSendNoEvent
            // 
            resources.ApplyResources(this.chkSendNoEvent, "chkSendNoEvent");
            this.chkSendNoEvent.Name = "chkSendNoEvent";
            this.chkSendNoEvent.UseVisualStyleBackColor = true;
            // 
            // LiveScoresConfigForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butCancel;
            this.ControlBox = false;
            this.Controls.Add(this.panelToken);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.chkEnableLive);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "LiveScoresConfigForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panelToken.ResumeLayout(false);
            this.panelToken.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox chkEnableLive;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox txtToken;
        private System.Windows.Forms.Button butOk;
        private System.Windows.Forms.Button butCancel;
        private System.Windows.Forms.Panel panelToken;
        private System.Windows.Forms.CheckBox chkSendNoEvent;
        private static readonly ILog s_log = LogManager.GetLogger(typeof(LiveScoresConfigForm));
    }
}
