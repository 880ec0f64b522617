using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PribeTix.Tests
{
    /// <summary>
    /// Fixture class; the constructor and Dispose bracket every test, so no form or router state
    /// carries over between tests.
    /// </summary>
    public class UPnPTests : IDisposable
    {
        /// <summary>
        /// Router_check_without_a_router_fails_within_seconds calls Stop on it to leave nothing
        /// answering the check.
        /// </summary>
        private readonly Router m_Router = new Router();
        private readonly FormUPnP m_Form = new FormUPnP();

        public UPnPTests()
        {
            // Showing the form raises its Load event, which fills listGateway;
            // Load_lists_the_adapters_with_a_gateway depends on that.
            m_Form.Show();
        }

        public void Dispose()
        {
            m_Form.Close();
            m_Form.Dispose();
            m_Router.Dispose();
        }

        private T Get<T>(string name) where T : Control
        {
            return Ui.Find<T>(m_Form, name);
        }

        private void Click(string button)
        {
            Get<Button>(button).PerformClick();
        }

        /// <summary>
        /// The result code and status text joined by one space, e.g. "0" and the success text give
        /// "0 正常終了"; failures are matched with StartsWith on the code plus the space.
        /// </summary>
        private string Result
        {
            get { return Get<Label>("lblResult").Text + " " + Get<Label>("lblStatus").Text; }
        }

        /// <summary>
        /// Enabled flags in this fixed button order, so the tests compare whole arrays position by
        /// position.
        /// </summary>
        private bool[] Commands
        {
            get { return new[] { "btnInfo", "btnService", "btnListNAT", "btnSetNAT", "btnDelNAT" }.Select(b => Get<Button>(b).Enabled).ToArray(); }
        }

        /// <summary>
        /// Selecting the first adapter enables btnRuterCheck (see
        /// Picking_a_gateway_adapter_fills_its_addresses), so the selection must come before the
        /// click.
        /// </summary>
        private void Check()
        {
            Get<ListBox>("listGateway").SelectedIndex = 0;
            Click("btnRuterCheck");
        }

        /// <summary>
        /// listNAT is read only after btnListNAT has refreshed it, so the returned rows show the
        /// router's current mappings.
        /// </summary>
        private string[] Nat()
        {
            Click("btnListNAT");
            return Get<ListBox>("listNAT").Items.Cast<string>().ToArray();
        }

        /// <summary>
        /// The same value goes into the external and internal port, so the rows show one port
        /// twice, e.g. " 30000 UDP 30000 ...".
        /// </summary>
        private void Add(string name, string protocol, int port)
        {
            Get<TextBox>("txtNAT").Text = name;
            Get<ComboBox>("cmbProtocol").SelectedItem = protocol;
            Get<NumericUpDown>("numExPort").Value = port;
            Get<NumericUpDown>("numInPort").Value = port;
            Click("btnSetNAT");
        }

        [Fact]
        public void Load_lists_the_adapters_with_a_gateway()
        {
            // Same filter the form should use: at least one IPv4 unicast address and at least one
            // gateway, kept in GetAllNetworkInterfaces order.
            var expected = NetworkInterface.GetAllNetworkInterfaces().Where(ni =>
                ni.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork) &&
                ni.GetIPProperties().GatewayAddresses.Count > 0).Select(ni => ni.Description).ToArray();
            // Without this guard, a host with no such adapter would compare two empty lists and
            // pass.
            Assert.NotEmpty(expected);
            Assert.Equal(expected, Get<ListBox>("listGateway").Items.Cast<string>());
            Assert.False(Get<Button>("btnRuterCheck").Enabled);
        }

        [Fact]
        public void Picking_a_gateway_adapter_fills_its_addresses()
        {
            ListBox adapters = Get<ListBox>("listGateway");
            adapters.SelectedIndex = 0;
            // Looks the adapter up again by its description; if two adapters share a description,
            // the first one is taken.
            IPInterfaceProperties ip = NetworkInterface.GetAllNetworkInterfaces()
                .First(ni => ni.Description == (string)adapters.SelectedItem).GetIPProperties();
            Assert.Equal(ip.UnicastAddresses.First(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Address.ToString(),
                         Get<Label>("lblMyIP").Text);
            Assert.Equal(ip.GatewayAddresses.Select(g => g.Address.ToString()), Get<ListBox>("listGatewayIP").Items.Cast<string>());
            Assert.True(Get<Button>("btnRuterCheck").Enabled);
            // Choosing an adapter alone doesn't enable any command button.
            Assert.Equal(new[] { false, false, false, false, false }, Commands);
        }

        [Fact]
        public void Router_check_finds_the_router_and_shows_what_it_chose()
        {
            Check();
            Assert.Equal("0 正常終了", Result);
            // Defaults set by a successful check: first format, first line ending, "POST", and a
            // 3000 receive time.
            Assert.Equal(0, Get<ComboBox>("cmbFormat").SelectedIndex);
            Assert.Equal(0, Get<ComboBox>("cmbNewLine").SelectedIndex);
            Assert.Equal("POST", Get<TextBox>("txtPost").Text);
            Assert.Equal(3000, Get<NumericUpDown>("numRecvTime").Value);
            Assert.Equal(new[] { true, true, true, true, true }, Commands);
        }

        [Fact]
        public void Router_check_without_a_router_fails_within_seconds()
        {
            m_Router.Stop();
            Stopwatch watch = Stopwatch.StartNew();
            Check();
            // The 10000 ms bound fails the test if a missing router makes the check hang.
            Assert.InRange(watch.ElapsedMilliseconds, 0, 10000);
            Assert.StartsWith(UPnP.UPNP_ERR_EXCEPTION + " ", Result);
            Assert.Equal(new[] { false, false, false, false, false }, Commands);
        }

        [Fact]
        public void Router_info_shows_the_router()
        {
            Check();
            string[] shown = null;
            // shown is filled inside the lambda and read afterwards; it stays null if the lambda
            // never runs, and shown[0] then throws.
            Ui.Dialogs(f =>
            {
                shown = new[] { "lblEndPoint", "lblLocation", "lblBase", "lblControl", "lblService", "lblExternalIP" }
                    .Select(name => f.Controls[name].Text).ToArray();
                return DialogResult.Cancel;
            }, () => Click("btnInfo"));
            // The endpoint is the address and port that Setup is given in the direct UPnP tests.
            Assert.Equal("127.0.0.1:1900", shown[0]);
            Assert.Matches("^http://127.0.0.1:[0-9]+/rootDesc.xml$", shown[1]);
            Assert.Matches("^http://127.0.0.1:[0-9]+/$", shown[2]);
            Assert.Equal("/ctl/IPConn", shown[3]);
            Assert.Equal("urn:schemas-upnp-org:service:WANIPConnection:1", shown[4]);
            Assert.Equal(Router.ExternalIP, shown[5]);
        }

        [Fact]
        public void Service_data_goes_to_the_log()
        {
            Check();
            // File.Delete doesn't throw on a missing file, and clearing the log first means the
            // Contains check only sees what btnService wrote.
            File.Delete(Logging.LogFileName);
            Click("btnService");
            Assert.Equal("0 正常終了", Result);
            Assert.Contains("InternetGatewayDevice", File.ReadAllText(Logging.LogFileName));
        }

        [Fact]
        public void NAT_add_list_and_delete()
        {
            Check();
            string me = Get<Label>("lblMyIP").Text;
            Add("Game", "UDP", 30000);
            Assert.Equal("0 正常終了", Result);
            Add("Web", "TCP", 8080);
            // Row fields: a leading space, external port, protocol, internal port, client IP,
            // enabled flag, description and a final 0; the form shows the flag as True, while the
            // direct call in Public_calls_return_the_router_values gives 1.
            Assert.Equal(new[] { " 30000 UDP 30000 " + me + " True Game 0", " 8080 TCP 8080 " + me + " True Web 0" }, Nat());
            Assert.Equal("0 正常終了", Result);

            // Index 0 is the Game row, so after the delete only the Web row should be left.
            Get<ListBox>("listNAT").SelectedIndex = 0;
            Click("btnDelNAT");
            Assert.Equal("0 正常終了", Result);
            Assert.Equal(new[] { " 8080 TCP 8080 " + me + " True Web 0" }, Nat());
        }

        [Fact]
        public void NAT_add_warns_of_an_empty_name_and_asks_about_standard_ports()
        {
            Check();
            // An empty name gives exactly one message and no mapping.
            Assert.Equal(new[] { "NATに設定する名称を設定してください。" }, Ui.Dialogs(f => DialogResult.OK, () => Add("", "UDP", 30000)));
            // Port 25 raises a prompt starting with "External Port"; answering No leaves the NAT
            // list empty, as the next line checks.
            Assert.Single(Ui.Dialogs(f => DialogResult.No, () => Add("Mail", "TCP", 25)), t => t.StartsWith("External Port"));
            Assert.Empty(Nat());
            // Answering Yes gives two dialog texts, and the mapping is then added.
            Assert.Equal(2, Ui.Dialogs(f => DialogResult.Yes, () => Add("Mail", "TCP", 25)).Count);
            Assert.Single(Nat(), row => row.StartsWith(" 25 TCP 25 "));
        }

        [Fact]
        public void NAT_delete_warns_of_an_empty_list_and_no_selection()
        {
            Check();
            // Listing first fills listNAT with the router's current (empty) state, so the delete
            // click sees an empty list.
            Nat();
            Assert.Equal(new[] { "NATが１件も登録されていません。" }, Ui.Dialogs(f => DialogResult.OK, () => Click("btnDelNAT")));
            Add("Game", "UDP", 30000);
            // After this refresh the list holds one row with nothing selected, which gives the
            // second message.
            Nat();
            Assert.Equal(new[] { "NAT設定一覧から削除する設定を選択してください。" }, Ui.Dialogs(f => DialogResult.OK, () => Click("btnDelNAT")));
            Assert.Single(Nat());
        }

        [Fact]
        public void Request_parameters_from_the_controls_are_sent()
        {
            Check();
            // The log checks below show what these choices produce: LF line ends in the header and
            // a tab before the SOAP body element.
            Get<ComboBox>("cmbFormat").SelectedIndex = 2;
            Get<ComboBox>("cmbNewLine").SelectedIndex = 1;
            Get<TextBox>("txtPost").Text = "M-POST";
            Get<NumericUpDown>("numRecvTime").Value = 2000;
            File.Delete(Logging.LogFileName);
            Add("Tab", "UDP", 40000);
            Assert.Equal("0 正常終了", Result);
            string log = File.ReadAllText(Logging.LogFileName);
            Assert.Contains("M-POST /ctl/IPConn HTTP/1.1\nHOST: ", log);
            Assert.Contains("\n\t<u:AddPortMapping xmlns:u=", log);
            // Reads the private m_UPnP field through reflection, so renaming that field breaks
            // this test at run time.
            var upnp = (UPnP)typeof(FormUPnP).GetField("m_UPnP", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Form);
            Assert.Equal(2000, upnp.ReciveTime);
        }

        [Fact]
        public void Logging_switch_show_and_clear()
        {
            string log = Logging.LogFileName;
            CheckBox logging = Get<CheckBox>("chkLogging");
            logging.Checked = false;
            Assert.False(Get<Button>("btnShowLog").Enabled);
            File.Delete(log);
            // With logging off, PutString must not create the log file.
            Logging.PutString("off");
            Assert.False(File.Exists(log));

            logging.Checked = true;
            Logging.PutString("on");
            // Each line is a timestamp down to milliseconds, e.g. "2000/01/02 03:04:05.678", a
            // space, then the text.
            Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3} on$", File.ReadAllLines(log).Last());

            // A Notepad of the test's own on PATH, which copies the file it is shown.
            string dir = Path.Combine(Path.GetTempPath(), "notepad-" + Guid.NewGuid());
            string shown = Path.Combine(dir, "shown.txt");
            Directory.CreateDirectory(dir);
            // The script copies its first argument to shown.txt, so the test can compare what
            // btnShowLog opened with the log.
            File.WriteAllText(Path.Combine(dir, "Notepad.exe"), "#!/bin/sh\ncp \"$1\" \"" + shown + "\"\n");
            Process.Start("chmod", "+x " + Path.Combine(dir, "Notepad.exe")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try
            {
                Click("btnShowLog");
                // Polls for at most 50 × 100 ms = 5 s, because the started process runs on its
                // own.
                for (int i = 0; i < 50 && !File.Exists(shown); i++)
                    Thread.Sleep(100);
                Assert.Equal(File.ReadAllText(log), File.ReadAllText(shown));
            }
            finally
            {
                // PATH is restored in finally, so later tests in the same process don't resolve
                // Notepad.exe to the deleted script.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(dir, true);
            }

            Click("btnClearLog");
            Assert.False(File.Exists(log));

            // Even after unchecking, closing the form must leave EnableLogging true.
            logging.Checked = false;
            m_Form.Close();
            Assert.True(Logging.EnableLogging);
        }

        [Fact]
        public void Commands_before_setup_are_refused()
        {
            // Without Setup, each command returns UPNP_ERR_SETUP instead of contacting a router,
            // and GetRouterInformation returns false.
            var upnp = new UPnP();
            string text;
            UPnP.UPnP_PortMapping[] mappings;
            Assert.Equal(UPnP.UPNP_ERR_SETUP, upnp.GetExternalIPAddress(out text));
            Assert.Equal(UPnP.UPNP_ERR_SETUP, upnp.GetGenericPortMappingEntry(0, out text));
            Assert.Equal(UPnP.UPNP_ERR_SETUP, upnp.GetGenericPortMappingEntrys(out mappings));
            Assert.Equal(UPnP.UPNP_ERR_SETUP, upnp.AddPortMapping("Game", "UDP", 30000, "", 30000));
            Assert.Equal(UPnP.UPNP_ERR_SETUP, upnp.DeletePortMapping("UDP", 30000));
            Assert.False(upnp.GetRouterInformation(out text));
        }

        [Fact]
        public void Public_calls_return_the_router_values()
        {
            var upnp = new UPnP();
            string text;
            Assert.True(upnp.Setup("127.0.0.1", 1900));
            Assert.Equal(UPnP.UPNP_SUCCESS, upnp.GetExternalIPAddress(out text));
            Assert.Equal(Router.ExternalIP, text);
            // The client IP and internal port differ from the defaults here, so the row read back
            // shows the values were passed through.
            Assert.Equal(UPnP.UPNP_SUCCESS, upnp.AddPortMapping("Game", "UDP", 30000, "198.51.100.5", 30001));
            Assert.Equal(UPnP.UPNP_SUCCESS, upnp.GetGenericPortMappingEntry(0, out text));
            Assert.Equal(" 30000 UDP 30001 198.51.100.5 1 Game 0", text);
        }

        [Fact]
        public void Router_faults_end_the_list_and_fill_the_message()
        {
            var upnp = new UPnP();
            string text;
            Assert.True(upnp.Setup("127.0.0.1", 1900));
            // Index 0 with no mappings gives UPNP_ERR_ROUTER with LastResultUPnP set to
            // UPNP_RES_INDEX, the result that ends a listing.
            Assert.Equal(UPnP.UPNP_ERR_ROUTER, upnp.GetGenericPortMappingEntry(0, out text));
            Assert.Equal(UPnP.UPNP_RES_INDEX, upnp.LastResultUPnP);
            Assert.Equal(UPnP.UPNP_ERR_ROUTER, upnp.DeletePortMapping("TCP", 1234));
            // The message carries the router's fault code and name in brackets and parentheses.
            Assert.Equal("ﾙｰﾀｰ処理ｴﾗｰ [714] (NoSuchEntryInArray)", upnp.LastResultMsg);
        }

        [Fact]
        public void Receive_time_is_clamped()
        {
            // The setter clamps to 0..10000: -5 becomes 0 and 20000 becomes 10000.
            var upnp = new UPnP();
            upnp.ReciveTime = -5;
            Assert.Equal(0, upnp.ReciveTime);
            upnp.ReciveTime = 20000;
            Assert.Equal(10000, upnp.ReciveTime);
        }
    }

    /// <summary>
    /// Checks that the button drops a re-entrant click but still takes a later one.
    /// </summary>
    public class DoubleClickPreventionButtonTests
    {
        [Fact]
        public void A_click_during_the_previous_one_is_dropped()
        {
            using (var form = new Form())
            {
                var button = new DoubleClickPreventionButton();
                form.Controls.Add(button);
                form.Show();
                int clicks = 0;
                button.Click += (s, e) =>
                {
                    // The first click queues a second PerformClick through BeginInvoke; it runs
                    // during DoEvents and must be dropped, leaving clicks at 1.
                    if (++clicks == 1)
                        form.BeginInvoke((Action)button.PerformClick);
                };
                button.PerformClick();
                Application.DoEvents();
                Assert.Equal(1, clicks);
                // A direct click after the queue has been drained counts, so the guard is released
                // by then.
                button.PerformClick();
                Assert.Equal(2, clicks);
            }
        }
    }
}
