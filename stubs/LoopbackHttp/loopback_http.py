# Stands in, on 127.0.0.1, for the web services whose HTTP the product's own code does: Slack's Web API (files.info,
# the private file download, dialog.open), HubSpot's Forms API v2 form post, a SOAP 1.1 calculator service
# (POST /soap, as tempuri.org's ASMX: Add, Subtract, Multiply, Divide on intA and intB) and a REST service
# (any method on /rest/...: it answers with what it received, as JSON).
# Start: python3 loopback_http.py --token TOKEN --files DIR --form PORTAL/GUID ...; it prints its port and serves
# until its standard input closes. DIR holds one folder per Slack file ID with the file in it.
# GET /recorded/forms lists the form posts received.
import argparse, json, os, sys, threading, urllib.parse
import xml.etree.ElementTree as ET
from email.parser import BytesParser
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/"
CALC_NS = "http://tempuri.org/"
CALC = {"Add": lambda a, b: a + b, "Subtract": lambda a, b: a - b, "Multiply": lambda a, b: a * b,
        "Divide": lambda a, b: int(a / b)}
args = None
form_posts = []


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, *a):
        pass

    def answer(self, status, body=b"", content_type="application/json; charset=utf-8", headers=()):
        if isinstance(body, (dict, list)):
            body = json.dumps(body).encode()
        elif isinstance(body, str):
            body = body.encode()
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        for name, value in headers:
            self.send_header(name, value)
        self.end_headers()
        self.wfile.write(body)

    def params(self, body):
        url = urllib.parse.urlsplit(self.path)
        found = dict(urllib.parse.parse_qsl(url.query, keep_blank_values=True))
        if self.headers.get("Content-Type", "").startswith("application/x-www-form-urlencoded"):
            found.update(urllib.parse.parse_qsl(body.decode(), keep_blank_values=True))
        return url.path, found

    def slack_token(self, found):
        auth = self.headers.get("Authorization", "")
        return auth[7:] if auth.startswith("Bearer ") else found.get("token")

    def do_GET(self):
        self.handle_any(b"")

    def do_POST(self):
        self.handle_any(self.rfile.read(int(self.headers.get("Content-Length", 0))))

    do_PUT = do_DELETE = do_PATCH = do_POST

    def handle_any(self, body):
        path, found = self.params(body)
        if path.startswith("/api/"):
            if self.slack_token(found) != args.token:
                return self.answer(200, {"ok": False, "error": "invalid_auth"})
            if path == "/api/files.info":
                return self.files_info(found.get("file", ""))
            if path == "/api/dialog.open":
                return self.dialog_open(found)
            return self.answer(200, {"ok": False, "error": "unknown_method"})
        if path.startswith("/files-pri/"):
            return self.file_download(path)
        if path.startswith("/uploads/form/v2/"):
            return self.form_post(path, found)
        if path == "/recorded/forms":
            return self.answer(200, form_posts)
        if path == "/soap":
            return self.soap(body)
        if path.startswith("/rest/"):
            return self.rest(path, found, body)
        self.answer(404, {"error": "not found"})

    def slack_file(self, file_id):
        folder = os.path.join(args.files, os.path.basename(file_id)) if file_id and args.files else None
        names = sorted(os.listdir(folder)) if folder and os.path.isdir(folder) else []
        return (os.path.join(folder, names[0]), names[0]) if names else (None, None)

    def files_info(self, file_id):
        full, name = self.slack_file(file_id)
        if not full:
            return self.answer(200, {"ok": False, "error": "file_not_found"})
        url = "http://127.0.0.1:%d/files-pri/%s/%s" % (self.server.server_port, file_id, urllib.parse.quote(name))
        self.answer(200, {"ok": True, "file": {
            "id": file_id, "created": int(os.path.getmtime(full)), "name": name, "title": name,
            "mimetype": "application/octet-stream", "filetype": os.path.splitext(name)[1].lstrip("."),
            "size": os.path.getsize(full), "mode": "hosted", "is_external": False, "is_public": False,
            "url_private": url, "url_private_download": url + "?download=1"}})

    def file_download(self, path):
        parts = path.split("/")
        full, name = self.slack_file(parts[2] if len(parts) > 3 else "")
        if self.headers.get("Authorization") != "Bearer " + args.token:
            return self.answer(403, "Forbidden", "text/plain")
        if not full or urllib.parse.unquote(parts[3]) != name:
            return self.answer(404, "Not Found", "text/plain")
        with open(full, "rb") as f:
            self.answer(200, f.read(), "application/octet-stream")

    def dialog_open(self, found):
        if not found.get("trigger_id"):
            return self.answer(200, {"ok": False, "error": "invalid_trigger"})
        try:
            dialog = json.loads(found.get("dialog", ""))
        except ValueError:
            return self.answer(200, {"ok": False, "error": "invalid_json"})
        messages = ["[ERROR] missing required field: %s" % f for f in ("title", "callback_id", "elements")
                    if not dialog.get(f)]
        if len(dialog.get("title", "")) > 24:
            messages.append("[ERROR] must be less than 25 characters [json-pointer:/dialog/title]")
        for i, element in enumerate(dialog.get("elements") or []):
            messages += ["[ERROR] missing required field: %s [json-pointer:/dialog/elements/%d]" % (f, i)
                         for f in ("label", "name", "type") if not element.get(f)]
            if element.get("type") not in (None, "", "text", "textarea", "select"):
                messages.append("[ERROR] invalid type [json-pointer:/dialog/elements/%d/type]" % i)
        if messages:
            return self.answer(200, {"ok": False, "error": "validation_errors",
                                     "response_metadata": {"messages": messages}})
        self.answer(200, {"ok": True})

    def form_post(self, path, found):
        form = path[len("/uploads/form/v2/"):]
        if form not in args.form:
            return self.answer(404, {"status": "error", "message": "The form '%s' does not exist." % form})
        fields = dict(found)
        context = json.loads(fields.pop("hs_context", "{}") or "{}")
        form_posts.append({"form": form, "fields": fields, "context": context})
        self.answer(204)

    def soap_envelope(self, content):
        return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>%s</soap:Body>'
                '</soap:Envelope>' % (SOAP_NS, content))

    def soap_fault(self, message):
        self.answer(500, self.soap_envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>%s"
                                            "</faultstring></soap:Fault>" % message), "text/xml; charset=utf-8")

    def soap(self, body):
        try:
            operation = ET.fromstring(body).find("{%s}Body" % SOAP_NS)[0]
        except (ET.ParseError, TypeError, IndexError):
            return self.soap_fault("Server was unable to read request.")
        name = operation.tag.replace("{%s}" % CALC_NS, "")
        action = (self.headers.get("SOAPAction") or "").strip().strip('"')
        if name not in CALC or action != CALC_NS + name:
            return self.soap_fault("Server did not recognize the value of HTTP Header SOAPAction: %s." % action)
        try:
            a, b = (int(operation.findtext("{%s}%s" % (CALC_NS, n))) for n in ("intA", "intB"))
            result = CALC[name](a, b)
        except (TypeError, ValueError, ZeroDivisionError) as e:
            return self.soap_fault("Server was unable to process request. %s" % e)
        self.answer(200, self.soap_envelope('<%sResponse xmlns="%s"><%sResult>%d</%sResult></%sResponse>'
                                            % (name, CALC_NS, name, result, name, name)), "text/xml; charset=utf-8")

    def rest(self, path, found, body):
        files = {}
        content_type = self.headers.get("Content-Type", "")
        if content_type.startswith("multipart/form-data"):
            message = BytesParser().parsebytes(b"Content-Type: " + content_type.encode() + b"\r\n\r\n" + body)
            for part in message.get_payload():
                name = part.get_param("name", header="content-disposition")
                if part.get_filename():
                    data = part.get_payload(decode=True)
                    files[name] = {"filename": part.get_filename(), "contentType": part.get_content_type(),
                                   "length": len(data), "content": data.decode("utf-8", "replace")}
                else:
                    found[name] = part.get_payload(decode=True).decode()
        self.answer(200, {"method": self.command, "path": path, "parameters": found, "files": files,
                          "headers": {k: v for k, v in self.headers.items() if k.lower().startswith("x-")}})


def main():
    global args
    parser = argparse.ArgumentParser()
    parser.add_argument("--token", default="")
    parser.add_argument("--files", default="")
    parser.add_argument("--form", action="append", default=[])
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", 0), Handler)
    threading.Thread(target=server.serve_forever, daemon=True).start()
    print(server.server_port, flush=True)
    sys.stdin.read()
    server.shutdown()


if __name__ == "__main__":
    main()
