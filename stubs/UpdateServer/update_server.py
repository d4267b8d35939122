#!/usr/bin/env python3
# Stand-in for the update server: a small working replacement that serves the
# update packages, manuals and index files from a folder on 127.0.0.1. A folder is answered with a
# directory list in the form UpdHelper.SucheOrdner reads: one '<a href="name">name</a> yyyy-MM-dd HH:mm'
# line per entry. The program finds it through the setting
# HKCU\SOFTWARE\Valnefen\DB_Update "UpdateServer" (default http://127.0.0.1:8765/).
# Use: python3 update_server.py FOLDER [PORT]
import html, os, sys, time, urllib.parse
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer
from functools import partial


class Handler(SimpleHTTPRequestHandler):
    def list_directory(self, path):
        zeilen = ["<html><body><pre>"]
        for name in sorted(os.listdir(path)):
            voll = os.path.join(path, name)
            zeit = time.strftime("%Y-%m-%d %H:%M", time.localtime(os.path.getmtime(voll)))
            link = name + ("/" if os.path.isdir(voll) else "")
            zeilen.append('<a href="%s">%s</a> %s' % (urllib.parse.quote(link), html.escape(link), zeit))
        zeilen.append("</pre></body></html>")
        daten = "\n".join(zeilen).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(daten)))
        self.end_headers()
        self.wfile.write(daten)
        return None

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    ordner = sys.argv[1]
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 8765
    ThreadingHTTPServer(("127.0.0.1", port), partial(Handler, directory=ordner)).serve_forever()
