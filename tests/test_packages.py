"""Packages: upload and list, download, install, pack, and receive from a URL."""
import base64
import filecmp
import functools
import http.server
import os
import threading
import urllib.parse
import zipfile

import requests
from cryptography.hazmat.decrepit.ciphers.algorithms import TripleDES
from cryptography.hazmat.primitives import padding
from cryptography.hazmat.primitives.ciphers import Cipher, modes

from conftest import free_port


def zip_bytes(tmp_path, files):
    path = tmp_path / 'p.zip'
    with zipfile.ZipFile(path, 'w') as z:
        for name, text in files.items():
            z.writestr(name, text)
    return path.read_bytes()


def test_upload_list_and_download(site, tmp_path):
    session = site.signed_in()
    data = zip_bytes(tmp_path, {'manage/index.xmls': '<page/>'})
    r = site.submit(session, '/tools/setup/default.aspx', {'Button1': '上传'}, files={'FileUpload1': ('up.zip', data)})
    assert open(site.path('setup', 'up.zip'), 'rb').read() == data
    assert '<td>up</td>' in r.text and '<a href="apply.aspx?setup=up.zip">' in r.text
    site.submit(session, '/tools/setup/default.aspx', {'Button1': '上传'}, files={'FileUpload1': ('notes.txt', b'notes')})
    assert not os.path.exists(site.path('setup', 'notes.txt'))

    link = r.text.split('<a href="../ftp/download.aspx?file=')[1].split('"')[0]
    r = session.get(site.url + '/tools/ftp/download.aspx?file=' + link)
    assert r.content == data and r.headers['Content-Disposition'] == 'attachment; filename=up.zip'

    r = session.get(site.url + '/tools/ftp/download.aspx?file=' + urllib.parse.quote(site.path('setup', 'none.zip')))
    assert r.status_code == 404 and r.text == 'File Not Found'


def test_pack_then_install_recreates_the_module(site):
    session = site.signed_in()
    r = site.submit(session, '/tools/shell/pack.aspx', {'shell': 'default', 'filename': 'demo', 'Button1': '打包'})
    assert r.url == site.url + '/tools/shell/default.aspx'
    with zipfile.ZipFile(site.path('setup', 'demo.zip')) as z:
        assert sorted(z.namelist()) == ['data/connection.table.config', 'manage/index.xmls']

    r = site.submit(session, '/tools/setup/apply.aspx?setup=demo.zip', {'shell': 'demo2', 'Button1': '安装'})
    assert r.url == site.url + '/tools/shell/default.aspx' and 'apply.aspx?shell=demo2' in r.text
    for name in ('data/connection.table.config', 'manage/index.xmls'):
        assert filecmp.cmp(site.path('shell', 'default', name), site.path('shell', 'demo2', name), shallow=False)


def test_pack_copies_the_module_bin_into_the_site_bin(site):
    os.makedirs(site.path('shell', 'lib', 'bin'))
    with open(site.path('shell', 'lib', 'bin', 'lib.txt'), 'w') as f:
        f.write('lib')
    site.submit(site.signed_in(), '/tools/shell/pack.aspx', {'shell': 'lib', 'filename': 'lib', 'Button1': '打包'})
    assert open(site.path('bin', 'lib.txt')).read() == 'lib'
    assert os.path.exists(site.path('setup', 'lib.zip'))
    site.restarted()


def test_pack_refuses(site):
    session = site.signed_in()
    open(site.path('setup', 'taken.zip'), 'wb').close()
    for shell, filename, message in (('default', '', '文件名称不能为空!'),
                                     ('..', 'x', '模块名称不正确!'),
                                     ('default', '../escape', '文件名称不正确!'),
                                     ('default', 'taken', '当前文件名称已存在!')):
        r = site.submit(session, '/tools/shell/pack.aspx', {'shell': shell, 'filename': filename, 'Button1': '打包'})
        assert message in r.text
    assert not os.path.exists(site.path('escape.zip')) and os.path.getsize(site.path('setup', 'taken.zip')) == 0


def test_install_refuses(site, tmp_path):
    session = site.signed_in()
    with open(site.path('setup', 'pkg.zip'), 'wb') as f:
        f.write(zip_bytes(tmp_path, {'manage/index.xmls': '<page/>'}))
    before = sorted(os.listdir(site.path('shell')))
    page = '/tools/setup/apply.aspx?setup=pkg.zip'
    for fields, message in (({'shell': ''}, '模块名称不能为空!'),
                            ({'shell': '..'}, '模块名称无效!'),
                            ({'shell': 'a/b'}, '模块名称无效!'),
                            ({'shell': 'default'}, '当前模块名称已被使用!'),
                            ({'shell': 'pkg', 'response_setup': '../web.config'}, '安装包名称无效!')):
        fields['Button1'] = '安装'
        assert message in site.submit(session, page, fields).text
    assert sorted(os.listdir(site.path('shell'))) == before


def des(text):
    key = b'KEY_HERE'
    padder = padding.PKCS7(64).padder()
    encryptor = Cipher(TripleDES(key * 3), modes.CBC(key)).encryptor()
    data = padder.update(text.encode()) + padder.finalize()
    return urllib.parse.quote(base64.b64encode(encryptor.update(data) + encryptor.finalize()).decode())


def test_receive_from_a_url(site, tmp_path):
    (tmp_path / 'pkg.zip').write_bytes(zip_bytes(tmp_path, {'manage/index.xmls': '<page/>'}))
    handler = functools.partial(http.server.SimpleHTTPRequestHandler, directory=str(tmp_path))
    server = http.server.ThreadingHTTPServer(('127.0.0.1', 0), handler)
    threading.Thread(target=server.serve_forever, daemon=True).start()
    url = 'http://127.0.0.1:%d/pkg.zip' % server.server_address[1]
    session = site.signed_in()
    try:
        r = requests.get(site.url + '/tools/getfile.aspx?url=%s&name=%s' % (des(url), des('signed-out')))
        assert r.url == site.url + '/tools/default.aspx' and not os.path.exists(site.path('setup', 'signed-out.zip'))
        r = session.get(site.url + '/tools/getfile.aspx?url=%s&name=%s' % (des(url), des('got')))
        assert '模块[got]接收成功' in r.text and 'href="setup/default.aspx"' in r.text
        assert open(site.path('setup', 'got.zip'), 'rb').read() == (tmp_path / 'pkg.zip').read_bytes()

        for query in ('url=%s&name=%s' % (des(url), des('a/b')),
                      'url=%s&name=%s' % (des('http://127.0.0.1:%d/pkg.zip' % free_port()), des('lost')),
                      'url=bad&name=bad'):
            r = session.get(site.url + '/tools/getfile.aspx?' + query)
            assert r.status_code == 200 and '接收成功' not in r.text
        assert not os.path.exists(site.path('setup', 'lost.zip'))
    finally:
        server.shutdown()
