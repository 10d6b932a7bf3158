#!/usr/bin/env python3
# Stand-in for the installer's package repository, the web server under the URI of Setup.ini:
# serves the tree stubs/repository/tree on http://127.0.0.1:<port>/ (port from the command line).
# Every answer carries Content-Length (the installer refuses a download without it). A folder gets an
# index page of the Apache kind ('<img alt="[DIR]"> <a href="name/">name/</a>', one a line), which is
# what the installer's WebStuff.webDirs and Form1.GetWebDir read. The tree keeps no binaries: a
# folder whose name ends in .zip is sent as a zip of what it holds, and an empty .png file as a blank
# image. The packages of the other programs cannot be had: their files in the tree are empty, but for
# a package .msi that names the files it installs for the MSIEXEC.exe stand-in (stubs/commands).
# REPO_DELAY=<seconds> in the environment holds back each file that long (a slow download).
import http.server
import io
import os
import struct
import sys
import time
import zipfile
import zlib
from html import escape
from urllib.parse import quote

TREE = os.path.join(os.path.dirname(os.path.abspath(__file__)), "tree")


def zip_of(folder):
    data = io.BytesIO()
    with zipfile.ZipFile(data, "w", zipfile.ZIP_DEFLATED) as z:
        for parent, dirs, files in sorted(os.walk(folder)):
            for name in sorted(files):
                full = os.path.join(parent, name)
                z.write(full, os.path.relpath(full, folder))
    return data.getvalue()


def blank_png(width=640, height=400):
    rows = (b"\x00" + b"\xe0\xe0\xe0" * width) * height
    chunk = lambda kind, body: struct.pack(">I", len(body)) + kind + body + struct.pack(">I", zlib.crc32(kind + body))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows)) + chunk(b"IEND", b""))


class Repository(http.server.SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=TREE, **kwargs)

    def send_head(self):
        path = self.translate_path(self.path)
        if os.path.isfile(path) or path.endswith(".zip"):
            time.sleep(float(os.environ.get("REPO_DELAY", "0")))
        if path.endswith(".zip") and os.path.isdir(path):
            return self.send_body(zip_of(path), "application/zip")
        if path.endswith(".png") and os.path.isfile(path) and os.path.getsize(path) == 0:
            return self.send_body(blank_png(), "image/png")
        return super().send_head()

    def list_directory(self, path):
        lines = ['<html><body><pre>', '<img alt="[DIR]"> <a href="../">Parent Directory</a>']
        for name in sorted(os.listdir(path)):
            folder = os.path.isdir(os.path.join(path, name)) and not name.endswith(".zip")
            shown = name + "/" if folder else name
            lines.append('<img alt="%s"> <a href="%s">%s</a>' % ("[DIR]" if folder else "[   ]", quote(shown), escape(shown)))
        lines.append("</pre></body></html>")
        return self.send_body("\n".join(lines).encode(), "text/html; charset=utf-8")

    def send_body(self, body, content_type):
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        return io.BytesIO(body)


if __name__ == "__main__":
    http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Repository).serve_forever()
