"""Sign-in, the system page and its restart, the module list and xmls.aspx."""
import os
import re

import requests

from conftest import ROOT


def test_sign_in_and_out(site):
    session = requests.Session()
    r = session.get(site.url + '/tools/System.aspx')
    assert r.url == site.url + '/tools/default.aspx'

    r = site.submit(session, '/tools/default.aspx', {'password': 'wrong', 'Button1': '登录'})
    assert '密码错误!' in r.text and 'exit.aspx' not in r.text
    assert session.get(site.url + '/tools/shell/pack.aspx').url == site.url + '/tools/default.aspx'

    session = site.signed_in()
    assert 'filename' in session.get(site.url + '/tools/shell/pack.aspx').text
    session.get(site.url + '/tools/exit.aspx')
    assert session.get(site.url + '/tools/setup/default.aspx').url == site.url + '/tools/default.aspx'


def test_system_page_reads_settings_once_per_start(site):
    session = site.signed_in()
    version = re.search(r'<Version>(.*)</Version>', open(ROOT + '/xmls/xmls.csproj').read()).group(1)
    text = session.get(site.url + '/tools/System.aspx').text
    for shown in ('系统目录:</b>shell', '起动目录:</b>default', '产品版本:</b>2.0', 'XMLS文件版本:</b>%s.0' % version):
        assert shown in text

    map_file = site.path('data', 'shell.map.config')
    with open(map_file) as f:
        original = f.read()
    with open(map_file, 'w') as f:
        f.write(original.replace('"default"', '"other"'))
    assert '起动目录:</b>default' in session.get(site.url + '/tools/System.aspx').text
    assert '重启成功' in session.get(site.url + '/tools/System.aspx?restart=1').text
    site.restarted()
    assert '起动目录:</b>other' in site.signed_in().get(site.url + '/tools/System.aspx').text

    with open(map_file, 'w') as f:
        f.write(original)
    site.signed_in().get(site.url + '/tools/System.aspx?restart=1')
    site.restarted()


def test_module_list(site):
    os.makedirs(site.path('shell', 'news'))
    session = site.signed_in()
    text = session.get(site.url + '/tools/shell/default.aspx').text
    assert '<a href="apply.aspx?shell=default">' in text
    assert '<a href="apply.aspx?shell=news">' in text
    assert 'id="response_config" name="response_config" value="default"' in session.get(site.url + '/tools/shell/apply.aspx?shell=default').text


def test_xmls_page_shows_a_page_of_the_start_module(site):
    assert '默认模块' in requests.get(site.url + '/xmls.aspx').text
    with open(site.path('shell', 'default', 'manage', 'list.xmls'), 'w') as f:
        f.write('<page>list</page>')
    assert requests.get(site.url + '/xmls.aspx?xmls=manage/list.xmls').text.startswith('<page>list</page>')
