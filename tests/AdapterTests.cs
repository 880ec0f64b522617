/*
 * xUnit tests that drive a shown FormAdapter through its named controls on a Linux host and
 * compare what it displays with NetworkInterface data and /sys/class/net files. xUnit builds a
 * fresh instance for each test. Its constructor writes a three-network access point list to a temp
 * file and points WLAN_AP_LIST at it before the form is shown, and Dispose closes the form and
 * deletes the file. The private helpers find controls and read list rows by their label text, and
 * private form methods are reached through Ui.Call.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace PribeTix.Tests
{
    public class AdapterTests : IDisposable
    {
        /// <summary>
        /// Fields per line: SSID, MAC, RSSI, DSConfig in kHz, privacy, network type, infrastructure
        /// mode, slash-separated rates in Mbps. The tests expect three rows, so the '#' line yields
        /// none.
        /// </summary>
        private const string AccessPoints =
            "# test list\n" +
            "HomeNetwork,00:1A:2B:3C:4D:5E,-40,2437000,1,OFDM24,Infrastructure,1/2/5.5/11\n" +
            "CafeGuest,02:11:22:33:44:55,-45,2412000,0,DS,IBSS,6/54\n" +
            "Office5G,10:20:30:40:50:60,-7,5180000,1,OFDM5,AutoUnknown,6\n";

        private readonly FormAdapter m_Form = new FormAdapter();
        /// <summary>
        /// GetTempFileName creates an empty file, which the constructor then overwrites.
        /// </summary>
        private readonly string m_List = Path.GetTempFileName();

        public AdapterTests()
        {
            File.WriteAllText(m_List, AccessPoints);
            // Set before Show so the form can find the list as soon as it loads.
            Environment.SetEnvironmentVariable("WLAN_AP_LIST", m_List);
            m_Form.Show();
        }

        public void Dispose()
        {
            m_Form.Dispose();
            File.Delete(m_List);
        }

        /// <summary>The adapter that is up and has an IPv4 address (eth0 here).</summary>
        private static NetworkInterface Connected()
        {
            // First throws if no adapter matches, which fails the calling test.
            return NetworkInterface.GetAllNetworkInterfaces().First(ni =>
                ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && ni.OperationalStatus == OperationalStatus.Up &&
                ni.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork));
        }

        private static string Sys(string name, string file)
        {
            // Relies on the interface description being its /sys/class/net directory name; Trim
            // drops the file's trailing newline.
            return File.ReadAllText("/sys/class/net/" + name + "/" + file).Trim();
        }

        private ListView List(string name)
        {
            return Ui.Find<ListView>(m_Form, name);
        }

        private string[] Column(string list, int column)
        {
            return List(list).Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
        }

        private string Value(string list, string item)
        {
            // Finds the row by its first-column label and returns the second column; a missing
            // label throws.
            return List(list).Items.Cast<ListViewItem>().First(i => i.Text == item).SubItems[1].Text;
        }

        private void Pick(string adapter)
        {
            // The tests rely on the form reacting to this selection change by filling its lists.
            Ui.Find<ComboBox>(m_Form, "cmbAdapter").SelectedItem = adapter;
        }

        [Fact]
        public void Load_lists_the_adapters_but_loopback_and_tunnels()
        {
            // Assert.Equal on sequences also checks order, so the combo must keep enumeration
            // order.
            var expected = NetworkInterface.GetAllNetworkInterfaces()
                .Where(ni => ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .Select(ni => ni.Description);
            var listed = Ui.Find<ComboBox>(m_Form, "cmbAdapter").Items.Cast<string>().ToArray();
            Assert.Equal(expected, listed);
            Assert.DoesNotContain("lo", listed);
        }

        [Fact]
        public void Picking_an_adapter_shows_its_IP_Helper_row()
        {
            string name = Connected().Description;
            Pick(name);
            uint index = uint.Parse(Sys(name, "ifindex"));
            Assert.Equal(name, Value("listviewAdapter", "名称"));
            // For ifindex 2 the expected text is "2 <0x00000002>": decimal, then 8 hex digits.
            Assert.Equal(index + " <0x" + index.ToString("X8") + ">", Value("listviewAdapter", "ｲﾝﾃﾞｯｸｽ番号"));
            Assert.Equal("6 <Ethernet>", Value("listviewAdapter", "種類"));
            Assert.Equal(Sys(name, "mtu"), Value("listviewAdapter", "最大転送ｻｲｽﾞ"));
            // "00:1a:2b:3c:4d:5e" becomes "00 1A 2B 3C 4D 5E ", so every byte is followed by one
            // space.
            Assert.Equal(Sys(name, "address").ToUpper().Replace(':', ' ') + " ", Value("listviewAdapter", "MACｱﾄﾞﾚｽ"));
            Assert.Equal("5 <Default status>", Value("listviewAdapter", "ｵﾍﾟﾚｰｼｮﾝ状態"));
            Assert.Equal(name, Value("listviewAdapter", "説明"));
        }

        [Fact]
        public void Info_and_SSID_buttons_refresh()
        {
            Pick(Connected().Description);
            // Cleared first, so the count of 22 proves the button refilled the list rather than
            // left the old rows in place.
            List("listviewAdapter").Items.Clear();
            Ui.Find<Button>(m_Form, "btnAdapter").PerformClick();
            Assert.Equal(22, List("listviewAdapter").Items.Count);

            // Rewriting the file between clicks shows that btnSSID reads the list again on each
            // click.
            File.WriteAllText(m_List, "Other,00:00:00:00:00:01,-50,2412000,0,DS,IBSS,1\n");
            Ui.Find<Button>(m_Form, "btnSSID").PerformClick();
            Assert.Equal(new[] { "Other" }, Column("listviewSSID", 0));
        }

        [Fact]
        public void Network_list_shows_the_access_points_and_none_without_a_list()
        {
            Pick(Connected().Description);
            // The file lists HomeNetwork, CafeGuest, Office5G, but the rows come out in SSID
            // order, with RSSI, type and MAC in columns 1 to 3.
            Assert.Equal(new[] { "CafeGuest", "HomeNetwork", "Office5G" }, Column("listviewSSID", 0));
            Assert.Equal(new[] { "-45", "-40", "-7" }, Column("listviewSSID", 1));
            Assert.Equal(new[] { "DS", "OFDM24", "OFDM5" }, Column("listviewSSID", 2));
            Assert.Equal("00 1A 2B 3C 4D 5E ", Column("listviewSSID", 3)[1]);

            // With the variable unset the list is emptied rather than raising an error.
            Environment.SetEnvironmentVariable("WLAN_AP_LIST", null);
            Ui.Find<Button>(m_Form, "btnSSID").PerformClick();
            Assert.Empty(List("listviewSSID").Items);
        }

        [Fact]
        public void Column_clicks_sort_by_the_clicked_column()
        {
            Pick(Connected().Description);
            ListView list = List("listviewSSID");
            // Invokes the protected OnColumnClick, which raises ColumnClick as a header click
            // would.
            Action<int> click = column => Ui.Call(list, "OnColumnClick", new ColumnClickEventArgs(column));

            // Numbers compare as numbers: -45 < -40 < -7, which text order would not give.
            click(1);
            Assert.Equal(new[] { "-45", "-40", "-7" }, Column("listviewSSID", 1));
            // The sorted column gets image 0 and every other column gets -1.
            Assert.Equal(new[] { -1, 0, -1, -1 }, list.Columns.Cast<ColumnHeader>().Select(c => c.ImageIndex));
            click(1);
            Assert.Equal(new[] { "-7", "-40", "-45" }, Column("listviewSSID", 1));
            // A second click on the same column flips to Descending and image 1.
            Assert.Equal(1, list.Columns[1].ImageIndex);
            click(3);
            // MAC texts do not parse as numbers, so they sort as strings: "00 1A" < "02 11" < "10
            // 20". The image moves to column 3, and column 1 goes back to -1.
            Assert.Equal(new[] { "HomeNetwork", "CafeGuest", "Office5G" }, Column("listviewSSID", 0));
            Assert.Equal(new[] { -1, -1, -1, 0 }, list.Columns.Cast<ColumnHeader>().Select(c => c.ImageIndex));
        }

        [Fact]
        public void Picking_a_network_shows_its_details()
        {
            Pick(Connected().Description);
            // Selecting a row is enough to fill listviewInfo.
            List("listviewSSID").Items.Cast<ListViewItem>().First(i => i.Text == "HomeNetwork").Selected = true;
            Assert.Equal("HomeNetwork", Value("listviewInfo", "SSID"));
            Assert.Equal("-40", Value("listviewInfo", "受信強度(dBm)"));
            Assert.Equal("00 1A 2B 3C 4D 5E ", Value("listviewInfo", "MACｱﾄﾞﾚｽ"));
            Assert.Equal("1 <Enable>", Value("listviewInfo", "WEP"));
            Assert.Equal("OFDM24", Value("listviewInfo", "ﾈｯﾄﾜｰｸﾀｲﾌﾟ"));
            Assert.Equal("ｲﾝﾌﾗｽﾄﾗｸﾁｬ", Value("listviewInfo", "種類"));
            // Each rate is shown with one decimal place, and " Mbps" follows the last one.
            Assert.Equal("1.0/2.0/5.5/11.0 Mbps", Value("listviewInfo", "ｻﾎﾟｰﾄ接続速度"));
            // 2437000 kHz is expected to map to channel 6.
            Assert.Equal("2437000 <6 Ch>", Value("listviewInfo", "DSConfig"));
            // The list supplies no hop values, so DwellTime shows 0.
            Assert.Equal("0", Value("listviewInfo", "DwellTime"));
        }

        /// <summary>
        /// Expected values step 5000 kHz per channel from 2412000 (1) to 2472000 (13); 2484000 is
        /// 14, and anything below 2412000 or in the 5 GHz band is 0.
        /// </summary>
        [Theory]
        [InlineData(2412000, 1)]
        [InlineData(2472000, 13)]
        [InlineData(2484000, 14)]
        [InlineData(2411999, 0)]
        [InlineData(5180000, 0)]
        public void Channel_from_DSConfig(int kHz, int channel)
        {
            Assert.Equal(channel, Ui.Call(m_Form, "_ChannelNumber", kHz));
        }

        [Fact]
        public void Rates_drop_the_basic_rate_bit()
        {
            // 0x8B without its top bit is 0x0B, which is 11, and half of that is 5.5; 108 halved
            // is 54, printed as "54.0".
            Assert.Equal("5.5", Ui.Call(m_Form, "_SupportedRate", (byte)0x8B));
            Assert.Equal("54.0", Ui.Call(m_Form, "_SupportedRate", (byte)108));
        }

        [Fact]
        public void GetAdapterStatus_gives_address_and_speed_of_a_connected_adapter()
        {
            NetworkInterface ni = Connected();
            string status = "", speed = "";
            Assert.Equal(0, IpHelper.GetAdapterStatus(ni.Description, ref status, ref speed));
            string ipv4 = ni.GetIPProperties().UnicastAddresses.First(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Address.ToString();
            // Note the two spaces before the angle-bracketed IPv4 address.
            Assert.Equal("接続  <" + ipv4 + ">", status);
            // Speed is expected as digits, a space, then K, M or G followed by "bps".
            Assert.Matches("^[0-9]+ [KMG]bps$", speed);
        }

        [Fact]
        public void No_match_results()
        {
            var row = new IpHelper.MIB_IFROW();
            string status = "none", speed = "none";
            // An unknown name gives 1 from both methods.
            Assert.Equal(1, IpHelper.GetAdapterInfo("no-such-adapter", ref row));
            Assert.Equal(1, IpHelper.GetAdapterStatus("no-such-adapter", ref status, ref speed));
            // Loopback is found by GetAdapterInfo (0, type 24), but GetAdapterStatus returns 1 and
            // leaves status unchanged.
            Assert.Equal(1, IpHelper.GetAdapterStatus("lo", ref status, ref speed));
            Assert.Equal("none", status);
            Assert.Equal(0, IpHelper.GetAdapterInfo("lo", ref row));
            Assert.Equal(24u, row.dwType);
        }
    }
}
