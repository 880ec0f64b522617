/*
 * Builds a window for inspecting network adapters and the wireless networks they can see. On load
 * the combo box is filled with adapter descriptions; picking one re-finds the matching
 * NetworkInterface by that description, then shows interface statistics from IpHelper and a BSSID
 * scan from DeviceIO. The scan result is kept in m_ListSSID, which _ShowSSID overwrites and which
 * the SSID selection handler and _ShowSSIDInfo read back, matching list rows to scan entries by
 * decoded SSID text. Clicking an SSID column header drives sorting through the
 * ListViewItemComparer installed at load, toggling order and the header arrow image.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Net.NetworkInformation;

namespace PribeTix
{
    /// <summary>
    /// 接続アダプタ情報フォーム
    /// </summary>
    public partial class FormAdapter : Form
    {
        /// <summary>
        /// Holds the most recent scan; NumberOfItems bounds every index into Bssid, and rows shown
        /// in listviewSSID are tied back to entries here only by SSID text, not by position.
        /// </summary>
        private DeviceIO.NDIS_802_11_BSSID_LIST m_ListSSID;             // SSIDテーブル

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormAdapter()
        {
            InitializeComponent();
            // Gives the field a value before the first scan, so the ref argument in _ShowSSID and
            // the loop bound read by the selection handler exist even if no adapter was ever
            // chosen.
            m_ListSSID = new DeviceIO.NDIS_802_11_BSSID_LIST();
        }

        #region " Private Functions "
        /// <summary>
        /// フォームロード時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormAdapter_Load(object sender, EventArgs e)
        {
            // The comparer must be installed before any header click, because the ColumnClick
            // handler casts ListViewItemSorter to ListViewItemComparer, and the Sort calls in
            // _ShowSSID use it as well.
            listviewSSID.ListViewItemSorter = new ListViewItemComparer();
            // Only the combo box is filled here; nothing is selected, so all three lists stay
            // empty until the user picks an adapter.
            _ListupAdapter();
        }

        /// <summary>
        /// コンボボックスのインデックス更新時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbAdapter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Interfaces are enumerated again on every selection and matched by Description, the
            // only value the combo stores; if the adapter has vanished, no match occurs and the
            // previous contents stay on screen.
            NetworkInterface[] targetAdapeter = NetworkInterface.GetAllNetworkInterfaces();

            foreach (var ni in targetAdapeter)
            {
                if (ni.Description == cmbAdapter.SelectedItem.ToString())
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // All three lists are cleared because the info pane describes an entry from
                    // the previous adapter's scan.
                    listviewAdapter.Items.Clear();
                    listviewSSID.Items.Clear();
                    listviewInfo.Items.Clear();
                    // The statistics lookup is keyed by the description string, while the scan
                    // below needs the interface Id instead.
                    this._ShowAdapterInfo(ni.Description);
                    this._ShowSSID(ni.Id);
                    Cursor.Current = Cursors.Default;
                    break;
                }
            }
        }

        /// <summary>
        /// SSID一覧ヘッダクリック時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listviewSSID_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // 現在設定されている並び替え用クラスのインスタンスを取得
            ListViewItemComparer cmp = (ListViewItemComparer)listviewSSID.ListViewItemSorter;
            // The column is set on the shared comparer before the order toggle so that Sort below
            // compares the clicked column.
            cmp.Column = e.Column;

            // 他のColumnHeaderの並び順をクリアする
            foreach (ColumnHeader head in listviewSSID.Columns)
            {
                // Every header loses its arrow first and only the clicked one gets it back below;
                // clearing Tag on the others makes a later click on them start from ascending
                // again.
                head.ImageIndex = -1;
                if (e.Column != head.Index)
                    head.Tag = null;
            }

            // 現在設定されているソート指定の確認
            if (listviewSSID.Columns[e.Column].Tag == null)
            {   // 指定なしの場合、昇順に設定
                cmp.Order = SortOrder.Ascending;
                listviewSSID.Columns[e.Column].Tag = 1;
                listviewSSID.Columns[e.Column].ImageIndex = 0;
            }
            else
            {   // 降順指定の場合、昇順に設定
                // Tag 1 means the column is currently ascending, so it flips to descending;
                // clicking one column three times gives ascending, descending, ascending.
                if ((int)listviewSSID.Columns[e.Column].Tag == 1)
                {
                    cmp.Order = SortOrder.Descending;
                    listviewSSID.Columns[e.Column].Tag = 0;
                    listviewSSID.Columns[e.Column].ImageIndex = 1;
                }
                else
                {
                    // Tag 0, the descending state, goes back to ascending.
                    cmp.Order = SortOrder.Ascending;
                    listviewSSID.Columns[e.Column].Tag = 1;
                    listviewSSID.Columns[e.Column].ImageIndex = 0;
                }
            }

            // ソート関係を追加
            listviewSSID.Sort();
        }

        /// <summary>
        /// SSID情報選択時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listviewSSID_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rows were written with this same Shift_JIS decoding in _ShowSSID, so the text
            // comparison below reproduces the same strings.
            Encoding en = Encoding.GetEncoding("Shift_JIS");
            string strDispSSID;
            int nCount;

            // MultiSelect is off and the trailing break stops after the first item, so at most one
            // row is handled; when the selection is cleared the loop does not run and the info
            // pane keeps its old contents.
            foreach (ListViewItem lvItem in listviewSSID.SelectedItems)
            {
                // Rows are matched by SSID text rather than row index because sorting reorders
                // rows against m_ListSSID; when several entries share an SSID, the first one in
                // m_ListSSID is shown whichever row was clicked.
                for (nCount = 0; nCount < m_ListSSID.NumberOfItems; nCount++)
                {
                    strDispSSID = en.GetString(m_ListSSID.Bssid[nCount].Ssid.Ssid, 0, m_ListSSID.Bssid[nCount].Ssid.SsidLength);
    
                    if (strDispSSID == lvItem.Text)
                    {
                        _ShowSSIDInfo(nCount);
                        break;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// 情報ボタンクリック時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdapter_Click(object sender, EventArgs e)
        {
            // With no adapter chosen there is nothing to look up, so the click does nothing.
            if (cmbAdapter.SelectedItem == null)
                return;

            NetworkInterface[] targetAdapeter = NetworkInterface.GetAllNetworkInterfaces();

            foreach (var ni in targetAdapeter)
            {
                if (ni.Description == cmbAdapter.SelectedItem.ToString())
                {
                    Cursor.Current = Cursors.WaitCursor;
                    listviewAdapter.Items.Clear();
                    // Only the statistics pane is refreshed; the SSID list and info pane keep
                    // their current scan.
                    this._ShowAdapterInfo(ni.Description);
                    Cursor.Current = Cursors.Default;
                    break;
                }
            }
        }

        /// <summary>
        /// SSID更新ボタンクリック時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSSID_Click(object sender, EventArgs e)
        {
            if (cmbAdapter.SelectedItem == null)
                return;

            NetworkInterface[] targetAdapeter = NetworkInterface.GetAllNetworkInterfaces();

            foreach(var ni in targetAdapeter)
            {
                if (ni.Description == cmbAdapter.SelectedItem.ToString())
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // The info pane is cleared along with the list because its contents came from
                    // the scan about to be replaced.
                    listviewSSID.Items.Clear();
                    listviewInfo.Items.Clear();
                    this._ShowSSID(ni.Id);
                    Cursor.Current = Cursors.Default;
                    break;
                }
            }
        }

        /// <summary>
        /// ネットワークアダプタの一覧を取得する
        /// </summary>
        private void _ListupAdapter()
        {
            // Loopback and tunnel interfaces are left out; only descriptions are added, which is
            // why every handler re-finds the interface by Description.
            NetworkInterface[] targetAdapeter = NetworkInterface.GetAllNetworkInterfaces();

            cmbAdapter.Items.Clear();

            foreach (var ni in targetAdapeter)
            {
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    cmbAdapter.Items.Add(ni.Description);
            }
        }

        /// <summary>
        /// アダプタ情報を表示する
        /// </summary>
        private void _ShowAdapterInfo(string Desc)
        {
            IpHelper.MIB_IFROW LocalAdapterInfo = new IpHelper.MIB_IFROW();
            Encoding en = Encoding.GetEncoding("Shift_JIS");
            ListViewItem lvItem;
            string strTemp;
            int nRet;

            // Zero means the row was found and filled; any other result leaves listviewAdapter
            // empty with no message.
            nRet = IpHelper.GetAdapterInfo(Desc, ref LocalAdapterInfo);
            if (nRet == 0)
            {
                lvItem = listviewAdapter.Items.Add("名称");
                lvItem.SubItems.Add(LocalAdapterInfo.wszName);
                lvItem = listviewAdapter.Items.Add("ｲﾝﾃﾞｯｸｽ番号");
                // Shows the index in decimal and as eight hex digits, for example 11 becomes "11
                // <0x0000000B>".
                lvItem.SubItems.Add(LocalAdapterInfo.dwIndex.ToString() + " <0x" + LocalAdapterInfo.dwIndex.ToString("X8") + ">");
                lvItem = listviewAdapter.Items.Add("種類");
                strTemp = LocalAdapterInfo.dwType.ToString();
                // Types without a case show only the number.
                switch (LocalAdapterInfo.dwType)
                {
                    case IpHelper.IF_TYPE_ETHERNET_CSMACD: strTemp += " <Ethernet>"; break;
                    case IpHelper.IF_TYPE_ISO88025_TOKENRING: strTemp += " <Token Ring>"; break;
                    case IpHelper.IF_TYPE_PPP: strTemp += " <PPP Network>"; break;
                    case IpHelper.IF_TYPE_SOFTWARE_LOOPBACK: strTemp += " <Software Loop-back>"; break;
                    case IpHelper.IF_TYPE_ATM: strTemp += " <ATM Network>"; break;
                    case IpHelper.IF_TYPE_IEEE80211: strTemp += " <802.11 Wireless Network>"; break;
                    case IpHelper.IF_TYPE_TUNNEL: strTemp += " <Tonnel>"; break;
                    case IpHelper.IF_TYPE_IEEE1394: strTemp += " <1394(Firewire) Netowrk>"; break;
                }
                lvItem.SubItems.Add(strTemp);
                lvItem = listviewAdapter.Items.Add("最大転送ｻｲｽﾞ");
                lvItem.SubItems.Add(LocalAdapterInfo.dwMtu.ToString());
                lvItem = listviewAdapter.Items.Add("通信速度");
                // Picks the unit by magnitude: 100,000 gives "100 Kbps", 54,000,000 gives "54
                // Mbps"; the raw value is always shown in front of the bracket.
                if ((LocalAdapterInfo.dwSpeed / 1000000) < 1)
                    strTemp = (LocalAdapterInfo.dwSpeed / 1000).ToString() + " Kbps";
                else
                    if ((LocalAdapterInfo.dwSpeed / 1000000000) < 1)
                        strTemp = (LocalAdapterInfo.dwSpeed / 1000000).ToString() + " Mbps";
                    else
                        strTemp = (LocalAdapterInfo.dwSpeed / 1000000000).ToString() + " Gbps";
                lvItem.SubItems.Add(LocalAdapterInfo.dwSpeed.ToString() + " <" + strTemp + ">");
                lvItem = listviewAdapter.Items.Add("MACｱﾄﾞﾚｽ");
                strTemp = "";
                // Only dwPhysAddrLen bytes are used, each as two hex digits followed by a space,
                // e.g. "00 1A 2B 3C 4D 5E ".
                for (int count = 0; count < LocalAdapterInfo.dwPhysAddrLen; count++)
                    strTemp += LocalAdapterInfo.bPhysAddr[count].ToString("X2") + " ";
                lvItem.SubItems.Add(strTemp);
                lvItem = listviewAdapter.Items.Add("管理状態");
                lvItem.SubItems.Add(LocalAdapterInfo.dwAdminStatus.ToString());
                lvItem = listviewAdapter.Items.Add("ｵﾍﾟﾚｰｼｮﾝ状態");
                strTemp = LocalAdapterInfo.dwOperStatus.ToString();
                // States without a case show only the number.
                switch (LocalAdapterInfo.dwOperStatus)
                {
                    case IpHelper.IF_OPER_STATUS_NON_OPERATIONAL: strTemp += " <Disabled>"; break;
                    case IpHelper.IF_OPER_STATUS_UNREACHABLE: strTemp += " <WAN adapter not connected>"; break;
                    case IpHelper.IF_OPER_STATUS_DISCONNECTED: strTemp += " <Network cable disconnected>"; break;
                    case IpHelper.IF_OPER_STATUS_CONNECTING: strTemp += " <Connecting>"; break;
                    case IpHelper.IF_OPER_STATUS_CONNECTED: strTemp += " <Connected>"; break;
                    case IpHelper.IF_OPER_STATUS_OPERATIONAL: strTemp += " <Default status>"; break;
                }
                lvItem.SubItems.Add(strTemp);
                lvItem = listviewAdapter.Items.Add("LastChange");
                lvItem.SubItems.Add(LocalAdapterInfo.dwLastChange.ToString());
                lvItem = listviewAdapter.Items.Add("受信 ﾊﾞｲﾄ数");
                // Counters go through _NumericToStr so they appear right-aligned with digit
                // grouping in the fixed-width font.
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwInOctets));
                lvItem = listviewAdapter.Items.Add("受信 ﾕﾆｷｬｽﾄﾊﾟｹｯﾄ数");
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwInUcastPkts));
                lvItem = listviewAdapter.Items.Add("受信 非ﾕﾆｷｬｽﾄﾊﾟｹｯﾄ数");
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwInNUcastPkts));
                lvItem = listviewAdapter.Items.Add("受信 廃棄数");
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwInDiscards));
                lvItem = listviewAdapter.Items.Add("受信 ｴﾗｰ数");
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwInErrors));
                lvItem = listviewAdapter.Items.Add("受信 不明なﾌﾟﾛﾄｺﾛﾙﾃﾞｰﾀ");
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwInUnknownProtos));
                lvItem = listviewAdapter.Items.Add("送信 ﾊﾞｲﾄ数");
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwOutOctets));
                lvItem = listviewAdapter.Items.Add("送信 ﾕﾆｷｬｽﾄﾊﾟｹｯﾄ数");
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwOutUcastPkts));
                lvItem = listviewAdapter.Items.Add("送信 非ﾕﾆｷｬｽﾄﾊﾟｹｯﾄ数");
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwOutNUcastPkts));
                lvItem = listviewAdapter.Items.Add("送信 破棄数");
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwOutDiscards));
                lvItem = listviewAdapter.Items.Add("送信 ｴﾗｰ数");
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwOutErrors));
                lvItem = listviewAdapter.Items.Add("送信 ｷｭｰ長");
                lvItem.SubItems.Add(_NumericToStr(LocalAdapterInfo.dwOutQLen));
                lvItem = listviewAdapter.Items.Add("説明");
                // Decodes dwDescrLen - 1 bytes, leaving out the last byte counted by dwDescrLen.
                lvItem.SubItems.Add(en.GetString(LocalAdapterInfo.bDescr, 0, LocalAdapterInfo.dwDescrLen - 1));
            }
        }

        /// <summary>
        /// SSIDに接続可能なネットワークを表示する
        /// </summary>
        /// <param name="DeviceUUID">接続アダプタのUUID</param>
        private void _ShowSSID(string DeviceUUID)
        {
            Encoding en = Encoding.GetEncoding("Shift_JIS");
            ListViewItem lvItem;
            string strTemp;
            int nRet;

            // Clearing before the scan means a failed scan leaves the list empty.
            listviewSSID.Items.Clear();

            // The scan result is written into the shared field by ref; zero means success, and
            // only then are rows added.
            nRet = DeviceIO.GetBSSID(DeviceUUID, ref m_ListSSID);
            if (nRet == 0)
            {
                for (int nCount = 0; nCount < m_ListSSID.NumberOfItems; nCount++)
                {
                    // The decoded SSID becomes the row text, which the selection handler later
                    // uses as the lookup key.
                    strTemp = en.GetString(m_ListSSID.Bssid[nCount].Ssid.Ssid, 0, m_ListSSID.Bssid[nCount].Ssid.SsidLength);
                    lvItem = listviewSSID.Items.Add(strTemp);
                    lvItem.SubItems.Add(m_ListSSID.Bssid[nCount].Rssi.ToString());
                    switch (m_ListSSID.Bssid[nCount].NetworkTypeInUse)
                    {
                        case DeviceIO.NDIS_802_11_NETWORK_TYPE.Ndis802_11FH: lvItem.SubItems.Add("FH"); break;
                        case DeviceIO.NDIS_802_11_NETWORK_TYPE.Ndis802_11DS: lvItem.SubItems.Add("DS"); break;
                        case DeviceIO.NDIS_802_11_NETWORK_TYPE.Ndis802_11OFDM5: lvItem.SubItems.Add("OFDM5"); break;
                        case DeviceIO.NDIS_802_11_NETWORK_TYPE.Ndis802_11OFDM24: lvItem.SubItems.Add("OFDM24"); break;
                    }
                    strTemp = "";
                    // MAC addresses are a fixed six bytes here, formatted like the adapter MAC.
                    for (int count = 0; count < 6; count++)
                        strTemp += m_ListSSID.Bssid[nCount].MacAddress[count].ToString("X2") + " ";
                    lvItem.SubItems.Add(strTemp);
                }
                // Re-applies the comparer's current column and order so a refresh keeps the user's
                // chosen sort.
                listviewSSID.Sort();
            }

            // The info pane is cleared because the previously shown entry may no longer exist or
            // sit at the same index.
            listviewInfo.Items.Clear();
        }

        /// <summary>
        /// 指定したSSIDの接続情報を表示する
        /// </summary>
        /// <param name="Index">見出しレコードの番号</param>
        private void _ShowSSIDInfo(int Index)
        {
            // Index must be below m_ListSSID.NumberOfItems; the selection handler only passes
            // indices from its bounded loop.
            Encoding en = Encoding.GetEncoding("Shift_JIS");
            string strTemp;

            listviewInfo.Items.Clear();
            ListViewItem lvItem = listviewInfo.Items.Add("SSID");
            strTemp = en.GetString(m_ListSSID.Bssid[Index].Ssid.Ssid, 0, m_ListSSID.Bssid[Index].Ssid.SsidLength);
            lvItem.SubItems.Add(strTemp);
            lvItem = listviewInfo.Items.Add("受信強度(dBm)");
            lvItem.SubItems.Add(m_ListSSID.Bssid[Index].Rssi.ToString());
            lvItem = listviewInfo.Items.Add("MACｱﾄﾞﾚｽ");
            strTemp = "";
            for (int count = 0; count < 6; count++)
                strTemp += m_ListSSID.Bssid[Index].MacAddress[count].ToString("X2") + " ";
            lvItem.SubItems.Add(strTemp);
            lvItem = listviewInfo.Items.Add("WEP");
            // Zero shows as disabled and any other value as enabled, with the raw value in front.
            if (m_ListSSID.Bssid[Index].Privacy == 0)
                lvItem.SubItems.Add(m_ListSSID.Bssid[Index].Privacy.ToString() + " <Disable>");
            else
                lvItem.SubItems.Add(m_ListSSID.Bssid[Index].Privacy.ToString() + " <Enable>");
            lvItem = listviewInfo.Items.Add("ﾈｯﾄﾜｰｸﾀｲﾌﾟ");
            switch (m_ListSSID.Bssid[Index].NetworkTypeInUse)
            {
                case DeviceIO.NDIS_802_11_NETWORK_TYPE.Ndis802_11FH: lvItem.SubItems.Add("FH"); break;
                case DeviceIO.NDIS_802_11_NETWORK_TYPE.Ndis802_11DS: lvItem.SubItems.Add("DS"); break;
                case DeviceIO.NDIS_802_11_NETWORK_TYPE.Ndis802_11OFDM5: lvItem.SubItems.Add("OFDM5"); break;
                case DeviceIO.NDIS_802_11_NETWORK_TYPE.Ndis802_11OFDM24: lvItem.SubItems.Add("OFDM24"); break;
            }
            lvItem = listviewInfo.Items.Add("種類");
            switch (m_ListSSID.Bssid[Index].InfrastructureMode)
            {
                case DeviceIO.NDIS_802_11_NETWORK_INFRASTRUCTURE.Ndis802_11IBSS: lvItem.SubItems.Add("IBSS"); break;
                case DeviceIO.NDIS_802_11_NETWORK_INFRASTRUCTURE.Ndis802_11Infrastructure: lvItem.SubItems.Add("ｲﾝﾌﾗｽﾄﾗｸﾁｬ"); break;
                case DeviceIO.NDIS_802_11_NETWORK_INFRASTRUCTURE.Ndis802_11AutoUnknown: lvItem.SubItems.Add("Unknown"); break;
            }
            lvItem = listviewInfo.Items.Add("ｻﾎﾟｰﾄ接続速度");
            strTemp = "";
            // Up to eight rate bytes are read, zeros skipped, joined by "/": bytes 0x82, 0x84,
            // 0x0B give "1.0/2.0/5.5 Mbps"; with all zeros only " Mbps" remains.
            for (int count = 0; count < 8; count++)
            {
                if (m_ListSSID.Bssid[Index].SupportedRates[count] != 0)
                {
                    if (strTemp != "") strTemp += "/";
                    strTemp += _SupportedRate(m_ListSSID.Bssid[Index].SupportedRates[count]);
                }
            }
            lvItem.SubItems.Add(strTemp + " Mbps");
            lvItem = listviewInfo.Items.Add("BeaconPeriod");
            lvItem.SubItems.Add(m_ListSSID.Bssid[Index].Configuration.BeaconPeriod.ToString());
            lvItem = listviewInfo.Items.Add("ATIMWindow");
            lvItem.SubItems.Add(m_ListSSID.Bssid[Index].Configuration.ATIMWindow.ToString());
            lvItem = listviewInfo.Items.Add("DSConfig");
            // DSConfig is in kHz; 2437000 is shown as "2437000 <6 Ch>".
            lvItem.SubItems.Add(m_ListSSID.Bssid[Index].Configuration.DSConfig.ToString() + " <" + _ChannelNumber(m_ListSSID.Bssid[Index].Configuration.DSConfig).ToString() + " Ch>");
            lvItem = listviewInfo.Items.Add("HopPattern");
            lvItem.SubItems.Add(m_ListSSID.Bssid[Index].Configuration.FHConfig.HopPattern.ToString());
            lvItem = listviewInfo.Items.Add("HopSet");
            lvItem.SubItems.Add(m_ListSSID.Bssid[Index].Configuration.FHConfig.HopSet.ToString());
            lvItem = listviewInfo.Items.Add("DwellTime");
            lvItem.SubItems.Add(m_ListSSID.Bssid[Index].Configuration.FHConfig.DwellTime.ToString());
        }

        /// <summary>
        /// 周波数からチャンネル数を計算する
        /// </summary>
        /// <param name="ulFrequency_kHz">アクセスポイントの周波数</param>
        /// <returns>チャンネル数[Ch]</returns>
        private int _ChannelNumber(int ulFrequency_kHz)
        {
            // Integer division converts kHz to MHz, so 2437999 kHz counts as 2437 MHz. Within 2412
            // to 2483 MHz channels step by 5 MHz, e.g. 2472 gives 13 and 2414 truncates to 1; 2484
            // is channel 14.
            int curFreq = ulFrequency_kHz / 1000;

            // [Frequency MHz] = ([Channel No]-1)*5 + 2412
            if (2412 <= curFreq && curFreq < 2484)
                return ((curFreq - 2412) / 5) + 1;
            else if (curFreq == 2484)
                return 14;

            // Any frequency outside that band, such as 5 GHz ones, gives 0.
            return 0;
        }

        /// <summary>
        /// サポート接続速度を計算する
        /// </summary>
        /// <param name="ucbRawValue">受け取ったsupported rate</param>
        /// <returns></returns>
        private string _SupportedRate(byte ucbRawValue)
        {
            // 最上位ビットをクリアすると、500 kbpsが乗数
            double tempRate = (ucbRawValue & 0x7F) * 0.5f;

            // "F1" always shows one decimal, so 2 units become "1.0".
            return tempRate.ToString("F1");
        }

        /// <summary>
        /// ３桁区切りで表示する
        /// </summary>
        /// <param name="nNum">数値</param>
        /// <returns>数値を表す文字列</returns>
        private string _NumericToStr(uint nNum)
        {
            // Pads with 20 spaces, appends the grouped number, then keeps the last 20 characters,
            // giving a right-aligned field: 1234567 becomes eleven spaces plus "1,234,567". The
            // largest uint, "4,294,967,295", is 13 characters, so no digits are cut off; the group
            // separator follows the current culture.
            string retStr = new string(' ', 20);

            retStr += nNum.ToString("#,0");
            return retStr.Substring(retStr.Length - 20);
        }
        #endregion
    }
}
