/*
 * Finds a network adapter by its description text in the Windows interface table read through
 * Iphlpapi, and reports on it. GetIfTable is called twice, first with no buffer to learn the
 * needed size and then to fill an unmanaged buffer, as is GetIpAddrTable in GetAdapterStatus. Each
 * buffer holds a leading 4-byte count followed by packed rows, which are copied one by one into
 * managed MIB_IFROW and MIB_IPADDRROW structs. GetAdapterStatus picks the first non-loopback,
 * operational row whose Shift_JIS-decoded description equals the argument, formats its link speed,
 * and joins it to the address table by interface index to get its IPv4 address. GetAdapterInfo
 * returns the first row whose description matches, with no filtering. Both free their unmanaged
 * buffers on every return made after allocation.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;
using System.Text;

namespace PribeTix
{
    /// <summary>
    /// Holds only constants, interop declarations and static methods, with no fields, so each call
    /// reads the tables from the system afresh.
    /// </summary>
    class IpHelper
    {
        /*------------------------------------------------------------------*/
        private const int NO_ERROR = 0;
        /// <summary>
        /// Result of the sizing calls: with a null or too-small buffer the API reports this value
        /// and writes the needed byte count into the size argument.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        /*  フィルマスター定義 dwOperStatus                                 */
        /*      [iphlpapi] Class MIB_IFROW.Description Section              */
        /*  https://docs.microsoft.com/en-us/windows/win32/api/ifmib/ns-ifmib-mib_ifrow    */
        /*      enumeration that specifies the current operational state    */
        /*  https://docs.microsoft.com/en-us/windows/win32/api/iphlpapi/ne-iphlpapi-if_oper_status  */
        /*      [IF Operator Status]                                        */
        /*------------------------------------------------------------------*/
        public const int IF_OPER_STATUS_NON_OPERATIONAL = 0;
        public const int IF_OPER_STATUS_UNREACHABLE = 1;
        public const int IF_OPER_STATUS_DISCONNECTED = 2;
        public const int IF_OPER_STATUS_CONNECTING = 3;
        public const int IF_OPER_STATUS_CONNECTED = 4;
        /// <summary>
        /// The only status GetAdapterStatus accepts; rows in any other state are skipped before
        /// their description is decoded.
        /// </summary>
        public const int IF_OPER_STATUS_OPERATIONAL = 5;
        /*------------------------------------------------------------------*/
        //  [Struct Type]
        /*------------------------------------------------------------------*/
        /*  フィルマスター定義 dwType                                       */
        private const int MIB_IF_TYPE_OTHER = 1;
        private const int MIB_IF_TYPE_ETHERNET = 6;
        private const int MIB_IF_TYPE_TOKENRING = 9;
        private const int MIB_IF_TYPE_FDDI = 15;
        private const int MIB_IF_TYPE_PPP = 23;
        /// <summary>
        /// GetAdapterStatus skips rows of this type before checking their status; GetAdapterInfo
        /// does not test the type.
        /// </summary>
        private const int MIB_IF_TYPE_LOOPBACK = 24;
        private const int MIB_IF_TYPE_SLIP = 28;
        /*  フィルマスター定義 dwOperStatus                                 */
        private const int MIB_IF_OPER_STATUS_NON_OPERATIONAL = 0;
        private const int MIB_IF_OPER_STATUS_UNREACHABLE = 1;
        private const int MIB_IF_OPER_STATUS_DISCONNECTED = 2;
        private const int MIB_IF_OPER_STATUS_CONNECTING = 3;
        private const int MIB_IF_OPER_STATUS_CONNECTED = 4;
        private const int MIB_IF_OPER_STATUS_OPERATIONAL = 5;
        //  MAXLEN
        private const int MAXLEN_PHYSADDR = 8;
        private const int MAXLEN_IFDESCR = 256;
        private const int MAX_INTERFACE_NAME_LEN = 256;
        //  AdminStatus
        private const int MIB_IF_ADMIN_STATUS_DOWN = 2;
        private const int MIB_IF_ADMIN_STATUS_UP = 1;
        //  ローカルアドレスの種類
        public const int IF_TYPE_OTHER = 1;
        public const int IF_TYPE_REGULAR_1822 = 2;
        public const int IF_TYPE_HDH_1822 = 3;
        public const int IF_TYPE_DDN_X25 = 4;
        public const int IF_TYPE_RFC877_X25 = 5;
        public const int IF_TYPE_ETHERNET_CSMACD = 6;
        public const int IF_TYPE_IS088023_CSMACD = 7;
        public const int IF_TYPE_ISO88024_TOKENBUS = 8;
        public const int IF_TYPE_ISO88025_TOKENRING = 9;
        public const int IF_TYPE_ISO88026_MAN = 10;
        public const int IF_TYPE_STARLAN = 11;
        public const int IF_TYPE_PROTEON_10MBIT = 12;
        public const int IF_TYPE_PROTEON_80MBIT = 13;
        public const int IF_TYPE_HYPERCHANNEL = 14;
        public const int IF_TYPE_FDDI = 15;
        public const int IF_TYPE_LAP_B = 16;
        public const int IF_TYPE_SDLC = 17;
        public const int IF_TYPE_DS1 = 18;
        public const int IF_TYPE_E1 = 19;
        public const int IF_TYPE_BASIC_ISDN = 20;
        public const int IF_TYPE_PRIMARY_ISDN = 21;
        public const int IF_TYPE_PROP_POINT2POINT_SERIAL = 22;
        public const int IF_TYPE_PPP = 23;
        public const int IF_TYPE_SOFTWARE_LOOPBACK = 24;
        public const int IF_TYPE_EON = 25;
        public const int IF_TYPE_ETHERNET_3MBIT = 26;
        public const int IF_TYPE_NSIP = 27;
        public const int IF_TYPE_SLIP = 28;
        public const int IF_TYPE_ULTRA = 29;
        public const int IF_TYPE_DS3 = 30;
        public const int IF_TYPE_SIP = 31;
        public const int IF_TYPE_FRAMERELAY = 32;
        public const int IF_TYPE_RS232 = 33;
        public const int IF_TYPE_PARA = 34;
        public const int IF_TYPE_ARCNET = 35;
        public const int IF_TYPE_ARCNET_PLUS = 36;
        public const int IF_TYPE_ATM = 37;
        public const int IF_TYPE_MIO_X25 = 38;
        public const int IF_TYPE_SONET = 39;
        public const int IF_TYPE_X25_PLE = 40;
        public const int IF_TYPE_ISO88022_LLC = 41;
        public const int IF_TYPE_LOCALTALK = 42;
        public const int IF_TYPE_SMDS_DXI = 43;
        public const int IF_TYPE_FRAMERELAY_SERVICE = 44;
        public const int IF_TYPE_V35 = 45;
        public const int IF_TYPE_HSSI = 46;
        public const int IF_TYPE_HIPPI = 47;
        public const int IF_TYPE_MODEM = 48;
        public const int IF_TYPE_AAL5 = 49;
        public const int IF_TYPE_SONET_PATH = 50;
        public const int IF_TYPE_SONET_VT = 51;
        public const int IF_TYPE_SMDS_ICIP = 52;
        public const int IF_TYPE_PROP_VIRTUAL = 53;
        public const int IF_TYPE_PROP_MULTIPLEXOR = 54;
        public const int IF_TYPE_IEEE80212 = 55;
        public const int IF_TYPE_FIBRECHANNEL = 56;
        public const int IF_TYPE_HIPPIINTERFACE = 57;
        public const int IF_TYPE_FRAMERELAY_INTERCONNECT = 58;
        public const int IF_TYPE_AFLANE_8023 = 59;
        public const int IF_TYPE_AFLANE_8025 = 60;
        public const int IF_TYPE_CCTEMUL = 61;
        public const int IF_TYPE_FASTETHER = 62;
        public const int IF_TYPE_ISDN = 63;
        public const int IF_TYPE_V11 = 64;
        public const int IF_TYPE_V36 = 65;
        public const int IF_TYPE_G703_64K = 66;
        public const int IF_TYPE_G703_2MB = 67;
        public const int IF_TYPE_QLLC = 68;
        public const int IF_TYPE_FASTETHER_FX = 69;
        public const int IF_TYPE_CHANNEL = 70;
        public const int IF_TYPE_IEEE80211 = 71;
        public const int IF_TYPE_IBM370PARCHAN = 72;
        public const int IF_TYPE_ESCON = 73;
        public const int IF_TYPE_DLSW = 74;
        public const int IF_TYPE_ISDN_S = 75;
        public const int IF_TYPE_ISDN_U = 76;
        public const int IF_TYPE_LAP_D = 77;
        public const int IF_TYPE_IPSWITCH = 78;
        public const int IF_TYPE_RSRB = 79;
        public const int IF_TYPE_ATM_LOGICAL = 80;
        public const int IF_TYPE_DS0 = 81;
        public const int IF_TYPE_DS0_BUNDLE = 82;
        public const int IF_TYPE_BSC = 83;
        public const int IF_TYPE_ASYNC = 84;
        public const int IF_TYPE_CNR = 85;
        public const int IF_TYPE_ISO88025R_DTR = 86;
        public const int IF_TYPE_EPLRS = 87;
        public const int IF_TYPE_ARAP = 88;
        public const int IF_TYPE_PROP_CNLS = 89;
        public const int IF_TYPE_HOSTPAD = 90;
        public const int IF_TYPE_TERMPAD = 91;
        public const int IF_TYPE_FRAMERELAY_MPI = 92;
        public const int IF_TYPE_X213 = 93;
        public const int IF_TYPE_ADSL = 94;
        public const int IF_TYPE_RADSL = 95;
        public const int IF_TYPE_SDSL = 96;
        public const int IF_TYPE_VDSL = 97;
        public const int IF_TYPE_ISO88025_CRFPRINT = 98;
        public const int IF_TYPE_MYRINET = 99;
        public const int IF_TYPE_VOICE_EM = 100;
        public const int IF_TYPE_VOICE_FXO = 101;
        public const int IF_TYPE_VOICE_FXS = 102;
        public const int IF_TYPE_VOICE_ENCAP = 103;
        public const int IF_TYPE_VOICE_OVERIP = 104;
        public const int IF_TYPE_ATM_DXI = 105;
        public const int IF_TYPE_ATM_FUNI = 106;
        public const int IF_TYPE_ATM_IMA = 107;
        public const int IF_TYPE_PPPMULTILINKBUNDLE = 108;
        public const int IF_TYPE_IPOVER_CDLC = 109;
        public const int IF_TYPE_IPOVER_CLAW = 110;
        public const int IF_TYPE_STACKTOSTACK = 111;
        public const int IF_TYPE_VIRTUALIPADDRESS = 112;
        public const int IF_TYPE_MPC = 113;
        public const int IF_TYPE_IPOVER_ATM = 114;
        public const int IF_TYPE_ISO88025_FIBER = 115;
        public const int IF_TYPE_TDLC = 116;
        public const int IF_TYPE_GIGABITETHERNET = 117;
        public const int IF_TYPE_HDLC = 118;
        public const int IF_TYPE_LAP_F = 119;
        public const int IF_TYPE_V37 = 120;
        public const int IF_TYPE_X25_MLP = 121;
        public const int IF_TYPE_X25_HUNTGROUP = 122;
        public const int IF_TYPE_TRANSPHDLC = 123;
        public const int IF_TYPE_INTERLEAVE = 124;
        public const int IF_TYPE_FAST = 125;
        public const int IF_TYPE_IP = 126;
        public const int IF_TYPE_DOCSCABLE_MACLAYER = 127;
        public const int IF_TYPE_DOCSCABLE_DOWNSTREAM = 128;
        public const int IF_TYPE_DOCSCABLE_UPSTREAM = 129;
        public const int IF_TYPE_A12MPPSWITCH = 130;
        public const int IF_TYPE_TUNNEL = 131;
        public const int IF_TYPE_COFFEE = 132;
        public const int IF_TYPE_CES = 133;
        public const int IF_TYPE_ATM_SUBINTERFACE = 134;
        public const int IF_TYPE_L2_VLAN = 135;
        public const int IF_TYPE_L3_IPVLAN = 136;
        public const int IF_TYPE_L3_IPXVLAN = 137;
        public const int IF_TYPE_DIGITALPOWERLINE = 138;
        public const int IF_TYPE_MEDIAMAILOVERIP = 139;
        public const int IF_TYPE_DTM = 140;
        public const int IF_TYPE_DCN = 141;
        public const int IF_TYPE_IPFORWARD = 142;
        public const int IF_TYPE_MSDSL = 143;
        public const int IF_TYPE_IEEE1394 = 144;
        public const int IF_TYPE_RECEIVE_ONLY = 145;
        /*------------------------------------------------------------------*/
        private const int ANY_SIZE = 1;
        /*------------------------------------------------------------------*/
        // Interface information for GetIfTable containing an array of MIB_IFROW
        /*------------------------------------------------------------------*/
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct MIB_IFROW
        {
            /// <summary>
            /// With CharSet.Unicode this inline field holds 256 UTF-16 characters, 512 bytes in the
            /// native row, and is copied into a managed string when marshalled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_INTERFACE_NAME_LEN)]
            public string wszName;
            public uint dwIndex;
            public uint dwType;
            public uint dwMtu;
            /// <summary>
            /// Link speed in bits per second as an unsigned 32-bit value; GetAdapterStatus scales
            /// it to Kbps, Mbps or Gbps.
            /// </summary>
            public uint dwSpeed;
            /// <summary>
            /// Count of meaningful bytes in bPhysAddr; the array itself is always 8 long.
            /// </summary>
            public uint dwPhysAddrLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAXLEN_PHYSADDR)]
            public byte[] bPhysAddr;
            public uint dwAdminStatus;
            /// <summary>
            /// GetAdapterStatus compares this with IF_OPER_STATUS_OPERATIONAL, value 5.
            /// </summary>
            public uint dwOperStatus;
            public uint dwLastChange;
            public uint dwInOctets;
            public uint dwInUcastPkts;
            public uint dwInNUcastPkts;
            public uint dwInDiscards;
            public uint dwInErrors;
            public uint dwInUnknownProtos;
            public uint dwOutOctets;
            public uint dwOutUcastPkts;
            public uint dwOutNUcastPkts;
            public uint dwOutDiscards;
            public uint dwOutErrors;
            public uint dwOutQLen;
            /// <summary>
            /// Both methods decode only the first dwDescrLen - 1 bytes, so with dwDescrLen 9 the
            /// text is built from bytes 0 to 7 and the last byte is left out.
            /// </summary>
            public Int32 dwDescrLen;
            /// <summary>
            /// Raw description bytes, decoded as Shift_JIS before they are compared with the
            /// caller's text.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAXLEN_IFDESCR)]
            public byte[] bDescr;
        }
        /// <summary>
        /// Mirrors the native table header: a 4-byte count followed by rows. The one-element array
        /// stands for a variable-length block, so the methods read the count with ReadInt32 and
        /// step through rows by pointer arithmetic.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MIB_IFTABLE
        {
            public uint dwNumEntries;
            [MarshalAs(UnmanagedType.ByValArray,SizeConst = ANY_SIZE, ArraySubType = UnmanagedType.LPStruct)]
            public MIB_IFROW[] table;
        }
        /// <summary>
        /// Called first with IntPtr.Zero and size 0 to learn the size, then with a buffer of that
        /// size; bOrder false asks for the table unsorted.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Iphlpapi.dll", SetLastError = true)]
        static extern int GetIfTable(IntPtr pIfTable,
                                     ref int pdwSize,
                                     bool bOrder);
        /// <summary>
        /// One IPv4 address entry; dwIndex links it to the MIB_IFROW.dwIndex of the interface it
        /// belongs to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct MIB_IPADDRROW
        {
            /// <summary>
            /// Address in network byte order as the API stores it, which is the form the
            /// IPAddress(long) constructor expects.
            /// </summary>
            public uint dwAddr;
            public uint dwIndex;
            public uint dwMask;
            public uint dwBCastAddr;
            public uint dwReasmSize;
            public ushort unused1;
            public ushort wType;
        }
        /// <summary>
        /// GetAdapterStatus uses this struct only for its marshalled size, which sets the first
        /// buffer passed before GetIpAddrTable reports the real size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct MIB_IPADDRTABLE
        {
            public Int32 dwNumEntries;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANY_SIZE, ArraySubType = UnmanagedType.LPStruct)]
            public MIB_IPADDRROW[] table;
        }
        /// <summary>
        /// Follows the same two-step sizing contract as GetIfTable.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("iphlpapi.dll", SetLastError = true)]
        static extern int GetIpAddrTable(IntPtr pIpAddrTable, ref int pdwSize, bool bOrder);
        /*------------------------------------------------------------------*/
        public static int GetAdapterStatus(string Decs, ref string sStatus, ref string sSpeed)
        {
            int RetCode;
            // Stays 1 unless a matching interface with a nonzero IPv4 address is found; 2, 3, 4
            // and 8 mark table reads that failed.
            int nRet = 1;
            MIB_IFROW[] IfTable;
            MIB_IPADDRROW[] IpAddrRows;
            IntPtr pIfTable = System.IntPtr.Zero;
            IntPtr pIpAddrTable =  System.IntPtr.Zero;
            Logging.PutString("GetAdapterStatus : Start");
            Logging.PutString("[" + Decs + "]");
            // A zero size with a null buffer makes the first call only report the bytes needed.
            int ulSize = 0;
            RetCode = GetIfTable(System.IntPtr.Zero, ref ulSize, false);
            // Any other result ends the call with 2; nothing has been allocated yet, so nothing
            // needs freeing.
            if (RetCode != ERROR_INSUFFICIENT_BUFFER)
            {
                Logging.PutString("[ERROR] GetIfTable Memory allocate error <0>");
                return 2;
            }
            // Prevents allocating a zero-byte buffer from which no count could be read.
            if (ulSize == 0)
            {
                Logging.PutString("[ERROR] GetIfTable : ulSize is zero");
                return 3;
            }
            pIfTable = Marshal.AllocHGlobal(ulSize);
            // The second call fills the buffer; any failure here frees it and returns 4.
            RetCode = GetIfTable(pIfTable, ref ulSize, false);
            if (RetCode != NO_ERROR)
            {
                Logging.PutString("[ERROR] GetIfTable : No get");
                Marshal.FreeHGlobal(pIfTable);
                return 4;
            }
            // The buffer starts with the 4-byte dwNumEntries, so the first row begins 4 bytes in.
            Int32 nCount = Marshal.ReadInt32(pIfTable);
            IntPtr pIfRow = System.IntPtr.Add(pIfTable,4);
            Logging.PutString("GetAdapterStatus : IF-Table Entries = " + nCount);
            // Rows are copied into managed structs so the lookup below no longer reads the
            // unmanaged buffer.
            IfTable = new MIB_IFROW[nCount];
            for (int i = 0; i < nCount; i++)
            {
                IfTable[i] = (MIB_IFROW)Marshal.PtrToStructure(pIfRow, typeof(MIB_IFROW));
                // Advances by the marshalled row size, which must equal the native row size or
                // every later row is read from the wrong offset.
                pIfRow = System.IntPtr.Add(pIfRow, Marshal.SizeOf(typeof(MIB_IFROW)));
            }
            /* --------------------------------------------------------------------------- */
            MIB_IPADDRTABLE IpTable = new MIB_IPADDRTABLE();
            int ulSizeIp = 0;
            // The first buffer is only as large as the managed header struct and ulSizeIp is 0, so
            // this call is expected to answer with the real size.
            pIpAddrTable = Marshal.AllocHGlobal(Marshal.SizeOf(IpTable));
            RetCode = GetIpAddrTable(pIpAddrTable, ref ulSizeIp, false);
            // On this result the small buffer is replaced by one of the reported size; on any
            // other result the original buffer is kept and the call below repeats.
            if (RetCode == ERROR_INSUFFICIENT_BUFFER)
            {
                Marshal.FreeHGlobal(pIpAddrTable);
                /* Memory allocate */
                pIpAddrTable = Marshal.AllocHGlobal(ulSizeIp);
            }
            /* ----------------------------------------------- */
            RetCode = GetIpAddrTable(pIpAddrTable, ref ulSizeIp, false);
            // Both buffers are freed here, since the interface table is already allocated, and the
            // method returns 8.
            if (RetCode != NO_ERROR)
            {
                Logging.PutString("[ERROR] GetIfTable Memory allocate error <2>");
                Marshal.FreeHGlobal(pIpAddrTable);
                Marshal.FreeHGlobal(pIfTable);
                return 8;
            }
            // Same layout as the interface table: a 4-byte count, then rows of MIB_IPADDRROW read
            // at the marshalled row size.
            Int32 nIpCount = Marshal.ReadInt32(pIpAddrTable);
            IntPtr pIpRow = System.IntPtr.Add(pIpAddrTable, 4);
            Logging.PutString("GetAdapterStatus : IP-Table Entries = " + nIpCount);
            IpAddrRows = new MIB_IPADDRROW[nIpCount];
            for (int i = 0; i < nIpCount; i++)
            {
                IpAddrRows[i] = (MIB_IPADDRROW)Marshal.PtrToStructure(pIpRow, typeof(MIB_IPADDRROW));
                pIpRow = System.IntPtr.Add(pIpRow, Marshal.SizeOf(typeof(MIB_IPADDRROW)));
            }
            string tblDesc;
            // Descriptions are decoded as Shift_JIS and compared with ==, an ordinal match, so
            // Decs must equal the decoded text exactly, case and spacing included.
            Encoding enc = Encoding.GetEncoding("Shift_JIS");
            for (int i = 0; i < IfTable.Length; i++)
            {
                Logging.PutString("MIB_IFROW [" + i + "] dwType :" + IfTable[i].dwType + " dwOperStatus :" + IfTable[i].dwOperStatus + " dwIndex :" + IfTable[i].dwIndex);
                // Loopback rows are passed over entirely, even when their description matches.
                if (IfTable[i].dwType != MIB_IF_TYPE_LOOPBACK)
                {
                    if (IfTable[i].dwOperStatus == IF_OPER_STATUS_OPERATIONAL)
                    {
                        // Decoding stops one byte short of dwDescrLen, leaving out the final byte
                        // of the stored description.
                        tblDesc = enc.GetString(IfTable[i].bDescr, 0, IfTable[i].dwDescrLen - 1);
                        if (tblDesc == Decs)
                        {
                            // Integer division chooses the unit and truncates: 54000 gives 54
                            // Kbps, 100000000 gives 100 Mbps, 1500000000 gives 1 Gbps, and a speed
                            // under 1000 gives 0 Kbps.
                            if (IfTable[i].dwSpeed / 1000000 < 1)
                            {
                                sSpeed = (IfTable[i].dwSpeed / 1000).ToString() + " Kbps";
                            }
                            else if (IfTable[i].dwSpeed / 1000000000 < 1)
                            {
                                sSpeed = (IfTable[i].dwSpeed / 1000000).ToString() + " Mbps";
                            }
                            else
                            {
                                sSpeed = (IfTable[i].dwSpeed / 1000000000).ToString() + " Gbps";
                            }
                            // sSpeed is already set at this point, so the caller gets a speed even
                            // when no address is found below.
                            for (int j = 0; j < IpAddrRows.Length; j++)
                            {
                                Logging.PutString("MIB_IPADDRROW [" + j + "] IpAddrRows.dwIndex :" + IpAddrRows[j].dwIndex);
                                // Only the first address row with this interface's index is
                                // examined, so an interface with several addresses reports the
                                // first one listed.
                                if (IpAddrRows[j].dwIndex == IfTable[i].dwIndex)
                                {
                                    IPAddress Address = new IPAddress(IpAddrRows[j].dwAddr);
                                    // An all-zero address leaves sStatus unchanged and the result
                                    // at 1, yet that row still ends the search.
                                    if (!Address.Equals(new IPAddress(0)))
                                    {
                                        // The status text carries the dotted address inside angle
                                        // brackets after the connected label.
                                        sStatus = "接続  <" + Address.ToString() + ">";
                                        nRet = 0;
                                    }
                                    Logging.PutString("GetAdapterStatus : SUCCESS " + sStatus);
                                    break;
                                }
                            }   // j
                            // Stops at the first interface whose description matches, so later
                            // rows with the same description are never checked, whatever the
                            // address lookup found.
                            break;
                        }   // Decs
                        else
                        {
                            Logging.PutString("MIB_IFROW [" + i + "] Unmatch  bDescr:" + tblDesc);
                        }
                    }   // IF_OPER_STATUS_OPERATIONAL
                } // Not MIB_IF_TYPE_LOOPBACK
            }   // i
            // Freeing is safe to do last because all rows were already copied into managed arrays
            // that do not point into these buffers.
            Marshal.FreeHGlobal(pIfTable);
            Marshal.FreeHGlobal(pIpAddrTable);
            Logging.PutString("GetAdapterStatus : End");
            return nRet;
        }
        /// <summary>
        /// Copies the row whose description equals Decs into IfRow and returns 0. Unlike
        /// GetAdapterStatus, it does not filter by type or operational status. It returns 1 with
        /// IfRow unchanged when nothing matches, and 2, 3 or 4 when the table cannot be read.
        /// </summary>
        public static int GetAdapterInfo(string Decs, ref MIB_IFROW IfRow)
        {
            int RetCode;
            MIB_IFROW cRow;
            Encoding enc = Encoding.GetEncoding("Shift_JIS");
            IntPtr pIfTable = System.IntPtr.Zero;
            string tblDesc;
            // Becomes 0 only when a row is copied into IfRow.
            int nRet = 1;
            Logging.PutString("GetAdapterInfo : Start");
            Logging.PutString("[" + Decs + "]");
            int ulSize = 0;
            // Same sizing sequence and the same codes 2, 3 and 4 as in GetAdapterStatus.
            RetCode = GetIfTable(System.IntPtr.Zero, ref ulSize, false);
            if (RetCode != ERROR_INSUFFICIENT_BUFFER)
            {
                Logging.PutString("[ERROR] GetIfTable Memory allocate error <0>");
                return 2;
            }
            if (ulSize == 0)
            {
                Logging.PutString("[ERROR] GetIfTable : ulSize is zero");
                return 3;
            }
            pIfTable = Marshal.AllocHGlobal(ulSize);
            RetCode = GetIfTable(pIfTable, ref ulSize, false);
            if (RetCode != NO_ERROR)
            {
                Logging.PutString("[ERROR] GetIfTable : No get");
                Marshal.FreeHGlobal(pIfTable);
                return 4;
            }
            // The count comes from the first 4 bytes, and rows start right after it.
            Int32 nCount = Marshal.ReadInt32(pIfTable);
            IntPtr pRow = System.IntPtr.Add(pIfTable, 4);
            Logging.PutString("GetAdapterStatus : IF-Table Entries = " + nCount);
            for (int i = 0; i < nCount; i++)
            {
                // Each row is marshalled and compared in turn, so rows after the match are never
                // copied.
                cRow = (MIB_IFROW)Marshal.PtrToStructure(pRow, typeof(MIB_IFROW));
                // Decodes one byte short of dwDescrLen, exactly as GetAdapterStatus does, so both
                // methods match the same text.
                tblDesc = enc.GetString(cRow.bDescr, 0, cRow.dwDescrLen - 1);
                if (tblDesc == Decs)
                {
                    // PtrToStructure built new managed string and array objects for this row, so
                    // IfRow stays valid after the buffer is freed below.
                    IfRow = cRow;
                    nRet = 0;
                    break;
                }
                // The pointer advances only on a mismatch; after a match the loop exits and the
                // pointer is no longer used.
                pRow = System.IntPtr.Add(pRow, Marshal.SizeOf(typeof(MIB_IFROW)));
            }   // i
            // Runs on both the match and the no-match path, so the buffer is released before
            // either result is returned.
            Marshal.FreeHGlobal(pIfTable);
            Logging.PutString("GetAdapterInfo : End");
            return nRet;
        }
    }
}
