/*
 * Startup dialog where the user picks a local or remote server, a UI language and whether to
 * enable the web server. The four static fields carry FTPreference attributes that name a section
 * and a key. The constructor fills the controls from these fields and the OK handler writes them
 * back, so later instances start from the last accepted choices. Picking a language switches the
 * thread's UI culture and reapplies the form's localized resources to every control recursively,
 * which retranslates the open dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValneTix.Api.v1;
using ValneTix.Common;


namespace DorsaRen
{
    internal partial class SelectServerForm : Form, ILocalizable
    {
        /// <summary>
        /// These are the default values used until the fields are overwritten.
        /// </summary>
        [FTPreference("Server", "ServerName")]
        private static string s_serverName = "localhost";

        [FTPreference("Server", "ConnectLocal")]
        private static bool s_bConnectLocal = true;

        [FTPreference("General", "Language")]
        private static string s_language = "";

        [FTPreference("General", "WebServer")]
        private static bool s_bEnableWebServer = false;

        public SelectServerForm()
        {
            InitializeComponent();
            FontFixer.FixFonts(this);

            // The server name box can be edited only in remote-server mode.
            rbServer.Checked = !s_bConnectLocal;
            txtServer.Text = s_serverName;
            txtServer.Enabled = !s_bConnectLocal;
            rbLocal.Checked = s_bConnectLocal;
            chkWebServer.Checked = s_bEnableWebServer;

            // A non-empty language setting such as "fr-FR" takes precedence over the thread's
            // current UI culture.
            var culture = System.Globalization.CultureInfo.CurrentUICulture;
            if (!String.IsNullOrEmpty(s_language))
            {
                culture = new System.Globalization.CultureInfo(s_language);
            }

            this.cbLanguage.DisplayMember = "DisplayName";
            this.cbLanguage.Items.AddRange(CultureManager.GetAvailableCultures().ToArray());
            // Setting SelectedItem can raise SelectedIndexChanged on its own. The explicit call
            // below covers the case where no event fires, and ChangeLanguage does nothing if the
            // culture is already current.
            this.cbLanguage.SelectedItem = culture;

            ChangeLanguage(culture);
        }

        private void cbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            var cultureInfo = (System.Globalization.CultureInfo)this.cbLanguage.SelectedItem;
            this.ChangeLanguage(cultureInfo);
        }

        /// <summary>
        /// Change the language of the UI for this form
        /// </summary>
        /// <param name="cultureInfo"></param>
        private void ChangeLanguage(System.Globalization.CultureInfo cultureInfo)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                // Do not change language if it's the same as the current culture
                if (!Object.Equals(cultureInfo, System.Threading.Thread.CurrentThread.CurrentUICulture))
                {
                    // Resource lookups after this line return strings for the new culture. Layout
                    // is suspended across the whole tree so the controls are not laid out again
                    // after each property change.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;

                    // Apply culture to all child controls
                    var resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectServerForm));

                    SuspendAllLayout(this);

                    // "$this" is the resource key the designer uses for the form's own properties.
                    resources.ApplyResources(this, "$this");
                    ForEachChildControl(this, resources);

                    ResumeAllLayout(this);
                }
            }
            catch (Exception err)
            {
                // On failure the error is logged and the form keeps whatever text it already had.
                log4net.LogManager.GetLogger(typeof(SelectServerForm)).Error("Error changing language", err);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Walks the control tree depth-first and applies resources keyed by each control's Name,
        /// which are the same keys the designer used.
        /// </summary>
        private void ForEachChildControl(Control parentControl, System.ComponentModel.ComponentResourceManager resources)
        {
            var controls = parentControl.Controls;
            int nControls = controls.Count;

            for (int j = 0; j < nControls; ++j)
            {
                var control = controls[j];
                resources.ApplyResources(control, control.Name);

                if (control.HasChildren)
                {
                    ForEachChildControl(control, resources);
                }
            }
        }

        private static void SuspendAllLayout(Control parentControl)
        {
            parentControl.SuspendLayout();

            foreach (Control ctrl in parentControl.Controls)
            {
                SuspendAllLayout(ctrl);
            }
        }

        /// <summary>
        /// Children are resumed before their parent, the reverse order of SuspendAllLayout, so each
        /// parent lays out after its children are settled.
        /// </summary>
        private static void ResumeAllLayout(Control parentControl)
        {
            foreach (Control ctrl in parentControl.Controls)
            {
                ResumeAllLayout(ctrl);
            }
            parentControl.ResumeLayout(false);
            parentControl.PerformLayout();
        }

        private void rbLocal_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio handlers apply the same rule, because the CheckedChanged of either button
            // can be the one that fires.
            txtServer.Enabled = rbServer.Checked;
        }

        private void rbServer_CheckedChanged(object sender, EventArgs e)
        {
            txtServer.Enabled = rbServer.Checked;
        }

        private void butOk_Click(object sender, EventArgs e)
        {
            // The name is trimmed, so a name of only spaces counts as empty and is rejected.
            string serverName = txtServer.Text.Trim();
            if( rbServer.Checked )
            {
                if (serverName.Length == 0)
                {
                    MessageBox.Show(DorsaRen.Properties.Strings.SelectServerForm_Please_specify_a_server_name_,
                        DorsaRen.Properties.Strings.SelectServerForm_Error,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }
            }
            else
            {
                // In local mode the stored server name is null, so ServerName returns null
                // afterwards.
                serverName = null;
            }

            s_bConnectLocal = rbLocal.Checked;
            s_serverName = serverName;
            s_bEnableWebServer = chkWebServer.Checked;

            // If no language is selected, "en-US" is stored.
            if (this.cbLanguage.SelectedItem == null)
            {
                s_language = "en-US";
            }
            else
            {
                s_language = ((System.Globalization.CultureInfo)this.cbLanguage.SelectedItem).Name;
            }

            // Setting DialogResult closes the dialog when it is shown modally.
            DialogResult = DialogResult.OK;
        }

        public string ServerName
        {
            // Returns the stored static value, which is the last accepted choice rather than the
            // current text box contents.
            get { return s_serverName; }
        }

        public bool EnableWebServer
        {
            get { return s_bEnableWebServer; }
        }
    }
}
