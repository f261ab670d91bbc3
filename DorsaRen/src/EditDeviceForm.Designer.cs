namespace DorsaRen
{
    partial class EditDeviceForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditDeviceForm));
            this.txtPort = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtAddress = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtStrip = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbEvents = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cbBoutGroup = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.butOk = new System.Windows.Forms.Button();
            this.butCancel = new System.Windows.Forms.Button();
            this.butClear = new System.Windows.Forms.Button();
            this.chkDisabled = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.gbOptions = new System.Windows.Forms.GroupBox();
            this.label13 = new System.Windows.Forms.Label();
            this.udNameLen = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.chkBoutActions = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtTags = new System.Windows.Forms.TextBox();
            this.cbDevType = new System.Windows.Forms.ComboBox();
            this.gbDevType = new System.Windows.Forms.GroupBox();
            this.cbCyranoVer = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.chkLiveScores = new System.Windows.Forms.CheckBox();
            this.txtLiveStrip = new System.Windows.Forms.TextBox();
            this.chkAllDays = new System.Windows.Forms.CheckBox();
            this.chkSmartNext = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtMaskPath = new System.Windows.Forms.TextBox();
            this.gbOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udNameLen)).BeginInit();
            this.gbDevType.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtPort
            // 
            resources.ApplyResources(this.txtPort, "txtPort");
            this.txtPort.Name = "txtPort";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txtAddress
            // 
            resources.ApplyResources(this.txtAddress, "txtAddress");
            this.txtAddress.Name = "txtAddress";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // txtStrip
            // 
            resources.ApplyResources(this.txtStrip, "txtStrip");
            this.txtStrip.Name = "txtStrip";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbEvents
            // 
            resources.ApplyResources(this.cbEvents, "cbEvents");
            this.cbEvents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEvents.FormattingEnabled = true;
            this.cbEvents.Name = "cbEvents";
            this.cbEvents.SelectedIndexChanged += new System.EventHandler(this.cbEvents_SelectedIndexChanged);
            this.cbEvents.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.cbEvents_Format);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cbBoutGroup
            // 
            resources.ApplyResources(this.cbBoutGroup, "cbBoutGroup");
            this.cbBoutGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoutGroup.FormattingEnabled = true;
            this.cbBoutGroup.Name = "cbBoutGroup";
            this.cbBoutGroup.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.cbBoutGroup_Format);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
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
            // butClear
            // 
            resources.ApplyResources(this.butClear, "butClear");
            this.butClear.Name = "butClear";
            this.butClear.UseVisualStyleBackColor = true;
            this.butClear.Click += new System.EventHandler(this.butClear_Click);
            // 
            // chkDisabled
            // 
            resources.ApplyResources(this.chkDisabled, "chkDisabled");
            this.chkDisabled.Name = "chkDisabled";
            this.chkDisabled.UseVisualStyleBackColor = true;
            this.chkDisabled.CheckedChanged += new System.EventHandler(this.chkDisabled_CheckedChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // gbOptions
            // 
            resources.ApplyResources(this.gbOptions, "gbOptions");
            this.gbOptions.Controls.Add(this.label13);
            this.gbOptions.Controls.Add(this.udNameLen);
            this.gbOptions.Controls.Add(this.label12);
            this.gbOptions.Controls.Add(this.label11);
            this.gbOptions.Controls.Add(this.chkBoutActions);
            this.gbOptions.Controls.Add(this.label10);
            this.gbOptions.Controls.Add(this.chkDisabled);
            this.gbOptions.Controls.Add(this.label7);
            this.gbOptions.Controls.Add(this.txtTags);
            this.gbOptions.Name = "gbOptions";
            this.gbOptions.TabStop = false;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // udNameLen
            // 
            resources.ApplyResources(this.udNameLen, "udNameLen");
            this.udNameLen.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.udNameLen.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.udNameLen.Name = "udNameLen";
            this.udNameLen.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // chkBoutActions
            // 
            resources.ApplyResources(this.chkBoutActions, "chkBoutActions");
            this.chkBoutActions.Name = "chkBoutActions";
            this.chkBoutActions.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // txtTags
            // 
            resources.ApplyResources(this.txtTags, "txtTags");
            this.txtTags.Name = "txtTags";
            // 
            // cbDevType
            // 
            resources.ApplyResources(this.cbDevType, "cbDevType");
            this.cbDevType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDevType.FormattingEnabled = true;
            this.cbDevType.Name = "cbDevType";
            this.cbDevType.SelectedIndexChanged += new System.EventHandler(this.cbDevType_SelectedIndexChanged);
            this.cbDevType.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.cbDevType_Format);
            // 
            // gbDevType
            // 
            resources.ApplyResources(this.gbDevType, "gbDevType");
            this.gbDevType.Controls.Add(this.cbCyranoVer);
            this.gbDevType.Controls.Add(this.label9);
            this.gbDevType.Controls.Add(this.txtPort);
            this.gbDevType.Controls.Add(this.cbDevType);
            this.gbDevType.Controls.Add(this.label4);
            this.gbDevType.Controls.Add(this.label8);
            this.gbDevType.Controls.Add(this.label3);
            this.gbDevType.Controls.Add(this.txtAddress);
            this.gbDevType.Controls.Add(this.label14);
            this.gbDevType.Controls.Add(this.txtMaskPath);
            this.gbDevType.Name = "gbDevType";
            this.gbDevType.TabStop = false;
            // 
            // cbCyranoVer
            // 
            resources.ApplyResources(this.cbCyranoVer, "cbCyranoVer");
            this.cbCyranoVer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCyranoVer.FormattingEnabled = true;
            this.cbCyranoVer.Items.AddRange(new object[] {
            resources.GetString("cbCyranoVer.Items"),
            resources.GetString("cbCyranoVer.Items1")});
            this.cbCyranoVer.Name = "cbCyranoVer";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // chkLiveScores
            // 
            resources.ApplyResources(this.chkLiveScores, "chkLiveScores");
            this.chkLiveScores.Name = "chkLiveScores";
            this.chkLiveScores.UseVisualStyleBackColor = true;
            this.chkLiveScores.CheckedChanged += new System.EventHandler(this.chkLiveScores_CheckedChanged);
            // 
            // txtLiveStrip
            // 
            resources.ApplyResources(this.txtLiveStrip, "txtLiveStrip");
            this.txtLiveStrip.Name = "txtLiveStrip";
            this.txtLiveStrip.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtLiveStrip_KeyPress);
            // 
            // chkAllDays
            // 
            resources.ApplyResources(this.chkAllDays, "chkAllDays");
            this.chkAllDays.Name = "chkAllDays";
            this.chkAllDays.UseVisualStyleBackColor = true;
            this.chkAllDays.CheckedChanged += new System.EventHandler(this.chkAllDays_CheckedChanged);
            // 
            // chkSmartNext
            // 
            resources.ApplyResources(this.chkSmartNext, "chkSmartNext");
            this.chkSmartNext.Name = "chkSmartNext";
            this.chkSmartNext.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // txtMaskPath
            // 
            resources.ApplyResources(this.txtMaskPath, "txtMaskPath");
            this.txtMaskPath.Name = "txtMaskPath";
            // 
            // EditDeviceForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butCancel;
            this.ControlBox = false;
            this.Controls.Add(this.chkSmartNext);
            this.Controls.Add(this.chkAllDays);
            this.Controls.Add(this.txtLiveStrip);
            this.Controls.Add(this.chkLiveScores);
            this.Controls.Add(this.gbDevType);
            this.Controls.Add(this.gbOptions);
            this.Controls.Add(this.butClear);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.cbEvents);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cbBoutGroup);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtStrip);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditDeviceForm";
            this.gbOptions.ResumeLayout(false);
            this.gbOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udNameLen)).EndInit();
            this.gbDevType.ResumeLayout(false);
            this.gbDevType.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtAddress;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtStrip;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbEvents;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cbBoutGroup;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button butOk;
        private System.Windows.Forms.Button butCancel;
        private System.Windows.Forms.Button butClear;
        private System.Windows.Forms.CheckBox chkDisabled;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.GroupBox gbOptions;
        private System.Windows.Forms.GroupBox gbDevType;
        private System.Windows.Forms.CheckBox chkLiveScores;
        private System.Windows.Forms.TextBox txtLiveStrip;
        private System.Windows.Forms.ComboBox cbDevType;
        private System.Windows.Forms.ComboBox cbCyranoVer;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox chkBoutActions;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.NumericUpDown udNameLen;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtTags;
        private System.Windows.Forms.CheckBox chkAllDays;
        private System.Windows.Forms.CheckBox chkSmartNext;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox txtMaskPath;
    }
}
