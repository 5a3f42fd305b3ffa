#!/usr/bin/env python3
"""Stand-in for the scanning server's EchoInternalService.svc, the agent's (SolroZo's) internal channel.

Serves https://localhost:<port>/EchoInternalService.svc on 127.0.0.1. Each request is a multipart POST
whose "Action" part is Hello, AssetStatus, Config, ScanData or Update; each answer is multipart, as
the agent's InternalCommunicationSender reads it. It answers from what its folder holds:
  data/assetstatus.txt  the asset status it gives (Enabled, Disabled or Deleted)
  data/config.xml       the group config it gives (ArrayOfDalteLorConfigItem XML, no utf-8 declaration)
and keeps every received scan in scans/ (<asset id>-<time>.scan as sent, and .xml unpacked, in UTF-8).
Its certificate (cert.pem, key.pem) is made with openssl on first start, for the name localhost.

usage: python3 echo_server.py [--dir DIR] [--port 8443]
"""
import argparse, datetime, gzip, http.server, os, re, ssl, subprocess, sys, uuid


def parse_multipart(body, content_type):
    """Parts of a multipart/form-data body as (name, filename, data). Lenient: the agent separates
    parts, and the last part from the closing boundary, with a bare newline."""
    boundary = re.search(r'boundary="?([^";]+)', content_type).group(1).encode()
    segments = body.split(b"--" + boundary)[1:]
    parts = []
    for i, seg in enumerate(segments):
        if seg.startswith(b"--"):
            break
        seg = seg[2:] if seg.startswith(b"\r\n") else seg[1:] if seg.startswith(b"\n") else seg
        head, _, data = seg.partition(b"\r\n\r\n")
        # The newline before the next boundary belongs to the separator, not to the part.
        if i + 1 < len(segments):
            data = data[:-2] if data.endswith(b"\r\n") else data[:-1] if data.endswith(b"\n") else data
        name = re.search(rb'name="([^"]*)"', head)
        filename = re.search(rb'filename="([^"]*)"', head)
        parts.append((name.group(1).decode() if name else "", filename.group(1).decode() if filename else None, data))
    return parts


def multipart(params, files=()):
    boundary = "-------------------------" + str(uuid.uuid4())
    out = b""
    for name, value in params:
        out += ('--%s\r\nContent-Disposition: form-data; name="%s"\r\n\r\n%s\r\n' % (boundary, name, value)).encode()
    for name, data in files:
        out += ('--%s\r\nContent-Disposition: form-data; name="%s"; filename="%s"\r\n'
                'Content-Type: application/octet-stream\r\n\r\n' % (boundary, name, name)).encode() + data + b"\r\n"
    return boundary, out + ("--%s--\r\n" % boundary).encode()


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        if not self.path.lower().startswith("/echointernalservice.svc"):
            return self.send_error(404)
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        parts = parse_multipart(body, self.headers.get("Content-Type", ""))
        fields = {name: data.decode("utf-8", "replace") for name, filename, data in parts if filename is None}
        files = {name: data for name, filename, data in parts if filename is not None}
        action = fields.get("Action", "")
        asset = fields.get("AssetId", "")
        print("%s %s asset=%s os=%s" % (datetime.datetime.now().isoformat(timespec="seconds"), action, asset,
                                        fields.get("OperatingSystem", "")), flush=True)
        reply = [("Action", action)]
        reply_files = []
        if action == "AssetStatus":
            reply.append(("Status", read(self.server.dir, "data/assetstatus.txt", b"Enabled").decode().strip()))
        elif action == "Config":
            reply_files.append(("config.cfg", read(self.server.dir, "data/config.xml", b"")))
        elif action == "ScanData":
            self.keep_scan(asset, files.get("Scan", b""))
        elif action not in ("Hello", "Update"):  # Update: no newer agent is held, so no file part
            return self.send_error(400, "unknown action")
        boundary, out = multipart(reply, reply_files)
        self.send_response(200)
        self.send_header("Content-Type", "multipart/form-data; boundary=" + boundary)
        self.send_header("Content-Length", str(len(out)))
        self.end_headers()
        self.wfile.write(out)

    def keep_scan(self, asset, scan):
        folder = os.path.join(self.server.dir, "scans")
        os.makedirs(folder, exist_ok=True)
        name = os.path.join(folder, "%s-%s" % (asset or "unknown", datetime.datetime.now().strftime("%Y%m%d%H%M%S%f")))
        with open(name + ".scan", "wb") as f:
            f.write(scan)
        # The agent packs the scan as gzip followed by the 4-byte unpacked length, over UTF-16 text.
        try:
            xml = gzip.decompress(scan[:-4]).decode("utf-16")
            # Kept as UTF-8, so its declaration says so.
            xml = re.sub(r'^(\ufeff?<\?xml[^>]*encoding=["\'])utf-16', r"\1utf-8", xml, count=1, flags=re.I)
            with open(name + ".xml", "w", encoding="utf-8") as f:
                f.write(xml)
        except Exception as e:
            print("scan kept unpacked only: %s" % e, flush=True)
        print("scan kept: %s.scan (%d bytes)" % (name, len(scan)), flush=True)

    def log_message(self, fmt, *args):
        pass


def read(folder, name, default):
    path = os.path.join(folder, name)
    if not os.path.exists(path):
        return default
    with open(path, "rb") as f:
        return f.read()


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--dir", default=os.path.dirname(os.path.abspath(__file__)))
    ap.add_argument("--port", type=int, default=8443)
    a = ap.parse_args()
    cert, key = os.path.join(a.dir, "cert.pem"), os.path.join(a.dir, "key.pem")
    if not os.path.exists(cert):
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-keyout", key, "-out", cert,
                        "-days", "3650", "-subj", "/CN=localhost", "-addext", "subjectAltName=DNS:localhost"],
                       check=True, capture_output=True)
    server = http.server.ThreadingHTTPServer(("127.0.0.1", a.port), Handler)
    server.dir = a.dir
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print("EchoServer stand-in on https://localhost:%d/EchoInternalService.svc, folder %s" % (a.port, a.dir), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
