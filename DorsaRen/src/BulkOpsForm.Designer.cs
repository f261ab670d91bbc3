namespace DorsaRen {
    partial class BulkOpsForm {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BulkOpsForm));
            this.label1 = new System.Windows.Forms.Label();
            this.lvDevices = new System.Windows.Forms.ListView();
            this.colSelect = new System.Windows.Forms.ColumnHeader();
            this.colStrip = new System.Windows.Forms.ColumnHeader();
            this.colUse = new System.Windows.Forms.ColumnHeader();
            this.butSelectAll = new System.Windows.Forms.Button();
            this.butSelectNone = new System.Windows.Forms.Button();
            this.butAssign = new System.Windows.Forms.Button();
            this.butClearUse = new System.Windows.Forms.Button();
            this.butClose = new System.Windows.Forms.Button();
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
            this.colUse});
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
            // colUse
            //
            resources.ApplyResources(this.colUse, "colUse");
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
            // butAssign
            //
            resources.ApplyResources(this.butAssign, "butAssign");
            this.butAssign.Name = "butAssign";
            this.butAssign.UseVisualStyleBackColor = true;
            this.butAssign.Click += new System.EventHandler(this.butAssign_Click);
            //
            // butClearUse
            //
            resources.ApplyResources(this.butClearUse, "butClearUse");
            this.butClearUse.Name = "butClearUse";
            this.butClearUse.UseVisualStyleBackColor = true;
            this.butClearUse.Click += new System.EventHandler(this.butClearUse_Click);
            //
            // butClose
            //
            resources.ApplyResources(this.butClose, "butClose");
            this.butClose.Name = "butClose";
            this.butClose.UseVisualStyleBackColor = true;
            this.butClose.Click += new System.EventHandler(this.butClose_Click);
            //
            // BulkOpsForm
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butClose;
            this.ControlBox = false;
            this.Controls.Add(this.butClose);
            this.Controls.Add(this.butClearUse);
            this.Controls.Add(this.butAssign);
            this.Controls.Add(this.butSelectNone);
            this.Controls.Add(this.butSelectAll);
            this.Controls.Add(this.lvDevices);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BulkOpsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView lvDevices;
        private System.Windows.Forms.ColumnHeader colSelect;
        private System.Windows.Forms.ColumnHeader colStrip;
        private System.Windows.Forms.ColumnHeader colUse;
        private System.Windows.Forms.Button butSelectAll;
        private System.Windows.Forms.Button butSelectNone;
        private System.Windows.Forms.Button butAssign;
        private System.Windows.Forms.Button butClearUse;
        private System.Windows.Forms.Button butClose;
    }
}
