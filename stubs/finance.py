#!/usr/bin/env python3
"""Stand-in for the finance web page that the program downloads its exchange rates from.

An HTTP server on 127.0.0.1 that answers /q/bc?s=SYMBOL, in the proxy form that wget sends too,
with a page holding that symbol's rate, read from rates.txt beside this file, and 404 for a symbol
it has no rate for. Usage: finance.py [PORT], 8471 by default."""
import http.server, os, sys, urllib.parse

RATES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "rates.txt")


class Page(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        symbol = urllib.parse.parse_qs(url.query).get("s", [""])[0]
        with open(RATES) as f:
            rates = dict(line.split() for line in f if line.strip())
        rate = rates.get(symbol.upper().removesuffix("=X")) if url.path == "/q/bc" else None
        if rate is None:
            self.send_error(404)
            return
        body = ('<html><body><table><tr>\n<td class="yfnc_tabledata1"><span id="yfs_l10_%s">%s</span></td>\n'
                '</tr></table></body></html>\n' % (symbol.lower(), rate)).encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/html")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


http.server.HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8471), Page).serve_forever()
