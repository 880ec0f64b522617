#!/usr/bin/env python3
"""Stand-in for a UPnP Internet Gateway Device (a home router), for the UPnP screen here.

Listens on 127.0.0.1 only. Answers an SSDP M-SEARCH on UDP port 1900 with the URL of its device
description, serves that description (an InternetGatewayDevice with a WANIPConnection:1 service)
over HTTP, and handles the SOAP actions the UPnP class sends: GetExternalIPAddress,
AddPortMapping, DeletePortMapping and GetGenericPortMappingEntry, keeping the port mappings in
memory. Each reply closes its connection.

Usage: upnp_router.py EXTERNAL_IP [HTTP_PORT]   (HTTP_PORT 0 or absent: any free port)
Prints "ready" once both sockets listen.
"""
import re
import socket
import socketserver
import sys
import threading

ADDRESS = "127.0.0.1"
SERVICE = "urn:schemas-upnp-org:service:WANIPConnection:1"
CONTROL_URL = "/ctl/IPConn"
FIELDS = ("NewRemoteHost", "NewExternalPort", "NewProtocol", "NewInternalPort",
          "NewInternalClient", "NewEnabled", "NewPortMappingDescription", "NewLeaseDuration")

DESCRIPTION = """<?xml version="1.0"?>
<root xmlns="urn:schemas-upnp-org:device-1-0">
<specVersion><major>1</major><minor>0</minor></specVersion>
<URLBase>http://{host}/</URLBase>
<device>
<deviceType>urn:schemas-upnp-org:device:InternetGatewayDevice:1</deviceType>
<friendlyName>UPnP router stand-in</friendlyName>
<deviceList><device>
<deviceType>urn:schemas-upnp-org:device:WANDevice:1</deviceType>
<deviceList><device>
<deviceType>urn:schemas-upnp-org:device:WANConnectionDevice:1</deviceType>
<serviceList><service>
<serviceType>{service}</serviceType>
<serviceId>urn:upnp-org:serviceId:WANIPConn1</serviceId>
<controlURL>{control}</controlURL>
</service></serviceList>
</device></deviceList>
</device></deviceList>
</device>
</root>
"""

ENVELOPE = ('<?xml version="1.0"?>\r\n<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/" '
            's:encodingStyle="http://schemas.xmlsoap.org/soap/encoding/"><s:Body>{}</s:Body></s:Envelope>\r\n')

FAULT = ('<s:Fault><faultcode>s:Client</faultcode><faultstring>UPnPError</faultstring><detail>'
         '<UPnPError xmlns="urn:schemas-upnp-org:control-1-0"><errorCode>{}</errorCode>'
         '<errorDescription>{}</errorDescription></UPnPError></detail></s:Fault>')

mappings = []
lock = threading.Lock()
external_ip = ""


def soap_action(action, args):
    """Carries out one action; returns (errorCode or None, output arguments or description)."""
    key = (args.get("NewExternalPort", ""), args.get("NewProtocol", "").upper())
    with lock:
        if action == "GetExternalIPAddress":
            return None, {"NewExternalIPAddress": external_ip}
        if action == "GetGenericPortMappingEntry":
            index = int(args.get("NewPortMappingIndex", "-1"))
            if not 0 <= index < len(mappings):
                return 713, "SpecifiedArrayIndexInvalid"
            return None, mappings[index]
        if action == "AddPortMapping":
            entry = {name: args.get(name, "") for name in FIELDS}
            entry["NewProtocol"] = key[1]
            mappings[:] = [m for m in mappings if (m["NewExternalPort"], m["NewProtocol"]) != key]
            mappings.append(entry)
            return None, {}
        if action == "DeletePortMapping":
            found = [m for m in mappings if (m["NewExternalPort"], m["NewProtocol"]) == key]
            if not found:
                return 714, "NoSuchEntryInArray"
            mappings.remove(found[0])
            return None, {}
    return 401, "Invalid Action"


class HttpHandler(socketserver.StreamRequestHandler):
    def handle(self):
        data = b""
        while not re.search(rb"\r?\n\r?\n", data):
            chunk = self.request.recv(4096)
            if not chunk:
                return
            data += chunk
        head, body = re.split(rb"\r?\n\r?\n", data, maxsplit=1)
        lines = head.decode("latin-1").splitlines()
        method, path = lines[0].split()[:2]
        headers = {}
        for line in lines[1:]:
            name, _, value = line.partition(":")
            headers[name.strip().upper()] = value.strip()
        length = int(headers.get("CONTENT-LENGTH", "0"))
        while len(body) < length:
            chunk = self.request.recv(4096)
            if not chunk:
                break
            body += chunk
        if method == "GET":
            host = "%s:%d" % self.server.server_address
            self.reply("200 OK", DESCRIPTION.format(host=host, service=SERVICE, control=CONTROL_URL))
        elif method in ("POST", "M-POST") and path == CONTROL_URL:
            self.soap(headers, body.decode("utf-8", "replace"))
        else:
            self.reply("404 Not Found", "")

    def soap(self, headers, body):
        soapaction = headers.get("SOAPACTION", headers.get("01-SOAPACTION", ""))
        action = soapaction.strip('"').rpartition("#")[2]
        args = {m.group(1): m.group(2).strip()
                for m in re.finditer(r"<(New\w+)[^>]*>(.*?)</\1>", body, re.S)}
        code, result = soap_action(action, args)
        if code is not None:
            self.reply("500 Internal Server Error", ENVELOPE.format(FAULT.format(code, result)))
            return
        out = "".join("<{0}>{1}</{0}>".format(k, v) for k, v in result.items())
        self.reply("200 OK", ENVELOPE.format('<u:{0}Response xmlns:u="{1}">{2}</u:{0}Response>'.format(
            action, SERVICE, out)))

    def reply(self, status, text):
        body = text.encode("utf-8")
        head = ("HTTP/1.1 %s\r\nCONTENT-TYPE: text/xml; charset=\"utf-8\"\r\nCONTENT-LENGTH: %d\r\n"
                "CONNECTION: close\r\n\r\n" % (status, len(body)))
        self.wfile.write(head.encode("ascii") + body)


def serve_ssdp(sock, location):
    while True:
        data, sender = sock.recvfrom(2048)
        if data.startswith(b"M-SEARCH"):
            sock.sendto(("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=120\r\nEXT:\r\n"
                         "LOCATION: %s\r\nST: upnp:rootdevice\r\n"
                         "USN: uuid:upnp-router-stand-in::upnp:rootdevice\r\n\r\n" % location).encode("ascii"),
                        sender)


def main():
    global external_ip
    external_ip = sys.argv[1]
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    http = socketserver.ThreadingTCPServer((ADDRESS, int(sys.argv[2]) if len(sys.argv) > 2 else 0), HttpHandler)
    ssdp = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    ssdp.bind((ADDRESS, 1900))
    location = "http://%s:%d/rootDesc.xml" % http.server_address
    threading.Thread(target=serve_ssdp, args=(ssdp, location), daemon=True).start()
    print("ready", flush=True)
    http.serve_forever()


if __name__ == "__main__":
    main()
