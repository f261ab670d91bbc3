/*
 * Opens the program's windows and works them as a user would, reaching private controls and click
 * handlers through reflection with Field and Click. Answering runs a handler while a WinForms
 * timer answers each modal window once and records the caption and text of every message box. The
 * timer ticks inside the modal loop that the handler starts. Pick and Fill are the answer
 * functions for the event dialog and the forwarder dialog. Results are checked against the Strings
 * resources and against the state the dialogs change: AppState devices, ForwardMgr.Forwarders, the
 * BroadcastConfigForm settings and the multicast broadcaster. The last three are static, so the
 * tests that change them reset them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DorsaRen.Properties;
using ValneTix.Cyrano;
using Xunit;

namespace DorsaRen.Tests
{
    /// <summary>
    /// The windows the program opens, and the work done through its dialogs (run under xvfb-run).
    /// Handlers are called as a click calls them; the dialogs they open modally are answered by a
    /// timer on the same thread.
    /// </summary>
    public class FormTests
    {
        /// <summary>
        /// Private instance members only. A public or static member, or a misspelt name, makes
        /// GetField or GetMethod return null, and the test then fails with a
        /// NullReferenceException.
        /// </summary>
        private const BindingFlags kPrivate = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Looks the field up on the runtime type; private fields declared on a base class are not
        /// found this way.
        /// </summary>
        private static object Field(object o, string name) => o.GetType().GetField(name, kPrivate).GetValue(o);

        /// <summary>
        /// Calls the handler with the form as sender and empty event arguments, so the handler must
        /// take (object, EventArgs).
        /// </summary>
        private static void Click(Form f, string handler) => f.GetType().GetMethod(handler, kPrivate).Invoke(f, new object[] { f, EventArgs.Empty });

        /// <summary>
        /// Runs act while a timer answers every modal window it opens (answer's result, or OK; None:
        /// answer closed it itself); returns the caption and text of each message box
        /// </summary>
        private static List<string> Answering(Action act, Func<Form, DialogResult> answer = null)
        {
            // Caption: text of each message box, in the order the timer found them.
            var shown = new List<string>();
            // Forms already answered, so a dialog still listed on a later tick is neither recorded
            // nor answered again.
            var handled = new HashSet<Form>();
            // This System.Windows.Forms timer ticks on the calling thread, and only while a
            // message loop runs; the modal loop of each dialog opened by act provides that loop.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // The list is copied first because setting DialogResult closes the form and
                    // changes OpenForms. The Add in the filter both marks a form as handled and
                    // skips one seen before.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && handled.Add(f)).ToList())
                    {
                        // Only forms with this private field are taken as message boxes; other
                        // dialogs are answered but not recorded.
                        FieldInfo message = f.GetType().GetField("msgbox_text", kPrivate);   // Mono's MessageBox
                        if (message != null)
                            shown.Add(f.Text + ": " + message.GetValue(f));
                        // With no answer function, every modal window gets OK.
                        DialogResult r = answer?.Invoke(f) ?? DialogResult.OK;
                        // None means the answer function dealt with the form itself, so its
                        // DialogResult is left alone.
                        if (r != DialogResult.None)
                            f.DialogResult = r;
                    }
                };
                timer.Start();
                // act runs while the timer is alive; disposing the timer at the end of the using
                // stops the ticks before the list is returned.
                act();
            }
            return shown;
        }

        // Texts the program fills at run time (scoreboard values, lamps, the chosen use)
        private static readonly HashSet<string> s_runTimeTexts = new HashSet<string>(new[] { "lblLeftFencer", "lblRightFencer", "lblCountryLeft",
            "lblCountryRight", "lblRedLeft", "lblWhiteLeft", "lblGreenRight", "lblWhiteRight", "lblYellowCardsLeft", "lblYellowCardsRight", "lblState" }
            .Select(n => "MiniStripViewForm." + n).Concat(new[] { "SelectEventAndUseForm.lblUse" }));

        /// <summary>
        /// Every descendant of c, depth first, with each control followed by its own children.
        /// </summary>
        private static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        /// <summary>
        /// The same walk for tool strip items, going down only through the drop-downs of menu
        /// items.
        /// </summary>
        private static IEnumerable<ToolStripItem> All(ToolStripItemCollection items) =>
            items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripMenuItem m ? All(m.DropDownItems) : Enumerable.Empty<ToolStripItem>()));

        [Fact]
        public void EveryFormOpensWithTheTextsOfItsResources()
        {
            AppState state = TestEnv.Reset();
            state.CurTournID = 2;
            var dev = new ScoringDevice(state) { StripNumber = "1" };
            var devs = new List<ScoringDevice> { dev };
            // One factory per window, so each window is built, shown and disposed before the next
            // one.
            var forms = new Func<Form>[]
            {
                () => new MainForm(state), () => new EditDeviceForm(null, state), () => new EditDeviceForm(dev, state), () => new SelectServerForm(),
                () => new SelectTournamentForm(ServiceClient.GetTournaments()), () => new SendDataForm(devs), () => new BulkOpsForm(devs, 2),
                () => new EditForwarderForm(null), () => new BroadcastConfigForm(), () => new LiveScoresConfigForm(),
                () => new SelectEventAndUseForm(2), () => new InsertReserveForm(), () => new MiniStripViewForm(dev), () => new DpiTestForm(),
            };
            var blank = new List<string>();
            foreach (Func<Form> create in forms)
            {
                using (Form f = create())
                {
                    // Showing the form raises its Load event and creates its controls, so texts
                    // set at that point are in place; the form is then hidden at once.
                    f.Show();
                    f.Hide();
                    if (string.IsNullOrWhiteSpace(f.Text))
                        blank.Add(f.Name);
                    // Labels, buttons (check boxes included, as ButtonBase) and group boxes with
                    // blank text are listed, unless their text is set at run time.
                    blank.AddRange(All(f).Where(c => (c is Label || c is ButtonBase || c is GroupBox) && string.IsNullOrWhiteSpace(c.Text))
                        .Select(c => f.Name + "." + c.Name).Where(n => !s_runTimeTexts.Contains(n)));
                    // Menu items are reached through every ToolStrip on the form, and menus are
                    // among them because MenuStrip derives from ToolStrip.
                    blank.AddRange(All(f).OfType<ToolStrip>().SelectMany(ts => All(ts.Items)).OfType<ToolStripMenuItem>()
                        .Where(i => string.IsNullOrWhiteSpace(i.Text)).Select(i => f.Name + "." + i.Name));
                    // The main form's private image list must hold every one of these keys;
                    // looking up a missing key returns null.
                    if (f is MainForm)
                        blank.AddRange(new[] { "Exclamation.png", "Warning.png", "Delete.png", "eye.png", "Pencil.png", "Swap.png" }
                            .Where(k => ((ImageList)Field(f, "imageList")).Images[k] == null));
                }
            }
            Assert.Empty(blank);

            PropertyInfo[] strings = typeof(Strings).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)).ToArray();
            // The count guard stops the check below from passing on an empty list if no resource
            // properties were found.
            Assert.True(strings.Length >= 120);
            Assert.Empty(strings.Where(p => string.IsNullOrWhiteSpace((string)p.GetValue(null))).Select(p => p.Name));
        }

        [Fact]
        public void DeviceDialogRefusesEachBadInputThenAddsAnInspirationPointDeviceWithItsMaskPath()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            state.CurTournID = 2;
            state.Devices.AddDevice(new ScoringDevice(state) { StripNumber = "9", Address = IPAddress.Parse("127.0.0.9") });
            // The directory is not created yet, so the first set of otherwise valid inputs fails
            // on the Mask path.
            string dir = Path.Combine(Path.GetTempPath(), "DorsaRenMask-" + Guid.NewGuid().ToString("N"));
            using (var dlg = new EditDeviceForm(null, state))
            {
                dlg.Show();
                var cbEvents = (ComboBox)Field(dlg, "cbEvents");
                // The type of the event items is read by reflection, and the item whose long ID is
                // 201 is selected.
                cbEvents.SelectedItem = cbEvents.Items.Cast<object>().Single(e => e.GetType().GetProperty("ID")?.GetValue(e) is long id && id == 201);
                ((ComboBox)Field(dlg, "cbDevType")).SelectedItem = DeviceType.InspirationPoint;
                // strip, live strip (null: unticked), address, port, Mask path: the message each gets
                List<string> FillAndPressOk(string strip, string live, string address, string port, string maskPath)
                {
                    ((TextBox)Field(dlg, "txtStrip")).Text = strip;
                    ((CheckBox)Field(dlg, "chkLiveScores")).Checked = live != null;
                    ((TextBox)Field(dlg, "txtLiveStrip")).Text = live ?? "";
                    ((TextBox)Field(dlg, "txtAddress")).Text = address;
                    ((TextBox)Field(dlg, "txtPort")).Text = port;
                    ((TextBox)Field(dlg, "txtMaskPath")).Text = maskPath;
                    // Each press returns the message boxes it produced, so a case stopped by an
                    // earlier check would show a different text.
                    return Answering(() => Click(dlg, "butOk_Click"));
                }
                // Matches the caption: text form that Answering records for an error box.
                string Refused(string text) => Strings.NewDeviceForm_Error + ": " + text;

                // Each case differs from the accepted inputs in one value: a blank strip, a comma,
                // a ticked live box with no live strip, 17 characters, a strip in use, a malformed
                // address, an address in use, a port above 65535, a blank path, and a path that
                // does not exist.
                Assert.Equal(new[] { Refused(Strings.NewDeviceForm_Please_enter_a_strip_number_of_16_characters_or_less_) }, FillAndPressOk(" ", null, "127.0.0.5", "50100", dir));
                Assert.Equal(new[] { Refused(Strings.EditDeviceForm_NoCommas) }, FillAndPressOk("1,2", null, "127.0.0.5", "50100", dir));
                Assert.Equal(new[] { Refused(Strings.EditDeviceForm_NeedLiveStripNum) }, FillAndPressOk("1", "", "127.0.0.5", "50100", dir));
                Assert.Equal(new[] { Refused(Strings.NewDeviceForm_Strip_numbers_must_be_16_characters_or_less_) }, FillAndPressOk(new string('1', 17), null, "127.0.0.5", "50100", dir));
                Assert.Equal(new[] { Refused(Strings.NewDeviceForm_A_device_already_exists_with_the_specified_strip_number_) }, FillAndPressOk("9", null, "127.0.0.5", "50100", dir));
                Assert.Equal(new[] { Refused(Strings.NewDeviceForm_Please_enter_a_valid_IP_address_in_the_form_of_xxx_xxx_xxx_xxx) }, FillAndPressOk("1", null, "127.0.0.x", "50100", dir));
                Assert.Equal(new[] { Refused(Strings.EditDeviceForm_A_device_already_exists_with_the_specified_IP_Address_) }, FillAndPressOk("1", null, "127.0.0.9", "50100", dir));
                Assert.Equal(new[] { Refused(Strings.NewDeviceForm_Please_enter_a_valid_port_number_between_0_and_65535) }, FillAndPressOk("1", null, "127.0.0.5", "70000", dir));
                Assert.Equal(new[] { Refused(Strings.EditDeviceForm_Please_enter_the_path_to_the_Mask_directory_on_the_strip_PC_) }, FillAndPressOk("1", null, "127.0.0.5", "50100", " "));
                Assert.Equal(new[] { Refused(Strings.EditDeviceForm_Unable_to_access_the_MASK_path_) }, FillAndPressOk("1", null, "127.0.0.5", "50100", dir));
                // After all the refusals the dialog is still open with no result, and only the
                // device added beforehand is registered.
                Assert.Equal(DialogResult.None, dlg.DialogResult);
                Assert.Single(state.Devices);

                Directory.CreateDirectory(dir);
                // Once the directory and its aparat.ini exist, the Mask path is accepted and the
                // same inputs pass.
                File.WriteAllText(Path.Combine(dir, "aparat.ini"), "[Stan]\nFightStatus=Ready\n");
                Assert.Empty(FillAndPressOk("1", null, "127.0.0.5", "50100", dir));
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }
            ScoringDevice dev = state.Devices.Single(d => d.StripNumber == "1");
            Assert.Equal(dir, dev.MaskPath);
            Assert.True(File.Exists(Path.Combine(dir, "aparat.ini.poule.ini")));   // the chosen pool, written to the Mask
            System.Threading.Thread.Sleep(300);
            // Rewriting the status file to a fight with a score must reach the device, whose
            // status turns to Fencing within the wait.
            TestEnv.WriteInPlace(Path.Combine(dir, "aparat.ini"), "[Stan]\nFightStatus=Fight\nLScore=1\nRScore=0\n");
            Assert.True(TestEnv.WaitFor(() => dev.StatusMessage == Strings.ScoringDevice_Fencing));   // watched since OK
            // Reopening the dialog on the saved device shows its Mask path.
            using (var edit = new EditDeviceForm(dev, state))
                Assert.Equal(dir, ((TextBox)Field(edit, "txtMaskPath")).Text);
            // The device is shut down before the directory it reads is deleted.
            dev.Shutdown();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The event chosen in the event dialog, then OK
        /// </summary>
        private static DialogResult Pick(Form f, long eventID)
        {
            // Any other modal window, such as an error box, gets OK and is left to the caller's
            // asserts.
            if (!(f is SelectEventAndUseForm dlg))
                return DialogResult.OK;   // an unexpected message box: the asserts tell
            var cb = (ComboBox)Field(dlg, "cbEvents");
            // Steps the selection through the list until the dialog reports the wanted event. If
            // no item matches, the loop stops at the last item and OK is still returned.
            for (int i = 0; i < cb.Items.Count && dlg.SelectedEvent?.ID != eventID; i++)
                cb.SelectedIndex = i;
            return DialogResult.OK;
        }

        [Fact]
        public void BulkOperationsAssignPoolsOrStripBoutsToTheCheckedStripsAndClearThem()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            state.CurTournID = 2;
            // Strips 1 and 3 are the only devices the bulk form lists.
            using (var one = new Machine(state, "1"))
            using (var three = new Machine(state, "3"))
            using (var bulk = new BulkOpsForm(new List<ScoringDevice> { one.Device, three.Device }, state.CurTournID))
            {
                bulk.Show();
                // Assigning with no strip checked raises one error box and changes nothing.
                Assert.Equal(new[] { Strings.BulkOpsForm_Error + ": " + Strings.BulkOpsForm_NoneSelected }, Answering(() => Click(bulk, "butAssign_Click")));
                // Closing before any change gives Cancel; the close at the end, after work has
                // been done, gives OK.
                Click(bulk, "butClose_Click");
                Assert.Equal(DialogResult.Cancel, bulk.DialogResult);

                Click(bulk, "butSelectAll_Click");
                // Event 201 assigns its pool to strip 1 only; strip 3 has no pool and keeps event
                // 0.
                Answering(() => Click(bulk, "butAssign_Click"), f => Pick(f, 201));
                Assert.Equal(new long[] { 201, 301 }, new[] { one.Device.EventID, one.Device.CurBout.PoolID });
                Assert.Equal(string.Format(Strings.ScoringDevice_PoolNum, 1), one.Device.UseDescription);
                Assert.Equal(0, three.Device.EventID);   // no pool on strip 3

                // Event 203 puts both strips on all the bouts of their own strip.
                Answering(() => Click(bulk, "butAssign_Click"), f => Pick(f, 203));
                Assert.All(new[] { one.Device, three.Device }, d => Assert.True(d.EventID == 203 && d.AllBoutsOnStrip));
                Machine.AssertDisp(three.Next(), 1036, 1033);   // bout 5033, the one on strip 3
                Assert.Equal(3, three.Bout.SequenceNum);

                // Clearing shows no message box and leaves both strips unassigned.
                Assert.Empty(Answering(() => Click(bulk, "butClearUse_Click")));
                Assert.All(new[] { one.Device, three.Device }, d => Assert.Equal(Strings.ScoringDevice_Unassigned, d.UseDescription));
                Assert.Equal(0, three.Device.EventID);
                Click(bulk, "butClose_Click");
                Assert.Equal(DialogResult.OK, bulk.DialogResult);
            }
        }

        /// <summary>
        /// Fills the forwarder dialog (strip, address, port, note) and presses its OK
        /// </summary>
        private static DialogResult Fill(Form f, params string[] texts)
        {
            // Other windows, such as an error box raised by the forwarder dialog, are answered
            // with OK.
            if (!(f is EditForwarderForm))
                return DialogResult.OK;
            string[] boxes = { "txtStrip", "txtAddress", "txtPort", "txtNote" };
            // Only as many boxes as there are texts are filled, so a call with three texts leaves
            // the note unchanged.
            for (int i = 0; i < texts.Length; i++)
                ((TextBox)Field(f, boxes[i])).Text = texts[i];
            // The OK handler checks the inputs and closes the form on its own, so None tells
            // Answering not to set DialogResult.
            Click(f, "butOk_Click");
            return DialogResult.None;
        }

        [Fact]
        public void ForwardersAreAddedEditedSavedLoadedAndDeletedAndForwardTheirStrip()
        {
            AppState state = TestEnv.Reset();
            // Port 0 lets the system pick a free loopback port, which is read back from the bound
            // endpoint. The timeout makes Receive throw instead of waiting for ever.
            var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) { Client = { ReceiveTimeout = 3000 } };
            int port = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
            string file = Path.GetTempFileName();
            try
            {
                using (var dlg = new BroadcastConfigForm())
                {
                    dlg.Show();
                    var grid = (DataGridView)Field(dlg, "gridForward");
                    // Adding strip 2 at an unused address creates one forwarder, and its grid row
                    // holds that same object in Tag.
                    Assert.Empty(Answering(() => Click(dlg, "butAdd_Click"), f => Fill(f, "2", "127.0.0.9", "50100", "first")));
                    ForwardData fd = Assert.Single(ForwardMgr.Forwarders);
                    Assert.Same(fd, grid.Rows.Cast<DataGridViewRow>().Single().Tag);

                    grid.Rows[0].Selected = true;
                    // Editing the selected row trims the strip, points the forwarder at the
                    // listener and gives a note with a semicolon. The note is stored with a space
                    // instead, and all of this lands on the same object.
                    Assert.Empty(Answering(() => Click(dlg, "butEdit_Click"), f => Fill(f, " 1 ", "127.0.0.1", port.ToString(), "pool;A")));
                    Assert.Same(fd, Assert.Single(ForwardMgr.Forwarders));
                    Assert.Equal(new object[] { "1", IPAddress.Loopback, port, "pool A" }, new object[] { fd.Strip, fd.Address, fd.Port, fd.Note });
                }

                // Both calls return null on success; loading replaces the list with new objects
                // that hold the same values.
                Assert.Null(ForwardMgr.SerializeForwardersToXml(file));
                ForwardData before = ForwardMgr.Forwarders.Single();
                Assert.Null(ForwardMgr.LoadForwardersFromXml(file));
                ForwardData loaded = Assert.Single(ForwardMgr.Forwarders);
                Assert.NotSame(before, loaded);
                Assert.Equal(new object[] { "1", IPAddress.Loopback, port, "pool A" }, new object[] { loaded.Strip, loaded.Address, loaded.Port, loaded.Note });

                using (var m = new Machine(state, "1"))
                {
                    // An INFO from strip 1 at 2–1 must reach the listener as ASCII Cyrano text
                    // through the forwarder for strip 1.
                    m.Info(CyranoMachineState.Halted, 2, 1);
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    CyranoMessage forwarded = CyranoMessage.Parse(Encoding.ASCII.GetString(listener.Receive(ref from)), "").Single();
                    Assert.Equal(new object[] { CyranoCommand.Info, "1", 2 }, new object[] { forwarded.Command, forwarded.StripNum, forwarded.LeftFencer.Score });
                }

                using (var dlg = new BroadcastConfigForm())
                {
                    dlg.Show();
                    var grid = (DataGridView)Field(dlg, "gridForward");
                    grid.Rows[0].Selected = true;
                    // Deleting asks for confirmation, the only message box, which is answered with
                    // Yes.
                    Assert.Single(Answering(() => Click(dlg, "butDelete_Click"), f => DialogResult.Yes));
                    Assert.Empty(ForwardMgr.Forwarders);
                    Assert.Equal(0, grid.Rows.Count);
                }
            }
            finally
            {
                // The forwarder list is static, so it is emptied here whatever the outcome.
                ForwardMgr.CloseAll();
                listener.Close();
                File.Delete(file);
            }
        }

        [Fact]
        public void ForwarderDialogRefusesABadAddressOrPortAndChangesNothing()
        {
            // The forwarder passed in. After all the cases its strip, address and port must still
            // be the original ones.
            var fd = new ForwardData("1", "127.0.0.1", "50100", "n");
            var cases = new[]
            {
                new[] { "192.168.1.300", "50100", Strings.NewDeviceForm_Please_enter_a_valid_IP_address_in_the_form_of_xxx_xxx_xxx_xxx },
                new[] { "127.0.0.1", "65536", Strings.NewDeviceForm_Please_enter_a_valid_port_number_between_0_and_65535 },
                new[] { "127.0.0.1", "x", Strings.NewDeviceForm_Please_enter_a_valid_port_number_between_0_and_65535 },
            };
            foreach (string[] c in cases)
            {
                // The dialog is shown with Show, not ShowDialog, so it is not modal and the timer
                // answers only the error box it raises; Fill is called directly to fill the dialog
                // and press OK.
                using (var f = new EditForwarderForm(fd))
                {
                    f.Show();
                    Assert.Equal(new[] { Strings.NewDeviceForm_Error + ": " + c[2] }, Answering(() => Fill(f, "2", c[0], c[1])));
                    // A refused OK leaves the dialog with no result and its Data null.
                    Assert.Equal(DialogResult.None, f.DialogResult);
                    Assert.Null(f.Data);
                }
            }
            Assert.Equal(new object[] { "1", IPAddress.Loopback, 50100 }, new object[] { fd.Strip, fd.Address, fd.Port });
        }

        /// <summary>
        /// Broadcasts a message for the strip and returns it as received from the group on veth0, or
        /// null when nothing came
        /// </summary>
        private static CyranoMessage Broadcast(UdpClient group, string strip)
        {
            // Only the strip text varies between calls, so the caller can tell which send arrived.
            CyranoMulticastBroadcaster.Send(new CyranoMessage(CyranoVersion.Cyrano10, CyranoCommand.Info, strip, "F", 1));
            try
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                // The group socket's ReceiveTimeout turns silence into a SocketException, which is
                // returned as null.
                return CyranoMessage.Parse(Encoding.ASCII.GetString(group.Receive(ref from)), "").Single();
            }
            catch (SocketException)
            {
                return null;
            }
        }

        [Fact]
        public void BroadcastIsOpenedWhenEnabledAgainAndKeptWhenANewPortFails()
        {
            // tests/netns.sh gives the tests a veth0 of their own, where the library's multicast stays
            NetworkInterface veth = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.Name == "veth0");
            Assert.True(veth != null, "no veth0: run the tests through tests/netns.sh");
            // The adapter's IPv4 address chooses the interface on which the group is joined.
            IPAddress address = veth.GetIPProperties().UnicastAddresses.Single(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Address;
            const int port = 50191;
            var group = new UdpClient();
            // ReuseAddress has to be set before Bind to apply to it.
            group.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            group.Client.Bind(new IPEndPoint(IPAddress.Any, port));
            group.JoinMulticastGroup(CyranoMulticastBroadcaster.kBroadcastAddress, address);
            group.Client.ReceiveTimeout = 1000;
            try
            {
                // enabled again on the saved adapter and port
                BroadcastConfigForm.BroadcastEnabled = false;
                BroadcastConfigForm.BroadcastPort = port;
                BroadcastConfigForm.BroadcastAdapter = veth.Id;
                using (var dlg = new BroadcastConfigForm())
                {
                    dlg.Show();
                    ((CheckBox)Field(dlg, "chkEnableBroadcast")).Checked = true;
                    Assert.Empty(Answering(() => Click(dlg, "butOk_Click")));
                    Assert.Equal(DialogResult.OK, dlg.DialogResult);
                }
                // A message sent after OK arrives on the group.
                Assert.Equal("1", Broadcast(group, "1")?.StripNum);

                // a port that cannot be opened: the error, and the broadcaster on the saved port
                using (var dlg = new BroadcastConfigForm())
                {
                    dlg.Show();
                    ((TextBox)Field(dlg, "txtBroadcastPort")).Text = "";
                    Assert.Equal(new[] { Strings.NewDeviceForm_Error + ": " + Strings.BroadcastConfigForm_An_error_occurred_while_trying_to_change_the_broadcast_port_ },
                        Answering(() => Click(dlg, "butOk_Click")));
                    Assert.Equal(DialogResult.None, dlg.DialogResult);
                }
                Assert.Equal(port, BroadcastConfigForm.BroadcastPort);
                Assert.Equal("2", Broadcast(group, "2")?.StripNum);

                // the library opened by the MAC address of the adapter, as its documentation gives it
                CyranoMulticastBroadcaster.Close();
                // The MAC address is written as uppercase hex pairs joined by hyphens.
                string mac = string.Join("-", veth.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
                Assert.True(CyranoMulticastBroadcaster.Open(port, mac));
                Assert.Equal("3", Broadcast(group, "3")?.StripNum);
            }
            finally
            {
                // The broadcaster and its static settings are put back to closed, disabled, the
                // default port and no adapter for the tests that follow.
                CyranoMulticastBroadcaster.Close();
                BroadcastConfigForm.BroadcastEnabled = false;
                BroadcastConfigForm.BroadcastPort = CyranoMulticastBroadcaster.kBroadcastPort;
                BroadcastConfigForm.BroadcastAdapter = "";
                group.Close();
            }
        }
    }
}
