/*
 * Shows the scoring devices held in m_appState.Devices in a grid and lets the user add, edit,
 * delete, reorder, save and load them, choose the current tournament, and open small live-view
 * windows for each device. Each grid row's Tag holds its ScoringDevice, and GetDeviceRow finds
 * rows by that reference. UpdateDeviceList only adds or refreshes rows, so any code that removes
 * devices must also remove or clear rows. Three designer timers drive background work: updateTimer
 * (500 ms) refreshes the grid and the live-scores icon, pushStripsTimer (1000 ms) posts strip
 * configuration through m_lsMgr whenever m_bPushStrips has been set, and timerHello (5000 ms)
 * re-sends hello messages. Load selects the saved tournament, fills the grid, starts the
 * CyranoConnection listener and greets the devices; closing asks for confirmation, saves, and then
 * shuts the upload manager, the devices and the listener down in that order.
 */
using ValneTix.Api.v1;
using ValneTix.Common;
using ValneTix.Cyrano;
using DorsaRen.LiveScores;
using DorsaRen.Properties;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;
using System.Linq;

namespace DorsaRen
{
    /// <summary>
    /// Winform for Scoring Device Manager
    /// </summary>
    internal partial class MainForm : Form, ILocalizable
    {
        /// <summary>
        /// One logger shared by all instances; it records listener, save and device-shutdown
        /// failures.
        /// </summary>
        private static ILog s_log = LogManager.GetLogger(typeof(MainForm));
        /// <summary>
        /// Guard that stops UpdateDeviceList from running again while it is already running.
        /// </summary>
        private bool m_bUpdating;
        /// <summary>
        /// Flag meaning the server's strip list is stale. Handlers that change devices, their order
        /// or the tournament set it, and pushStripsTimer_Tick clears it and posts once, so several
        /// changes within one second produce a single post.
        /// </summary>
        private bool m_bPushStrips;
        /// <summary>
        /// Builds the columns and rows of gridDevices and raises RowButtonClicked for the button
        /// columns.
        /// </summary>
        private GridManager m_gridMgr;
        /// <summary>
        /// Created once per form. It posts strips, exposes LastErrorMessage for the live-scores
        /// icon, and is shut down in MainForm_FormClosing.
        /// </summary>
        private LiveScoresUploadMgr m_lsMgr;
        /// <summary>
        /// Holds the device list, the current tournament fields and the option flags; most handlers
        /// call Save on it after a change.
        /// </summary>
        private readonly AppState m_appState;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="appState">app data access</param>
        public MainForm(AppState appState)
        {
            m_appState = appState;
            // Must run before the grid setup below, because gridDevices and imageList are created
            // here.
            InitializeComponent();

            // Runs after InitializeComponent so that every control already exists.
            FontFixer.FixFonts(this);

            m_gridMgr = new GridManager();
            m_gridMgr.InitializeGrid(gridDevices);
            // The handler is attached before any row exists, so clicks on every row reach
            // OnRowButtonClick.
            m_gridMgr.RowButtonClicked += new GridManager.RowButtonClickFunc(OnRowButtonClick);

            // The images are looked up by the key names set on imageList in InitializeComponent;
            // an unknown key would give a null image.
            m_gridMgr.AddButtonColumn(GridColumnID.Edit, imageList.Images["Pencil.png"]);
            m_gridMgr.AddButtonColumn(GridColumnID.ViewLive, imageList.Images["eye.png"]);
            m_gridMgr.AddButtonColumn(GridColumnID.Delete, imageList.Images["Delete.png"]);
            m_gridMgr.AddTextColumn(GridColumnID.Strip, Strings.MainForm_Strip);
            m_gridMgr.AddTextColumn(GridColumnID.IPAddress, "IP Addr");
            m_gridMgr.AddTextColumn(GridColumnID.EventUse, Strings.MainForm_Event_Use);
            m_gridMgr.AddTextColumn(GridColumnID.Status, Strings.MainForm_Status);
            m_gridMgr.AddTextColumn(GridColumnID.WarnError, Strings.MainForm_Warnings_Errors);
            m_gridMgr.AddTextColumn(GridColumnID.FTLive, "Live");

            // These are relative widths.
            m_gridMgr.SetColumnFillWeight(GridColumnID.Strip, 7);
            // The weights only matter relative to each other. For example, Status, EventUse and
            // WarnError (20 each) get four times the width of FTLive (5) and a little under three
            // times that of Strip (7).
            m_gridMgr.SetColumnFillWeight(GridColumnID.IPAddress, 8);
            m_gridMgr.SetColumnFillWeight(GridColumnID.EventUse, 20);
            m_gridMgr.SetColumnFillWeight(GridColumnID.Status, 20);
            m_gridMgr.SetColumnFillWeight(GridColumnID.WarnError, 20);
            m_gridMgr.SetColumnFillWeight(GridColumnID.FTLive, 5);

            // A single upload manager is used for the form's whole lifetime and is shut down when
            // the form closes.
            m_lsMgr = new LiveScoresUploadMgr();

            // The title uses the assembly version: VersionFormatter's text, then a dot and the
            // Revision number.
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            Text = string.Format("ValneTix Scoring Device Manager v{0}.{1}", VersionFormatter.Format(v), v.Revision);
        }

        /// <summary>
        /// Handler for a click on one of the buttons in the device list
        /// </summary>
        /// <param name="row"></param>
        /// <param name="colID"></param>
        private void OnRowButtonClick(DataGridViewRow row, GridColumnID colID)
        {
            // The Tag always holds the ScoringDevice for that row, so the cast gives the device
            // whose button was pressed.
            ScoringDevice dev = (ScoringDevice)row.Tag;
            if (colID == GridColumnID.Edit)
            {
                // EditDevice saves on OK, and the grid is refreshed afterwards whatever the dialog
                // result.
                EditDevice(dev);
                UpdateDeviceList();
            }
            else if (colID == GridColumnID.Swap)
            {
                // Only the in-memory flag is toggled here; nothing is saved and no strip push is
                // requested.
                dev.Swapped = !dev.Swapped;
                UpdateDeviceList();
            }
            else if (colID == GridColumnID.ViewLive)
            {
                ShowMiniView(dev);
            }
            else if (colID == GridColumnID.Delete)
            {
                string strMsg;
                // The prompt names the strip when one is set and otherwise falls back to the
                // device address.
                if (string.IsNullOrEmpty(dev.StripNumber))
                {
                    strMsg = string.Format(Strings.MainForm_Delete_scoring_device_at_address__0__, dev.Address);
                }
                else
                {
                    strMsg = string.Format(Strings.MainForm_Delete_scoring_device_on_strip___0__, dev.StripNumber);
                }

                if (MessageBox.Show(strMsg, Strings.MainForm_Delete_Device,
                    System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    // Communication stops first, then the row is removed directly because
                    // UpdateDeviceList never removes rows. The device then leaves the list, the
                    // list is saved, and a push is requested so the server's strip list drops it.
                    dev.Shutdown();
                    gridDevices.Rows.Remove(row);
                    m_appState.Devices.RemoveDevice(dev);
                    m_appState.Save();
                    m_bPushStrips = true;
                }
            }
        }

        /// <summary>
        /// EVENT HANDLER: Startup handler for form
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            Tournament tournament = null;

            // An ID of 0 means no tournament. In that case SelectTournament(null) clears every
            // tournament field, and it does the same if the lookup returns null.
            if (m_appState.CurTournID != 0)
            {
                tournament = ServiceClient.GetTournament(m_appState.CurTournID);
            }
            SelectTournament(tournament);

            // The grid is filled before the listener starts, so rows exist for any status that
            // arrives.
            UpdateDeviceList();

            try
            {
                // If the listener fails, the error is logged and shown, and the form stays open
                // without it.
                CyranoConnection.Create(m_appState.Devices, CyranoConnection.kCyranoPort);
            }
            catch (Exception ex)
            {
                s_log.Error("Error listening on Cyrano port: " + ex.Message);
                MessageBox.Show(string.Format(Strings.MainForm_CyranoError, CyranoConnection.kCyranoPort),
                    Strings.MainForm_Error, MessageBoxButtons.OK);
            }

            // Runs even when the listener failed to start.
            m_appState.Devices.SendHello();
        }

        /// <summary>
        /// EVENT HANDLER: Closing handler for form
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Button2 (No) is the default, so pressing Enter keeps the application open.
            var dr = MessageBox.Show(
                Strings.MainForm_ConfirmClose,
                Strings.MainForm_Confirm_Exit, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (dr == DialogResult.No)
            {
                // Cancelling stops the close, and none of the shutdown steps below run.
                e.Cancel = true;
                return;
            }

            // A save failure is only logged, and the shutdown still continues.
            try
            {
                m_appState.Save();
                Preferences.Save();
            }
            catch (Exception ex)
            {
                s_log.Error("Error saving preferences", ex);
            }

            // The upload manager stops first, then every device, and the shared listener last.
            if (m_lsMgr != null)
            {
                m_lsMgr.Shutdown();
            }

            foreach (ScoringDevice dev in m_appState.Devices)
            {
                dev.Shutdown();
            }

            CyranoConnection.Shutdown();
        }

        /// <summary>
        /// EVENT HANDLER: Exit menu item was selected
        /// </summary>
        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, so the exit confirmation and shutdown happen there.
            Close();
        }

        /// <summary>
        /// EVENT HANDLER: Clicked to turn on all the mini results views
        /// </summary>
        private void mnuLiveScoresShowAll_Click(object sender, EventArgs e)
        {
            // ShowMiniView skips disabled devices, so only enabled ones open a view.
            foreach (ScoringDevice dev in m_appState.Devices)
            {
                ShowMiniView(dev);
            }
        }

        /// <summary>
        /// EVENT HANDLER: Clicked to turn off all the mini results views
        /// </summary>
        private void mnuLiveScoresHideAll_Click(object sender, EventArgs e)
        {
            foreach (ScoringDevice dev in m_appState.Devices)
            {
                // The forms are only hidden, so a later Show All reuses the same windows.
                HideMiniView(dev);
            }
        }

        /// <summary>
        /// EVENT HANDLER: Re-position all mini view forms in a grid across the screen
        /// </summary>
        private void mnuLiveScoresTileAll_Click(object sender, EventArgs e)
        {
            // Disabled devices are left out, so they take no slot in the tiling.
            List<ScoringDevice> devices = m_appState.Devices.Where(d => !d.Disabled).ToList();

            int totalWidth = Screen.PrimaryScreen.WorkingArea.Width;
            int totalHeight = Screen.PrimaryScreen.WorkingArea.Height;

            // Tiles are filled column by column. For example, a 1920x1040 working area gives
            // maxRows 4 and maxCols 6, so devices 0 to 3 go down column 0 and devices 4 to 7 go
            // down column 1. Devices past the 24 slots are not moved, and a device without a View
            // still uses up its slot, which leaves a gap.
            int vWidth = 320;
            int vHeight = 240;

            int maxRows = totalHeight / vHeight;
            int maxCols = totalWidth / vWidth;

            int devnum = 0;
            for (int col = 0; col < maxCols; col++)
            {
                for (int row = 0; row < maxRows; row++)
                {
                    // ElementAtOrDefault returns null once devnum passes the end of the list, so
                    // the remaining slots are skipped.
                    ScoringDevice dev = devices.ElementAtOrDefault(devnum);
                    if (dev != null && dev.View != null)
                    {
                        dev.View.SetLocation(col * vWidth, row * vHeight);
                    }
                    devnum++;
                }
            }
        }

        /// <summary>
        /// EVENT HANDLER: Show All Live Result Views on Taskbar Click
        /// </summary>
        private void mnuLiveScoresShowOnTaskbar_Click(object sender, EventArgs e)
        {
            foreach (ScoringDevice dev in m_appState.Devices)
            {
                if (dev.View != null)
                {
                    // Only views that already exist are changed; views created later are not
                    // covered by this loop.
                    dev.View.ShowInTaskbar = mnuLiveScoresShowOnTaskbar.Checked;
                }
            }
        }

        /// <summary>
        /// EVENT HANDLER: Clicked to open the insert reserve dialog
        /// </summary>
        private void mnuViewInsertReserve_Click(object sender, EventArgs e)
        {
            InsertReserveForm dlg = new InsertReserveForm();
            using (dlg)
            {
                // Shown modally, and disposed by the using block when it closes.
                dlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// EVENT HANDLER: Clicked to view the log file
        /// </summary>
        private void mnuViewLog_Click(object sender, EventArgs e)
        {
            try
            {
                // The log is expected at AppDataPath\Logs\DorsaRen.log. If the file is missing
                // nothing happens, and any exception from starting the editor is ignored.
                string dir = Path.Combine(PathManager.AppDataPath, "Logs");
                string path = Path.Combine(dir, "DorsaRen.log");
                if (File.Exists(path))
                {
                    Process.Start("notepad.exe", path);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// EVENT HANDLER: Clicked to configure the broadast address
        /// </summary>
        private void mnuOptionsBroadcast_Click(object sender, EventArgs e)
        {
            BroadcastConfigForm dlg = new BroadcastConfigForm();
            using (dlg)
            {
                dlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// EVENT HANDLER: Option menu is opening
        /// </summary>
        private void mnuOptions_DropDownOpening(object sender, EventArgs e)
        {
            // The check marks are reloaded from app state each time the menu opens. When a value
            // differs, that item's CheckStateChanged handler fires and writes the same value back.
            // The Log item uses Click, so setting it here calls no handler.
            mnuOptionsFIEIDs.Checked = m_appState.UseFIEIDs;
            mnuOptionsHello.Checked = m_appState.NoUnassignedHello;
            mnuOptionsLog.Checked = m_appState.EnableLogging;
            mnuOptionsSwap.Checked = m_appState.SwapBehavior;
            mnuOptionsTranslate.Checked = m_appState.TranslateChars;
        }

        /// <summary>
        /// EVENT HANDLER: FIE IDs option was clicked
        /// </summary>
        private void mnuOptionsFIEIDs_CheckStateChanged(object sender, EventArgs e)
        {
            // Both the stored option and the live device collection are updated, so devices pick
            // up the change at once.
            m_appState.UseFIEIDs = mnuOptionsFIEIDs.Checked;
            m_appState.Devices.UseFencerFIEIDs = mnuOptionsFIEIDs.Checked;
        }

        /// <summary>
        /// EVENT HANDLER: No unassigned Hello was clicked
        /// </summary>
        private void mnuOptionsHello_CheckStateChanged(object sender, EventArgs e)
        {
            m_appState.NoUnassignedHello = mnuOptionsHello.Checked;
        }

        /// <summary>
        /// EVENT HANDLER: Log option was clicked
        /// </summary>
        private void mnuOptionsLog_Click(object sender, EventArgs e)
        {
            // With CheckOnClick, the item has already toggled Checked before Click is raised, so
            // Checked is the new state. It is copied to app state and to both static logging
            // switches.
            m_appState.EnableLogging = mnuOptionsLog.Checked;
            CyranoConnection.EnableLogging = mnuOptionsLog.Checked;
            LiveScoresUploaderThread.EnableLogging = mnuOptionsLog.Checked;
        }

        /// <summary>
        /// EVENT HANDLER: Swap option was clicked
        /// </summary>
        private void mnuOptionsSwap_CheckStateChanged(object sender, EventArgs e)
        {
            m_appState.SwapBehavior = mnuOptionsSwap.Checked;
        }

        /// <summary>
        /// EVENT HANDLER: Translate option was clicked
        /// </summary>
        private void mnuOptionsTranslate_CheckStateChanged(object sender, EventArgs e)
        {
            m_appState.TranslateChars = mnuOptionsTranslate.Checked;
        }

        /// <summary>
        /// EVENT HANDLER: Clicked on Live Score options
        /// </summary>
        private void mnuOptionsLiveScores_Click(object sender, EventArgs e)
        {
            LiveScoresConfigForm dlg = new LiveScoresConfigForm();
            using (dlg)
            {
                // Only on OK: a strip push is requested, and each device's upload errors are
                // cleared so the errors shown come from the new settings.
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    m_bPushStrips = true;

                    foreach (ScoringDevice dev in m_appState.Devices)
                    {
                        dev.ClearUploadErrors();
                    }
                }
            }
        }

        /// <summary>
        /// EVENT HANDLER: Clicked to clear all warnings and errors
        /// </summary>
        private void butClearErrors_Click(object sender, EventArgs e)
        {
            // Clears both messages on the device behind each row as well as the cell, then
            // UpdateDeviceList repaints the rows from the devices.
            foreach (DataGridViewRow row in gridDevices.Rows)
            {
                ScoringDevice dev = (ScoringDevice)row.Tag;
                dev.ErrorMessage = "";
                dev.WarningMessage = "";

                m_gridMgr.SetCellValue(row, GridColumnID.WarnError, "");
                if (dev.Disabled)
                {
                    m_gridMgr.SetCellBackgroundColor(row, GridColumnID.WarnError, Color.DarkGray);
                }
                else
                {
                    m_gridMgr.SetCellBackgroundColor(row, GridColumnID.WarnError, SystemColors.ControlLightLight);
                }
            }

            UpdateDeviceList();
        }

        /// <summary>
        /// EVENT HANDLER: Selecting a tournament
        /// </summary>
        private void butSelTourn_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // The wait cursor covers only the service call. The ?. keeps a null result as null,
            // and that case is reported below in the same way as an empty list.
            var tournaments = ServiceClient.GetTournaments()?.ToList();
            Cursor.Current = Cursors.Default;

            if (tournaments != null)
            {
                // Tournaments whose events are all finished are removed from the list.
                tournaments = tournaments.Where(t => !t.AllFinished).ToList();
            }

            if (tournaments == null || !tournaments.Any())
            {
                MessageBox.Show(
                    Strings.MainForm_No_tournaments_with_unfinished_events_are_available_,
                    Strings.MainForm_Error,
                    MessageBoxButtons.OK);
                return;
            }

            SelectTournamentForm dlg = new SelectTournamentForm(tournaments);
            using (dlg)
            {
                // Any result other than Cancel selects the tournament that the dialog returns.
                if (dlg.ShowDialog(this) != DialogResult.Cancel)
                {
                    SelectTournament(dlg.Tournament);
                }
            }
        }

        /// <summary>
        /// EVENT HANDLER: Clicked to add a new device
        /// </summary>
        private void butNewDev_Click(object sender, EventArgs e)
        {
            // Null means a new device; EditDevice reads the new device back from the dialog's
            // Device property.
            EditDevice(null);
        }

        /// <summary>
        /// EVENT HANDLER: Clicked to use the Bulk Operations dialog
        /// </summary>
        private void butBulkOps_Click(object sender, EventArgs e)
        {
            // Only enabled devices are passed, in grid order, together with the current tournament
            // ID.
            List<ScoringDevice> devices = new List<ScoringDevice>();
            foreach (DataGridViewRow row in gridDevices.Rows)
            {
                ScoringDevice dev = (ScoringDevice)row.Tag;
                if (!dev.Disabled)
                {
                    devices.Add(dev);
                }
            }

            BulkOpsForm dlg = new BulkOpsForm(devices, m_appState.CurTournID);
            using (dlg)
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    UpdateDeviceList();
                }
            }
        }

        /// <summary>
        /// EVENT HANDLER: Clicked to re-sent tournament and event data to all BoutMachines
        /// </summary>
        private void butSendData_Click(object sender, EventArgs e)
        {
            // InspirationPoint devices are left out; every other device type is included.
            List<ScoringDevice> boutMachines = new List<ScoringDevice>();
            foreach (DataGridViewRow row in gridDevices.Rows)
            {
                ScoringDevice dev = (ScoringDevice)row.Tag;
                if (dev.DeviceType != DeviceType.InspirationPoint)
                {
                    boutMachines.Add(dev);
                }
            }

            SendDataForm dlg = new SendDataForm(boutMachines);
            using (dlg)
            {
                dlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// EVENT HANDLER: Up arrow button was clicked
        /// </summary>
        private void butUp_Click(object sender, EventArgs e)
        {
            if (gridDevices.SelectedCells.Count == 0)
            {
                return;
            }

            // Only the row of the first selected cell is moved.
            DataGridViewCell cell = gridDevices.SelectedCells[0];
            DataGridViewRow row = cell.OwningRow;
            int index = row.Index;

            // Index 0 is already at the top and cannot move up.
            if (index < 1)
            {
                return;
            }

            // If the moved row was the first one visible, the grid scrolls so it stays in view
            // after moving up.
            bool bScrolled = (gridDevices.FirstDisplayedScrollingRowIndex == index);

            gridDevices.Rows.Remove(row);
            gridDevices.Rows.Insert(index - 1, row);
            cell.Selected = true;

            if (bScrolled)
            {
                gridDevices.FirstDisplayedScrollingRowIndex = row.Index;
            }

            // The grid row and the device list are reordered separately and must stay in step; the
            // push request tells the server about the new order.
            m_appState.Devices.MoveDeviceUp((ScoringDevice)row.Tag);
            m_bPushStrips = true;
        }

        /// <summary>
        /// EVENT HANDLER: Down arrow button was clicked
        /// </summary>
        private void butDown_Click(object sender, EventArgs e)
        {
            if (gridDevices.SelectedCells.Count == 0)
            {
                return;
            }

            DataGridViewCell cell = gridDevices.SelectedCells[0];
            DataGridViewRow row = cell.OwningRow;
            int index = row.Index;

            // The last row cannot move down.
            if (index >= gridDevices.Rows.Count - 1)
            {
                return;
            }

            bool bScrolled = false;

            // Counts how many rows fit below the header, using this row's height. For example,
            // height 300, header 25 and row height 22 give 12 rows; with the first visible row at
            // 0, moving index 11 or higher scrolls down by one.
            int pgSize = (gridDevices.Height - gridDevices.ColumnHeadersHeight) / row.Height;
            int shown = gridDevices.FirstDisplayedScrollingRowIndex;
            if (index >= gridDevices.FirstDisplayedScrollingRowIndex + pgSize - 1)
            {
                bScrolled = true;
            }

            gridDevices.Rows.Remove(row);
            gridDevices.Rows.Insert(index + 1, row);
            cell.Selected = true;

            if (bScrolled)
            {
                gridDevices.FirstDisplayedScrollingRowIndex = shown + 1;
            }

            // As in butUp_Click, the device list is moved to match the grid, and a push is
            // requested.
            m_appState.Devices.MoveDeviceDown((ScoringDevice)row.Tag);
            m_bPushStrips = true;
        }

        /// <summary>
        /// EVENT HANDLER: Save device list
        /// </summary>
        private void butSave_Click(object sender, EventArgs e)
        {
            if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            XmlTextWriter wtr = null;
            try
            {
                // Writes the ScoringDevices root in the same namespace that butLoad_Click looks
                // for, with one element per device written by the device itself. The text uses the
                // system default encoding.
                wtr = new XmlTextWriter(saveFileDialog.FileName, System.Text.Encoding.Default);
                wtr.Formatting = Formatting.Indented;

                wtr.WriteStartDocument();
                wtr.WriteStartElement("ScoringDevices", "https://www.scoring-vendor.example");
                foreach (ScoringDevice dev in AppState.Instance.Devices)
                {
                    dev.Save(wtr, false);
                }
                wtr.WriteEndElement();

                MessageBox.Show(Strings.MainForm_Device_list_saved_, Strings.MainForm_Success);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(Strings.MainForm_ErrorSavingDeviceList, saveFileDialog.FileName, ex.Message),
                    Strings.MainForm_Error);
            }
            finally
            {
                // The finally block flushes and closes the writer on both success and failure.
                if (wtr != null)
                {
                    wtr.Flush();
                    wtr.Close();
                }
            }
        }

        /// <summary>
        /// EVENT HANDLER: Load device list
        /// </summary>
        private void butLoad_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            List<ScoringDevice> loaded = new List<ScoringDevice>();
            XmlDocument doc = new XmlDocument();
            // Clearing the resolver means no external resources are fetched while the document
            // loads.
            doc.XmlResolver = null;
            try
            {
                doc.Load(openFileDialog.FileName);

                XmlNamespaceManager mgr = new XmlNamespaceManager(doc.NameTable);
                // The ft prefix must map to the same namespace URI that butSave_Click writes, or
                // the root node is not found.
                mgr.AddNamespace("ft", "https://www.scoring-vendor.example");

                XmlNode root = doc.SelectSingleNode("/ft:ScoringDevices", mgr);
                // A missing root throws. The catch below shows the error and returns with the
                // current list unchanged.
                if (root == null)
                {
                    // no top node
                    throw new Exception("ScoringDevices root element not found");
                }

                XmlNodeList nodes = root.SelectNodes("ft:ScoringDevice", mgr);
                if (nodes != null)
                {
                    foreach (XmlNode node in nodes)
                    {
                        // Nodes for which Load returns null are skipped, and the rest of the file
                        // is still used.
                        ScoringDevice dev = ScoringDevice.Load(m_appState, node);
                        if (dev != null)
                        {
                            loaded.Add(dev);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(Strings.MainForm_ErrorLoadingDeviceList, ex.Message),
                    Strings.MainForm_Error);
                return;
            }

            // We were able to successfuly read the file, now replace the existing list.
            if (loaded.Any())
            {
                // The devices are first copied into oldDevices, because removing them from
                // m_appState.Devices while enumerating it would break the enumeration. Each
                // Shutdown is wrapped on its own, so one failure does not stop the others.
                List<ScoringDevice> oldDevices = new List<ScoringDevice>();

                // Shut down communication before we delete the device records,
                // otherwise we end up in a bad state.
                foreach (ScoringDevice dev in m_appState.Devices)
                {
                    oldDevices.Add(dev);
                    try
                    {
                        dev.Shutdown();
                    }
                    catch (Exception ex)
                    {
                        s_log.Error("Error deleting device", ex);
                    }
                }

                foreach (var oldDev in oldDevices)
                {
                    m_appState.Devices.RemoveDevice(oldDev);
                }

                foreach (ScoringDevice dev in loaded)
                {
                    m_appState.Devices.AddDevice(dev);
                }
            }

            // If the file held no devices, the existing list is kept, but the success message, the
            // save and the refresh below still happen.
            MessageBox.Show(
                Strings.MainForm_Device_list_loaded_,
                Strings.MainForm_Success);

            m_appState.Save();
            m_bPushStrips = true;
            // The rows are cleared so UpdateDeviceList rebuilds them from the new list; it would
            // not remove rows for the old devices.
            gridDevices.Rows.Clear();
            UpdateDeviceList();
        }

        /// <summary>
        /// EVENT HANDLER: Test button was clicked
        /// </summary>
        private void butTestNext_Click(object sender, EventArgs e)
        {
        }
        #region Update display

        /// <summary>
        /// UI TIMER: Update handler
        /// </summary>
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            // Runs every 500 ms and refreshes the grid and the live-scores icon from current
            // device state.
            UpdateDeviceList();
            UpdateLiveScores();

            updateTimer.Enabled = true;
        }

        /// <summary>
        /// UI TIMER: Upload strip config to the server when it has changed.
        /// </summary>
        private void pushStripsTimer_Tick(object sender, EventArgs e)
        {
            // The timer is re-enabled first, so the early returns below never stop it.
            pushStripsTimer.Enabled = true;

            // Without a tournament GUID nothing is posted and the flag stays set, so the pending
            // change goes out once a tournament is selected.
            if (string.IsNullOrEmpty(m_appState.CurTournGuid))
            {
                return;
            }

            if (!m_bPushStrips)
            {
                return;
            }

            // The flag is cleared before posting, and a single post covers every change made since
            // the last one.
            m_bPushStrips = false;
            m_lsMgr.PostStrips(m_appState);
        }

        /// <summary>
        /// UI TIMER: Clicked periodically to re-send 'Hello' messages to scoring devices
        /// </summary>
        private void timerHello_Tick(object sender, EventArgs e)
        {
            // Runs every 5000 ms, in addition to the SendHello call in MainForm_Load.
            m_appState.Devices.SendHello();
            timerHello.Enabled = true;
        }

        #endregion

        /// <summary>
        /// Null clears the tournament ID, name, GUID and authority. A different ID also clears each
        /// device's event and usage, while the same ID keeps them. Every call updates the name box
        /// and requests a strip push.
        /// </summary>
        private void SelectTournament(Tournament t)
        {
            if (t == null)
            {
                m_appState.CurTournID = 0;
                m_appState.CurTournName = "";
                m_appState.CurTournGuid = "";
                m_appState.CurTournAuth = "";
            }
            else
            {
                m_appState.CurTournName = t.Name;
                m_appState.CurTournGuid = t.Guid;
                m_appState.CurTournAuth = t.AuthorityAbbr;
                if (m_appState.CurTournID != t.ID)
                {
                    // changing tournaments clear out the references to
                    // the event ids, because they no longer apply.
                    m_appState.CurTournID = t.ID;

                    foreach (ScoringDevice dev in m_appState.Devices)
                    {
                        // Four nulls reset the event and usage, so each device then shows as
                        // unassigned.
                        dev.SetEventAndUsage(null, null, null, null);
                    }
                }
            }

            txtTournName.Text = m_appState.CurTournName;
            m_bPushStrips = true;
        }
        
        /// <summary>
        /// Update the device grid to match the current device list
        /// </summary>
        private void UpdateDeviceList()
        {
            // Returns at once if a refresh is already in progress.
            if (m_bUpdating)
            {
                return;
            }

            m_bUpdating = true;

            foreach (ScoringDevice dev in m_appState.Devices)
            {
                DataGridViewRow row = GetDeviceRow(dev);

                bool bNew = false;
                // A new row is created and filled in before it is added to the grid; existing rows
                // are updated in place.
                if (row == null)
                {
                    row = m_gridMgr.CreateRow(dev);
                    bNew = true;
                }

                string eventUse;
                // An EventID of 0 means unassigned. Otherwise the text joins the event name and
                // usage with a slash, for example "Foil / Pool" for EventName "Foil" and
                // UseDescription "Pool".
                if (dev.EventID != 0)
                {
                    eventUse = dev.EventName + " / " + dev.UseDescription;
                }
                else
                {
                    eventUse = Strings.MainForm_Unassigned;
                }

                m_gridMgr.SetCellValue(row, GridColumnID.Strip, dev.StripNumber);
                m_gridMgr.SetCellValue(row, GridColumnID.IPAddress, dev.Address.ToString());
                m_gridMgr.SetCellValue(row, GridColumnID.EventUse, eventUse);
                m_gridMgr.SetCellValue(row, GridColumnID.Status, dev.StatusMessage);

                // Errors take precedence over warnings: an error shows in coral, a warning shows
                // in pale yellow only when there is no error, and with neither the cell is blank
                // and white.
                if (!string.IsNullOrEmpty(dev.ErrorMessage))
                {
                    m_gridMgr.SetCellValue(row, GridColumnID.WarnError, dev.ErrorMessage);
                    m_gridMgr.SetCellBackgroundColor(row, GridColumnID.WarnError, Color.LightCoral);
                }
                else if (!string.IsNullOrEmpty(dev.WarningMessage))
                {
                    m_gridMgr.SetCellValue(row, GridColumnID.WarnError, dev.WarningMessage);
                    m_gridMgr.SetCellBackgroundColor(row, GridColumnID.WarnError, Color.LemonChiffon);
                }
                else
                {
                    m_gridMgr.SetCellValue(row, GridColumnID.WarnError, "");
                    m_gridMgr.SetCellBackgroundColor(row, GridColumnID.WarnError, Color.White);
                }

                m_gridMgr.SetCellValue(row, GridColumnID.FTLive, dev.LiveStripNumber);

                if (bNew)
                {
                    gridDevices.Rows.Add(row);
                }

                // Disabled devices get a dark gray row background; enabled ones use the light
                // system colour.
                if (dev.Disabled)
                {
                    row.DefaultCellStyle.BackColor = Color.DarkGray;
                }
                else
                {
                    row.DefaultCellStyle.BackColor = SystemColors.ControlLightLight;
                }
            }

            m_bUpdating = false;
        }

        /// <summary>
        /// Get the row to display status for a particular device
        /// </summary>
        /// <param name="dev">device object</param>
        /// <returns>row object, or null if none</returns>
        private DataGridViewRow GetDeviceRow(ScoringDevice dev)
        {
            // A linear search by reference, so a full refresh does one search per device.
            foreach (DataGridViewRow row in gridDevices.Rows)
            {
                if (object.ReferenceEquals(row.Tag, dev))
                {
                    return row;
                }
            }

            return null;
        }

        /// <summary>
        /// Update the display of the live scores upload logo
        /// </summary>
        private void UpdateLiveScores()
        {
            // When live scores are disabled, both icons are hidden.
            if (!LiveScoresUploadMgr.LiveScoresEnabled)
            {
                bmpLiveResults.Visible = false;
                bmpLiveResultsError.Visible = false;
            }
            else
            {
                // Look through all the devices for error messages.  We want at most 1 instance
                // of a particular error message.
                List<string> errs = new List<string>();
                // Collects each distinct error once, from every device and from the upload
                // manager. The tooltip then lists them one per line.
                foreach (ScoringDevice dev in m_appState.Devices)
                {
                    if (!string.IsNullOrEmpty(dev.LiveStripLastError))
                    {
                        if (!errs.Contains(dev.LiveStripLastError))
                        {
                            errs.Add(dev.LiveStripLastError);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(m_lsMgr.LastErrorMessage))
                {
                    if (!errs.Contains(m_lsMgr.LastErrorMessage))
                    {
                        errs.Add(m_lsMgr.LastErrorMessage);
                    }
                }

                if (errs.Any())
                {
                    // error
                    bmpLiveResults.Visible = false;
                    bmpLiveResultsError.Visible = true;
                    toolTip.SetToolTip(bmpLiveResultsError, string.Join("\r\n", errs));
                }
                else
                {
                    // no error
                    bmpLiveResults.Visible = true;
                    bmpLiveResultsError.Visible = false;
                }
            }
        }

        /// <summary>
        /// Edit the data for a scoring device
        /// </summary>
        private void EditDevice(ScoringDevice dev)
        {
            // The old live strip is captured before the dialog opens, because the dialog may
            // change the device in place; a new device starts from "".
            string oldLSStrip = (dev == null) ? "" : dev.LiveStripNumber;

            EditDeviceForm dlg = new EditDeviceForm(dev, m_appState);
            using (dlg)
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    UpdateDeviceList();
                    m_appState.Save();

                    // dlg.Device is used because dev is null when a new device is added. A push is
                    // requested only when the live strip value has changed.
                    string newLSStrip = dlg.Device.LiveStripNumber;
                    if (oldLSStrip != newLSStrip)
                    {
                        m_bPushStrips = true;
                    }
                }
            }
        }

        /// <summary>
        /// Show the mini results view for a device
        /// </summary>
        private void ShowMiniView(ScoringDevice dev)
        {
            // Disabled devices never get a view.
            if (dev.Disabled)
            {
                return;
            }

            // An existing view is reused; a new form is created only when the device has none.
            MiniStripViewForm form = (MiniStripViewForm)dev.View;
            if (form == null)
            {
                form = new MiniStripViewForm(dev);
            }
            // Hello is sent only when the form goes from hidden to shown, not on repeat calls.
            if (!form.Visible)
            {
                form.Show();
                dev.Hello();
            }
            // The position is reset from the device's stored ViewX/ViewY on every call, including
            // for a form that is already visible.
            form.Location = new Point(dev.ViewX, dev.ViewY);
        }

        /// <summary>
        /// Hide the mini results view for a device
        /// </summary>
        private void HideMiniView(ScoringDevice dev)
        {
            // Does nothing for devices that have no view or whose view is already hidden.
            MiniStripViewForm form = (MiniStripViewForm)dev.View;
            if (form != null)
            {
                if (form.Visible)
                {
                    form.Hide();
                }
            }
        }
    }
}
