using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValneTix.Api.v1;

using DorsaRen.Properties;

namespace DorsaRen
{
    /// <summary>
    /// Assigns an event to many strips at once, or clears their use. Each checked strip gets the
    /// pool of the event's current round that is on its strip, or all elimination bouts on its
    /// strip. The dialog closes with OK when any device was changed, so the caller refreshes its
    /// grid, and with Cancel otherwise.
    /// </summary>
    internal partial class BulkOpsForm : Form, ILocalizable
    {
        private readonly long m_tournID;
        private bool m_bChanged;

        /// <summary>
        /// Rows follow the order of the devices list. The list itself is not changed, only the
        /// devices in it.
        /// </summary>
        public BulkOpsForm(List<ScoringDevice> devices, long tournID)
        {
            InitializeComponent();
            FontFixer.FixFonts(this);

            m_tournID = tournID;
            foreach (ScoringDevice dev in devices)
            {
                ListViewItem lvi = new ListViewItem();
                // The button handlers cast Tag back to ScoringDevice.
                lvi.Tag = dev;
                // The first column shows only the checkbox; strip and use go in sub-items.
                lvi.SubItems.Add(dev.StripNumber);
                lvi.SubItems.Add(UseText(dev));
                lvDevices.Items.Add(lvi);
            }
        }

        private static string UseText(ScoringDevice dev)
        {
            return dev.EventID != 0 ? dev.EventName + " / " + dev.UseDescription : Strings.BulkOpsForm_Unassigned;
        }

        /// <summary>
        /// Shows the current use of every row's device again after a change.
        /// </summary>
        private void RefreshUse()
        {
            lvDevices.BeginUpdate();
            foreach (ListViewItem lvi in lvDevices.Items)
            {
                lvi.SubItems[2].Text = UseText((ScoringDevice)lvi.Tag);
            }
            lvDevices.EndUpdate();
        }

        /// <summary>
        /// Shows the warning and returns false when no strip is checked.
        /// </summary>
        private bool CheckSelection()
        {
            if (lvDevices.CheckedItems.Count == 0)
            {
                MessageBox.Show(this, Strings.BulkOpsForm_NoneSelected, Strings.BulkOpsForm_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        private List<ScoringDevice> CheckedDevices()
        {
            return lvDevices.CheckedItems.Cast<ListViewItem>().Select(lvi => (ScoringDevice)lvi.Tag).ToList();
        }

        private void butSelectAll_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem lvi in lvDevices.Items)
            {
                lvi.Checked = true;
            }
        }

        private void butSelectNone_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem lvi in lvDevices.Items)
            {
                lvi.Checked = false;
            }
        }

        private void butAssign_Click(object sender, EventArgs e)
        {
            if (!CheckSelection()) return;

            Event ev;
            List<Pool> pools;
            bool useElimBouts;
            using (SelectEventAndUseForm dlg = new SelectEventAndUseForm(m_tournID))
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                ev = dlg.SelectedEvent;
                pools = dlg.Pools?.ToList();
                useElimBouts = dlg.UseElimBouts;
            }
            // The blank event, or a team event in a pool round, assigns nothing.
            if (ev == null) return;

            Cursor.Current = Cursors.WaitCursor;
            List<ScoringDevice> devices = CheckedDevices();
            if (pools != null)
            {
                // Each strip gets the pool that is on it (strip names compared trimmed and
                // ignoring case); a strip with no pool is left as it was. Where a strip has
                // several pools, an unfinished one comes first.
                foreach (ScoringDevice dev in devices)
                {
                    string strip = (dev.StripNumber ?? "").Trim();
                    if (strip.Length == 0) continue;
                    Pool pool = pools
                        .Where(p => string.Compare((p.StripNum ?? "").Trim(), strip, StringComparison.OrdinalIgnoreCase) == 0)
                        .OrderBy(p => p.IsCompleted)
                        .FirstOrDefault();
                    if (pool != null)
                    {
                        dev.SetEventAndUsage(ev, pool, null, null);
                        m_bChanged = true;
                    }
                }
            }
            else if (useElimBouts)
            {
                // No pool, DE bout or team bout: all elimination bouts on the device's strip.
                foreach (ScoringDevice dev in devices)
                {
                    dev.SetEventAndUsage(ev, null, null, null);
                    m_bChanged = true;
                }
            }
            RefreshUse();
            Cursor.Current = Cursors.Default;
        }

        private void butClearUse_Click(object sender, EventArgs e)
        {
            if (!CheckSelection()) return;
            foreach (ScoringDevice dev in CheckedDevices())
            {
                dev.SetEventAndUsage(null, null, null, null);
                m_bChanged = true;
            }
            RefreshUse();
        }

        private void butClose_Click(object sender, EventArgs e)
        {
            DialogResult = m_bChanged ? DialogResult.OK : DialogResult.Cancel;
        }
    }
}
