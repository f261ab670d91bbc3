using System.Windows.Forms;

namespace DorsaRen {
    partial class InsertReserveForm {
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
            if (disposing) {
                m_font.Dispose();
                m_format.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertReserveForm));
            this.lblInstr = new System.Windows.Forms.Label();
            this.chkSG = new System.Windows.Forms.CheckBox();
            this.chkFavero = new System.Windows.Forms.CheckBox();
            this.chkAllstar = new System.Windows.Forms.CheckBox();
            this.butPrint = new System.Windows.Forms.Button();
            this.lblSG = new System.Windows.Forms.Label();
            this.lblFavero = new System.Windows.Forms.Label();
            this.lblAllstar = new System.Windows.Forms.Label();
            this.printDoc = new System.Drawing.Printing.PrintDocument();
            this.SuspendLayout();
            // 
            // lblInstr
            // 
            resources.ApplyResources(this.lblInstr, "lblInstr");
            this.lblInstr.Name = "lblInstr";
            // 
            // chkSG
            // 
            resources.ApplyResources(this.chkSG, "chkSG");
            this.chkSG.Name = "chkSG";
            this.chkSG.UseVisualStyleBackColor = true;
            // 
            // chkFavero
            // 
            resources.ApplyResources(this.chkFavero, "chkFavero");
            this.chkFavero.Name = "chkFavero";
            this.chkFavero.UseVisualStyleBackColor = true;
            // 
            // chkAllstar
            // 
            resources.ApplyResources(this.chkAllstar, "chkAllstar");
            this.chkAllstar.Name = "chkAllstar";
            this.chkAllstar.UseVisualStyleBackColor = true;
            // 
            // butPrint
            // 
            resources.ApplyResources(this.butPrint, "butPrint");
            this.butPrint.Name = "butPrint";
            this.butPrint.UseVisualStyleBackColor = true;
            this.butPrint.Click += new System.EventHandler(this.butPrint_Click);
            // 
            // lblSG
            // 
            resources.ApplyResources(this.lblSG, "lblSG");
            this.lblSG.Name = "lblSG";
            // 
            // lblFavero
            // 
            resources.ApplyResources(this.lblFavero, "lblFavero");
            this.lblFavero.Name = "lblFavero";
            // 
            // lblAllstar
            // 
            resources.ApplyResources(this.lblAllstar, "lblAllstar");
            this.lblAllstar.Name = "lblAllstar";
            // 
            // printDoc
            // 
            this.printDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDoc_PrintPage);
            // 
            // InsertReserveForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblAllstar);
            this.Controls.Add(this.lblFavero);
            this.Controls.Add(this.lblSG);
            this.Controls.Add(this.butPrint);
            this.Controls.Add(this.chkAllstar);
            this.Controls.Add(this.chkFavero);
            this.Controls.Add(this.chkSG);
            this.Controls.Add(this.lblInstr);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InsertReserveForm";
            this.ShowIcon = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblInstr;
        private System.Windows.Forms.CheckBox chkSG;
        private System.Windows.Forms.CheckBox chkFavero;
        private System.Windows.Forms.CheckBox chkAllstar;
        private System.Windows.Forms.Button butPrint;
        private System.Windows.Forms.Label lblSG;
        private System.Windows.Forms.Label lblFavero;
        private System.Windows.Forms.Label lblAllstar;
        private System.Drawing.Printing.PrintDocument printDoc;
    }
}
