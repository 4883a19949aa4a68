#!/usr/bin/env python3
"""Stands in for an Appium server with one Android/iOS device running a small counter app.

It speaks the legacy JSON wire protocol that Selenium 3.141 and the Appium.WebDriver stand-in send
(replies carry "status", so the client stays in legacy mode). Each session holds its own device state:
the UI tree, found elements, typed text, the counter that taps and clicks change, and the gestures performed.
Usage: python3 appium_server.py [PORT]   (0 = a free port; the bound port is printed on the first line)
"""
import base64
import json
import re
import struct
import sys
import uuid
import zlib
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

SCREEN = (360, 640)
APP = """<hierarchy>
<android.widget.EditText resource-id="user" name="User" content-desc="user field" text="" bounds="20,40,340,100"/>
<android.widget.Button resource-id="plus" name="Plus" content-desc="plus button" text="Plus" bounds="20,120,170,200"/>
<android.widget.Button resource-id="reset" name="Reset" content-desc="reset button" text="Reset" bounds="190,120,340,200"/>
<android.widget.TextView resource-id="count" name="Count" content-desc="count label" text="0" bounds="20,220,340,280"/>
</hierarchy>"""
LOCATORS = {"id": "resource-id", "name": "name", "accessibility id": "content-desc"}
sessions = {}


class Session:
    def __init__(self):
        self.tree, self.elements, self.gestures, self.pressed = ET.fromstring(APP), {}, [], None

    def find(self, using, value):
        if using == "xpath":
            found = self.tree.findall("." + value if value.startswith("/") else value)
        else:
            found = [e for e in self.tree if e.get(LOCATORS.get(using, using)) == value]
        if not found:
            raise WireError(7, "An element could not be located on the page using %s '%s'" % (using, value))
        key = next((k for k, e in self.elements.items() if e is found[0]), None) or str(uuid.uuid4())
        self.elements[key] = found[0]
        return {"ELEMENT": key}

    def element(self, key):
        if key not in self.elements:
            raise WireError(10, "Element %s is not on the screen" % key)
        return self.elements[key]

    def click(self, element):
        count = self.tree.find("*[@resource-id='count']")
        if element is not None and element.get("resource-id") == "plus":
            count.set("text", str(int(count.get("text")) + 1))
        elif element is not None and element.get("resource-id") == "reset":
            count.set("text", "0")

    def at(self, options):
        """The element and point a touch step aims at (x, y relative to the element when one is given)."""
        element = self.element(options["element"]) if "element" in options else None
        left, top = bounds(element)[:2] if element is not None else (0, 0)
        x, y = left + options.get("x", 0), top + options.get("y", 0)
        if element is None:
            element = next((e for e in self.tree if inside(bounds(e), x, y)), None)
        return element, (x, y)

    def touch(self, steps):
        self.gestures.append(steps)
        for step in steps:
            options = step.get("options") or {}
            if step["action"] == "tap":
                element, point = self.at(options)
                for _ in range(int(options.get("count") or 1)):
                    self.click(element)
            elif step["action"] == "press":
                self.pressed = self.at(options)
            elif step["action"] == "release" and self.pressed:
                self.click(self.pressed[0])
                self.pressed = None

    def screenshot(self):
        width, height = SCREEN
        rows = []
        for y in range(height):
            row = bytearray(b"\xff" * (width * 3))
            for e in self.tree:
                x1, y1, x2, y2 = bounds(e)
                if y1 <= y < y2:
                    row[x1 * 3:x2 * 3] = (b"\x60\x90\xd0" if e.get("text") else b"\xc0\xc0\xc0") * (x2 - x1)
            rows.append(b"\x00" + bytes(row))
        chunk = lambda kind, data: struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
        png = b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0)) \
            + chunk(b"IDAT", zlib.compress(b"".join(rows))) + chunk(b"IEND", b"")
        return base64.b64encode(png).decode()


def bounds(element):
    return [int(v) for v in element.get("bounds").split(",")]


def inside(box, x, y):
    return box[0] <= x < box[2] and box[1] <= y < box[3]


class WireError(Exception):
    def __init__(self, status, message):
        Exception.__init__(self, message)
        self.status = status


def route(method, path, body):
    parts = path.strip("/").split("/")
    if parts == ["session"] and method == "POST":
        caps = body.get("desiredCapabilities") or {}
        sid = str(uuid.uuid4())
        sessions[sid] = Session()
        return sid, caps
    if len(parts) < 2 or parts[1] not in sessions:
        raise WireError(6, "A session is either terminated or not started")
    sid, s, rest = parts[1], sessions[parts[1]], parts[2:]
    if method == "DELETE" and not rest:
        del sessions[sid]
        return sid, None
    if rest[:1] == ["timeouts"]:
        return sid, None
    if rest == ["screenshot"]:
        return sid, s.screenshot()
    if rest == ["element"]:
        return sid, s.find(body["using"], body["value"])
    if rest[:2] == ["touch", "perform"]:
        s.touch(body["actions"])
        return sid, None
    if rest[:3] == ["touch", "multi", "perform"]:
        for steps in body["actions"]:
            s.touch(steps)
        return sid, None
    if rest[:2] == ["appium", "element"] and rest[3:] == ["value"]:
        s.element(rest[2]).set("text", text_of(body["value"]))
        return sid, None
    if rest[:1] == ["element"] and len(rest) == 3:
        element, command = s.element(rest[1]), rest[2]
        if command == "click":
            s.click(element)
        elif command == "clear":
            element.set("text", "")
        elif command == "value":
            element.set("text", element.get("text") + text_of(body.get("value", body.get("text", ""))))
        elif command == "text":
            return sid, element.get("text")
        else:
            raise WireError(9, "Unknown command " + path)
        return sid, None
    raise WireError(9, "Unknown command " + path)


def text_of(value):
    return "".join(value) if isinstance(value, list) else str(value)


class Handler(BaseHTTPRequestHandler):
    def handle_any(self):
        length = int(self.headers.get("Content-Length") or 0)
        body = json.loads(self.rfile.read(length) or b"{}") if length else {}
        path = re.sub(r"^/wd/hub", "", self.path)
        try:
            sid, value = route(self.command, path, body)
            code, reply = 200, {"status": 0, "sessionId": sid, "value": value}
        except WireError as e:
            code, reply = 500, {"status": e.status, "value": {"message": str(e)}}
        data = json.dumps(reply).encode()
        self.send_response(code)
        self.send_header("Content-Type", "application/json;charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    do_GET = do_POST = do_DELETE = handle_any

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 4723), Handler)
    print(server.server_address[1], flush=True)
    server.serve_forever()
