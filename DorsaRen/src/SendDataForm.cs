/*
 * Lists every scoring device except InspirationPoint ones in a checkable list and sends either a
 * clock time or fencer names to each checked device. Each list item carries its ScoringDevice in
 * Tag, and the send handlers cast it back to call SetData with that device's own CyranoVersion.
 * The part not being sent goes as null. Each send handler first warns and returns when no item is
 * checked. The select buttons only toggle check marks and send nothing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using ValneTix.Cyrano;

using DorsaRen.Properties;

namespace DorsaRen {
    ///<summary>
    ///The SendDataForm allows the user to set the clock and fencer names on all the Cyrano
    ///scoring devices in the system even if they don't have a Bout assigned.
    ///</summary>
    internal partial class SendDataForm : Form, ILocalizable {
        public SendDataForm(List<ScoringDevice> devices) {
            InitializeComponent();
            FontFixer.FixFonts(this);
            foreach(ScoringDevice sd in devices) {
                if(sd.DeviceType != DeviceType.InspirationPoint) {
                    // Only Cyrano scoring devices.
                    ListViewItem lvi = new ListViewItem();
                    lvi.Tag = sd;
                    // Subitems follow the three columns: the first holds only the checkbox, then
                    // the strip number, then the event.
                    lvi.SubItems.Add(sd.StripNumber);
                    // Disabled takes precedence over assignment, and an EventID of 0 marks a
                    // device with no event.
                    if(sd.Disabled) {
                        lvi.SubItems.Add(Strings.SendDataForm_Disabled);
                    } else if(sd.EventID == 0) {
                        lvi.SubItems.Add(Strings.ScoringDevice_Unassigned);
                    } else {
                        lvi.SubItems.Add(sd.EventName);
                    }
                    lvDevices.Items.Add(lvi);
                }
            }
        }

        private void butSelectAll_Click(object sender, EventArgs e) {
            foreach(ListViewItem lvi in lvDevices.Items) {
                lvi.Checked = true;
            }
        }

        private void butSelectNone_Click(object sender, EventArgs e) {
            foreach(ListViewItem lvi in lvDevices.Items) {
                lvi.Checked = false;
            }
        }

        private void butSetClock_Click(object sender, EventArgs e) {
            if(lvDevices.CheckedItems.Count == 0) {
                MessageBox.Show(this, Strings.SendDataForm_NoStripsSelected, Strings.BulkOpsForm_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Needs exactly one minute digit and two second digits: 5:30 passes, while 10:00 and
            // 5:3 fail.
            Regex r = new Regex(@"^[0-9]:[0-9][0-9]$");
            if(!r.IsMatch(txtClock.Text.Trim())) {
                MessageBox.Show(this, Strings.SendDataForm_InvalidTimeFormat, Strings.BulkOpsForm_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The regex check has already passed, so both parts are digit strings and Int32.Parse
            // cannot throw.
            string[] time = txtClock.Text.Trim().Split(':');
            int min = Int32.Parse(time[0]);
            int sec = Int32.Parse(time[1]);
            // The regex already caps minutes at 9, so only seconds above 59, such as 5:75, reach
            // this warning.
            if(min > 9 || sec > 59) {
                MessageBox.Show(this, Strings.SendDataForm_InvalidTime, Strings.BulkOpsForm_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            CyranoTime ct = new CyranoTime(min, sec);
            foreach(ListViewItem lvi in lvDevices.CheckedItems) {
                ScoringDevice sd = (ScoringDevice)lvi.Tag;
                // Names and countries are null, so only the clock is sent.
                sd.SetData(sd.CyranoVersion, null, null, null, null, ct);
            }
        }

        private void butSetNames_Click(object sender, EventArgs e) {
            if(lvDevices.CheckedItems.Count == 0) {
                MessageBox.Show(this, Strings.SendDataForm_NoStripsSelected, Strings.BulkOpsForm_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            foreach(ListViewItem lvi in lvDevices.CheckedItems) {
                ScoringDevice sd = (ScoringDevice)lvi.Tag;
                // Time is null, so only names and countries are sent, and an empty box goes as an
                // empty string.
                sd.SetData(sd.CyranoVersion, txtNameLeft.Text.Trim(), txtCountryLeft.Text.Trim(), txtNameRight.Text.Trim(), txtCountryRight.Text.Trim(), null);
            }
        }

        // blank out the names on the strips that are checked.
        private void butClearNames_Click(object sender, EventArgs e) {
            if(lvDevices.CheckedItems.Count == 0) {
                MessageBox.Show(this, Strings.SendDataForm_NoStripsSelected, Strings.BulkOpsForm_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            foreach(ListViewItem lvi in lvDevices.CheckedItems) {
                ScoringDevice sd = (ScoringDevice)lvi.Tag;
                // Each name and country is sent as a single space rather than null, and no time is
                // sent.
                sd.SetData(sd.CyranoVersion, " ", " ", " ", " ", null);

            }
            // Clearing the boxes keeps a later Set Names click from resending the old names.
            txtNameLeft.Text = "";
            txtCountryLeft.Text = "";
            txtNameRight.Text = "";
            txtCountryRight.Text = "";
        }

    }
}
