"""Serves a fresh copy of site/ for each test module, with the same host as the start command."""
import os
import re
import shutil
import signal
import socket
import subprocess
import time

import pytest
import requests

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))


def free_port():
    with socket.socket() as s:
        s.bind(('127.0.0.1', 0))
        return s.getsockname()[1]


def wait_for(url, seconds=60):
    """Waits until the site answers again, as after a start or a restart."""
    end = time.time() + seconds
    while True:
        try:
            if requests.get(url, timeout=30).status_code == 200:
                return
        except requests.ConnectionError:
            pass
        if time.time() > end:
            raise TimeoutError(url)
        time.sleep(0.5)


class Site:
    def __init__(self, root, url):
        self.root = root
        self.url = url

    def path(self, *parts):
        return os.path.join(self.root, *parts)

    def submit(self, session, page, fields, files=None):
        """Opens a page and posts its form back with the page's hidden fields and the given ones."""
        html = session.get(self.url + page).text
        data = {}
        for tag in re.findall(r'<input[^>]*type="hidden"[^>]*>', html):
            data[re.search(r'name="([^"]*)"', tag).group(1)] = re.search(r'value="([^"]*)"', tag).group(1) if 'value="' in tag else ''
        data.update(fields)
        return session.post(self.url + page, data=data, files=files)

    def signed_in(self):
        session = requests.Session()
        r = self.submit(session, '/tools/default.aspx', {'password': 'admin', 'Button1': '登录'})
        assert 'exit.aspx' in r.text
        return session

    def restarted(self):
        time.sleep(2)
        wait_for(self.url + '/tools/default.aspx')


@pytest.fixture(scope='module')
def site(tmp_path_factory):
    root = str(tmp_path_factory.mktemp('host') / 'site')
    shutil.copytree(os.path.join(ROOT, 'site'), root)
    port = free_port()
    host = subprocess.Popen(['bash', os.path.join(ROOT, 'host', 'host.sh'), root, str(port)],
                            stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL, start_new_session=True)
    url = 'http://127.0.0.1:%d' % port
    wait_for(url + '/tools/default.aspx')
    yield Site(root, url)
    os.killpg(host.pid, signal.SIGTERM)
    host.wait()
