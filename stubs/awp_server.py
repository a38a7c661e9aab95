"""Stand-in for the PLC's web server, which can't be had here; it is not the PLC.

It serves the folder that the generator writes on 127.0.0.1 and keeps each variable in memory,
every one starting at 0. In .html and .dat files it replaces each read tag :="<DB>".<name>: by the
stored value. A GET with a query or a POST with a form body to a page stores each field
"<DB>".<name>=<value> that this page declares with <!-- AWP_In_Variable Name='"<DB>".<name>'-->
and leaves the others alone. Everything else is served as it is.

Usage: python3 stubs/awp_server.py <folder> [port]
"""
import functools
import http.server
import os
import re
import sys
import urllib.parse

READ_TAG = re.compile(r':=("[^"]+"\.[^:\s"<>]+):')
DECLARATION = re.compile(r"AWP_In_Variable Name='([^']+)'")
values = {}


class Handler(http.server.SimpleHTTPRequestHandler):
    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        self.answer(url.path, url.query)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        self.answer(urllib.parse.urlsplit(self.path).path, body.decode("utf-8"))

    def answer(self, path, fields):
        file = self.translate_path(path)
        if not (path.endswith((".html", ".dat")) and os.path.isfile(file)):
            return super().do_GET()
        with open(file, encoding="utf-8") as page:
            text = page.read()
        declared = DECLARATION.findall(text)
        for name, value in urllib.parse.parse_qsl(fields):
            if name in declared:
                values[name] = value
                print(f"write {name} = {value}", flush=True)
        data = READ_TAG.sub(lambda tag: values.get(tag.group(1), "0"), text).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8" if path.endswith(".html") else "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    folder = sys.argv[1]
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 8080
    handler = functools.partial(Handler, directory=folder)
    print(f"serving {folder} on http://127.0.0.1:{port}/index.html", flush=True)
    http.server.ThreadingHTTPServer(("127.0.0.1", port), handler).serve_forever()
