#!/usr/bin/env python3
"""A stand-in for SQL Server, which can't be had here. It speaks just enough TDS 7.4 for
System.Data.SqlClient to log in and send SQL batches, and runs each batch for real with sqlite3 on
DIR/DATABASE.db, DATABASE being the login's Initial Catalog. A failing batch answers an ERROR token,
so the client throws SqlException, and the connection stays open.

Usage: tds_server.py PORT DIR   (listens on 127.0.0.1:PORT)
"""
import os
import socketserver
import sqlite3
import struct
import sys

PRELOGIN, LOGIN7, SQL_BATCH = 0x12, 0x10, 0x01


def b_varchar(text):
    return struct.pack('<B', len(text)) + text.encode('utf-16-le')


def done(status, rowcount=0):
    return struct.pack('<BHHQ', 0xFD, status, 0, rowcount)


def error(message):
    body = (struct.pack('<IBB', 50000, 1, 16) + struct.pack('<H', len(message)) + message.encode('utf-16-le')
            + b_varchar('tds_server') + b_varchar('') + struct.pack('<I', 1))
    return struct.pack('<BH', 0xAA, len(body)) + body + done(0x0002)


class Handler(socketserver.BaseRequestHandler):
    def read(self, size):
        data = b''
        while len(data) < size:
            chunk = self.request.recv(size - len(data))
            if not chunk:
                raise EOFError
            data += chunk
        return data

    def read_message(self):
        """Joins the packets of one message; the last one has status bit 0x01."""
        payload = b''
        while True:
            kind, status, length = struct.unpack('>BBH', self.read(8)[:4])
            payload += self.read(length - 8)
            if status & 0x01:
                return kind, payload

    def send(self, payload):
        self.request.sendall(struct.pack('>BBHHBB', 0x04, 0x01, len(payload) + 8, 0, 1, 0) + payload)

    def handle(self):
        db = None
        try:
            while True:
                kind, payload = self.read_message()
                if kind == PRELOGIN:
                    # ENCRYPTION = 0x02: encryption not supported, so the client stays in plain TDS.
                    self.send(struct.pack('>BHH', 0x01, 6, 1) + b'\xff\x02')
                elif kind == LOGIN7:
                    offset, length = struct.unpack_from('<HH', payload, 68)
                    name = payload[offset:offset + 2 * length].decode('utf-16-le').strip()
                    db = sqlite3.connect(os.path.join(self.server.folder, os.path.basename(name) + '.db'),
                                         isolation_level=None)
                    ack = struct.pack('<B', 1) + bytes([0x74, 0, 0, 4]) + b_varchar('tds_server') + bytes([1, 0, 0, 0])
                    self.send(struct.pack('<BH', 0xAD, len(ack)) + ack + done(0))
                elif kind == SQL_BATCH:
                    headers, = struct.unpack_from('<I', payload)
                    sql = payload[headers:].decode('utf-16-le')
                    before = db.total_changes
                    try:
                        db.executescript(sql)
                        self.send(done(0x0010, db.total_changes - before))
                    except sqlite3.Error as e:
                        self.send(error(str(e)))
        except (EOFError, ConnectionError):
            pass
        finally:
            if db is not None:
                db.close()


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


if __name__ == '__main__':
    port, folder = int(sys.argv[1]), sys.argv[2]
    os.makedirs(folder, exist_ok=True)
    server = Server(('127.0.0.1', port), Handler)
    server.folder = folder
    server.serve_forever()
