#!/usr/bin/python3
"""Stand-in for the GARRALIA270 update server that frmUpdate's WebConnection asks.

GET <any path>?serial=S&firmware=V&fpga=V&kernel=V answers an XML document naming, for each of
firmware, fpga and kernel, the newest release in the releases folder that is newer than the
version the device reported (nothing for one that is up to date), with the FTP server that
serves the releases folder. A release is the one file in RELEASES/<kind>/<version>/.

  /usr/bin/python3 stubs/update_server.py --port 8270 --releases stubs/releases \
      --ftp-server 127.0.0.1:2121 --ftp-user FTP_USERNAME --ftp-password FTP_PASSWORD [--message TEXT]
  /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -u FTP_USERNAME -P FTP_PASSWORD -d stubs/releases
"""
import argparse
import os
import re
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlparse, parse_qs

KINDS = (("firmware", "Firmware"), ("fpga", "Fpga"), ("kernel", "Kernel"))


def version_key(text):
    return tuple(int(n) for n in re.findall(r"\d+", text or ""))


def newest_release(releases, kind, reported):
    """(path, filename) of the newest release newer than reported, or None."""
    folder = os.path.join(releases, kind)
    best = None
    for version in (os.listdir(folder) if os.path.isdir(folder) else []):
        files = sorted(os.listdir(os.path.join(folder, version)))
        if files and version_key(version) > version_key(reported) and \
                (best is None or version_key(version) > version_key(best[0])):
            best = (version, files[0])
    return None if best is None else (kind + "/" + best[0], best[1])


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        args = self.server.args
        query = parse_qs(urlparse(self.path).query)
        root = ET.Element("Update")
        ftp = ET.SubElement(root, "Ftp")
        for tag, value in (("Server", args.ftp_server), ("Username", args.ftp_user), ("Password", args.ftp_password)):
            ET.SubElement(ftp, tag).text = value
        for kind, tag in KINDS:
            release = newest_release(args.releases, kind, query.get(kind, [""])[0])
            if release:
                element = ET.SubElement(root, tag)
                ET.SubElement(element, "Path").text = release[0]
                ET.SubElement(element, "Filename").text = release[1]
        if args.message:
            ET.SubElement(root, "CustomerMessage").text = args.message
        body = ET.tostring(root, encoding="utf-8", xml_declaration=True)
        self.send_response(200)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8270)
    parser.add_argument("--releases", required=True)
    parser.add_argument("--ftp-server", required=True, help="host[:port] of the FTP server serving the releases folder")
    parser.add_argument("--ftp-user", required=True)
    parser.add_argument("--ftp-password", required=True)
    parser.add_argument("--message", help="customer message to send along")
    args = parser.parse_args()
    server = HTTPServer(("127.0.0.1", args.port), Handler)
    server.args = args
    server.serve_forever()


if __name__ == "__main__":
    main()
