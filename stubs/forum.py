#!/usr/bin/env python3
"""Stand-in for the forum site, which can't be reached from here: an HTTP server on 127.0.0.1
that serves the listing forumdisplay.php?fid=12 from the thread titles in threads.txt beside it,
a few titles a page. The page number is the `page` parameter of the POST body or the GET query.
It also answers requests sent to it as an HTTP proxy (the whole URL in the request line), so the
forum's own addresses in the code reach it when http_proxy points here.
Usage: python3 stubs/forum.py PORT"""
import math, os, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

PER_PAGE = 3
with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "threads.txt"), encoding="utf-8") as f:
    TITLES = [line.strip() for line in f if line.strip()]


class Forum(BaseHTTPRequestHandler):
    def do_GET(self):
        self.listing(urlsplit(self.path).query)

    def do_POST(self):
        self.listing(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8"))

    def listing(self, params):
        if not urlsplit(self.path).path.endswith("/forumdisplay.php"):
            return self.send_error(404)
        page = int(parse_qs(params).get("page", ["1"])[0])
        pages = math.ceil(len(TITLES) / PER_PAGE)
        first = (page - 1) * PER_PAGE
        lines = ['<a href="viewthread.php?tid=%d">%s</a>' % (i + 1, TITLES[i])
                 for i in range(first, min(first + PER_PAGE, len(TITLES)))]
        lines += ['<a href="forumdisplay.php?fid=12&amp;page=%d">%d</a>' % (n, n)
                  for n in range(1, pages + 1) if n != page]
        body = ("<html><body>\n" + "\n".join(lines) + "\n</body></html>\n").encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Forum).serve_forever()
