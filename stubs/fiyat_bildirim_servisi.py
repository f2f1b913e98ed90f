#!/usr/bin/env python3
"""Stand-in for the price-notification service that FiyatBildirimProxyController forwards to
(http://localhost:5001). It keeps every webhook call it receives (GET or POST: path, query, body)
and shows them on its panel: /panel as plain text, /panel/json as JSON.
Usage: python3 stubs/fiyat_bildirim_servisi.py [port]   (default 5001)"""
import json, sys, threading
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

calls = []
lock = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body, content_type):
        data = body.encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', content_type + '; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def keep(self):
        url = urlsplit(self.path)
        length = int(self.headers.get('Content-Length') or 0)
        body = self.rfile.read(length).decode('utf-8', 'replace') if length else ''
        call = {'zaman': datetime.now().isoformat(timespec='seconds'), 'metod': self.command,
                'yol': url.path, 'sorgu': {k: v[0] for k, v in parse_qs(url.query).items()}, 'govde': body}
        with lock:
            calls.append(call)
            call['no'] = len(calls)
        self.answer(200, json.dumps({'alindi': True, 'no': call['no']}), 'application/json')

    def do_POST(self):
        if urlsplit(self.path).path == '/webhook':
            self.keep()
        else:
            self.answer(404, 'Bulunamadı', 'text/plain')

    def do_GET(self):
        path = urlsplit(self.path).path
        with lock:
            kept = list(calls)
        if path == '/webhook':
            self.keep()
        elif path == '/panel/json':
            self.answer(200, json.dumps(kept, ensure_ascii=False), 'application/json')
        elif path == '/panel':
            lines = ['Fiyat bildirimleri: %d' % len(kept)]
            lines += ['%(no)d %(zaman)s %(metod)s %(yol)s %(sorgu)s %(govde)s' % c for c in kept]
            self.answer(200, '\n'.join(lines) + '\n', 'text/plain')
        else:
            self.answer(404, 'Bulunamadı', 'text/plain')

    def log_message(self, *args):
        pass


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 5001
    ThreadingHTTPServer(('127.0.0.1', port), Handler).serve_forever()
