/*
 * Finds a UPnP Internet gateway on the local network and uses its WAN connection service to read
 * the external IP address and to list, add and delete port mappings. Setup must succeed first: it
 * sends an SSDP M-SEARCH, takes the LOCATION URL from the reply and downloads the description
 * document. From that document it takes the base URL, service type and control URL, then probes
 * which POST verb and XML indent the router accepts. Every public action checks m_EnableUPnP,
 * copies its arguments into instance fields, and calls _SendSoapCommand, which builds the body
 * from those fields through CreateSoapBody, sends it over a new TCP connection, and returns the
 * raw reply for _CheckResponse to validate. Results come back as the UPNP_* codes and are also
 * kept in LastResult, LastResultMsg and LastResultUPnP. Each public call resets these, and the
 * helpers overwrite them as they go.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Net.NetworkInformation;
using System.IO;

namespace PribeTix
{
	/// <summary>
	/// Holds the state of one discovered router, so one instance serves one gateway, and a second
	/// Setup call replaces what the first one found.
	/// </summary>
	public class UPnP
	{
		/// <summary>
		/// Destination of the M-SEARCH datagram; the port stays 1900 even when UPNP_SSDP_ADDRESS
		/// replaces the address.
		/// </summary>
		public const string UPnP_MULTICAST_IP = "239.255.255.250";
		public const int UPnP_MULTICAST_PORT = 1900;

		//////////////////////////////////////////////////////////////////////
		//
		//  戻り値正常
		//
		public const int UPNP_SUCCESS = 0;
		//////////////////////////////////////////////////////////////////////
		//
		//  戻り値異常
		//
		public const int UPNP_ERR_SETUP = 1;
		/// <summary>
		/// Values 2 to 6 come from the socket and response helpers, 10 and 20 from the LOCATION and
		/// download steps of _ConfigureUPnP, 22 and 24 from _GetServiceUrl, and 30 from
		/// _CheckResponse when the router's reply is a fault or is not parseable.
		/// </summary>
		public const int UPNP_ERR_EXCEPTION = 2;
		public const int UPNP_ERR_SEND = 3;
		public const int UPNP_ERR_RECV = 4;
		public const int UPNP_ERR_COMMAND = 5;
		public const int UPNP_ERR_RESPOSE = 6;
		public const int UPNP_ERR_LOCATION = 10;
		public const int UPNP_ERR_SERVICE = 20;
		public const int UPNP_ERR_BASE = 21;
		public const int UPNP_ERR_GATEWAY = 22;
		public const int UPNP_ERR_CONTROL = 23;
		public const int UPNP_ERR_CONNECTION = 24;
		public const int UPNP_ERR_ROUTER = 30;

		//////////////////////////////////////////////////////////////////////
		//
		//  SOAP Fault code
		//
		public const string UPNP_RES_ARG = "402";
		/// <summary>
		/// Compared with m_LastResultUPnP, which holds the errorCode text of the router's last SOAP
		/// fault; GetGenericPortMappingEntrys treats UPNP_RES_INDEX as the normal end of the
		/// mapping list.
		/// </summary>
		public const string UPNP_RES_ACTION = "501";
		public const string UPNP_RES_INDEX = "713";
		public const string UPNP_RES_ENTRY = "714";
		public const string UPNP_RES_SRC = "715";
		public const string UPNP_RES_EXT = "716";
		public const string UPNP_RES_EXIST = "718";
		public const string UPNP_RES_PORT = "724";
		public const string UPNP_RES_PARMANENT = "725";
		public const string UPNP_RES_HOST = "726";
		public const string UPNP_RES_EXPORT = "727";

		/// <summary>
		/// Stored in m_LastResultMsg whenever a call or step succeeds.
		/// </summary>
		private const string MSG_SUCCESS = "正常終了";
		/// <summary>
		/// Searched for in replies to find where the XML part starts; _CheckResponse searches a
		/// lower-cased copy, so a reply starting with an upper-case declaration still matches.
		/// </summary>
		private const string SOAP_HEADER = "<?xml version";

		/// <summary>
		/// Parameters of the next SOAP request: public methods write them and CreateSoapBody reads
		/// them, so they must be set before _SendSoapCommand, and they keep their values after the
		/// call.
		/// </summary>
		private int m_InternalPort = 0;
		private int m_ExternalPort = 0;
		private int m_PortMappingIndex = 0;
		/// <summary>
		/// Becomes true only when _ConfigureUPnP completes every step, including a successful
		/// probe.
		/// </summary>
		private bool m_EnableUPnP = false;
		private int m_LastResult = UPNP_SUCCESS;

		/// <summary>
		/// m_RouterEndPoint is the sender of the SSDP reply, while m_RouterBaseEndPoint is the host
		/// and port of the base URL that SOAP requests connect to; the two can differ.
		/// </summary>
		private IPEndPoint m_RouterEndPoint = new IPEndPoint(IPAddress.Any, 0);
		private string m_RouterLocationURL = "";
		private string m_RouterBaseURL = "";
		private IPEndPoint m_RouterBaseEndPoint = new IPEndPoint(IPAddress.Any, 0);
		private string m_RouterControlURL = "";
		private string m_RouterServiceType = "";
		/// <summary>
		/// Raw description XML downloaded during Setup and returned unchanged by
		/// GetRouterInformation.
		/// </summary>
		private string m_RouterServiceDoc = "";
		private IPAddress m_RouterClientIP = new IPAddress(0);

		/// <summary>
		/// The probe in _ConfigureUPnP tries these in order, POST before M-POST and each with no
		/// indent, a space and a tab, so six combinations at most.
		/// </summary>
		private readonly string[] POST_MSG = { "POST", "M-POST" };
		private string m_DevicePost = "POST";
		private readonly string[] XML_HEADER = { "", " ", "\t" };
		private string m_DeviceXmlHeader = "";
		/// <summary>
		/// Line ending used in both the HTTP header and the SOAP body, chosen by whichever M-SEARCH
		/// form got an answer.
		/// </summary>
		private string m_DeviceNewLine = "\r\n";

		/// <summary>
		/// TCP receive timeout for SOAP replies in milliseconds, kept between 0 and 10000 by
		/// ReciveTime.
		/// </summary>
		private int m_ReciveTime = 3000;		// ミリsec
		private string m_Protocol = "UDP";
		private string m_InternalClient = "";
		/// <summary>
		/// Used in an AddPortMapping body only after AddPortMapping overwrites it with the caller's
		/// description.
		/// </summary>
		private string m_PortMappingDescription = "UPnP Sample";
		private string m_LastResultMsg = "";
		private string m_LastResultUPnP = "";

		/// <summary>
		/// Leaves every field at its default; nothing but the property getters works until Setup
		/// returns true.
		/// </summary>
		public UPnP() { }

		/// <summary>
		/// One mapping entry as parsed by GetGenericPortMappingEntrys; a field missing from the
		/// router's reply keeps the default shown here.
		/// </summary>
		public class UPnP_PortMapping {
			public string RemoteHost = "";
			public int    ExternalPort = 0;
			public string Protocol = "";
			public int    ClientPort = 0;
			public string ClientIP = "";
			/// <summary>
			/// True only when the reply's NewEnabled text is exactly "1".
			/// </summary>
			public bool   Enabled = false;
			public string Description = "";
			public int    Duration = 0;
			public UPnP_PortMapping() { }
		}

		public bool Enabled
		{
			get
			{
				// Mirrors the return value of the last Setup call.
				return m_EnableUPnP;
			}
		}
		public string RouterEndPoint
		{
			get
			{
				return m_RouterEndPoint.ToString();
			}
		}
		public string LocationURL
		{
			get
			{
				// Empty when the SSDP reply had no LOCATION header.
				return m_RouterLocationURL;
			}
		}
		public string BaseURL
		{
			get
			{
				// Holds the location URL when the description document has no URLBase element.
				return m_RouterBaseURL;
			}
		}
		public string ControlURL
		{
			get
			{
				return m_RouterControlURL;
			}
		}
		/// <summary>
		/// Either the WANPPPConnection or the WANIPConnection service type, whichever
		/// _GetServiceUrl found; it is empty before Setup.
		/// </summary>
		public string SerivceType
		{
			get
			{
				return m_RouterServiceType;
			}
		}


		public int LastResult
		{
			get
			{
				// One of the UPNP_* codes, set to UPNP_SUCCESS at the start of each public call.
				return m_LastResult;
			}
		}
		public string LastResultMsg
		{
			get
			{
				return m_LastResultMsg;
			}
		}
		public string LastResultUPnP
		{
			get
			{
				// Error code text from the router's last SOAP fault, or empty when no fault was
				// seen since the call began.
				return m_LastResultUPnP;
			}
		}

		/// <summary>
		/// _ConfigureUPnP overwrites these three settings at its start and while probing, so a
		/// value set before Setup is lost; set them after Setup to override what the probe chose.
		/// </summary>
		public string DevicePost
		{
			get { return m_DevicePost; }
			set { m_DevicePost = value; }
		}
		public string DeviceHeader
		{
			get { return m_DeviceXmlHeader; }
			set { m_DeviceXmlHeader = value; }
		}
		public string DeviceNewLine
		{
			get { return m_DeviceNewLine; }
			set { m_DeviceNewLine = value; }
		}
		/// <summary>
		/// Clamps the timeout, so 15000 is stored as 10000 and -5 as 0; Socket treats a zero
		/// ReceiveTimeout as no timeout, so 0 makes SOAP reads wait until the router closes.
		/// </summary>
		public int ReciveTime
		{
			get { return m_ReciveTime; }
			set
			{
				if (value < 0) {
					m_ReciveTime = 0;
				}
				else if (10000 < value) {
					m_ReciveTime = 10000;
				}
				else {
					m_ReciveTime = value;
				}
			}
		}

		//////////////////////////////////////////////////////////////////////
		//
		//  Setup
		//
		public bool Setup(string TargetIP, int TargetPort)
		{
			// TargetIP must be an IP address literal because _ConfigureUPnP parses it with
			// IPAddress.Parse outside any try block; a malformed value throws to this method's
			// caller, and TargetPort only goes into the M-SEARCH HOST header.
			Logging.PutString("Setup : Start");

			// 戻り値
			m_LastResult = UPNP_SUCCESS;
			// These fields are reset first so that a failure inside _ConfigureUPnP is the only
			// thing left in them.
			m_LastResultMsg = MSG_SUCCESS;
			m_LastResultUPnP = "";

			// UPnP機能セットアップ
			m_EnableUPnP = _ConfigureUPnP(TargetIP, TargetPort);

			Logging.PutString("Setup : End [" + m_EnableUPnP.ToString() + "]");

			// The same value is kept in m_EnableUPnP, which every later action checks.
			return m_EnableUPnP;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//	GetRouterInforation
		//
		public bool GetRouterInformation(out string ServiceDoc)
		{
			// Makes no network request; it returns the description document cached by the last
			// successful Setup.
			Logging.PutString("GetRouterInformation : Start");

			m_LastResult = UPNP_SUCCESS;
			m_LastResultMsg = MSG_SUCCESS;
			m_LastResultUPnP = "";

			if (m_EnableUPnP == false) {
				ServiceDoc = "";
				return false;
			}

			// The text is exactly as it was downloaded from the LOCATION URL, with no parsing or
			// reformatting.
			ServiceDoc = m_RouterServiceDoc;
			Logging.PutString("GetRouterInformation : End" + System.Environment.NewLine + ServiceDoc);
			return true;
		}
		
		//////////////////////////////////////////////////////////////////////
		//
		//  GetExternalIPAddress
		//
		public int GetExternalIPAddress(out string Response)
		{
			Logging.PutString("GetExternalIPAddress : Start");

			m_LastResult = UPNP_SUCCESS;
			m_LastResultMsg = MSG_SUCCESS;
			m_LastResultUPnP = "";

			if (m_EnableUPnP == false) {
				Logging.PutString("GetExternalIPAddress : Error [No setup]");
				Response = "";
				return UPNP_ERR_SETUP;
			}

			// Response first receives the whole raw HTTP reply; it is replaced by the extracted
			// address only on success and emptied on every failure.
			int res = _SendSoapCommand("GetExternalIPAddress", out Response);
			if (res != UPNP_SUCCESS) {
				Logging.PutString("GetExternalIPAddress : Error [" + res.ToString() + "]");
				Response = "";
				return res;
			}

			string sorp = "";
			// _CheckResponse rejects replies without "200 OK" and returns the XML part in sorp, so
			// the load below is expected to parse.
			res = _CheckResponse(Response, out sorp);
			if (res != UPNP_SUCCESS) {
				Logging.PutString("GetExternalIPAddress : Error [" + res.ToString() + "]");
				Response = "";
				return res;
			}

			// XmlResolver is null, so loading the reply fetches no external resources.
			XmlDocument xmldoc = new XmlDocument { XmlResolver = null };
			xmldoc.LoadXml(sorp);
			// GetElementsByTagName matches the element's full name anywhere in the reply, and the
			// first match is used.
			XmlNodeList xNodes = xmldoc.GetElementsByTagName("NewExternalIPAddress");
			if (xNodes.Count == 0) {
				Logging.PutString("GetExternalIPAddress : Error [No ip address]");
				Response = "";
				return UPNP_ERR_RESPOSE;
			}
			Response = xNodes[0].InnerXml.Trim();

			Logging.PutString("GetExternalIPAddress : Success");

			return UPNP_SUCCESS;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//  GetGenericPortMappingEntrys
		//
		public int GetGenericPortMappingEntrys(out UPnP_PortMapping[] Mapping)
		{
			Logging.PutString("GetGenericPortMappingEntrys : Start");

			m_LastResult = UPNP_SUCCESS;
			m_LastResultMsg = MSG_SUCCESS;
			m_LastResultUPnP = "";
			// Mapping stays null on every failure path, so callers can tell failure apart from an
			// empty list.
			Mapping = null;

			if (m_EnableUPnP == false) {
				Logging.PutString("GetGenericPortMappingEntrys : Error [No setup]");
				return UPNP_ERR_SETUP;
			}

			string response = "";
			string sorp = "";
			ArrayList resAry = new ArrayList();
			int index = 0;
			// The loop has no upper bound; it keeps asking for the next index until a send,
			// receive or response check fails, and the router's fault for an index past the end is
			// what stops it.
			for (index = 0; ; index++)
			{
				// The index reaches CreateSoapBody only through this field.
				m_PortMappingIndex = index;
				int res = _SendSoapCommand("GetGenericPortMappingEntry", out response);
				if (res != UPNP_SUCCESS) {
					break;
				}
				res = _CheckResponse(response, out sorp);
				if (res != UPNP_SUCCESS) {
					break;
				}
				resAry.Add(sorp);
			}

			// Success requires that the loop stopped on fault 713. With two mappings, for example,
			// indexes 0 and 1 succeed, index 2 returns 713, and the result holds two entries. Any
			// other stop returns the stored error with Mapping null. The comparison uses the
			// errorCode text as stored, without trimming.
			if (m_LastResultUPnP != UPNP_RES_INDEX) {
				Logging.PutString("GetGenericPortMappingEntrys : Error [" + m_LastResultUPnP + "]");
				return m_LastResult;
			}

			// One XmlDocument is reused for every entry; each LoadXml replaces the previous
			// content.
			XmlDocument xmldoc = new XmlDocument { XmlResolver = null };
			Mapping = new UPnP_PortMapping[resAry.Count];
			for (int cnt = 0; cnt < resAry.Count; cnt++)
			{
				sorp = (string)resAry[cnt];
				Mapping[cnt] = new UPnP_PortMapping();

				xmldoc.LoadXml(sorp);
				XmlNodeList xNodes = xmldoc.GetElementsByTagName("NewRemoteHost");
				if (xNodes.Count > 0) {
					Mapping[cnt].RemoteHost = xNodes[0].InnerXml.Trim();
				}
				xNodes = xmldoc.GetElementsByTagName("NewExternalPort");
				if (xNodes.Count > 0) {
					// int.Parse throws FormatException on empty or non-numeric text, and nothing
					// in this method catches it.
					Mapping[cnt].ExternalPort = int.Parse(xNodes[0].InnerXml.Trim());
				}
				xNodes = xmldoc.GetElementsByTagName("NewProtocol");
				if (xNodes.Count > 0) {
					Mapping[cnt].Protocol = xNodes[0].InnerXml.Trim();
				}
				xNodes = xmldoc.GetElementsByTagName("NewInternalPort");
				if (xNodes.Count > 0) {
					Mapping[cnt].ClientPort = int.Parse(xNodes[0].InnerXml.Trim());
				}
				xNodes = xmldoc.GetElementsByTagName("NewInternalClient");
				if (xNodes.Count > 0) {
					Mapping[cnt].ClientIP = xNodes[0].InnerXml.Trim();
				}
				xNodes = xmldoc.GetElementsByTagName("NewEnabled");
				if (xNodes.Count > 0) {
					// Any NewEnabled text other than "1", such as "true", leaves Enabled false.
					Mapping[cnt].Enabled = (xNodes[0].InnerXml.Trim() == "1" ? true : false);
				}
				xNodes = xmldoc.GetElementsByTagName("NewPortMappingDescription");
				if (xNodes.Count > 0) {
					Mapping[cnt].Description = xNodes[0].InnerXml.Trim();
				}
				xNodes = xmldoc.GetElementsByTagName("NewLeaseDuration");
				if (xNodes.Count > 0) {
					Mapping[cnt].Duration = int.Parse(xNodes[0].InnerXml.Trim());
				}
			}
			// The 713 fault that ended the loop left an error code and message behind, so both are
			// set back to success here; m_LastResultUPnP still reads "713" afterwards.
			m_LastResult = UPNP_SUCCESS;
			m_LastResultMsg = MSG_SUCCESS;

			Logging.PutString("GetGenericPortMappingEntrys : Success");

			return UPNP_SUCCESS;
		}



		//////////////////////////////////////////////////////////////////////
		//
		//  GetGenericPortMappingEntry
		//
		public int GetGenericPortMappingEntry(int _newPortMappingIndex, out string Response)
		{
			// Unlike GetGenericPortMappingEntrys, this asks for one index only and returns the
			// fields as a single string.
			Logging.PutString("GetGenericPortMappingEntry : Index=" + _newPortMappingIndex.ToString());

			m_LastResult = UPNP_SUCCESS;
			m_LastResultMsg = MSG_SUCCESS;
			m_LastResultUPnP = "";

			if (m_EnableUPnP == false) {
				Logging.PutString("GetGenericPortMappingEntry : Error [No setup]");
				Response = "";
				return UPNP_ERR_SETUP;
			}

			// The requested index is passed to CreateSoapBody through this field.
			m_PortMappingIndex = _newPortMappingIndex;

			int res = _SendSoapCommand("GetGenericPortMappingEntry", out Response);
			if (res != UPNP_SUCCESS) {
				Logging.PutString("GetGenericPortMappingEntry : Error [" + res.ToString() + "]");
				Response = "";
				return res;
			}

			string sorp = "";
			res = _CheckResponse(Response, out sorp);
			if (res != UPNP_SUCCESS) {
				Logging.PutString("GetGenericPortMappingEntry : Error [" + res.ToString() + "]");
				Response = "";
				return res;
			}

			XmlDocument xmldoc = new XmlDocument { XmlResolver = null };
			xmldoc.LoadXml(sorp);

			// Builds eight space-separated values in a fixed order: remote host, external port,
			// protocol, internal port, internal client, enabled, description and lease duration. A
			// missing field leaves an empty slot, so an empty remote host makes the string start
			// with a space.
			Response = "";
			XmlNodeList xNodes = xmldoc.GetElementsByTagName("NewRemoteHost");
			if (xNodes.Count > 0) {
				Response += xNodes[0].InnerXml.Trim();
			}
			Response += " ";
			xNodes = xmldoc.GetElementsByTagName("NewExternalPort");
			if (xNodes.Count > 0) {
				Response += xNodes[0].InnerXml.Trim();
			}
			Response += " ";
			xNodes = xmldoc.GetElementsByTagName("NewProtocol");
			if (xNodes.Count > 0) {
				Response += xNodes[0].InnerXml.Trim();
			}
			Response += " ";
			xNodes = xmldoc.GetElementsByTagName("NewInternalPort");
			if (xNodes.Count > 0) {
				Response += xNodes[0].InnerXml.Trim();
			}
			Response += " ";
			xNodes = xmldoc.GetElementsByTagName("NewInternalClient");
			if (xNodes.Count > 0) {
				Response += xNodes[0].InnerXml.Trim();
			}
			Response += " ";
			xNodes = xmldoc.GetElementsByTagName("NewEnabled");
			if (xNodes.Count > 0) {
				Response += xNodes[0].InnerXml.Trim();
			}
			Response += " ";
			xNodes = xmldoc.GetElementsByTagName("NewPortMappingDescription");
			if (xNodes.Count > 0) {
				Response += xNodes[0].InnerXml.Trim();
			}
			Response += " ";
			xNodes = xmldoc.GetElementsByTagName("NewLeaseDuration");
			if (xNodes.Count > 0) {
				Response += xNodes[0].InnerXml.Trim();
			}

			// m_LastResult is not reset here; it is already UPNP_SUCCESS, from _SendSoapCommand's
			// successful receive.
			m_LastResultMsg = MSG_SUCCESS;
			m_LastResultUPnP = "";
			Logging.PutString("GetGenericPortMappingEntry : Success");

			return UPNP_SUCCESS;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//  AddPortMapping
		//
		public int AddPortMapping(string _portMappingDescription, string _protocol, int _externalPort, string _internalClient, int _internalPort)
		{
			// The request always sends an empty remote host, enabled set to 1 and lease duration
			// 0; only these five values come from the caller.
			Logging.PutString("AddPortMapping : Desc=" + _portMappingDescription + " Protocol=" + _protocol + " Ex-Port=" + _externalPort.ToString()
			  + " In-Clinet=" + _internalClient + " In-Port=" + _internalPort.ToString());

			m_LastResult = UPNP_SUCCESS;
			m_LastResultMsg = MSG_SUCCESS;
			m_LastResultUPnP = "";

			if (m_EnableUPnP == false) {
				Logging.PutString("AddPortMapping : Error [No setup]");
				return UPNP_ERR_SETUP;
			}

			if (_internalClient == "") {
				_internalClient = m_RouterClientIP.ToString();
			}

			// CreateSoapBody reads the request values from these fields, so they must be stored
			// before the send, and they remain set after the call.
			m_PortMappingDescription = _portMappingDescription;
			m_Protocol = _protocol;
			m_ExternalPort = _externalPort;
			m_InternalClient = _internalClient;
			m_InternalPort = _internalPort;

			string Response = "";
			int res = _SendSoapCommand("AddPortMapping", out Response);
			if (res != UPNP_SUCCESS) {
				Logging.PutString("AddPortMapping : Error [" + res.ToString() + "]");
				Response = "";
				return res;
			}

			string sorp = "";
			// The reply is checked only for "200 OK" and for XML that parses; its body is not read
			// further.
			res = _CheckResponse(Response, out sorp);
			if (res != UPNP_SUCCESS) {
				Logging.PutString("AddPortMapping : Error [" + res.ToString() + "]");
				return res;
			}

			Logging.PutString("AddPortMapping : Success");

			return UPNP_SUCCESS;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//  DeletePortMapping
		//
		public int DeletePortMapping(string _protocol, int _externalPort)
		{
			Logging.PutString("DeletePortMapping : Protocol=" + _protocol + " Ex-Port=" + _externalPort.ToString());

			m_LastResult = UPNP_SUCCESS;
			m_LastResultMsg = MSG_SUCCESS;
			m_LastResultUPnP = "";

			if (m_EnableUPnP == false) {
				Logging.PutString("DeletePortMapping : Error [No setup]");
				return UPNP_ERR_SETUP;
			}

			string Response = "";
			// Only external port and protocol are sent; the remote host element is always empty.
			m_ExternalPort = _externalPort;
			m_Protocol = _protocol;
			int res = _SendSoapCommand("DeletePortMapping", out Response);
			if (res != UPNP_SUCCESS) {
				Logging.PutString("DeletePortMapping : Error [" + res.ToString() + "]");
				return res;
			}

			string sorp = "";
			res = _CheckResponse(Response, out sorp);
			if (res != UPNP_SUCCESS) {
				Logging.PutString("DeletePortMapping : Error [" + res.ToString() + "]");
				return res;
			}
			Logging.PutString("DeletePortMapping : Success");

			return UPNP_SUCCESS;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//  _ConfigureUPnP
		//
		public bool _ConfigureUPnP(string TargetIP, int TargetPort)
		{
			// The order is fixed: discovery, LOCATION header, description download, service
			// lookup, base endpoint, then the probe. Each step needs the values of the one before,
			// and any failure returns false with m_LastResult and m_LastResultMsg describing that
			// step.
			Logging.PutString("_ConfigureUPnP : Start");

			// 設定情報クリア
			m_RouterEndPoint = new IPEndPoint(IPAddress.Any, 0);
			// Clears the router fields so that a failed Setup does not leave the previous router's
			// URLs in the properties.
			m_RouterLocationURL = "";
			m_RouterBaseURL = "";
			m_RouterControlURL = "";
			m_RouterServiceType = "";
			m_DevicePost = "POST";
			m_DeviceXmlHeader = "";
			m_DeviceNewLine = "\r\n";

			// FIND UPnP ROUTER
			string Response = "";
			// Target only fills the HOST header of the M-SEARCH; the datagram itself goes to the
			// multicast group.
			IPEndPoint Target = new IPEndPoint(IPAddress.Parse(TargetIP), TargetPort);
			// CRLF line endings are tried first, then bare LF, each with a 2 second wait.
			// Whichever form gets a reply also sets the line ending for all SOAP traffic, so a
			// router that answers only LF takes up to 4 seconds to find.
			if (_FindRouter(Target, "\r\n", 2, out m_RouterEndPoint, out Response) != UPNP_SUCCESS) {
				if (_FindRouter(Target, "\n", 2, out m_RouterEndPoint, out Response) != UPNP_SUCCESS) {
					Logging.PutString("_ConfigureUPnP : End [Not found UPnP Device]");
					return false;
				}
				m_DeviceNewLine = "\n";
			}
			else {
				m_DeviceNewLine = "\r\n";
			}

			string[] sep = new string[] { "\r\n", "\n" };
			// Splits the SSDP reply into header lines, dropping blank ones, whether the router
			// ended them with CRLF or with LF.
			string[] strArray = Response.Split(sep, StringSplitOptions.RemoveEmptyEntries);
			foreach (string head in strArray)
			{
				if (head.ToLower().StartsWith("location")) {
					m_RouterLocationURL = head.Substring(head.IndexOf(':') + 1).Trim();
					break;
				}
			}
			if (m_RouterLocationURL.Length == 0) {
				Logging.PutString("_ConfigureUPnP : Error [Not location code!]");
				m_LastResultMsg = "UPnP-Locationｺｰﾄﾞが取得できません";
				m_LastResult = UPNP_ERR_LOCATION;
				return false;
			}

			// Get URLBase,ControlURL
			using (WebClient wc = new WebClient()) {
				try {
					// Plain HTTP GET of the device description; any exception, including a
					// malformed URL, ends Setup with UPNP_ERR_SERVICE.
					m_RouterServiceDoc = wc.DownloadString(m_RouterLocationURL);
					Logging.PutString("_ConfigureUPnP : Service Document" + System.Environment.NewLine + m_RouterServiceDoc);
				}
				catch (Exception e) {
					Logging.PutString("_ConfigureUPnP : Service Document Exceptiuon [" + e.Message + "]");
					Logging.PutString(e.StackTrace);
					m_LastResultMsg = "UPnP-ｻｰﾋﾞｽﾃﾞｰﾀを取得できません";
					m_LastResult = UPNP_ERR_SERVICE;
					return false;
				}
			}
			
			// _GetServiceUrl sets m_LastResult and m_LastResultMsg itself when it fails, so
			// nothing is set here.
			if (_GetServiceUrl(m_RouterServiceDoc, out m_RouterBaseURL, out m_RouterServiceType, out m_RouterControlURL) == false) {
				Logging.PutString("_ConfigureUPnP : End [Not Found Service Data]");
				return false;
			}
			// Without URLBase, the host and port of the location URL are used; only those two
			// parts of the URL matter below.
			if (m_RouterBaseURL == "") {
				m_RouterBaseURL = m_RouterLocationURL;
			}
			Uri URLBase = new Uri(m_RouterBaseURL);
			// IPAddress.Parse needs an IP address literal as the URL host; a host name makes it
			// throw, and there is no try block around it here.
			m_RouterBaseEndPoint = new IPEndPoint(IPAddress.Parse(URLBase.Host), URLBase.Port);

			// TEST
			for (int i = 0; i < POST_MSG.Length; i++)
			{
				// Tries the verbs and indents in order and keeps the first pair for which
				// GetExternalIPAddress gets any reply bytes. That reply does not have to be "200
				// OK", because _SendSoapCommand judges success only by receiving data.
				m_DevicePost = POST_MSG[i];
				for (int j = 0; j < XML_HEADER.Length; j++)
				{
					m_DeviceXmlHeader = XML_HEADER[j];
					if (_SendSoapCommand("GetExternalIPAddress", out Response) == UPNP_SUCCESS) {
						// Matches on the SSDP responder's address, not on the base URL host, when
						// looking for the local interface.
						m_RouterClientIP = _GetMyIP(m_RouterEndPoint);
						Logging.PutString("_ConfigureUPnP : Success");
						return true;
					}
				}
			}

			// Reached only when all six verb and indent pairs got no reply or an exception.
			Logging.PutString("_ConfigureUPnP : Error [Not External IP-Address]");
			m_LastResultMsg = "外部IPｱﾄﾞﾚｽを取得できません";
			m_LastResult = UPNP_ERR_COMMAND;

			return false;
		}

		//////////////////////////////////////////////////////////////////////
		//
		// _FindRouter
		//
		private int _FindRouter(IPEndPoint Target, string NewLine, int RecvTimeSec, out IPEndPoint Device, out string Responce)
		{
			// Sends one M-SEARCH datagram and keeps only the first reply, from whichever device
			// answers first.
			Logging.PutString("_FindRouter : Start");

			Responce = "";
			Device = new IPEndPoint(IPAddress.Any, 0);
			Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

			// The MX header equals the receive timeout in seconds, so devices are told to answer
			// within the time this method waits.
			string head = "M-SEARCH * HTTP/1.1" + NewLine
					+ "HOST: " + Target.ToString() + NewLine
					+ "MAN: \"ssdp:discover\"" + NewLine
					+ "ST: upnp:rootdevice" + NewLine
					+ "MX: " + RecvTimeSec.ToString() + NewLine
					+ NewLine;

			Logging.PutString("Send data" + System.Environment.NewLine + head);

			// The request is encoded as UTF-8, while the reply is decoded as ASCII below.
			byte[] sendByte = System.Text.Encoding.UTF8.GetBytes(head);
			// The search goes to the SSDP multicast group, or to the address the setting
			// UPNP_SSDP_ADDRESS names, while the HOST header carries the caller's Target.
			string ssdpAddress = Environment.GetEnvironmentVariable("UPNP_SSDP_ADDRESS");
			// A value in UPNP_SSDP_ADDRESS that is not an IP address makes IPAddress.Parse throw
			// here, before the try block, so the exception leaves Setup.
			IPEndPoint target = new IPEndPoint(IPAddress.Parse(ssdpAddress ?? UPnP_MULTICAST_IP), UPnP_MULTICAST_PORT);
			EndPoint device = new IPEndPoint(IPAddress.Any, 0);

			try {
				// タイムアウト設定
				sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, RecvTimeSec * 1000);
				int size = sock.SendTo(sendByte, sendByte.Length, SocketFlags.None, target);
				if (size != sendByte.Length) {
					sock.Close();
					Logging.PutString("_FindRouter : End [Send error]");
					m_LastResultMsg = "コマンド送信エラー";
					m_LastResult = UPNP_ERR_SEND;
					return m_LastResult;
				}

				// Recive 
				byte[] recvByte = new byte[1024];
				// Reads a single datagram of up to 1024 bytes. When nothing arrives, ReceiveFrom
				// throws on timeout, so a silent network ends in UPNP_ERR_EXCEPTION rather than
				// UPNP_ERR_RECV.
				size = sock.ReceiveFrom(recvByte, ref device);
				if (0 < size) {
					// The sender's address becomes m_RouterEndPoint, which is later matched
					// against interface gateways.
					Device = (IPEndPoint)device;
					Responce = System.Text.Encoding.ASCII.GetString(recvByte, 0, size);
					Logging.PutString("Recive data" + System.Environment.NewLine + Responce);
					m_LastResultMsg = MSG_SUCCESS;
					m_LastResult = UPNP_SUCCESS;

					size = sock.Available;
				}
				else {
					Logging.PutString("Recive byte is zero!");
					m_LastResultMsg = "レスポンス受信なし";
					m_LastResult = UPNP_ERR_RECV;
				}
			}
			catch (Exception e) {
				// The socket is closed on every exit path: a short send, an exception, or a normal
				// finish.
				sock.Close();
				Logging.PutString("_FindRouter : Except end [" + e.Message + "]");
				Logging.PutString(e.StackTrace);
				m_LastResultMsg = e.Message;
				m_LastResult = UPNP_ERR_EXCEPTION;
				return m_LastResult;
			}

			sock.Close();
			Logging.PutString("_FindRouter : End [Success]");

			return m_LastResult;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//  _GetServiceUrl
		//
		private bool _GetServiceUrl(string ServiceDoc, out string BaseURL, out string SeriveConn, out string ControlUrl)
		{
			// All three outputs start empty, so a failure leaves empty strings in the caller's
			// fields.
			BaseURL = "";
			SeriveConn = "";
			ControlUrl = "";

			try {
				XmlDocument doc = new XmlDocument { XmlResolver = null };
				XmlNode node;
				doc.LoadXml(ServiceDoc);
				XmlNamespaceManager mng = new XmlNamespaceManager(doc.NameTable);
				// The description uses a default namespace, so XPath needs a prefix bound to it
				// for any element to match; "tns" is that prefix.
				mng.AddNamespace("tns", "urn:schemas-upnp-org:device-1-0");
				// Device Type
				node = doc.SelectSingleNode("//tns:device/tns:deviceType/text()", mng);
				if (node == null) {
					Logging.PutString("_GetServiceUrl : Not found InternetGatewayDevice <0>");
					m_LastResultMsg = "ｻｰﾋﾞｽﾄﾞｷｭﾒﾝﾄに[InternetGatewayDevice]情報が見つかりません";
					m_LastResult = UPNP_ERR_GATEWAY;
					return false;
				}
				if (node.Value.Contains("InternetGatewayDevice") == false) {
					Logging.PutString("_GetServiceUrl : Not found InternetGatewayDevice <1>");
					m_LastResultMsg = "ｻｰﾋﾞｽﾄﾞｷｭﾒﾝﾄに[InternetGatewayDevice]情報が見つかりません";
					m_LastResult = UPNP_ERR_GATEWAY;
					return false;
				}
				// URL Base
				node = doc.SelectSingleNode("//tns:URLBase/text()", mng);
				if (node == null) {
					Logging.PutString("_GetServiceUrl : Not found URLBase");
					BaseURL = "";
				}
				else {
					BaseURL = node.Value.ToString();
				}
				// Control URL
				node = doc.SelectSingleNode("//tns:service[tns:serviceType=\"urn:schemas-upnp-org:service:WANPPPConnection:1\"]/tns:controlURL/text()", mng);
				if (node != null) {
					SeriveConn = "urn:schemas-upnp-org:service:WANPPPConnection:1";
					ControlUrl = node.Value;
					return true;
				}
				node = doc.SelectSingleNode("//tns:service[tns:serviceType=\"urn:schemas-upnp-org:service:WANIPConnection:1\"]/tns:controlURL/text()", mng);
				if (node != null) {
					SeriveConn = "urn:schemas-upnp-org:service:WANIPConnection:1";
					ControlUrl = node.Value;
					return true;
				}
				// Reached when neither service type has a controlURL; false is returned with
				// UPNP_ERR_CONNECTION.
				Logging.PutString("_GetServiceUrl : Not found Connection");
				m_LastResultMsg = "ｻｰﾋﾞｽﾄﾞｷｭﾒﾝﾄからｺﾈｸｼｮﾝ情報が見つかりません";
				m_LastResult = UPNP_ERR_CONNECTION;
			}
			catch (Exception e) {
				// A document that does not parse as XML also ends here, as UPNP_ERR_EXCEPTION.
				Logging.PutString("_GetServiceUrl : Exceptiuon [" + e.Message + "]");
				Logging.PutString(e.StackTrace);
				m_LastResultMsg = "ｻｰﾋﾞｽﾄﾞｷｭﾒﾝﾄ解析中に例外発生";
				m_LastResult = UPNP_ERR_EXCEPTION;
			}

			return false;
		}


		//////////////////////////////////////////////////////////////////////
		//
		//  _SendSoapCommand
		//
		private int _SendSoapCommand(string _command, out string Responce)
		{
			// Each command opens its own TCP connection to m_RouterBaseEndPoint and reads until
			// the router closes it. UPNP_SUCCESS means only that some bytes arrived; the HTTP
			// status is left to _CheckResponse.
			Logging.PutString("_SendSoapCommand : Command=" + _command);

			Responce = "";
			Socket sock = null;
			try {
				// The body is built first because CONTENT-LENGTH must equal its UTF-8 byte count.
				string soapBodyStr = CreateSoapBody(_command);
				byte[] soapBody = System.Text.Encoding.UTF8.GetBytes(soapBodyStr);

				// The control URL goes into the request line exactly as the description gave it.
				// The SOAPACTION value is the service type and the command joined by '#', and the
				// header ends with one empty line.
				string soapHeadStr =
					m_DevicePost + " " + m_RouterControlURL + " HTTP/1.1" + m_DeviceNewLine +
					"HOST: " + m_RouterBaseEndPoint.ToString() + m_DeviceNewLine +
					"CONTENT-LENGTH: " + soapBody.Length + m_DeviceNewLine +
					"CONTENT-TYPE: text/xml; charset=\"utf-8\"" + m_DeviceNewLine +
					"SOAPACTION: \"" + m_RouterServiceType + "#" + _command + "\"" + m_DeviceNewLine + m_DeviceNewLine;

				byte[] soapHead = System.Text.Encoding.UTF8.GetBytes(soapHeadStr);
				// Header and body are joined into one buffer so that both go out in one Send call.
				byte[] soap = new byte[soapHead.Length + soapBody.Length];
				soapHead.CopyTo(soap, 0);
				soapBody.CopyTo(soap, soapHead.Length);

				Logging.PutString("Send data" + System.Environment.NewLine + soapHeadStr + soapBodyStr);

				// Send
				sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				EndPoint device = m_RouterBaseEndPoint;
				// Uses the clamped ReciveTime value in milliseconds; Receive throws when it runs
				// out, and that ends in UPNP_ERR_EXCEPTION.
				sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, ReciveTime);
				sock.Connect(device);

				int size = sock.Send(soap, soap.Length, SocketFlags.None);
				if (size != soap.Length) {
					sock.Close();
					Logging.PutString("_SendSoapCommand : End [Send Error]");
					m_LastResultMsg = "コマンド送信エラー";
					m_LastResult = UPNP_ERR_SEND;
					return m_LastResult;
				}

				// Receive
				byte[] recvBuf = new byte[1024];
				MemoryStream ms = new MemoryStream();
				// Keeps reading until Receive returns 0, that is, until the router closes the
				// connection. A router that holds the connection open runs into the timeout, and
				// the data read so far is discarded.
				while (true)
				{
					size = sock.Receive(recvBuf, recvBuf.Length, SocketFlags.None);
					if (size == 0)
						break;
					ms.Write(recvBuf, 0, size);
				}

				if (0 < ms.Length) {
					// GetBuffer can be longer than the data, so the length limits the copy. ASCII
					// decoding turns every non-ASCII byte into '?'.
					Responce = System.Text.Encoding.ASCII.GetString(ms.GetBuffer(), 0, (int)ms.Length);
					Logging.PutString("Recive data" + System.Environment.NewLine + Responce);
					m_LastResultMsg = MSG_SUCCESS;
					m_LastResult = UPNP_SUCCESS;
				}
				else {
					Logging.PutString("Recive byte is zero!");
					m_LastResultMsg = "レスポンス受信なし";
					m_LastResult = UPNP_ERR_RECV;
				}
				ms.Close();

				sock.Shutdown(SocketShutdown.Both);
				sock.Close();

				Logging.PutString("_SendSoapCommand : End Success");
			}
			catch (Exception e) {
				if (sock != null) {
					sock.Close();
				}
				Logging.PutString("_SendSoapCommand : Exceptiuon [" + e.Message + "]");
				Logging.PutString(e.StackTrace);
				m_LastResultMsg = e.Message;
				m_LastResult = UPNP_ERR_EXCEPTION;
			}

			return m_LastResult;
		}


		//////////////////////////////////////////////////////////////////////
		//
		//  CreateSoapBody
		//
		private string CreateSoapBody(string _command)
		{
			// Each element sits on its own line with the same single m_DeviceXmlHeader prefix, not
			// nested indentation. A command name not listed below produces an envelope with an
			// empty Body.
			string soapBody = ""
			   + "<?xml version=\"1.0\"?>"	+	m_DeviceNewLine
			   + m_DeviceXmlHeader
			   + "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">"
			   + m_DeviceNewLine
			   + m_DeviceXmlHeader
			   + "<SOAP-ENV:Body>"
			   + m_DeviceNewLine;
			if (_command == "GetExternalIPAddress") {
				soapBody += m_DeviceXmlHeader
				   + "<m:GetExternalIPAddress xmlns:m=\""
				   + m_RouterServiceType
				   + "\"></m:GetExternalIPAddress>"
				   + m_DeviceNewLine;
			}
			else if (_command == "AddPortMapping") {
				// Integer fields are written in their default decimal form, and the text fields
				// are placed between the tags as they are.
				soapBody += m_DeviceXmlHeader
				   + "<u:AddPortMapping xmlns:u=\""
				   + m_RouterServiceType
				   + "\">"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewRemoteHost dt:dt=\"string\"></NewRemoteHost>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewExternalPort dt:dt=\"ui2\">"
				   + m_ExternalPort
				   + "</NewExternalPort>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewProtocol dt:dt=\"string\">"
				   + m_Protocol
				   + "</NewProtocol>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewInternalPort dt:dt=\"ui2\">"
				   + m_InternalPort
				   + "</NewInternalPort>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewInternalClient dt:dt=\"string\">"
				   + m_InternalClient
				   + "</NewInternalClient>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewEnabled  dt:dt=\"boolean\">1</NewEnabled>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewPortMappingDescription dt:dt=\"string\">"
				   + m_PortMappingDescription
				   + "</NewPortMappingDescription>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewLeaseDuration dt:dt=\"ui4\">0</NewLeaseDuration>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "</u:AddPortMapping>"
				   + m_DeviceNewLine;
			}
			else if (_command == "DeletePortMapping") {
				soapBody += m_DeviceXmlHeader
				   + "<u:DeletePortMapping xmlns:u=\""
				   + m_RouterServiceType
				   + "\">"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewRemoteHost dt:dt=\"string\"></NewRemoteHost>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewExternalPort dt:dt=\"ui2\">"
				   + m_ExternalPort
				   + "</NewExternalPort>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewProtocol dt:dt=\"string\">"
				   + m_Protocol
				   + "</NewProtocol>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "</u:DeletePortMapping>"
				   + m_DeviceNewLine;
			}
			else if (_command == "GetGenericPortMappingEntry") {
				// The index comes from m_PortMappingIndex, which the calling method sets just
				// before sending.
				soapBody += m_DeviceXmlHeader
				   + "<m:GetGenericPortMappingEntry xmlns:m=\""
				   + m_RouterServiceType
				   + "\">"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "<NewPortMappingIndex dt:dt=\"ui2\">"
				   + m_PortMappingIndex
				   + "</NewPortMappingIndex>"
				   + m_DeviceNewLine
				   + m_DeviceXmlHeader
				   + "</m:GetGenericPortMappingEntry>"
				   + m_DeviceNewLine;
			}
			// The closing Body and Envelope tags are added for every command, including unknown
			// ones.
			soapBody += m_DeviceXmlHeader
			   + "</SOAP-ENV:Body>"
			   + m_DeviceNewLine
			   + m_DeviceXmlHeader
			   + "</SOAP-ENV:Envelope>"
			   + m_DeviceNewLine;

			return soapBody;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//  _CheckResponse
		//
		private int _CheckResponse(string _response, out string _sorp)
		{
			XmlDocument xmldoc = new XmlDocument { XmlResolver = null };
			XmlNodeList xNodes;
			int sorp_pos;

			// The reply was decoded as ASCII, so lower-casing keeps every position the same, and
			// indexes found in test_sp can be used on _response.
			string test_sp = _response.ToLower();
			sorp_pos = test_sp.IndexOf(SOAP_HEADER);
			if (sorp_pos < 0) {
				// Without an XML declaration, the search falls back to the first "envelope" and
				// walks back to the '<' before it. For example, in "<s:Envelope" the XML is taken
				// to start at '<'.
				sorp_pos = test_sp.IndexOf("envelope");
				if (0 <= sorp_pos) {
					for (; ; )
					{
						sorp_pos--;
						if (test_sp[sorp_pos] == '<') {
							break;
						}
					}
				}
			}

			// Any reply without "200 OK" somewhere in it is treated as a router error. The SOAP
			// fault's errorCode goes into m_LastResultUPnP and the message, and its
			// errorDescription into the message. Every path in this branch returns UPNP_ERR_ROUTER
			// with an empty _sorp.
			if (_response.Contains("200 OK") == false) {
				m_LastResultMsg = "ﾙｰﾀｰ処理ｴﾗｰ";
				if (sorp_pos >= 0) {
					_sorp = _response.Substring(sorp_pos);
					try {
						xmldoc.LoadXml(_sorp);
					}
					catch (XmlException e) {
						m_LastResultMsg = "ﾙｰﾀｰ処理ｴﾗｰ [" + e.Message + "]";
						m_LastResult = UPNP_ERR_ROUTER;
						_sorp = "";
						return UPNP_ERR_ROUTER;
					}
					xNodes = xmldoc.GetElementsByTagName("errorCode");
					if (xNodes.Count > 0) {
						m_LastResultMsg = m_LastResultMsg + " [" + xNodes[0].InnerXml.Trim() + "]";
						// The code is stored untrimmed, and GetGenericPortMappingEntrys compares
						// this exact text with "713".
						m_LastResultUPnP = xNodes[0].InnerXml;
					}
					xNodes = xmldoc.GetElementsByTagName("errorDescription");
					if (xNodes.Count > 0) {
						m_LastResultMsg = m_LastResultMsg + " (" + xNodes[0].InnerXml.Trim() + ")";
					}
				}
				Logging.PutString("_CheckResponse : End [Internal Server Error] (" + m_LastResultUPnP + ")");
				m_LastResult = UPNP_ERR_ROUTER;
				_sorp = "";
				return UPNP_ERR_ROUTER;
			}

			// A "200 OK" reply with no XML part is also rejected.
			if (sorp_pos < 0) {
				Logging.PutString("_CheckResponse : End [No soap responce] ");
				m_LastResultMsg = "ﾙｰﾀｰ処理ｴﾗｰ [No soap responce]";
				m_LastResult = UPNP_ERR_ROUTER;
				_sorp = "";
				return UPNP_ERR_ROUTER;
			}

			// Everything from the XML start onward is kept, so the returned text begins at the
			// declaration or at the Envelope tag.
			_sorp = _response.Substring(sorp_pos);
			try {
				xmldoc.LoadXml(_sorp);
			}
			catch (XmlException e) {
				Logging.PutString("_CheckResponse : End [xml exception] (" + e.Message + ")");
				m_LastResultMsg = "ﾙｰﾀｰ処理ｴﾗｰ [" + e.Message + "]";
				m_LastResult = UPNP_ERR_ROUTER;
				_sorp = "";
				return UPNP_ERR_ROUTER;
			}

			Logging.PutString("_CheckResponse : Success" + System.Environment.NewLine + _sorp);
			return UPNP_SUCCESS;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//  _GetMyIP
		//
		private IPAddress _GetMyIP(IPEndPoint RouterEndPoint)
		{
			// The zero address is both the value returned when nothing matches and the value the
			// filter below skips.
			IPAddress rc = new IPAddress(0);
			NetworkInterface[] nic = NetworkInterface.GetAllNetworkInterfaces();
			foreach (NetworkInterface ni in nic)
			{
				IPInterfaceProperties prop = ni.GetIPProperties();
				foreach (GatewayIPAddressInformation gateway in prop.GatewayAddresses)
				{
					// Only the address is compared; the first interface with the router as a
					// gateway decides the result, even if other interfaces match as well.
					if (RouterEndPoint.Address.Equals(gateway.Address)) {
						foreach (UnicastIPAddressInformation info in prop.UnicastAddresses)
						{
							// Returns the first IPv4 unicast address of that interface that is not
							// the zero address.
							if (info.Address.AddressFamily == AddressFamily.InterNetwork && rc.Equals(info.Address) == false) {
								return info.Address;
							}
						}
					}
				}
			}

			return rc;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//  _GetReturnStringXml
		//
		//	SOAP Responseから指定情報を取得
		//
		private string _GetReturnStringXml(string _command, string _response)
		{
			// Unlike _CheckResponse, this finds the XML declaration with a case-sensitive search,
			// and it loads the XML before looking at the HTTP status.
			XmlDocument xmldoc = new XmlDocument { XmlResolver = null };
			XmlNodeList xNodes;
			string result;
			int sorp_pos = _response.IndexOf(SOAP_HEADER);

			result = _response;
			if (sorp_pos < 0) {
				m_LastResultMsg = "ﾙｰﾀｰ処理ｴﾗｰ [No responce]";
				m_LastResult = UPNP_ERR_ROUTER;
				return "";
			}
			result = result.Substring(sorp_pos);
			try {
				xmldoc.LoadXml(result);
			}
			catch (XmlException e) {
				m_LastResultMsg = "ﾙｰﾀｰ処理ｴﾗｰ [" + e.Message + "]";
				m_LastResult = UPNP_ERR_ROUTER;
				return "";
			}

			// A reply without "200 OK" records the fault's errorCode and errorDescription the same
			// way _CheckResponse does, and returns an empty string.
			if (_response.Contains("200 OK") == false) {
				m_LastResultMsg = "ﾙｰﾀｰ処理ｴﾗｰ";
				xNodes = xmldoc.GetElementsByTagName("errorCode");
				if (xNodes.Count > 0) {
					m_LastResultMsg = m_LastResultMsg + " [" + xNodes[0].InnerXml.Trim() + "]";
					m_LastResultUPnP = xNodes[0].InnerXml;
				}
				xNodes = xmldoc.GetElementsByTagName("errorDescription");
				if (xNodes.Count > 0) {
					m_LastResultMsg = m_LastResultMsg + " (" + xNodes[0].InnerXml.Trim() + ")";
				}
				m_LastResult = UPNP_ERR_ROUTER;
				return "";
			}

			// If NewExternalIPAddress is missing, result is left as the XML text starting at the
			// declaration.
			if (_command == "GetExternalIPAddress") {
				xNodes = xmldoc.GetElementsByTagName("NewExternalIPAddress");
				if (xNodes.Count > 0) {
					result = xNodes[0].InnerXml.Trim();
				}
			}
			else if (_command == "AddPortMapping") {
				// Add and delete replies carry no data, so a fixed text marks success.
				result = "Success!!";
			}
			else if (_command == "DeletePortMapping") {
				result = "Success!!";
			}
			else if (_command == "GetGenericPortMappingEntry") {
				// Builds the same eight space-separated fields, in the same order, as
				// GetGenericPortMappingEntry.
				result = "";
				xNodes = xmldoc.GetElementsByTagName("NewRemoteHost");
				if (xNodes.Count > 0) {
					result += xNodes[0].InnerXml.Trim();
				}
				result += " ";
				xNodes = xmldoc.GetElementsByTagName("NewExternalPort");
				if (xNodes.Count > 0) {
					result += xNodes[0].InnerXml.Trim();
				}
				result += " ";
				xNodes = xmldoc.GetElementsByTagName("NewProtocol");
				if (xNodes.Count > 0) {
					result += xNodes[0].InnerXml.Trim();
				}
				result += " ";
				xNodes = xmldoc.GetElementsByTagName("NewInternalPort");
				if (xNodes.Count > 0) {
					result += xNodes[0].InnerXml.Trim();
				}
				result += " ";
				xNodes = xmldoc.GetElementsByTagName("NewInternalClient");
				if (xNodes.Count > 0) {
					result += xNodes[0].InnerXml.Trim();
				}
				result += " ";
				xNodes = xmldoc.GetElementsByTagName("NewEnabled");
				if (xNodes.Count > 0) {
					result += xNodes[0].InnerXml.Trim();
				}
				result += " ";
				xNodes = xmldoc.GetElementsByTagName("NewPortMappingDescription");
				if (xNodes.Count > 0) {
					result += xNodes[0].InnerXml.Trim();
				}
				result += " ";
				xNodes = xmldoc.GetElementsByTagName("NewLeaseDuration");
				if (xNodes.Count > 0) {
					result += xNodes[0].InnerXml.Trim();
				}
			}
			return result;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//  _GetReturnString
		//
		//	SOAP Responseから指定情報を取得
		//
		private string _GetReturnString(string _command, string _response)
		{
			string result = _response;
			// Needs the reply to begin with the status line itself, for HTTP/1.1 or HTTP/1.0; any
			// other start is treated as a router error.
			if (result.StartsWith("HTTP/1.1 200 OK") == false && result.StartsWith("HTTP/1.0 200 OK") == false) {
				m_LastResultMsg = "ﾙｰﾀｰ処理ｴﾗｰ";
				m_LastResult = UPNP_ERR_ROUTER;
				return "";
			}

			if (_command == "GetExternalIPAddress") {
				string StartStr = "<NewExternalIPAddress>";
				string EndStr = "</NewExternalIPAddress>";
				// Works by plain text search, so it matches only an unprefixed tag with no
				// attributes, and takes the text up to the first closing tag after it.
				result = result.Substring(result.IndexOf(StartStr) + StartStr.Length);
				result = result.Substring(0, result.IndexOf(EndStr));
			}
			else if (_command == "AddPortMapping") {
				result = "Success!!";
			}
			else if (_command == "DeletePortMapping") {
				result = "Success!!";
			}
			else if (_command == "GetGenericPortMappingEntry") {
				// For each field, sr gets the rest of the response after that field's start tag
				// and is then cut at the field's end tag, so each step adds one value and a space
				// to what was built before.
				string sr = "";
				string StartStr = "<NewRemoteHost>";
				string EndStr = "</NewRemoteHost>";
				sr += result.Substring(result.IndexOf(StartStr) + StartStr.Length);
				sr = sr.Substring(0, sr.IndexOf(EndStr));
				sr += " ";
				StartStr = "<NewExternalPort>";
				EndStr = "</NewExternalPort>";
				sr += result.Substring(result.IndexOf(StartStr) + StartStr.Length);
				sr = sr.Substring(0, sr.IndexOf(EndStr));
				sr += " ";
				StartStr = "<NewProtocol>";
				EndStr = "</NewProtocol>";
				sr += result.Substring(result.IndexOf(StartStr) + StartStr.Length);
				sr = sr.Substring(0, sr.IndexOf(EndStr));
				sr += " ";
				StartStr = "<NewInternalPort>";
				EndStr = "</NewInternalPort>";
				sr += result.Substring(result.IndexOf(StartStr) + StartStr.Length);
				sr = sr.Substring(0, sr.IndexOf(EndStr));
				sr += " ";
				StartStr = "<NewInternalClient>";
				EndStr = "</NewInternalClient>";
				sr += result.Substring(result.IndexOf(StartStr) + StartStr.Length);
				sr = sr.Substring(0, sr.IndexOf(EndStr));
				sr += " ";
				StartStr = "<NewEnabled>";
				EndStr = "</NewEnabled>";
				sr += result.Substring(result.IndexOf(StartStr) + StartStr.Length);
				sr = sr.Substring(0, sr.IndexOf(EndStr));
				sr += " ";
				StartStr = "<NewPortMappingDescription>";
				EndStr = "</NewPortMappingDescription>";
				sr += result.Substring(result.IndexOf(StartStr) + StartStr.Length);
				sr = sr.Substring(0, sr.IndexOf(EndStr));
				sr += " ";
				StartStr = "<NewLeaseDuration>";
				EndStr = "</NewLeaseDuration>";
				sr += result.Substring(result.IndexOf(StartStr) + StartStr.Length);
				sr = sr.Substring(0, sr.IndexOf(EndStr));
				result = sr;
			}
			return result;
		}

	}
}
