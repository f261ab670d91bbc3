namespace DorsaRen
{
    internal partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.label6 = new System.Windows.Forms.Label();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.butNewDev = new System.Windows.Forms.Button();
            this.timerHello = new System.Windows.Forms.Timer(this.components);
            this.butSelTourn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtTournName = new System.Windows.Forms.TextBox();
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewLive = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLiveScoresShowAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLiveScoresHideAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLiveScoresTileAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLiveScoresShowOnTaskbar = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mnuViewInsertReserve = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewLog = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOptionsBroadcast = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOptionsLiveScores = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOptionsFIEIDs = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOptionsHello = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOptionsTranslate = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOptionsLog = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOptionsSwap = new System.Windows.Forms.ToolStripMenuItem();
            this.gridDevices = new System.Windows.Forms.DataGridView();
            this.butClearErrors = new System.Windows.Forms.Button();
            this.butBulkOps = new System.Windows.Forms.Button();
            this.bmpLiveResultsError = new System.Windows.Forms.PictureBox();
            this.bmpLiveResults = new System.Windows.Forms.PictureBox();
            this.butDown = new System.Windows.Forms.Button();
            this.butUp = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.butSendData = new System.Windows.Forms.Button();
            this.butSave = new System.Windows.Forms.Button();
            this.butLoad = new System.Windows.Forms.Button();
            this.pushStripsTimer = new System.Windows.Forms.Timer(this.components);
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.butTestNext = new System.Windows.Forms.Button();
            this.mnuMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridDevices)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bmpLiveResultsError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bmpLiveResults)).BeginInit();
            this.SuspendLayout();
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Exclamation.png");
            this.imageList.Images.SetKeyName(1, "Warning.png");
            this.imageList.Images.SetKeyName(2, "Delete.png");
            this.imageList.Images.SetKeyName(3, "eye.png");
            this.imageList.Images.SetKeyName(4, "Pencil.png");
            this.imageList.Images.SetKeyName(5, "Swap.png");
            // 
            // butNewDev
            // 
            resources.ApplyResources(this.butNewDev, "butNewDev");
            this.butNewDev.Name = "butNewDev";
            this.butNewDev.UseVisualStyleBackColor = true;
            this.butNewDev.Click += new System.EventHandler(this.butNewDev_Click);
            // 
            // timerHello
            // 
            this.timerHello.Enabled = true;
            this.timerHello.Interval = 5000;
            this.timerHello.Tick += new System.EventHandler(this.timerHello_Tick);
            // 
            // butSelTourn
            // 
            resources.ApplyResources(this.butSelTourn, "butSelTourn");
            this.butSelTourn.Name = "butSelTourn";
            this.butSelTourn.UseVisualStyleBackColor = true;
            this.butSelTourn.Click += new System.EventHandler(this.butSelTourn_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtTournName
            // 
            resources.ApplyResources(this.txtTournName, "txtTournName");
            this.txtTournName.Name = "txtTournName";
            this.txtTournName.ReadOnly = true;
            // 
            // updateTimer
            // 
            this.updateTimer.Enabled = true;
            this.updateTimer.Interval = 500;
            this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuView,
            this.mnuOptions});
            resources.ApplyResources(this.mnuMain, "mnuMain");
            this.mnuMain.Name = "mnuMain";
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileExit});
            this.mnuFile.Name = "mnuFile";
            resources.ApplyResources(this.mnuFile, "mnuFile");
            // 
            // mnuFileExit
            // 
            this.mnuFileExit.Name = "mnuFileExit";
            resources.ApplyResources(this.mnuFileExit, "mnuFileExit");
            this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // mnuView
            // 
            this.mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuViewLive,
            this.mnuViewSeparator,
            this.mnuViewInsertReserve,
            this.mnuViewLog});
            this.mnuView.Name = "mnuView";
            resources.ApplyResources(this.mnuView, "mnuView");
            // 
            // mnuViewLive
            // 
            this.mnuViewLive.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuLiveScoresShowAll,
            this.mnuLiveScoresHideAll,
            this.mnuLiveScoresTileAll,
            this.mnuLiveScoresShowOnTaskbar});
            this.mnuViewLive.Name = "mnuViewLive";
            resources.ApplyResources(this.mnuViewLive, "mnuViewLive");
            // 
            // mnuLiveScoresShowAll
            // 
            this.mnuLiveScoresShowAll.Name = "mnuLiveScoresShowAll";
            resources.ApplyResources(this.mnuLiveScoresShowAll, "mnuLiveScoresShowAll");
            this.mnuLiveScoresShowAll.Click += new System.EventHandler(this.mnuLiveScoresShowAll_Click);
            // 
            // mnuLiveScoresHideAll
            // 
            this.mnuLiveScoresHideAll.Name = "mnuLiveScoresHideAll";
            resources.ApplyResources(this.mnuLiveScoresHideAll, "mnuLiveScoresHideAll");
            this.mnuLiveScoresHideAll.Click += new System.EventHandler(this.mnuLiveScoresHideAll_Click);
            // 
            // mnuLiveScoresTileAll
            // 
            this.mnuLiveScoresTileAll.Name = "mnuLiveScoresTileAll";
            resources.ApplyResources(this.mnuLiveScoresTileAll, "mnuLiveScoresTileAll");
            this.mnuLiveScoresTileAll.Click += new System.EventHandler(this.mnuLiveScoresTileAll_Click);
            // 
            // mnuLiveScoresShowOnTaskbar
            // 
            this.mnuLiveScoresShowOnTaskbar.Checked = true;
            this.mnuLiveScoresShowOnTaskbar.CheckOnClick = true;
            this.mnuLiveScoresShowOnTaskbar.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuLiveScoresShowOnTaskbar.Name = "mnuLiveScoresShowOnTaskbar";
            resources.ApplyResources(this.mnuLiveScoresShowOnTaskbar, "mnuLiveScoresShowOnTaskbar");
            this.mnuLiveScoresShowOnTaskbar.Click += new System.EventHandler(this.mnuLiveScoresShowOnTaskbar_Click);
            // 
            // mnuViewSeparator
            // 
            this.mnuViewSeparator.Name = "mnuViewSeparator";
            resources.ApplyResources(this.mnuViewSeparator, "mnuViewSeparator");
            // 
            // mnuViewInsertReserve
            // 
            this.mnuViewInsertReserve.Name = "mnuViewInsertReserve";
            resources.ApplyResources(this.mnuViewInsertReserve, "mnuViewInsertReserve");
            this.mnuViewInsertReserve.Click += new System.EventHandler(this.mnuViewInsertReserve_Click);
            // 
            // mnuViewLog
            // 
            this.mnuViewLog.Name = "mnuViewLog";
            resources.ApplyResources(this.mnuViewLog, "mnuViewLog");
            this.mnuViewLog.Click += new System.EventHandler(this.mnuViewLog_Click);
            // 
            // mnuOptions
            // 
            this.mnuOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuOptionsBroadcast,
            this.mnuOptionsLiveScores,
            this.mnuOptionsFIEIDs,
            this.mnuOptionsHello,
            this.mnuOptionsTranslate,
            this.mnuOptionsLog,
            this.mnuOptionsSwap});
            this.mnuOptions.Name = "mnuOptions";
            resources.ApplyResources(this.mnuOptions, "mnuOptions");
            this.mnuOptions.DropDownOpening += new System.EventHandler(this.mnuOptions_DropDownOpening);
            // 
            // mnuOptionsBroadcast
            // 
            this.mnuOptionsBroadcast.Name = "mnuOptionsBroadcast";
            resources.ApplyResources(this.mnuOptionsBroadcast, "mnuOptionsBroadcast");
            this.mnuOptionsBroadcast.Click += new System.EventHandler(this.mnuOptionsBroadcast_Click);
            // 
            // mnuOptionsLiveScores
            // 
            this.mnuOptionsLiveScores.Name = "mnuOptionsLiveScores";
            resources.ApplyResources(this.mnuOptionsLiveScores, "mnuOptionsLiveScores");
            this.mnuOptionsLiveScores.Click += new System.EventHandler(this.mnuOptionsLiveScores_Click);
            // 
            // mnuOptionsFIEIDs
            // 
            this.mnuOptionsFIEIDs.CheckOnClick = true;
            this.mnuOptionsFIEIDs.Name = "mnuOptionsFIEIDs";
            resources.ApplyResources(this.mnuOptionsFIEIDs, "mnuOptionsFIEIDs");
            this.mnuOptionsFIEIDs.CheckStateChanged += new System.EventHandler(this.mnuOptionsFIEIDs_CheckStateChanged);
            // 
            // mnuOptionsHello
            // 
            this.mnuOptionsHello.CheckOnClick = true;
            this.mnuOptionsHello.Name = "mnuOptionsHello";
            resources.ApplyResources(this.mnuOptionsHello, "mnuOptionsHello");
            this.mnuOptionsHello.CheckStateChanged += new System.EventHandler(this.mnuOptionsHello_CheckStateChanged);
            // 
            // mnuOptionsTranslate
            // 
            this.mnuOptionsTranslate.CheckOnClick = true;
            this.mnuOptionsTranslate.Name = "mnuOptionsTranslate";
            resources.ApplyResources(this.mnuOptionsTranslate, "mnuOptionsTranslate");
            this.mnuOptionsTranslate.CheckStateChanged += new System.EventHandler(this.mnuOptionsTranslate_CheckStateChanged);
            // 
            // mnuOptionsLog
            // 
            this.mnuOptionsLog.CheckOnClick = true;
            this.mnuOptionsLog.Name = "mnuOptionsLog";
            resources.ApplyResources(this.mnuOptionsLog, "mnuOptionsLog");
            this.mnuOptionsLog.Click += new System.EventHandler(this.mnuOptionsLog_Click);
            // 
            // mnuOptionsSwap
            // 
            this.mnuOptionsSwap.CheckOnClick = true;
            this.mnuOptionsSwap.Name = "mnuOptionsSwap";
            resources.ApplyResources(this.mnuOptionsSwap, "mnuOptionsSwap");
            this.mnuOptionsSwap.CheckStateChanged += new System.EventHandler(this.mnuOptionsSwap_CheckStateChanged);
            // 
            // gridDevices
            // 
            resources.ApplyResources(this.gridDevices, "gridDevices");
            this.gridDevices.BackgroundColor = System.Drawing.SystemColors.Control;
            this.gridDevices.Name = "gridDevices";
            // 
            // butClearErrors
            // 
            resources.ApplyResources(this.butClearErrors, "butClearErrors");
            this.butClearErrors.Name = "butClearErrors";
            this.butClearErrors.UseVisualStyleBackColor = true;
            this.butClearErrors.Click += new System.EventHandler(this.butClearErrors_Click);
            // 
            // butBulkOps
            // 
            resources.ApplyResources(this.butBulkOps, "butBulkOps");
            this.butBulkOps.Name = "butBulkOps";
            this.butBulkOps.UseVisualStyleBackColor = true;
            this.butBulkOps.Click += new System.EventHandler(this.butBulkOps_Click);
            // 
            // bmpLiveResultsError
            // 
            resources.ApplyResources(this.bmpLiveResultsError, "bmpLiveResultsError");
            this.bmpLiveResultsError.Image = global::DorsaRen.Properties.Resources.Warning;
            this.bmpLiveResultsError.Name = "bmpLiveResultsError";
            this.bmpLiveResultsError.TabStop = false;
            // 
            // bmpLiveResults
            // 
            resources.ApplyResources(this.bmpLiveResults, "bmpLiveResults");
            this.bmpLiveResults.Image = global::DorsaRen.Properties.Resources.LiveResults;
            this.bmpLiveResults.Name = "bmpLiveResults";
            this.bmpLiveResults.TabStop = false;
            this.toolTip.SetToolTip(this.bmpLiveResults, resources.GetString("bmpLiveResults.ToolTip"));
            // 
            // butDown
            // 
            resources.ApplyResources(this.butDown, "butDown");
            this.butDown.Image = global::DorsaRen.Properties.Resources.DownArrow;
            this.butDown.Name = "butDown";
            this.butDown.Click += new System.EventHandler(this.butDown_Click);
            // 
            // butUp
            // 
            resources.ApplyResources(this.butUp, "butUp");
            this.butUp.Image = global::DorsaRen.Properties.Resources.UpArrow;
            this.butUp.Name = "butUp";
            this.butUp.Click += new System.EventHandler(this.butUp_Click);
            // 
            // butSendData
            // 
            resources.ApplyResources(this.butSendData, "butSendData");
            this.butSendData.Name = "butSendData";
            this.butSendData.UseVisualStyleBackColor = true;
            this.butSendData.Click += new System.EventHandler(this.butSendData_Click);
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
            // pushStripsTimer
            // 
            this.pushStripsTimer.Enabled = true;
            this.pushStripsTimer.Interval = 1000;
            this.pushStripsTimer.Tick += new System.EventHandler(this.pushStripsTimer_Tick);
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "sdm";
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "sdm";
            resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
            // 
            // butTestNext
            // 
            resources.ApplyResources(this.butTestNext, "butTestNext");
            this.butTestNext.Name = "butTestNext";
            this.butTestNext.UseVisualStyleBackColor = true;
            this.butTestNext.Click += new System.EventHandler(this.butTestNext_Click);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.butTestNext);
            this.Controls.Add(this.butLoad);
            this.Controls.Add(this.butSave);
            this.Controls.Add(this.butSendData);
            this.Controls.Add(this.butBulkOps);
            this.Controls.Add(this.butDown);
            this.Controls.Add(this.butUp);
            this.Controls.Add(this.butClearErrors);
            this.Controls.Add(this.gridDevices);
            this.Controls.Add(this.txtTournName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.butSelTourn);
            this.Controls.Add(this.butNewDev);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.mnuMain);
            this.Controls.Add(this.bmpLiveResults);
            this.Controls.Add(this.bmpLiveResultsError);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridDevices)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bmpLiveResultsError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bmpLiveResults)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button butNewDev;
        private System.Windows.Forms.Timer timerHello;
        private System.Windows.Forms.Button butSelTourn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtTournName;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Timer updateTimer;
        private System.Windows.Forms.MenuStrip mnuMain;
        private System.Windows.Forms.ToolStripMenuItem mnuFile;
        private System.Windows.Forms.ToolStripMenuItem mnuFileExit;
        private System.Windows.Forms.ToolStripMenuItem mnuView;
        private System.Windows.Forms.ToolStripMenuItem mnuViewLog;
        private System.Windows.Forms.ToolStripMenuItem mnuOptions;
        private System.Windows.Forms.ToolStripMenuItem mnuOptionsBroadcast;
        private System.Windows.Forms.ToolStripSeparator mnuViewSeparator;
        private System.Windows.Forms.DataGridView gridDevices;
        private System.Windows.Forms.Button butClearErrors;
        private System.Windows.Forms.Button butDown;
        private System.Windows.Forms.Button butUp;
        private System.Windows.Forms.ToolStripMenuItem mnuViewLive;
        private System.Windows.Forms.ToolStripMenuItem mnuLiveScoresShowAll;
        private System.Windows.Forms.ToolStripMenuItem mnuLiveScoresHideAll;
        private System.Windows.Forms.ToolStripMenuItem mnuLiveScoresTileAll;
        private System.Windows.Forms.ToolStripMenuItem mnuLiveScoresShowOnTaskbar;
        private System.Windows.Forms.Button butBulkOps;
        private System.Windows.Forms.ToolStripMenuItem mnuOptionsFIEIDs;
        private System.Windows.Forms.ToolStripMenuItem mnuOptionsLiveScores;
        private System.Windows.Forms.PictureBox bmpLiveResults;
        private System.Windows.Forms.PictureBox bmpLiveResultsError;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Timer pushStripsTimer;
        private System.Windows.Forms.ToolStripMenuItem mnuOptionsHello;
        private System.Windows.Forms.ToolStripMenuItem mnuOptionsLog;
        private System.Windows.Forms.ToolStripMenuItem mnuViewInsertReserve;
        private System.Windows.Forms.Button butSendData;
        private System.Windows.Forms.ToolStripMenuItem mnuOptionsSwap;
        private System.Windows.Forms.ToolStripMenuItem mnuOptionsTranslate;
        private System.Windows.Forms.Button butSave;
        private System.Windows.Forms.Button butLoad;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.Button butTestNext;
    }
}
