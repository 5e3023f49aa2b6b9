#!/usr/bin/env python3
# Stand-in for the web servers that the program names (the podcast directories, the Bloglines
# subscriptions service, the feeds and their enclosures), none of which can be reached from here.
# An HTTP proxy on 127.0.0.1: a GET for http://HOST/PATH is answered from FOLDER/HOST/PATH, and a
# CONNECT to HOST:443 is answered in TLS, under a self-signed certificate for every HOST folder
# that is made at start. https://rpc.bloglines.com/listsubs checks the Basic credentials against
# FOLDER/rpc.bloglines.com/users (user:password lines) and gives FOLDER/rpc.bloglines.com/USER.opml.
# Usage: python3 proxy.py FOLDER [PORT]; it prints the port and the certificate's file.
import base64, http.server, mimetypes, os, posixpath, ssl, subprocess, sys, tempfile, time, urllib.parse

folder = os.path.abspath(sys.argv[1])
certdir = tempfile.mkdtemp()
cert, key = os.path.join(certdir, "cert.pem"), os.path.join(certdir, "key.pem")
names = ",".join("DNS:" + host for host in sorted(os.listdir(folder)))
# A subject of its own at each start, so that cert-sync adds this certificate beside an earlier one
subject = "/CN=stand-in %d" % time.time()
subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "30", "-subj",
                subject, "-addext", "subjectAltName=" + names, "-keyout", key, "-out", cert],
               check=True, capture_output=True)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(cert, key)


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def handle(self):
        try:
            super().handle()
        except ConnectionError:
            pass  # a client that drops a kept-alive connection

    def do_CONNECT(self):
        self.send_response(200)
        self.end_headers()
        # The requests inside the tunnel are served by a handler of their own
        Handler(context.wrap_socket(self.connection, server_side=True), self.client_address, self.server)
        self.close_connection = True

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        host = url.hostname or self.headers["Host"].split(":")[0]
        path = posixpath.normpath("/" + url.path.lstrip("/"))
        if host == "rpc.bloglines.com" and path == "/listsubs":
            user = self.user(os.path.join(folder, host, "users"))
            if user is None:
                return self.answer(401, b"", [("WWW-Authenticate", 'Basic realm="Bloglines"')])
            path = "/" + user + ".opml"
        name = os.path.join(folder, host, path[1:])
        if not os.path.isfile(name):
            return self.answer(404, b"Not found")
        with open(name, "rb") as f:
            body = f.read()
        self.answer(200, body, [("Content-Type", mimetypes.guess_type(name)[0] or "text/xml")])

    def user(self, users):
        auth = self.headers.get("Authorization", "")
        if auth.startswith("Basic "):
            pair = base64.b64decode(auth[6:]).decode()
            with open(users) as f:
                if pair in [line.strip() for line in f]:
                    return pair.split(":", 1)[0]
        return None

    def answer(self, code, body, headers=[]):
        self.send_response(code)
        for header in headers:
            self.send_header(*header)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


server = http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2]) if len(sys.argv) > 2 else 0), Handler)
print("listening on 127.0.0.1:%d" % server.server_address[1], flush=True)
print("certificate: " + cert, flush=True)
server.serve_forever()
