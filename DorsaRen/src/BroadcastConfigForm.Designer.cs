namespace DorsaRen
{
	partial class BroadcastConfigForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BroadcastConfigForm));
			this.label1 = new System.Windows.Forms.Label();
			this.butOk = new System.Windows.Forms.Button();
			this.butCancel = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.txtBroadcastPort = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.cbAdapter = new System.Windows.Forms.ComboBox();
			this.gridForward = new System.Windows.Forms.DataGridView();
			this.butAdd = new System.Windows.Forms.Button();
			this.butDelete = new System.Windows.Forms.Button();
			this.butEdit = new System.Windows.Forms.Button();
			this.chkEnableBroadcast = new System.Windows.Forms.CheckBox();
			this.panelBroadcast = new System.Windows.Forms.Panel();
			this.butSave = new System.Windows.Forms.Button();
			this.butLoad = new System.Windows.Forms.Button();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.gridForward)).BeginInit();
			this.panelBroadcast.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// txtBroadcastPort
			// 
			resources.ApplyResources(this.txtBroadcastPort, "txtBroadcastPort");
			this.txtBroadcastPort.Name = "txtBroadcastPort";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// cbAdapter
			// 
			resources.ApplyResources(this.cbAdapter, "cbAdapter");
			this.cbAdapter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbAdapter.FormattingEnabled = true;
			this.cbAdapter.Name = "cbAdapter";
			// 
			// gridForward
			// 
			resources.ApplyResources(this.gridForward, "gridForward");
			this.gridForward.BackgroundColor = System.Drawing.SystemColors.Control;
			this.gridForward.MultiSelect = false;
			this.gridForward.Name = "gridForward";
			this.gridForward.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			// 
			// butAdd
			// 
			resources.ApplyResources(this.butAdd, "butAdd");
			this.butAdd.Name = "butAdd";
			this.butAdd.UseVisualStyleBackColor = true;
			this.butAdd.Click += new System.EventHandler(this.butAdd_Click);
			// 
			// butDelete
			// 
			resources.ApplyResources(this.butDelete, "butDelete");
			this.butDelete.Name = "butDelete";
			this.butDelete.UseVisualStyleBackColor = true;
			this.butDelete.Click += new System.EventHandler(this.butDelete_Click);
			// 
			// butEdit
			// 
			resources.ApplyResources(this.butEdit, "butEdit");
			this.butEdit.Name = "butEdit";
			this.butEdit.UseVisualStyleBackColor = true;
			this.butEdit.Click += new System.EventHandler(this.butEdit_Click);
			// 
			// chkEnableBroadcast
			// 
			resources.ApplyResources(this.chkEnableBroadcast, "chkEnableBroadcast");
			this.chkEnableBroadcast.Name = "chkEnableBroadcast";
			this.chkEnableBroadcast.UseVisualStyleBackColor = true;
			this.chkEnableBroadcast.CheckedChanged += new System.EventHandler(this.chkEnableBroadcast_CheckedChanged);
			// 
			// panelBroadcast
			// 
			resources.ApplyResources(this.panelBroadcast, "panelBroadcast");
			this.panelBroadcast.Controls.Add(this.cbAdapter);
			this.panelBroadcast.Controls.Add(this.label2);
			this.panelBroadcast.Controls.Add(this.txtBroadcastPort);
			this.panelBroadcast.Controls.Add(this.label6);
			this.panelBroadcast.Name = "panelBroadcast";
			// 
			// butSave
			// 
			resources.ApplyResources(this.butSave, "butSave");
			this.butSave.Name = "butSave";
			this.butSave.UseVisualStyleBackColor = true;
			this.butSave.Click += new System.EventHandler(this.butSave_Click);
			// 
			// butLoad
			// 
			resources.ApplyResources(this.butLoad, "butLoad");
			this.butLoad.Name = "butLoad";
			this.butLoad.UseVisualStyleBackColor = true;
			this.butLoad.Click += new System.EventHandler(this.butLoad_Click);
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.DefaultExt = "fwd";
			resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "fwd";
			resources.ApplyResources(this.openFileDialog, "openFileDialog");
			// 
			// BroadcastConfigForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.butCancel;
			this.ControlBox = false;
			this.Controls.Add(this.butLoad);
			this.Controls.Add(this.butSave);
			this.Controls.Add(this.panelBroadcast);
			this.Controls.Add(this.chkEnableBroadcast);
			this.Controls.Add(this.butEdit);
			this.Controls.Add(this.butDelete);
			this.Controls.Add(this.butAdd);
			this.Controls.Add(this.gridForward);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.butCancel);
			this.Controls.Add(this.butOk);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "BroadcastConfigForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BroadcastConfigForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.gridForward)).EndInit();
			this.panelBroadcast.ResumeLayout(false);
			this.panelBroadcast.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button butOk;
		private System.Windows.Forms.Button butCancel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtBroadcastPort;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cbAdapter;
		private System.Windows.Forms.DataGridView gridForward;
		private System.Windows.Forms.Button butAdd;
		private System.Windows.Forms.Button butDelete;
		private System.Windows.Forms.Button butEdit;
		private System.Windows.Forms.CheckBox chkEnableBroadcast;
		private System.Windows.Forms.Panel panelBroadcast;
		private System.Windows.Forms.Button butSave;
		private System.Windows.Forms.Button butLoad;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
	}
}
