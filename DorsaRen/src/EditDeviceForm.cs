/*
 * Runs a modal dialog that either creates a scoring device or edits an existing one, and writes
 * the entered settings back into it. The constructor fills the controls from the passed device, or
 * from defaults when it is null, then fetches the current tournament's events once and lists them.
 * Picking an event loads its pools, team pool bouts or unfenced elimination bouts into the second
 * list. Checkbox and combo handlers keep dependent controls in step. butOk_Click checks the strip,
 * address, port and mask inputs, and only when all pass does it copy values into m_device,
 * register a new device and close with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValneTix.Api.v1;
using ValneTix.Cyrano;
using System.Net;
using DorsaRen.Properties;
using System.Linq;
using System.IO;

namespace DorsaRen
{
    internal partial class EditDeviceForm : Form, ILocalizable
    {
        /// <summary>
        /// True when the constructor got a null device; only then does butOk_Click add m_device to
        /// m_allDevices.
        /// </summary>
        private bool m_bNew;
        /// <summary>
        /// Target of every edit; for a new device this is a fresh ScoringDevice, which the caller
        /// reads through Device after OK.
        /// </summary>
        ScoringDevice m_device;
        /// <summary>
        /// Shared device list, used for the duplicate strip and address checks and for registering
        /// a new device.
        /// </summary>
        DeviceList m_allDevices;
        /// <summary>
        /// Fetched once in the constructor; it stays null if the service returned null, and then
        /// only the blank event entry is listed.
        /// </summary>
        List<Event> m_allEvents;

        public EditDeviceForm(ScoringDevice dev, AppState appState)
        {
            InitializeComponent();
            FontFixer.FixFonts(this);

            // Insertion order matters: the new-device branch selects by index 2, which is
            // FaveroFA07 in this order.
            cbDevType.Items.Add(DeviceType.AbsoluteWSG31);
            cbDevType.Items.Add(DeviceType.AllstarFMA21);
            cbDevType.Items.Add(DeviceType.FaveroFA07);
            cbDevType.Items.Add(DeviceType.InspirationPoint);
            cbDevType.Items.Add(DeviceType.VSM);

            m_allDevices = appState.Devices;
            m_device = (dev == null) ? new ScoringDevice(appState) : dev;
            m_bNew = (dev == null);

            if ( dev != null)
            {
                txtStrip.Text = dev.StripNumber;
                // A device without an address shows an empty box instead of calling ToString on
                // null.
                txtAddress.Text = (dev.Address == null) ? "" : dev.Address.ToString();
                txtPort.Text = dev.Port.ToString();
                txtMaskPath.Text = dev.MaskPath;
                // The enum value is used directly as an index into the two resource-provided
                // items, so CyranoVersion values must follow that item order.
                cbCyranoVer.SelectedIndex = (int) dev.CyranoVersion;
                // This runs after address, port and version are loaded; the handler it fires
                // overwrites them only when the address box is empty, so an existing device with
                // an address keeps its values.
                cbDevType.SelectedItem = dev.DeviceType;
                // A non-empty live strip number is read as live scores being on; butOk_Click
                // stores an empty string when they are off.
                chkLiveScores.Checked = !string.IsNullOrEmpty(dev.LiveStripNumber);
                txtLiveStrip.Text = dev.LiveStripNumber;
                txtLiveStrip.Enabled = chkLiveScores.Checked;
                chkBoutActions.Checked = dev.PostBoutActions;
                // Clamps the stored length into the spinner's 3 to 20 range before assigning
                // Value; for example 0 becomes 3 and 25 becomes 20.
                udNameLen.Value = Math.Max(Math.Min(20, dev.NameMaxLen), 3);
                txtTags.Text = dev.Tags;
                chkSmartNext.Checked = dev.SmartNext;
            }
            else
            {
                // Index 2 is FaveroFA07, so the type handler it fires changes nothing.
                cbDevType.SelectedIndex = 2;
                cbCyranoVer.SelectedIndex = (int)CyranoVersion.Cyrano10;
                txtLiveStrip.Enabled = false;
                txtPort.Text = CyranoConnection.kCyranoPort.ToString();                
                chkSmartNext.Checked = true;
            }

            // The event fetch blocks the UI thread, and the wait cursor covers it.
            Cursor.Current = Cursors.WaitCursor;
            m_allEvents = ServiceClient.GetEvents(appState.CurTournID)?.ToList();                
            Cursor.Current = Cursors.Default;

            // Must run after m_device is set, because the filter and the preselection both read
            // m_device.EventID.
            PopulateEvents();
            // Called after PopulateEvents so it can reset the event to the blank entry and lock
            // the lists; it also checks chkDisabled, whose handler calls SetDisabled again with
            // the same value.
            if ( dev != null && dev.Disabled)
            {
                SetDisabled(dev.Disabled);
            }
        }

        private void PopulateEvents()
        {
            // The list is rebuilt from scratch, so calls from chkAllDays add no duplicates; index
            // 0 is always the blank entry.
            cbEvents.Items.Clear();
            cbEvents.Items.Add("");

            if (m_allEvents != null)
            {
                // Keeps started, unfinished events that are today's, or any day's when chkAllDays
                // is checked; the device's current event is kept even from another day so its
                // selection survives.
                IEnumerable<Event> listedEvents = m_allEvents.Where(e => !e.IsFinished &&
                                                                   e.IsStarted &&
                                                                   (chkAllDays.Checked ||
                                                                    e.IsToday ||
                                                                    e.ID == m_device.EventID));
                cbEvents.Items.AddRange(listedEvents.OrderBy(e => e.RatingLevel).ThenBy(e => e.Wheelchair).ThenBy(e => e.EventType).ThenBy(e => e.AgeLimit).ThenBy(e => e.GenderMix).ThenBy(e => e.Weapon).ToArray());

                // Searches the full list, not the filtered one; SingleOrDefault expects event IDs
                // to be unique.
                Event curItem = m_allEvents.SingleOrDefault(e => e.ID == m_device.EventID);
                if (curItem != null)
                {
                    // After Items.Clear the index is -1, so either selection below changes it and
                    // fires cbEvents_SelectedIndexChanged, which loads the bout list.
                    cbEvents.SelectedItem = curItem;
                }
                else
                {
                    cbEvents.SelectedIndex = 0;
                } 
            }
            else
            {
                cbEvents.SelectedIndex = 0;
            }
        }

        // The device being edited.  If the form returned DialogResult OK, then this contains the updated device
        public ScoringDevice Device => m_device;

        // Format the text of the device type list
        private void cbDevType_Format(object sender, ListControlConvertEventArgs e)
        {
            // Only the five types added in the constructor get text; any other value keeps its
            // default formatting.
            switch ((DeviceType)e.ListItem)
            {
                case DeviceType.AbsoluteWSG31:
                    e.Value = "Absolute WS / SG31";
                    break;
                case DeviceType.AllstarFMA21:
                    e.Value = "Allstar FMA-21";
                    break;
                case DeviceType.FaveroFA07:
                    e.Value = "Favero FA-07";
                    break;
                case DeviceType.VSM:
                    e.Value = "VSM";
                    break;
                case DeviceType.InspirationPoint:
                    e.Value = "Inspiration Point";
                    break;
            }
        }

        // Pre-populate the IP address text, for well known strip numbers, if the user hasn't already entered it
        private void cbDevType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs only for AbsoluteWSG31 with an empty address box, so an address that is typed
            // or loaded is never overwritten.
            if (((DeviceType) cbDevType.SelectedItem == DeviceType.AbsoluteWSG31) && 
                 string.IsNullOrEmpty(txtAddress.Text))
            {
                // Trimming and lower-casing mean that " Red 2 " matches the "red 2" case.
                string strip = txtStrip.Text.Trim().ToLower();
                switch (strip)
                {
                    case "red":
                        txtAddress.Text = @"192.168.1.96";
                        break;
                    case "green":
                        txtAddress.Text = @"192.168.1.97";
                        break;
                    case "blue":
                        txtAddress.Text = @"192.168.1.99";
                        break;
                    case "yellow":
                        txtAddress.Text = @"192.168.1.98";
                        break;
                    case "red2":
                    case "red 2":
                        txtAddress.Text = @"192.168.1.91";
                        break;
                    case "green2":
                    case "green 2":
                        txtAddress.Text = @"192.168.1.92";
                        break;
                    case "yellow2":
                    case "yellow 2":
                        txtAddress.Text = @"192.168.1.93";
                        break;
                    case "blue2":
                    case "blue 2":
                        txtAddress.Text = @"192.168.1.94";
                        break;
                    case "podium":
                        txtAddress.Text = @"192.168.1.95";
                        break;
                    default:
                        int stripNum;
                        if (int.TryParse(strip, out stripNum) && (stripNum > 0) && (stripNum < 100))
                        {
                            txtAddress.Text = @"192.168.1." + (100 + stripNum);
                        }
                        break;
                }
                // Port and protocol version are set for this type even when no address could be
                // derived from the strip name.
                txtPort.Text = "50101";
                cbCyranoVer.SelectedIndex = (int)CyranoVersion.Cyrano11;
            }
        }

        private void chkLiveScores_CheckedChanged(object sender, EventArgs e)
        {
            // When the box is turned on while empty, the main strip number is copied in as a
            // starting value.
            txtLiveStrip.Enabled = chkLiveScores.Checked;
            if (chkLiveScores.Checked && string.IsNullOrEmpty(txtLiveStrip.Text))
            {
                txtLiveStrip.Text = txtStrip.Text;
            }
        }

        // Format the text of the event list
        private void cbEvents_Format(object sender, ListControlConvertEventArgs e)
        {
            // The blank first entry is a string, so it skips this block and keeps its empty text.
            Event theEvent = e.ListItem as Event;
            if (theEvent != null)
            {
                e.Value = EventNameBuilder.BuildEventName(theEvent);
            }
        }

        // Format the text of the bout list
        private void cbBoutGroup_Format(object sender, ListControlConvertEventArgs e)
        {
            // Items may be a Pool, ElimBout, PoolBout or the all-bouts string; each block below
            // handles one type, and the string keeps its default text.
            Pool pool = e.ListItem as Pool;
            if (pool != null)
            {
                // The suffix depends on what is set: strip and time give the strip-at-time text, a
                // strip alone gives the strip-only text, and no strip adds nothing.
                String text = string.Format(Strings.EditDeviceUsageForm_PoolNum, pool.PoolNum);
                if (!string.IsNullOrWhiteSpace(pool.StripNum))
                {
                    if (!string.IsNullOrWhiteSpace(pool.PoolTime))
                    {
                        text += " " + string.Format(Strings.EditDeviceForm_StripNumAtTime, pool.StripNum, pool.PoolTime);
                    }
                    else
                    {
                        text += " " + string.Format(Strings.EditDeviceForm_StripNum, pool.StripNum);
                    }
                }
                e.Value = text; 
            }

	        ElimBout de = e.ListItem as ElimBout;
	        if (de != null)
	        {
		        // Table size and bout number are shown in brackets ahead of the two competitor
		        // names; the strip suffix follows the same rule as for pools.
		        string text = $"[{de.TableSize} / {de.BoutNum}] {de.TopCompetitor.Name} vs {de.BottomCompetitor.Name}";
		        if (!string.IsNullOrWhiteSpace(de.Strip))
		        {
			        if (!string.IsNullOrWhiteSpace(de.StartTime))
			        {
				        text += " " + string.Format(Strings.EditDeviceForm_StripNumAtTime, de.Strip, de.StartTime);
			        }
			        else
			        {
				        text += " " + string.Format(Strings.EditDeviceForm_StripNum, de.Strip);
			        }
		        }
		        e.Value = text;
	        }

	        PoolBout pb = e.ListItem as PoolBout;
	        if (pb != null)
	        {
		        e.Value = $"[Pool #{pb.PoolNum}]: {pb.RightTeamName} vs {pb.LeftTeamName}";
	        }

        }

        private void chkDisabled_CheckedChanged(object sender, EventArgs e)
        {
            SetDisabled(chkDisabled.Checked);
        }

        /// <summary>
        /// Disabling first selects the blank event, which empties the bout list through
        /// cbEvents_SelectedIndexChanged, and then locks the event, bout and clear controls;
        /// enabling only unlocks them and leaves the event blank.
        /// </summary>
        private void SetDisabled(bool bDisabled)
        {
            if (bDisabled)
            {
                cbEvents.SelectedIndex = 0;
            }
            cbEvents.Enabled  = !bDisabled;
            cbBoutGroup.Enabled = !bDisabled;
            butClear.Enabled =  !bDisabled;
            // Keeps the checkbox in step when called from the constructor; assigning the value it
            // already has raises no CheckedChanged, so the mutual calls stop here.
            chkDisabled.Checked = bDisabled;
        }

        private void cbEvents_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared on every change, so the blank event leaves the list empty and returns before
            // any service call.
            cbBoutGroup.Items.Clear();
            Event theEvent = cbEvents.SelectedItem as Event;
            if (theEvent == null)
                return;

            Cursor.Current = Cursors.WaitCursor;
            Object assigned = null;

            // Pools need to be started to be loaded
            IEnumerable<Pool> pools = ServiceClient.GetCurrentRoundPools(theEvent.ID);
            // A null pool result sends control to the elimination branch below.
            if (pools != null)
            {
                // Elims need to be started AND posted to be loaded the first round.
                if (theEvent.EventType != "Team")
                {
                    cbBoutGroup.Items.AddRange(pools.ToArray());
                    // A stored pool ID selects that pool; failing that, the first uncompleted pool
                    // whose strip matches this device's strip, ignoring case, is chosen.
                    if (m_device.CurBout.PoolID != 0)
                    {
                        assigned = pools.SingleOrDefault(p => p.ID == m_device.CurBout.PoolID);
                    }
                    if (assigned == null)
                    {
                        assigned = pools.FirstOrDefault(p => !p.IsCompleted 
                            && string.Compare(p.StripNum, m_device.StripNumber, StringComparison.OrdinalIgnoreCase) == 0);
                    }
                }
                else // For teams, the rounds are all posted at once; have to read each one to see what needs to be fenced
                {
                    // Each uncompleted bout of every pool is listed on its own, with one service
                    // call per pool; a bout matching the device's current bout ID is preselected.
                    foreach (var pool in pools)
                    {
                        IEnumerable<PoolBout> bouts =  ServiceClient.GetPoolBouts(pool.ID);
                        foreach (var poolBout in bouts)
                        {
                            if (poolBout.IsCompleted)
                                continue;
                            cbBoutGroup.Items.Add(poolBout);
                            if (poolBout.BoutID == m_device.CurBout.ID)
                            {
                                assigned = poolBout;
                            }
                        }
                    } 
                }
            }
            else
            {
                // Index 0 is a plain string, so choosing it gives butOk_Click null pool,
                // elimination bout and pool bout values.
                cbBoutGroup.Items.Add(Strings.EditDeviceUsageForm_All_bouts_assigned_to_this_strip);
                IEnumerable<ElimBout> elims = ServiceClient.GetUnfencedElimBouts(theEvent.ID, false, 0L);
                if (elims.Any())
                {
                    cbBoutGroup.Items.AddRange(elims.ToArray());
                }

                // An elimination bout is preselected only when AllBoutsOnStrip is false and the
                // current bout has a nonzero DETableSize; otherwise index 0 is chosen below.
                if (!m_device.AllBoutsOnStrip && m_device.CurBout.DETableSize != 0)
                {
                    assigned = elims.SingleOrDefault(de => de.BoutID == m_device.CurBout.ID);
                }
            }

            Cursor.Current = Cursors.Default;
            // Without a match, index 0 is used if any item exists; the team branch can leave the
            // list empty with nothing selected.
            if (assigned != null)
            {
                cbBoutGroup.SelectedItem = assigned;
            }
            else if (cbBoutGroup.Items.Count > 0)
             {
                cbBoutGroup.SelectedIndex = 0;
            }
        }

        // Validate that only alpha-numeric values are present in the strip number...
        private void txtLiveStrip_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control keys such as Backspace pass, and any other key outside letters, digits,
            // hyphen and underscore is swallowed. Only keystrokes are filtered; text assigned in
            // code, such as the strip copied in chkLiveScores_CheckedChanged, is not checked here.
            if (!char.IsControl(e.KeyChar) && !(
                    ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_").Contains(e.KeyChar)))
            {
                e.Handled = true;
            }
        }

        // Clear the selected event
        private void butClear_Click(object sender, EventArgs e)
        {
            // Selecting the blank entry also empties the bout list through the change handler.
            cbEvents.SelectedIndex = 0;
        }

        private void chkAllDays_CheckedChanged(object sender, EventArgs e)
        {
            // The rebuild keeps the current selection when that event is still listed and falls
            // back to the blank entry otherwise.
            PopulateEvents();
        }

        // Verify input stuffs
        private void butOk_Click(object sender, EventArgs e)
        {
            IPAddress ip;
            Cursor.Current = Cursors.WaitCursor;

            // Each failed check below restores the cursor, shows a message and returns before
            // m_device is touched, so cancelling after an error leaves the device unchanged.
            DeviceType devType = (DeviceType) cbDevType.SelectedItem;
            string strip = txtStrip.Text.Trim();
            string liveStrip = txtLiveStrip.Text.Trim();
            string ipAddr = txtAddress.Text.Trim();
            string portNum = txtPort.Text.Trim();
            string tags = txtTags.Text.Trim();
            string maskPath = txtMaskPath.Text.Trim();

            if (string.IsNullOrEmpty(strip))
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(Strings.NewDeviceForm_Please_enter_a_strip_number_of_16_characters_or_less_, Strings.NewDeviceForm_Error);
                return;
            }
            // Commas are rejected in both strip numbers, even when live scores are off and the
            // live number will be discarded.
            if ((strip.IndexOf(',') != -1) || (liveStrip.IndexOf(',') != -1))
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(Strings.EditDeviceForm_NoCommas, Strings.NewDeviceForm_Error);
                return;
            }
            if (chkLiveScores.Checked && string.IsNullOrEmpty(liveStrip))
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(Strings.EditDeviceForm_NeedLiveStripNum, Strings.NewDeviceForm_Error);
                return;
            }
            // Length is checked on the trimmed text, so leading and trailing spaces do not count
            // toward the 16.
            if (strip.Length > 16)
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(Strings.NewDeviceForm_Strip_numbers_must_be_16_characters_or_less_, Strings.NewDeviceForm_Error);
                return;
            }
            // The edited device is excluded by reference, so it may keep its own strip number; the
            // comparison ignores case, so "Red" and "red" clash.
            if (m_allDevices.Any(d => d != m_device && string.Compare(d.StripNumber, strip, StringComparison.CurrentCultureIgnoreCase) == 0))
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(Strings.NewDeviceForm_A_device_already_exists_with_the_specified_strip_number_, Strings.NewDeviceForm_Error);
                return;
            }
            // IPAddress.TryParse also accepts IPv6 text.
            if (!IPAddress.TryParse(ipAddr, out ip))
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(Strings.NewDeviceForm_Please_enter_a_valid_IP_address_in_the_form_of_xxx_xxx_xxx_xxx, Strings.NewDeviceForm_Error);
                return;
            }
            // Devices with no address are skipped in the duplicate check.
            if (m_allDevices.Any(d => d != m_device && d.Address != null && d.Address.Equals(ip)))
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(Strings.EditDeviceForm_A_device_already_exists_with_the_specified_IP_Address_, Strings.NewDeviceForm_Error);
                return;
            }
            int port;
            if (!int.TryParse(portNum, out port) || port < 0 || port > 65535)
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(Strings.NewDeviceForm_Please_enter_a_valid_port_number_between_0_and_65535, Strings.NewDeviceForm_Error);
                return;
            }
            // Only an Inspiration Point device is driven through the Mask files in its path.
            if (devType == DeviceType.InspirationPoint && string.IsNullOrEmpty(maskPath))
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(Strings.EditDeviceForm_Please_enter_the_path_to_the_Mask_directory_on_the_strip_PC_, Strings.NewDeviceForm_Error);
                return;
            }
            // Directory.Exists returns false both for paths that cannot be reached and for missing
            // ones.
            if (devType == DeviceType.InspirationPoint && !Directory.Exists(maskPath))
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(Strings.EditDeviceForm_Unable_to_access_the_MASK_path_, Strings.NewDeviceForm_Error);
                return;
            }

            // All checks have passed from here on, and fields are written in place on m_device.
            m_device.DeviceType = devType;
            m_device.StripNumber = strip;
            m_device.Disabled = chkDisabled.Checked;
            m_device.PostBoutActions = chkBoutActions.Checked;
            m_device.NameMaxLen = (int) udNameLen.Value;
            m_device.Tags = tags;
            m_device.SmartNext = chkSmartNext.Checked;
            // Unchecked stores an empty string, which the constructor later reads as live scores
            // being off.
            if (chkLiveScores.Checked)
            {
                m_device.LiveStripNumber = liveStrip;
            }
            else
            {
                m_device.LiveStripNumber = "";
            }

            // A new device joins the shared list only after validation, so a cancelled or rejected
            // new entry is never added.
            if (m_bNew)
            {
                m_allDevices.AddDevice(m_device);
            }

            m_device.Address = ip;
            m_device.Port = port;
            // Both OnChangedAddress and SetEventAndUsage below use the Mask path.
            m_device.MaskPath = maskPath;
            m_device.CyranoVersion = (CyranoVersion)cbCyranoVer.SelectedIndex;
            // This is called after address, port, protocol and Mask path are all assigned, so it sees
            // the new values.
            m_device.OnChangedAddress();

            // At most one of pool, deBout and poolBout is non-null, depending on the selected
            // item's type; the string entry makes all three null.
            Event theEvent = cbEvents.SelectedItem as Event;
            Pool pool = cbBoutGroup.SelectedItem as Pool;
            ElimBout deBout = cbBoutGroup.SelectedItem as ElimBout;
            PoolBout poolBout = cbBoutGroup.SelectedItem as PoolBout;

            // With no event or no bout item selected, the device's event and usage are cleared.
            if (theEvent == null || cbBoutGroup.SelectedItem == null)
            {
                m_device.SetEventAndUsage(null, null, null, null);
            }
            else
            {
                m_device.SetEventAndUsage(theEvent, pool, deBout, poolBout);
            }

            Cursor.Current = Cursors.Default;
            // Setting DialogResult closes the modal form, and the caller then reads the result
            // through Device.
            DialogResult = DialogResult.OK;
        }
    }
}
