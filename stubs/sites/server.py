#!/usr/bin/env python3
"""Stand-in for the sites WatchBrowser watches, which are not reachable here:
jp.mercari.com, paypayfleamarket.yahoo.co.jp, fril.jp / item.fril.jp and www.google.com.

One HTTPS port answers all those hosts (chosen by the Host header) with a self-signed
certificate made at start by openssl; point the browser at it with
--host-resolver-rules="MAP jp.mercari.com 127.0.0.1:PORT, ..." and --ignore-certificate-errors.
One plain HTTP port serves the item images (small PNGs drawn from the data) at
http://127.0.0.1:PORT/img/<code>.png. Both listen on 127.0.0.1 only.

The items live in a JSON data file (items.json beside this file by default), read again on
every request, so an item appended while the program runs shows up on the next page load.
It is a list of items, for example
    {"site": "mercari", "code": "m48213907746", "title": "...", "price": 31800,
     "seller": {"id": "418290573", "name": "..."}, "image": "#e8e8e8", "listed": "2025-05-10T09:12:00+09:00"}
site is mercari, paypay or rakuma; code is the item code of the site's item URL (mercari m..., paypay
z..., rakuma any letters and digits); seller.id is needed for Mercari seller pages; image is the
colour of the drawn picture; listed is an ISO time (Japan time when no zone), newest first on pages.

    python3 server.py --https-port 8443 --http-port 8080 [--data items.json]
"""
import argparse, datetime, html, json, os, shutil, ssl, struct, subprocess, sys, tempfile, threading, unicodedata, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote_plus, urlsplit

HOSTS = ['jp.mercari.com', 'paypayfleamarket.yahoo.co.jp', 'fril.jp', 'item.fril.jp', 'www.google.com']
SITE_NAMES = {'mercari': 'メルカリ', 'paypay': 'Yahoo!フリマ', 'rakuma': 'ラクマ'}
ARGS = None


def load_items():
    """The data file as a list of items, newest first (ties: later in the file is newer)."""
    with open(ARGS.data, encoding='utf-8') as f:
        items = json.load(f)
    def when(entry):
        t = datetime.datetime.fromisoformat(entry[1]['listed'])
        return t if t.tzinfo else t.replace(tzinfo=datetime.timezone(datetime.timedelta(hours=9)))
    return [it for _, it in sorted(enumerate(items), key=lambda x: (when(x), x[0]), reverse=True)]


def norm(text):
    return unicodedata.normalize('NFKC', text).casefold()


def matches(item, words):
    title = norm(item['title'])
    return all(w in title for w in norm(words).split())


def item_url(item):
    return {'mercari': 'https://jp.mercari.com/item/',
            'paypay': 'https://paypayfleamarket.yahoo.co.jp/item/',
            'rakuma': 'https://item.fril.jp/'}[item['site']] + item['code']


def image_url(item):
    return 'http://127.0.0.1:%d/img/%s.png' % (ARGS.http_port, item['code'])


def yen(item):
    return '¥{:,}'.format(int(item['price']))


def e(text):
    return html.escape(str(text))


def page(title, body):
    return ('<!DOCTYPE html>\n<html lang="ja"><head><meta charset="utf-8"><title>%s</title>'
            '<style>body{font-family:sans-serif;margin:1em}ul{list-style:none;padding:0;display:flex;'
            'flex-wrap:wrap;gap:12px}li{width:140px}img{display:block;width:120px;height:120px}li span,li p{display:block;margin:4px 0}a{color:inherit}'
            '.price{font-weight:bold}</style></head>\n<body>\n%s\n</body></html>\n' % (e(title), body))


def search_form(action, name, value):
    return ('<form action="%s"><input name="%s" value="%s"><button>検索</button></form>'
            % (action, name, e(value)))


# Each site lists its items as <li> cells holding one link in that site's item URL form.
def mercari_cell(it):
    return ('<li data-testid="item-cell"><a data-testid="thumbnail-link" href="/item/%s">'
            '<img src="%s" alt="%sの画像1"><span data-testid="thumbnail-item-name">%s</span>'
            '<span class="price">%s</span></a></li>'
            % (e(it['code']), e(image_url(it)), e(it['title']), e(it['title']), yen(it)))


def paypay_cell(it):
    return ('<li class="item"><a href="/item/%s"><img src="%s" alt="%s">'
            '<p class="item-title">%s</p><p class="price">%s</p></a></li>'
            % (e(it['code']), e(image_url(it)), e(it['title']), e(it['title']), yen(it)))


def rakuma_cell(it):
    return ('<li class="item-box"><a class="item-box__link" href="%s"><img src="%s" alt="%s">'
            '<p class="item-box__item-name">%s</p><p class="item-box__item-price">%s</p></a></li>'
            % (e(item_url(it)), e(image_url(it)), e(it['title']), e(it['title']), yen(it)))


def item_page(it):
    seller = it.get('seller') or {}
    who = e(seller.get('name', ''))
    if it['site'] == 'mercari' and seller.get('id'):
        who = '<a href="https://jp.mercari.com/user/profile/%s">%s</a>' % (e(seller['id']), who)
    alt = it['title'] + ('の画像1' if it['site'] == 'mercari' else '')
    return page('%s - %s' % (it['title'], SITE_NAMES[it['site']]),
                '<main class="item-detail"><h1>%s</h1><img src="%s" alt="%s"><p class="price">%s</p>'
                '<p class="seller">出品者: %s</p><p>出品日時: <time>%s</time></p></main>'
                % (e(it['title']), e(image_url(it)), e(alt), yen(it), who, e(it['listed'])))


def respond(host, path, query):
    """(status, html) for one page of one host."""
    q = {k: v[0] for k, v in parse_qs(query).items()}
    items = load_items()
    site = {'jp.mercari.com': 'mercari', 'paypayfleamarket.yahoo.co.jp': 'paypay',
            'fril.jp': 'rakuma', 'item.fril.jp': 'rakuma'}.get(host)
    mine = [it for it in items if it['site'] == site]

    if host == 'jp.mercari.com' and path == '/search':
        kw = q.get('keyword', '')
        cells = ''.join(mercari_cell(it) for it in mine if matches(it, kw))
        return 200, page('%s の検索結果 - メルカリ' % kw,
                         '<header>%s</header><main><h1>%s の検索結果</h1><ul id="item-grid">%s</ul></main>'
                         % (search_form('/search', 'keyword', kw), e(kw), cells))
    if host == 'jp.mercari.com' and path.startswith('/user/profile/'):
        uid = path[len('/user/profile/'):]
        theirs = [it for it in mine if str((it.get('seller') or {}).get('id')) == uid]
        if theirs:
            name = theirs[0]['seller']['name']
            return 200, page('%s - メルカリ' % name,
                             '<header><h1>メルカリ</h1></header><main><section class="profile"><h1>%s</h1>'
                             '<p>出品数 %d</p></section><ul id="item-grid">%s</ul></main>'
                             % (e(name), len(theirs), ''.join(mercari_cell(it) for it in theirs)))
    if host == 'paypayfleamarket.yahoo.co.jp' and path.startswith('/search/'):
        kw = unquote_plus(path[len('/search/'):])
        cells = ''.join(paypay_cell(it) for it in mine if matches(it, kw))
        return 200, page('%s の検索結果 - Yahoo!フリマ' % kw,
                         '<main><h1>%s の検索結果</h1><ul class="item-list">%s</ul></main>' % (e(kw), cells))
    if host == 'fril.jp' and path == '/s':
        kw = q.get('query', '')
        cells = ''.join(rakuma_cell(it) for it in mine if matches(it, kw))
        return 200, page('%s の検索結果 - ラクマ' % kw,
                         '<main><h1 class="search-title">%s の検索結果</h1>%s<h1 class="sort">新しい順</h1>'
                         '<section><h1 class="list-title">ラクマ%sの新着商品</h1><ul class="item-list">%s'
                         '</ul></section></main>' % (e(kw), search_form('/s', 'query', kw), e(kw) and '「%s」' % e(kw), cells))
    if host == 'www.google.com' and path == '/search':
        words = q.get('q', '')
        hits = ''.join('<div class="g"><a href="%s"><h3>%s</h3><cite>%s</cite></a><p>%s - %s</p></div>'
                       % (e(item_url(it)), e(it['title']), e(item_url(it)), yen(it), SITE_NAMES[it['site']])
                       for it in items if matches(it, words))
        return 200, page('%s - Google 検索' % words, '%s<div id="search">%s</div>'
                         % (search_form('/search', 'q', words), hits))
    one = {'jp.mercari.com': '/item/', 'paypayfleamarket.yahoo.co.jp': '/item/', 'item.fril.jp': '/'}.get(host)
    if one and path.startswith(one):
        for it in mine:
            if it['code'] == path[len(one):]:
                return 200, item_page(it)
    return 404, page('404 Not Found', '<h1>ページが見つかりません</h1>')


def png(color, size=96):
    """A small PNG: a square of color with a lighter inner square."""
    try:
        rgb = bytes.fromhex(color.lstrip('#'))[:3]
        assert len(rgb) == 3
    except (AttributeError, ValueError, AssertionError):
        rgb = b'\x99\x99\x99'
    light = bytes((c + 255) // 2 for c in rgb)
    rows = b''.join(b'\0' + b''.join(light if size // 4 <= x < size * 3 // 4 and size // 4 <= y < size * 3 // 4
                                     else rgb for x in range(size)) for y in range(size))
    chunk = lambda kind, data: struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', size, size, 8, 2, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(rows)) + chunk(b'IEND', b''))


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def send(self, status, ctype, body):
        self.send_response(status)
        self.send_header('Content-Type', ctype)
        self.send_header('Content-Length', str(len(body)))
        self.send_header('Cache-Control', 'no-store')
        self.end_headers()
        if self.command != 'HEAD':
            self.wfile.write(body)

    def do_GET(self):
        url = urlsplit(self.path)
        try:
            if self.server.secure:
                host = (self.headers.get('Host') or '').split(':')[0].lower()
                status, body = respond(host, url.path, url.query)
                reply = status, 'text/html; charset=utf-8', body.encode('utf-8')
            else:
                name = url.path[len('/img/'):] if url.path.startswith('/img/') else ''
                found = [it for it in load_items() if it['code'] + '.png' == name]
                reply = (200, 'image/png', png(found[0].get('image'))) if found else (404, 'text/plain', b'not found')
        except (OSError, ValueError, KeyError, TypeError) as ex:  # e.g. the data file is mid-edit
            reply = 500, 'text/plain; charset=utf-8', ('data file error: %r' % ex).encode('utf-8')
        self.send(*reply)

    do_HEAD = do_GET


class Server(ThreadingHTTPServer):
    daemon_threads = True

    def handle_error(self, request, client_address):  # e.g. a failed TLS handshake: one line, no traceback
        print('%s:%d dropped: %s' % (*client_address[:2], sys.exc_info()[1]), file=sys.stderr)


def main():
    global ARGS
    ap = argparse.ArgumentParser(description='Stand-in for the flea-market sites and Google.')
    ap.add_argument('--https-port', type=int, default=8443)
    ap.add_argument('--http-port', type=int, default=8080)
    ap.add_argument('--data', default=os.path.join(os.path.dirname(os.path.abspath(__file__)), 'items.json'))
    ARGS = ap.parse_args()

    tmp = tempfile.mkdtemp(prefix='sites-cert-')
    try:
        cert, key = os.path.join(tmp, 'cert.pem'), os.path.join(tmp, 'key.pem')
        subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '30',
                        '-keyout', key, '-out', cert, '-subj', '/CN=' + HOSTS[0],
                        '-addext', 'subjectAltName=' + ','.join('DNS:' + h for h in HOSTS)],
                       check=True, capture_output=True)
        ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        ctx.load_cert_chain(cert, key)
        secure = Server(('127.0.0.1', ARGS.https_port), Handler)
        # The handshake happens on first read, in the request's own thread.
        secure.socket = ctx.wrap_socket(secure.socket, server_side=True, do_handshake_on_connect=False)
        plain = Server(('127.0.0.1', ARGS.http_port), Handler)
    finally:
        shutil.rmtree(tmp)
    secure.secure, plain.secure = True, False
    ARGS.https_port, ARGS.http_port = secure.server_address[1], plain.server_address[1]
    print('https on 127.0.0.1:%d, http (images) on 127.0.0.1:%d, data %s'
          % (ARGS.https_port, ARGS.http_port, ARGS.data), flush=True)
    threading.Thread(target=plain.serve_forever, daemon=True).start()
    try:
        secure.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    sys.exit(main())
