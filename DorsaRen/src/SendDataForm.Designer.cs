namespace DorsaRen {
    partial class SendDataForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendDataForm));
            this.label1 = new System.Windows.Forms.Label();
            this.lvDevices = new System.Windows.Forms.ListView();
            this.colSelect = new System.Windows.Forms.ColumnHeader();
            this.colStrip = new System.Windows.Forms.ColumnHeader();
            this.colEvent = new System.Windows.Forms.ColumnHeader();
            this.butSelectAll = new System.Windows.Forms.Button();
            this.butSelectNone = new System.Windows.Forms.Button();
            this.butSetNames = new System.Windows.Forms.Button();
            this.txtNameLeft = new System.Windows.Forms.TextBox();
            this.txtCountryLeft = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtCountryRight = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtNameRight = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtClock = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.butSetClock = new System.Windows.Forms.Button();
            this.butClearNames = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // lvDevices
            //
            this.lvDevices.CheckBoxes = true;
            this.lvDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colSelect,
            this.colStrip,
            this.colEvent});
            this.lvDevices.FullRowSelect = true;
            this.lvDevices.GridLines = true;
            this.lvDevices.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvDevices.HideSelection = false;
            resources.ApplyResources(this.lvDevices, "lvDevices");
            this.lvDevices.Name = "lvDevices";
            this.lvDevices.UseCompatibleStateImageBehavior = false;
            this.lvDevices.View = System.Windows.Forms.View.Details;
            //
            // colSelect
            //
            resources.ApplyResources(this.colSelect, "colSelect");
            //
            // colStrip
            //
            resources.ApplyResources(this.colStrip, "colStrip");
            //
            // colEvent
            //
            resources.ApplyResources(this.colEvent, "colEvent");
            //
            // butSelectAll
            //
            resources.ApplyResources(this.butSelectAll, "butSelectAll");
            this.butSelectAll.Name = "butSelectAll";
            this.butSelectAll.UseVisualStyleBackColor = true;
            this.butSelectAll.Click += new System.EventHandler(this.butSelectAll_Click);
            //
            // butSelectNone
            //
            resources.ApplyResources(this.butSelectNone, "butSelectNone");
            this.butSelectNone.Name = "butSelectNone";
            this.butSelectNone.UseVisualStyleBackColor = true;
            this.butSelectNone.Click += new System.EventHandler(this.butSelectNone_Click);
            //
            // butSetNames
            //
            this.butSetNames.BackColor = System.Drawing.Color.PaleGreen;
            resources.ApplyResources(this.butSetNames, "butSetNames");
            this.butSetNames.Name = "butSetNames";
            this.butSetNames.UseVisualStyleBackColor = false;
            this.butSetNames.Click += new System.EventHandler(this.butSetNames_Click);
            //
            // txtNameLeft
            //
            resources.ApplyResources(this.txtNameLeft, "txtNameLeft");
            this.txtNameLeft.Name = "txtNameLeft";
            //
            // txtCountryLeft
            //
            resources.ApplyResources(this.txtCountryLeft, "txtCountryLeft");
            this.txtCountryLeft.Name = "txtCountryLeft";
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.txtCountryLeft);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.txtNameLeft);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            //
            // label3
            //
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // groupBox2
            //
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.txtCountryRight);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.txtNameRight);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            //
            // label4
            //
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            //
            // txtCountryRight
            //
            resources.ApplyResources(this.txtCountryRight, "txtCountryRight");
            this.txtCountryRight.Name = "txtCountryRight";
            //
            // label5
            //
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            //
            // txtNameRight
            //
            resources.ApplyResources(this.txtNameRight, "txtNameRight");
            this.txtNameRight.Name = "txtNameRight";
            //
            // label6
            //
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            //
            // txtClock
            //
            resources.ApplyResources(this.txtClock, "txtClock");
            this.txtClock.Name = "txtClock";
            //
            // label7
            //
            resources.ApplyResources(this.label7, "label7");
            this.label7.ForeColor = System.Drawing.Color.Red;
            this.label7.Name = "label7";
            //
            // butSetClock
            //
            this.butSetClock.BackColor = System.Drawing.Color.PaleGreen;
            resources.ApplyResources(this.butSetClock, "butSetClock");
            this.butSetClock.Name = "butSetClock";
            this.butSetClock.UseVisualStyleBackColor = false;
            this.butSetClock.Click += new System.EventHandler(this.butSetClock_Click);
            //
            // butClearNames
            //
            this.butClearNames.BackColor = System.Drawing.Color.MistyRose;
            resources.ApplyResources(this.butClearNames, "butClearNames");
            this.butClearNames.Name = "butClearNames";
            this.butClearNames.UseVisualStyleBackColor = false;
            this.butClearNames.Click += new System.EventHandler(this.butClearNames_Click);
            //
            // SendDataForm
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.butClearNames);
            this.Controls.Add(this.butSetClock);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtClock);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.butSetNames);
            this.Controls.Add(this.butSelectNone);
            this.Controls.Add(this.butSelectAll);
            this.Controls.Add(this.lvDevices);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendDataForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView lvDevices;
        private System.Windows.Forms.ColumnHeader colStrip;
        private System.Windows.Forms.ColumnHeader colEvent;
        private System.Windows.Forms.Button butSelectAll;
        private System.Windows.Forms.Button butSelectNone;
        private System.Windows.Forms.ColumnHeader colSelect;
        private System.Windows.Forms.Button butSetNames;
        private System.Windows.Forms.TextBox txtNameLeft;
        private System.Windows.Forms.TextBox txtCountryLeft;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtCountryRight;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtNameRight;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtClock;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button butSetClock;
        private System.Windows.Forms.Button butClearNames;
    }
}
