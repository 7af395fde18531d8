#!/usr/bin/env python3
"""Stand-in for the eProcurement web service and for the proxy and internet behind it.

The real service and the internet can't be had on this machine. This small SOAP 1.1 server
(document/literal, wrapped) answers the operations that SYMETRO.WebServices.EProcWebServiceProxy
calls, with the documents in an inbox folder, and writes sent orders into an outbox folder.
A request whose request line holds an absolute URL is taken as a proxied one: with --proxy-user it
asks for Basic proxy authentication, then serves its own address as usual and answers any other
host with a short page, standing in for the internet. It binds to 127.0.0.1 only.

python3 stubs/eproc_service.py --port 8080 --account school:secret [--account NAME:PASSWORD ...]
    [--inbox DIR] [--outbox DIR] [--proxy-user NAME:PASSWORD]
"""
import argparse
import base64
import datetime
import os
import re
import secrets
import tempfile
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit
from xml.sax.saxutils import escape

OTS = "http://www.dcsf.gov.uk/open/webservices/ots"
SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
HERE = os.path.dirname(os.path.abspath(__file__))


class Fault(Exception):
    """Answered as a SOAP fault whose faultstring is the message."""


class EProcService:
    """The operations, over the accounts, the inbox's documents and the outbox."""

    def __init__(self, accounts, inbox, outbox):
        self.accounts = accounts
        self.inbox = inbox
        self.outbox = outbox
        self.processed = {}

    def call(self, name, header, args):
        user = header.get("Username")
        if name != "ResetAll" and (user not in self.accounts or self.accounts[user] != header.get("Password")):
            raise Fault("Unauthorised")
        operation = getattr(self, "op_" + name, None)
        if operation is None:
            raise Fault("Unknown operation " + name)
        return operation(user, args)

    def documents(self):
        """(DocumentID, received time in UTC) of each file in the inbox, oldest first."""
        found = []
        for name in os.listdir(self.inbox):
            if name.endswith(".xml"):
                received = os.path.getmtime(os.path.join(self.inbox, name))
                found.append((name[:-4], datetime.datetime.fromtimestamp(received, datetime.timezone.utc)))
        return sorted(found, key=lambda doc: doc[1])

    def index(self, begin=None):
        xml = ["<Index>"]
        for doc_id, received in self.documents():
            if begin is None or received >= begin:
                xml.append("<DocumentSummary><DocumentID>%s</DocumentID><Received>%s</Received>"
                           "<Processed>%s</Processed></DocumentSummary>"
                           % (escape(doc_id), received.strftime("%Y-%m-%dT%H:%M:%SZ"),
                              "true" if self.processed.get(doc_id) else "false"))
        return "".join(xml + ["</Index>"])

    def path_of(self, doc_id):
        if doc_id + ".xml" not in os.listdir(self.inbox):
            raise Fault("Document does not exist: " + doc_id)
        return os.path.join(self.inbox, doc_id + ".xml")

    def op_ChangePassword(self, user, args):
        password = secrets.token_urlsafe(12)
        self.accounts[user] = password
        return password

    def op_FetchIndex(self, user, args):
        return self.index()

    def op_FetchIndexFromDate(self, user, args):
        return self.index(parse_datetime(args["BeginDate"]))

    def op_FetchDoc(self, user, args):
        with open(self.path_of(args["DocID"]), encoding="utf-8") as f:
            return f.read()

    def op_UpdateDocumentStatus(self, user, args):
        self.path_of(args["DocID"])
        self.processed[args["DocID"]] = args["Processed"] == "true"
        return True

    def op_SendOrder(self, user, args):
        try:
            root = ET.fromstring(args.get("Document") or "")
        except ET.ParseError:
            raise Fault("InvalidOrderXml: the document is not well-formed XML")
        if root.tag.split("}")[-1] != "MC_Order_Confirm":
            raise Fault("InvalidOrderXml: the root element is not MC_Order_Confirm")
        os.makedirs(self.outbox, exist_ok=True)
        handle, path = tempfile.mkstemp(prefix="order-", suffix=".xml", dir=self.outbox)
        with os.fdopen(handle, "w", encoding="utf-8") as f:
            f.write(args["Document"])
        return True

    def op_ResetAll(self, user, args):
        self.processed.clear()
        return True


def parse_datetime(text):
    """An xs:dateTime as XmlSerializer writes it; one with no offset is taken as UTC."""
    match = re.match(r"(\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d)(\.\d+)?(Z|[+-]\d\d:\d\d)?$", text.strip())
    if match is None:
        raise Fault("Invalid BeginDate " + text)
    value = datetime.datetime.strptime(match.group(1), "%Y-%m-%dT%H:%M:%S")
    if match.group(2):
        value = value.replace(microsecond=int(match.group(2)[1:7].ljust(6, "0")))
    offset = match.group(3)
    if offset and offset != "Z":
        sign = -1 if offset[0] == "-" else 1
        value -= sign * datetime.timedelta(hours=int(offset[1:3]), minutes=int(offset[4:6]))
    return value.replace(tzinfo=datetime.timezone.utc)


def envelope(body):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>%s'
            '</soap:Body></soap:Envelope>' % (SOAP, body)).encode("utf-8")


def children(element):
    return {child.tag.split("}")[-1]: child.text or "" for child in element}


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_GET(self):
        self.handle_request(lambda body: self.answer(200, "text/plain", b"eProcurement service stand-in\n"))

    def do_POST(self):
        self.handle_request(self.soap)

    def handle_request(self, serve_own):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if self.path.startswith("http://"):
            proxy_user = self.server.proxy_user
            given = self.headers.get("Proxy-Authorization", "")
            if proxy_user and given != "Basic " + base64.b64encode(proxy_user.encode()).decode():
                self.send_response(407)
                self.send_header("Proxy-Authenticate", 'Basic realm="proxy"')
                self.send_header("Content-Length", "0")
                self.end_headers()
                return
            url = urlsplit(self.path)
            if url.hostname not in ("127.0.0.1", "localhost") or url.port != self.server.server_port:
                page = "<html><body>Internet stand-in: %s</body></html>\n" % escape(self.path)
                return self.answer(200, "text/html", page.encode("utf-8"))
        serve_own(body)

    def soap(self, body):
        try:
            envelope_element = ET.fromstring(body)
            header = envelope_element.find("{%s}Header/{%s}AuthHeader" % (SOAP, OTS))
            operation = next(iter(envelope_element.find("{%s}Body" % SOAP)))
            name = operation.tag.split("}")[-1]
            result = self.server.service.call(name, {} if header is None else children(header),
                                              children(operation))
        except Fault as fault:
            return self.fault("soap:Server", str(fault))
        except (ET.ParseError, StopIteration, TypeError, KeyError):
            return self.fault("soap:Client", "Malformed SOAP request")
        text = ("true" if result else "false") if isinstance(result, bool) else escape(result)
        self.answer(200, "text/xml; charset=utf-8", envelope(
            '<%sResponse xmlns="%s"><%sResult>%s</%sResult></%sResponse>'
            % (name, OTS, name, text, name, name)))

    def fault(self, code, text):
        self.answer(500, "text/xml; charset=utf-8", envelope(
            "<soap:Fault><faultcode>%s</faultcode><faultstring>%s</faultstring></soap:Fault>"
            % (code, escape(text))))

    def answer(self, status, content_type, data):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8080)
    parser.add_argument("--account", action="append", default=[], help="NAME:PASSWORD")
    parser.add_argument("--inbox", default=os.path.join(HERE, "inbox"))
    parser.add_argument("--outbox", default=os.path.join(HERE, "outbox"))
    parser.add_argument("--proxy-user", help="NAME:PASSWORD that a proxied request must give")
    options = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", options.port), Handler)
    server.daemon_threads = True
    server.service = EProcService(dict(a.split(":", 1) for a in options.account),
                                  options.inbox, options.outbox)
    server.proxy_user = options.proxy_user
    print("eProcurement stand-in on http://127.0.0.1:%d/" % options.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
