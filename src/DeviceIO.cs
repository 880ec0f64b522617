/*
 * Opens the adapter's device by its UUID, sends one NDIS statistics query for the BSSID list into
 * a fixed 64 KiB unmanaged buffer, and copies the reply into managed structures. The nested enums
 * and sequential structs mirror one reply entry, so Marshal.PtrToStructure can read the entries
 * one at a time. GetBSSID owns the handle and the buffer and releases both before returning,
 * whether the query succeeds or fails. BssidList is written only when the query succeeds.
 */
using System;
using System.Runtime.InteropServices;

namespace PribeTix
{
    /// <summary>
    /// Queries the adapter's NDIS driver for the wireless networks it has seen
    /// (OID_802_11_BSSID_LIST through IOCTL_NDIS_QUERY_GLOBAL_STATS).
    /// </summary>
    class DeviceIO
    {
        /*------------------------------------------------------------------*/
        private const uint IOCTL_NDIS_QUERY_GLOBAL_STATS = 0x00170002;
        /// <summary>
        /// Passed by address as the 4-byte input buffer of the query; it selects which statistic
        /// the driver writes into the output buffer.
        /// </summary>
        private const int OID_802_11_BSSID_LIST = 0x0D010217;
        private const uint FILE_SHARE_READ = 0x00000001;
        private const uint FILE_SHARE_WRITE = 0x00000002;
        /// <summary>
        /// CreateFile only opens an existing device object and never creates one.
        /// </summary>
        private const uint OPEN_EXISTING = 3;
        /// <summary>
        /// CreateFile reports failure with this all-ones handle rather than zero, so GetBSSID
        /// compares against it.
        /// </summary>
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        //  問い合わせ結果のバッファサイズ
        private const int BSSID_LIST_BUFFER_SIZE = 64 * 1024;
        /*------------------------------------------------------------------*/
        //  [NDIS 802.11 Struct Type]
        /*------------------------------------------------------------------*/
        public enum NDIS_802_11_NETWORK_TYPE
        {
            Ndis802_11FH = 0,
            Ndis802_11DS = 1,
            Ndis802_11OFDM5 = 2,
            Ndis802_11OFDM24 = 3
        }
        public enum NDIS_802_11_NETWORK_INFRASTRUCTURE
        {
            Ndis802_11IBSS = 0,
            Ndis802_11Infrastructure = 1,
            Ndis802_11AutoUnknown = 2
        }
        /// <summary>
        /// Sequential layout keeps the fields in declared order, so the managed struct is read in
        /// the order the reply's bytes are laid out.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NDIS_802_11_SSID
        {
            /// <summary>
            /// Ssid is always 32 bytes after marshalling, so readers should take only the first
            /// SsidLength bytes.
            /// </summary>
            public int SsidLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Ssid;
        }
        [StructLayout(LayoutKind.Sequential)]
        public struct NDIS_802_11_CONFIGURATION_FH
        {
            public uint Length;
            public uint HopPattern;
            public uint HopSet;
            public uint DwellTime;
        }
        [StructLayout(LayoutKind.Sequential)]
        public struct NDIS_802_11_CONFIGURATION
        {
            public uint Length;
            public uint BeaconPeriod;
            public uint ATIMWindow;
            /// <summary>
            /// Frequency in kHz.
            /// </summary>
            public int DSConfig;
            public NDIS_802_11_CONFIGURATION_FH FHConfig;
        }
        [StructLayout(LayoutKind.Sequential)]
        public struct NDIS_WLAN_BSSID
        {
            /// <summary>
            /// Size of this entry in the reply; entries may be longer than this structure.
            /// </summary>
            public uint Length;
            /// <summary>
            /// With the 4-byte Length, these 6 bytes and the 2 Reserved bytes place Ssid at offset
            /// 12 of each entry.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] MacAddress;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Reserved;
            public NDIS_802_11_SSID Ssid;
            public uint Privacy;
            public int Rssi;
            /// <summary>
            /// Enums default to an int underlying type, so these fields are read as 4-byte values.
            /// </summary>
            public NDIS_802_11_NETWORK_TYPE NetworkTypeInUse;
            /// <summary>
            /// Configuration and its FHConfig are inline nested structs, so the same PtrToStructure
            /// call copies them.
            /// </summary>
            public NDIS_802_11_CONFIGURATION Configuration;
            public NDIS_802_11_NETWORK_INFRASTRUCTURE InfrastructureMode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] SupportedRates;
        }
        /// <summary>
        /// Not marshalled as a whole: GetBSSID fills Bssid entry by entry.
        /// </summary>
        public struct NDIS_802_11_BSSID_LIST
        {
            public uint NumberOfItems;
            public NDIS_WLAN_BSSID[] Bssid;
        }
        /// <summary>
        /// CreateFileW takes the "\\.\" path as UTF-16, and SetLastError lets
        /// Marshal.GetLastWin32Error report why an open failed.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes,
                                        uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, ref int lpInBuffer, int nInBufferSize,
                                           IntPtr lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, IntPtr lpOverlapped);
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObject);
        /*------------------------------------------------------------------*/
        /// <summary>
        /// アダプタが検出した無線ネットワークの一覧を取得する
        /// </summary>
        /// <param name="DeviceUUID">接続アダプタのUUID</param>
        /// <param name="BssidList">無線ネットワーク一覧</param>
        /// <returns>0:正常, 1:デバイスオープンエラー, 2:問い合わせエラー</returns>
        public static int GetBSSID(string DeviceUUID, ref NDIS_802_11_BSSID_LIST BssidList)
        {
            Logging.PutString("GetBSSID : Start");
            Logging.PutString("[" + DeviceUUID + "]");
            // An access mask of 0 asks for neither read nor write access, and both share flags
            // allow other handles to the device to stay open.
            IntPtr hDevice = CreateFile("\\\\.\\" + DeviceUUID, 0, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            if (hDevice == INVALID_HANDLE_VALUE)
            {
                Logging.PutString("[ERROR] CreateFile : " + Marshal.GetLastWin32Error());
                return 1;
            }
            int oid = OID_802_11_BSSID_LIST;
            int nBytes;
            // Allocated only after the open succeeds, so the open-failure return has nothing to
            // free.
            IntPtr pBuffer = Marshal.AllocHGlobal(BSSID_LIST_BUFFER_SIZE);
            if (DeviceIoControl(hDevice, IOCTL_NDIS_QUERY_GLOBAL_STATS, ref oid, sizeof(int), pBuffer, BSSID_LIST_BUFFER_SIZE, out nBytes, IntPtr.Zero) == false)
            {
                Logging.PutString("[ERROR] DeviceIoControl : " + Marshal.GetLastWin32Error());
                // Buffer and handle are both released before the error code is returned.
                Marshal.FreeHGlobal(pBuffer);
                CloseHandle(hDevice);
                return 2;
            }
            // A ULONG count, then the entries, each stepped over by its own Length.
            BssidList.NumberOfItems = (uint)Marshal.ReadInt32(pBuffer);
            // The array is sized from the count the driver wrote; a count of 0 gives an empty
            // array and the loop never runs.
            BssidList.Bssid = new NDIS_WLAN_BSSID[BssidList.NumberOfItems];
            // Entries begin right after the 4-byte count.
            IntPtr pEntry = IntPtr.Add(pBuffer, 4);
            Logging.PutString("GetBSSID : Entries = " + BssidList.NumberOfItems);
            for (int i = 0; i < BssidList.NumberOfItems; i++)
            {
                BssidList.Bssid[i] = (NDIS_WLAN_BSSID)Marshal.PtrToStructure(pEntry, typeof(NDIS_WLAN_BSSID));
                // Stepping by the entry's own Length, not the struct's size, skips any extra
                // bytes; an entry reporting Length 120 puts the next one 120 bytes further on.
                pEntry = IntPtr.Add(pEntry, (int)BssidList.Bssid[i].Length);
            }
            // PtrToStructure has already copied each entry into managed memory, so the buffer can
            // be freed while the list stays usable.
            Marshal.FreeHGlobal(pBuffer);
            CloseHandle(hDevice);
            Logging.PutString("GetBSSID : End");
            return 0;
        }
    }
}
