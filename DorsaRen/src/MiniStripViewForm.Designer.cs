namespace DorsaRen
{
    partial class MiniStripViewForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MiniStripViewForm));
            this.lblLeftFencer = new System.Windows.Forms.Label();
            this.lblRightFencer = new System.Windows.Forms.Label();
            this.lblClock = new System.Windows.Forms.Label();
            this.lblWhiteLeft = new System.Windows.Forms.Label();
            this.lblRedLeft = new System.Windows.Forms.Label();
            this.lblRedCardsLeft = new System.Windows.Forms.Label();
            this.lblYellowCardsLeft = new System.Windows.Forms.Label();
            this.lblPriLeft = new System.Windows.Forms.Label();
            this.lblRedCardsRight = new System.Windows.Forms.Label();
            this.lblYellowCardsRight = new System.Windows.Forms.Label();
            this.lblPriRight = new System.Windows.Forms.Label();
            this.lblWhiteRight = new System.Windows.Forms.Label();
            this.lblGreenRight = new System.Windows.Forms.Label();
            this.lblScoreLeft = new System.Windows.Forms.Label();
            this.lblScoreRight = new System.Windows.Forms.Label();
            this.lblPeriod = new System.Windows.Forms.Label();
            this.lblCountryLeft = new System.Windows.Forms.Label();
            this.lblCountryRight = new System.Windows.Forms.Label();
            this.lblState = new System.Windows.Forms.Label();
            this.lblPCardsLeft = new System.Windows.Forms.Label();
            this.lblPCardsRight = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblLeftFencer
            // 
            this.lblLeftFencer.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.lblLeftFencer, "lblLeftFencer");
            this.lblLeftFencer.ForeColor = System.Drawing.Color.White;
            this.lblLeftFencer.Name = "lblLeftFencer";
            // 
            // lblRightFencer
            // 
            resources.ApplyResources(this.lblRightFencer, "lblRightFencer");
            this.lblRightFencer.BackColor = System.Drawing.Color.Green;
            this.lblRightFencer.ForeColor = System.Drawing.Color.White;
            this.lblRightFencer.Name = "lblRightFencer";
            // 
            // lblClock
            // 
            resources.ApplyResources(this.lblClock, "lblClock");
            this.lblClock.ForeColor = System.Drawing.Color.Yellow;
            this.lblClock.Name = "lblClock";
            // 
            // lblWhiteLeft
            // 
            this.lblWhiteLeft.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lblWhiteLeft, "lblWhiteLeft");
            this.lblWhiteLeft.Name = "lblWhiteLeft";
            // 
            // lblRedLeft
            // 
            this.lblRedLeft.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.lblRedLeft, "lblRedLeft");
            this.lblRedLeft.Name = "lblRedLeft";
            // 
            // lblRedCardsLeft
            // 
            this.lblRedCardsLeft.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.lblRedCardsLeft, "lblRedCardsLeft");
            this.lblRedCardsLeft.Name = "lblRedCardsLeft";
            // 
            // lblYellowCardsLeft
            // 
            this.lblYellowCardsLeft.BackColor = System.Drawing.Color.Yellow;
            resources.ApplyResources(this.lblYellowCardsLeft, "lblYellowCardsLeft");
            this.lblYellowCardsLeft.Name = "lblYellowCardsLeft";
            // 
            // lblPriLeft
            // 
            resources.ApplyResources(this.lblPriLeft, "lblPriLeft");
            this.lblPriLeft.ForeColor = System.Drawing.Color.White;
            this.lblPriLeft.Name = "lblPriLeft";
            // 
            // lblRedCardsRight
            // 
            this.lblRedCardsRight.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.lblRedCardsRight, "lblRedCardsRight");
            this.lblRedCardsRight.Name = "lblRedCardsRight";
            // 
            // lblYellowCardsRight
            // 
            this.lblYellowCardsRight.BackColor = System.Drawing.Color.Yellow;
            resources.ApplyResources(this.lblYellowCardsRight, "lblYellowCardsRight");
            this.lblYellowCardsRight.Name = "lblYellowCardsRight";
            // 
            // lblPriRight
            // 
            resources.ApplyResources(this.lblPriRight, "lblPriRight");
            this.lblPriRight.ForeColor = System.Drawing.Color.White;
            this.lblPriRight.Name = "lblPriRight";
            // 
            // lblWhiteRight
            // 
            this.lblWhiteRight.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lblWhiteRight, "lblWhiteRight");
            this.lblWhiteRight.Name = "lblWhiteRight";
            // 
            // lblGreenRight
            // 
            this.lblGreenRight.BackColor = System.Drawing.Color.Green;
            resources.ApplyResources(this.lblGreenRight, "lblGreenRight");
            this.lblGreenRight.Name = "lblGreenRight";
            // 
            // lblScoreLeft
            // 
            this.lblScoreLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblScoreLeft, "lblScoreLeft");
            this.lblScoreLeft.ForeColor = System.Drawing.Color.White;
            this.lblScoreLeft.Name = "lblScoreLeft";
            // 
            // lblScoreRight
            // 
            this.lblScoreRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblScoreRight, "lblScoreRight");
            this.lblScoreRight.ForeColor = System.Drawing.Color.White;
            this.lblScoreRight.Name = "lblScoreRight";
            // 
            // lblPeriod
            // 
            resources.ApplyResources(this.lblPeriod, "lblPeriod");
            this.lblPeriod.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblPeriod.ForeColor = System.Drawing.Color.White;
            this.lblPeriod.Name = "lblPeriod";
            // 
            // lblCountryLeft
            // 
            resources.ApplyResources(this.lblCountryLeft, "lblCountryLeft");
            this.lblCountryLeft.ForeColor = System.Drawing.Color.White;
            this.lblCountryLeft.Name = "lblCountryLeft";
            // 
            // lblCountryRight
            // 
            resources.ApplyResources(this.lblCountryRight, "lblCountryRight");
            this.lblCountryRight.ForeColor = System.Drawing.Color.White;
            this.lblCountryRight.Name = "lblCountryRight";
            // 
            // lblState
            // 
            this.lblState.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lblState, "lblState");
            this.lblState.Name = "lblState";
            // 
            // lblPCardsLeft
            // 
            this.lblPCardsLeft.BackColor = System.Drawing.Color.Transparent;
            this.lblPCardsLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblPCardsLeft, "lblPCardsLeft");
            this.lblPCardsLeft.ForeColor = System.Drawing.Color.White;
            this.lblPCardsLeft.Name = "lblPCardsLeft";
            // 
            // lblPCardsRight
            // 
            this.lblPCardsRight.BackColor = System.Drawing.Color.Transparent;
            this.lblPCardsRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblPCardsRight, "lblPCardsRight");
            this.lblPCardsRight.ForeColor = System.Drawing.Color.White;
            this.lblPCardsRight.Name = "lblPCardsRight";
            // 
            // MiniStripViewForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.lblPCardsRight);
            this.Controls.Add(this.lblPCardsLeft);
            this.Controls.Add(this.lblState);
            this.Controls.Add(this.lblCountryRight);
            this.Controls.Add(this.lblCountryLeft);
            this.Controls.Add(this.lblPeriod);
            this.Controls.Add(this.lblScoreRight);
            this.Controls.Add(this.lblScoreLeft);
            this.Controls.Add(this.lblRedCardsRight);
            this.Controls.Add(this.lblYellowCardsRight);
            this.Controls.Add(this.lblPriRight);
            this.Controls.Add(this.lblWhiteRight);
            this.Controls.Add(this.lblGreenRight);
            this.Controls.Add(this.lblRedCardsLeft);
            this.Controls.Add(this.lblYellowCardsLeft);
            this.Controls.Add(this.lblPriLeft);
            this.Controls.Add(this.lblWhiteLeft);
            this.Controls.Add(this.lblRedLeft);
            this.Controls.Add(this.lblClock);
            this.Controls.Add(this.lblRightFencer);
            this.Controls.Add(this.lblLeftFencer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "MiniStripViewForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MiniStripViewForm_FormClosing);
            this.LocationChanged += new System.EventHandler(this.MiniStripViewForm_LocationChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblLeftFencer;
        private System.Windows.Forms.Label lblRightFencer;
        private System.Windows.Forms.Label lblClock;
        private System.Windows.Forms.Label lblWhiteLeft;
        private System.Windows.Forms.Label lblRedLeft;
        private System.Windows.Forms.Label lblRedCardsLeft;
        private System.Windows.Forms.Label lblYellowCardsLeft;
        private System.Windows.Forms.Label lblPriLeft;
        private System.Windows.Forms.Label lblRedCardsRight;
        private System.Windows.Forms.Label lblYellowCardsRight;
        private System.Windows.Forms.Label lblPriRight;
        private System.Windows.Forms.Label lblWhiteRight;
        private System.Windows.Forms.Label lblGreenRight;
        private System.Windows.Forms.Label lblScoreLeft;
        private System.Windows.Forms.Label lblScoreRight;
        private System.Windows.Forms.Label lblPeriod;
        private System.Windows.Forms.Label lblCountryLeft;
        private System.Windows.Forms.Label lblCountryRight;
        private System.Windows.Forms.Label lblState;
        private System.Windows.Forms.Label lblPCardsLeft;
        private System.Windows.Forms.Label lblPCardsRight;
    }
}
