"""Switching to a module and setting up its databases: Access files and SQL Server scripts."""
import os
import shutil
import sqlite3
import subprocess
import sys
import time
import xml.etree.ElementTree as ET

import pytest

from conftest import ROOT, free_port


@pytest.fixture(scope='module')
def mssql(tmp_path_factory):
    folder = str(tmp_path_factory.mktemp('mssql'))
    port = free_port()
    server = subprocess.Popen([sys.executable, os.path.join(ROOT, 'stubs', 'tds_server.py'), str(port), folder])
    time.sleep(1)
    yield port, folder
    server.kill()
    server.wait()


def module(site, name, files):
    data = site.path('shell', name, 'data')
    os.makedirs(data)
    shutil.copy(site.path('shell', 'default', 'data', 'connection.table.config'), data)
    for file, text in files.items():
        with open(os.path.join(data, file), 'w') as f:
            f.write(text)


def rows(site, name):
    table = ET.parse(site.path('shell', name, 'data', 'connection.table.config')).getroot()
    return [(c.findtext('connectionName'), c.findtext('connectionStrings'), c.findtext('providerName'))
            for c in table.findall('connection')]


def start_shell(site):
    return ET.parse(site.path('data', 'shell.map.config')).getroot().find('add').get('value')


def test_access(site):
    module(site, 'news', {'news.local.access.config': 'local', 'news.backup.access.config': 'backup'})
    page = '/tools/shell/apply.aspx?shell=news'
    text = site.signed_in().get(site.url + page).text
    assert '<option value="access">access</option>' in text and '<select name="connection_news"/>' in text
    assert '<option value="news.local.access.config">local</option>' in text and '>backup</option>' in text
    assert 'disabled' not in text
    module(site, 'R&D', {'R&D.local.access.config': 'local'})
    text = site.signed_in().get(site.url + '/tools/shell/apply.aspx?shell=R%26D').text
    assert '>R&amp;D</span>' in text and "'apply.aspx?shell=R%26D&dbtype='+this.value" in text

    fields = {'dbtype': 'access', 'connection_news': 'news.backup.access.config', 'Button1': '启用'}
    text = site.submit(site.signed_in(), page, fields).text
    assert 'value="操作成功"' in text and 'disabled="disabled"' in text
    assert rows(site, 'news') == [('news', 'Provider=Microsoft.Jet.OLEDB.4.0;Data Source=news.backup.access.config', 'System.Data.OleDb')]
    assert start_shell(site) == 'news'
    site.restarted()
    assert '起动目录:</b>news' in site.signed_in().get(site.url + '/tools/System.aspx').text

    fields.update({'connection_news': 'news.local.access.config', 'copy': 'on'})
    site.submit(site.signed_in(), page, fields)
    assert open(site.path('data', 'news.local.access.config')).read() == 'local'
    assert rows(site, 'news') == [('news', 'Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/data/news.local.access.config', 'System.Data.OleDb')]
    site.restarted()


def test_sql_server(site, mssql):
    port, folder = mssql
    script = "CREATE TABLE article (id int, title nvarchar(50)); INSERT INTO article VALUES (1, 'hello');"
    module(site, 'blog', {'blog.remote.mssql.config': script})
    page = '/tools/shell/apply.aspx?shell=blog&dbtype=mssql'
    text = site.signed_in().get(site.url + page).text
    assert 'name="blog_dbhost"' in text and 'name="blog_dbpwd"' in text
    assert 'id="copy" type="checkbox" name="copy" disabled="disabled"' in text

    fields = {'dbtype': 'mssql', 'connection_blog': 'blog.remote.mssql.config', 'blog_dbhost': '127.0.0.1,%d' % port,
              'blog_dbname': 'blogdb', 'blog_dbuser': 'sa', 'blog_dbpwd': 'pw', 'Button1': '启用'}
    assert 'value="操作成功"' in site.submit(site.signed_in(), page, fields).text
    assert sqlite3.connect(os.path.join(folder, 'blogdb.db')).execute('SELECT * FROM article').fetchall() == [(1, 'hello')]
    connection = 'Data Source=127.0.0.1,%d;Initial Catalog= blogdb;Persist Security Info=True;User ID=sa;Password=pw' % port
    assert rows(site, 'blog') == [('blog', connection, 'System.Data.SqlClient')]
    assert start_shell(site) == 'blog'
    site.restarted()


def test_failure_changes_nothing_and_no_shell_applies_default(site, mssql):
    module(site, 'bad', {'bad.remote.mssql.config': 'INSERT INTO missing VALUES (1);'})
    shell = start_shell(site)
    fields = {'dbtype': 'mssql', 'connection_bad': 'bad.remote.mssql.config', 'bad_dbhost': '127.0.0.1,%d' % mssql[0],
              'bad_dbname': 'baddb', 'bad_dbuser': 'sa', 'bad_dbpwd': 'pw', 'Button1': '启用'}
    r = site.submit(site.signed_in(), '/tools/shell/apply.aspx?shell=bad&dbtype=mssql', fields)
    assert r.status_code == 500 and 'no such table: missing' in r.text

    assert rows(site, 'bad') == [] and start_shell(site) == shell

    r = site.submit(site.signed_in(), '/tools/shell/apply.aspx', {'dbtype': 'access', 'Button1': '启用'})
    assert 'value="操作成功"' in r.text and start_shell(site) == 'default'
    site.restarted()
