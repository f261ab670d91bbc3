/*
 * Dialog that edits the broadcast settings and the forwarder list. The constructor fills the port
 * box, the enable check box and the adapter list from the three static preference fields, and
 * fills the grid from ForwardMgr.Forwarders sorted by strip. Add, edit, delete, save and load act
 * on ForwardMgr at once and mirror the result in the grid, reading each row's Tag back as its
 * ForwardData. Closing the form in any way calls ForwardMgr.SerializeForwarders, while only OK
 * writes the static fields, reopens CyranoMulticastBroadcaster when needed and calls
 * Preferences.Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using ValneTix.Cyrano;
using ValneTix.Common;
using log4net;


namespace DorsaRen
{
	internal partial class BroadcastConfigForm : Form, ILocalizable
	{
		/// <summary>
		/// One entry per IPv4 address, so an adapter with two IPv4 addresses appears twice with the
		/// same AdapterID. ToString is the text the adapter combo box shows.
		/// </summary>
		private class AdapterInfo
		{
			public string AdapterID { get; set; }
			public string Name { get; set; }
			public IPAddress IPAddress { get; set; }

			public override string ToString()
			{
				return string.Format("{0} ({1})", Name, IPAddress);
			}
		}

		/// <summary>
		/// Within this form these three fields change only in butOk_Click, which also compares
		/// against them as the last applied settings.
		/// </summary>
		[FTPreference("Broadcast", "BroadcastEnabled")]
		public static bool BroadcastEnabled = false;

		/// <summary>
		/// The value -1 means no port was entered: the constructor shows it as an empty box, and
		/// butOk_Click stores -1 when the text does not parse.
		/// </summary>
		[FTPreference("Broadcast", "BroadcastPort")]
		public static int BroadcastPort = CyranoMulticastBroadcaster.kBroadcastPort;

		/// <summary>
		/// Holds a NetworkInterface.Id, which the constructor matches against each listed adapter;
		/// it is empty when no adapter was chosen.
		/// </summary>
		[FTPreference("Broadcast", "BroadcastAdapter")]
		public static string BroadcastAdapter = "";

		private static ILog s_log = LogManager.GetLogger(typeof(BroadcastConfigForm));

		/// <summary>
		/// Bound to gridForward in the constructor before any row is made; CreateRow and
		/// butEdit_Click set cells through it by GridColumnID.
		/// </summary>
		GridManager m_gridMgr;

		public BroadcastConfigForm()
		{
			InitializeComponent();
			FontFixer.FixFonts(this);

			// Initialize values from saved preferences
			txtBroadcastPort.Text = BroadcastPort == -1 ? "" : BroadcastPort.ToString();
			chkEnableBroadcast.Checked = BroadcastEnabled;
			// Setting Checked to false raises no CheckedChanged when it is already false, so the
			// panel is disabled here directly; after that, chkEnableBroadcast_CheckedChanged keeps
			// it in step.
			if (!chkEnableBroadcast.Checked)
			{
				panelBroadcast.Enabled = false;
			}

			NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
			AdapterInfo selectedAdapter = null;
			foreach (var ni in networkInterfaces)
			{
				// Only Ethernet and Wi-Fi interfaces are listed, with one item per IPv4 address,
				// so an interface with three IPv4 addresses adds three items.
				if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet || ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
				{
					foreach (var ip in ni.GetIPProperties().UnicastAddresses)
					{
						if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
						{
							AdapterInfo adapter = new AdapterInfo() { AdapterID = ni.Id, Name = ni.Name, IPAddress = ip.Address };
							cbAdapter.Items.Add(adapter);
							// When the saved adapter has several IPv4 addresses, the last one
							// listed becomes the selection.
							if (BroadcastAdapter == ni.Id)
							{
								selectedAdapter = adapter;
							}
						}
					}
				}
			}
			// If no item matched, selectedAdapter stays null and nothing is selected, so OK stores
			// an empty adapter unless the user picks one.
			cbAdapter.SelectedItem = selectedAdapter;

			m_gridMgr = new GridManager();
			m_gridMgr.InitializeGrid(gridForward);
			gridForward.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

			m_gridMgr.AddTextColumn(GridColumnID.Strip, Properties.Strings.MainForm_Strip);
			m_gridMgr.AddTextColumn(GridColumnID.IPAddress, Properties.Strings.BroadcastConfigForm_IP_Address);
			m_gridMgr.AddTextColumn(GridColumnID.Port, Properties.Strings.BroadcastConfigForm_Port);
			m_gridMgr.AddTextColumn(GridColumnID.Note, Properties.Strings.BroadcastConfigForm_Note);

			m_gridMgr.SetColumnFillWeight(GridColumnID.Strip, 2);
			m_gridMgr.SetColumnFillWeight(GridColumnID.IPAddress, 3);
			m_gridMgr.SetColumnFillWeight(GridColumnID.Port, 1);
			m_gridMgr.SetColumnFillWeight(GridColumnID.Note, 5);

			var comparer = new StripNumComparer();
			// Rows follow strip order, not ForwardMgr's list order; butLoad_Click rebuilds the
			// grid the same way, so both paths show the same order.
			foreach (ForwardData forwarder in ForwardMgr.Forwarders.OrderBy(f => f.Strip, comparer))
			{
				DataGridViewRow row = CreateRow(forwarder);
				gridForward.Rows.Add(row);
			}
		}

		/// <summary>
		/// Builds a row for fd that is not yet in the grid and fills the four columns; the caller
		/// adds it. butEdit_Click sets the same four cells itself when it updates a row in place.
		/// </summary>
		DataGridViewRow CreateRow(ForwardData fd)
		{
			DataGridViewRow row = m_gridMgr.CreateRow(fd);
			m_gridMgr.SetCellValue(row, GridColumnID.Strip, fd.Strip);
			m_gridMgr.SetCellValue(row, GridColumnID.IPAddress, fd.Address);
			m_gridMgr.SetCellValue(row, GridColumnID.Port, fd.Port);
			m_gridMgr.SetCellValue(row, GridColumnID.Note, fd.Note);
			return row;
		}

		/// <summary>
		/// Runs on OK, Cancel and every other close, so forwarder changes are kept even when the
		/// broadcast settings are cancelled.
		/// </summary>
		private void BroadcastConfigForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			ForwardMgr.SerializeForwarders();
		}

		private void chkEnableBroadcast_CheckedChanged(object sender, EventArgs e)
		{
			panelBroadcast.Enabled = chkEnableBroadcast.Checked;
		}

		private void butAdd_Click(object sender, EventArgs e)
		{
			// The editor is opened with null rather than an existing forwarder. A row is added
			// only if ForwardMgr.Add accepts form.Data, so the grid and the list stay in step.
			using (EditForwarderForm form = new EditForwarderForm(null))
			{
				if (form.ShowDialog() == DialogResult.Cancel) return;
				ForwardData fd = form.Data;
				if (ForwardMgr.Add(fd))
				{
					var row = CreateRow(fd);
					gridForward.Rows.Add(row);
				}
				else
				{
					MessageBox.Show(DorsaRen.Properties.Strings.BroadcastConfigForm_An_error_occurred_while_trying_to_initialize_the_forwarder_, DorsaRen.Properties.Strings.NewDeviceForm_Error);
				}
			}
		}

		private void butEdit_Click(object sender, EventArgs e)
		{
			if (gridForward.SelectedRows.Count == 0) return;
			DataGridViewRow row = gridForward.SelectedRows[0];
			ForwardData fd = (ForwardData)row.Tag;
			using (EditForwarderForm form = new EditForwarderForm(fd))
			{
				if (form.ShowDialog() == DialogResult.Cancel) return;
				// fd is the object that was handed to the editor. It is removed from ForwardMgr
				// and added back; && skips Add when Delete fails.
				if (ForwardMgr.Delete(fd) && ForwardMgr.Add(fd))
				{
					m_gridMgr.SetCellValue(row, GridColumnID.Strip, fd.Strip);
					m_gridMgr.SetCellValue(row, GridColumnID.IPAddress, fd.Address);
					m_gridMgr.SetCellValue(row, GridColumnID.Port, fd.Port);
					m_gridMgr.SetCellValue(row, GridColumnID.Note, fd.Note);
				}
				else
				{
					// A forwarder deleted but not added again has left the list: so does its row.
					if (!ForwardMgr.Forwarders.Contains(fd))
						gridForward.Rows.Remove(row);
					MessageBox.Show(DorsaRen.Properties.Strings.BroadcastConfigForm_An_error_occurred_while_trying_to_initialize_the_forwarder_, DorsaRen.Properties.Strings.NewDeviceForm_Error);
				}
			}
		}

		private void butDelete_Click(object sender, EventArgs e)
		{
			// With MultiSelect off, at most one row is selected; nothing happens without a
			// selection.
			if (gridForward.SelectedRows.Count == 0) return;
			DataGridViewRow row = gridForward.SelectedRows[0];
			ForwardData fd = (ForwardData)row.Tag;
			// Button2 (No) is the default, so pressing Enter keeps the forwarder.
			if (MessageBox.Show(string.Format(Properties.Strings.BroadcastConfigForm_ConfirmDeleteForwarder, fd.Strip, fd.Address), Properties.Strings.BroadcastConfigForm_ConfirmDelete, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No) return;
			if (ForwardMgr.Delete(fd))
			{
				// The index is taken before removal so that the row moving into its place gets
				// selected. For example, deleting index 3 of 5 rows selects the new index 3, and
				// deleting index 4 of 5 selects min(4, 3) = 3.
				int index = gridForward.Rows.IndexOf(row);
				gridForward.Rows.Remove(row);
				if (gridForward.Rows.Count > 0)
				{
					index = Math.Min(index, gridForward.Rows.Count - 1);
					gridForward.Rows[index].Selected = true;
				}
			}
		}

		private void butSave_Click(object sender, EventArgs e)
		{
			if (saveFileDialog.ShowDialog() != DialogResult.OK) return;
			// A null or empty return means success; any other string is shown as the error
			// message.
			string errInfo = ForwardMgr.SerializeForwardersToXml(saveFileDialog.FileName);
			if (!string.IsNullOrEmpty(errInfo))
			{
				MessageBox.Show(errInfo, Properties.Strings.BroadcastConfigForm_Error);
			}
			else
			{
				MessageBox.Show(Properties.Strings.BroadcastConfigForm_Forwarder_list_saved_, Properties.Strings.BroadcastConfigForm_Success);
			}
		}

		private void butLoad_Click(object sender, EventArgs e)
		{
			if (openFileDialog.ShowDialog() != DialogResult.OK) return;
			// On success the grid is cleared and rebuilt from ForwardMgr.Forwarders in strip
			// order; on error the grid is left as it was.
			string errInfo = ForwardMgr.LoadForwardersFromXml(openFileDialog.FileName);
			if (!string.IsNullOrEmpty(errInfo))
			{
				MessageBox.Show(errInfo, Properties.Strings.BroadcastConfigForm_Error);
			}
			else
			{
				MessageBox.Show(Properties.Strings.BroadcastConfigForm_Forwarder_list_loaded_, Properties.Strings.BroadcastConfigForm_Success);
				gridForward.Rows.Clear();
				var comparer = new StripNumComparer();
				foreach (ForwardData forwarder in ForwardMgr.Forwarders.OrderBy(f => f.Strip, comparer))
				{
					DataGridViewRow row = CreateRow(forwarder);
					gridForward.Rows.Add(row);
				}
			}
		}

		private void butOk_Click(object sender, EventArgs e)
		{
			int port;
			// Blank or non-numeric text gives -1 and is accepted. Only a parsed number outside
			// 0..65535 stops the dialog, e.g. "70000" shows the error while "abc" stores -1.
			if (!int.TryParse(txtBroadcastPort.Text.Trim(), out port)) port = -1;
			else if (port < 0 || port > 65535)
			{
				MessageBox.Show(DorsaRen.Properties.Strings.NewDeviceForm_Please_enter_a_valid_port_number_between_0_and_65535, DorsaRen.Properties.Strings.NewDeviceForm_Error);
				return;
			}

			string adapter = "";
			AdapterInfo ai = cbAdapter.SelectedItem as AdapterInfo;
			if (ai != null)
			{
				adapter = ai.AdapterID;
			}

			// The broadcaster is reopened only when enabled and it was disabled, or the port or
			// adapter differs from the saved values.
			if (chkEnableBroadcast.Checked && (!BroadcastEnabled || port != BroadcastPort || adapter != BroadcastAdapter))
			{
				try
				{
					// The saved port and adapter change only after Open succeeds. On failure they
					// keep their old values, a broadcaster that was enabled is opened on them again
					// and the dialog stays open.
					CyranoMulticastBroadcaster.Close();
					if (!CyranoMulticastBroadcaster.Open(port, adapter))
						throw new InvalidOperationException("Unable to open the broadcaster on the adapter and port");
					BroadcastPort = port;
					BroadcastAdapter = adapter;
				}
				catch (Exception ex)
				{
					s_log.Error("Error changing broadcast port", ex);
					if (BroadcastEnabled)
						CyranoMulticastBroadcaster.Open(BroadcastPort, BroadcastAdapter);
					MessageBox.Show(DorsaRen.Properties.Strings.BroadcastConfigForm_An_error_occurred_while_trying_to_change_the_broadcast_port_, DorsaRen.Properties.Strings.NewDeviceForm_Error);
					return;
				}
			}
			else if (!chkEnableBroadcast.Checked)
			{
				// Unchecking closes the broadcaster but leaves BroadcastPort and BroadcastAdapter
				// at their saved values, so a port or adapter edited while broadcasting is off is
				// not stored.
				CyranoMulticastBroadcaster.Close();
			}
			// This is set only after the broadcaster step, because the catch above reads the old
			// BroadcastEnabled to decide whether to reopen.
			BroadcastEnabled = chkEnableBroadcast.Checked;

			try
			{
				// A failed save is only logged; the dialog still closes with OK and the new values
				// remain in the static fields.
				Preferences.Save();
			}
			catch (Exception ex)
			{
				s_log.Error("Error saving preferences", ex);
			}
			DialogResult = DialogResult.OK;
		}
	}

	/// <summary>
	/// Compares two strip names as integers when both parse, and otherwise ordinally ignoring case.
	/// For example, "2", "10" and "A" sort as 2, 10, A: 2 &lt; 10 numerically, and "10" &lt; "A"
	/// because '1' sorts before 'A'.
	/// </summary>
	public class StripNumComparer : IComparer<string>
	{
		public int Compare(string x, string y)
		{
			int xi, yi;
			if (int.TryParse(x, out xi) && int.TryParse(y, out yi))
			{
				return xi - yi;
			}
			else
			{
				return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}
