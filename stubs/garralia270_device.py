#!/usr/bin/python3
"""Stand-in for the GARRALIA270 measuring device's transfer service (TCP port 3491).

It speaks the device side of the protocol written down at the top of
src/WeldeTor/Synchronisation/Base/Messages.cs, for what FileTransfer asks of a device: upload and
download of files, process status and stop, copy, run command, set time (key upload is not served).
Device paths lie below the folder given at start: /home/static.db is FOLDER/home/static.db;
upload and copy make missing parent folders. The process garralia270app runs at start, stops on
the stop message and runs again on the command "garralia270app &"; a status request answers an
error while it is stopped. Errors are answered with errno codes (2 missing file, 3 no such
process, 127 unknown command). Each request served is printed.

    /usr/bin/python3 stubs/garralia270_device.py --folder FOLDER [--host 127.0.0.1] [--port 3491]
"""
import argparse
import os
import shutil
import socketserver
import struct
import threading

NAMES = ['', 'upload', 'upload name', 'upload size', 'download', 'download name', 'download size',
         'download start', 'process status', 'process stop', 'copy', 'copy source', 'copy target',
         'copy command', 'run request', 'run command', 'set time']
(UPLOAD, UPLOAD_NAME, UPLOAD_SIZE, DOWNLOAD, DOWNLOAD_NAME, DOWNLOAD_SIZE, DOWNLOAD_START,
 PROCESS_STATUS, PROCESS_STOP, COPY, COPY_SOURCE, COPY_TARGET, COPY_CMD, RUN_REQUEST, RUN_CMD,
 SET_TIME) = range(1, 17)
ENOENT, ESRCH, EINVAL, NOT_FOUND = 2, 3, 22, 127

# The device's programs and whether each one runs.
running = {'garralia270app': True}
# One request is served at a time, so an upload's data is written in full before a request on the
# next connection (a copy of it) is served; a connection the client left open blocks nothing.
lock = threading.Lock()


class Device(socketserver.BaseRequestHandler):
    def read(self, n):
        buf = b''
        while len(buf) < n:
            chunk = self.request.recv(n - len(buf))
            if not chunk:
                raise EOFError
            buf += chunk
        return buf

    def path(self, text):
        """Device path below the folder; normpath keeps '..' from leaving it."""
        return os.path.join(self.server.folder, os.path.normpath('/' + text).lstrip('/'))

    def handle(self):
        names = {}  # file names given earlier on this connection
        try:
            while True:
                msg_id, _, n = struct.unpack('>BBH', self.read(4))
                payload = self.read(n)
                text = str(int.from_bytes(payload, 'big')) if msg_id == UPLOAD_SIZE else payload.decode('utf-8', 'replace')
                print('%s %s %s' % (self.client_address[0],
                                    NAMES[msg_id] if msg_id < len(NAMES) else 'unknown %d' % msg_id,
                                    text), flush=True)
                reply = b''
                try:
                    with lock:
                        answer = self.serve(msg_id, payload, text, names)
                    if answer is None:
                        continue  # already answered, or no reply due
                    status, reply = answer
                except OSError as e:
                    status = e.errno or EINVAL
                except KeyError:
                    status = EINVAL
                if status:
                    print('  error %d' % status, flush=True)
                self.reply(msg_id, status, reply)
        except (EOFError, ConnectionError):
            pass

    def reply(self, msg_id, status, payload):
        self.request.sendall(struct.pack('>BBH', msg_id | 0x80, status, len(payload)) + payload)

    def serve(self, msg_id, payload, text, names):
        """Does what the request asks; gives (status, reply payload), or None when no reply is due."""
        if msg_id in (UPLOAD, DOWNLOAD, COPY, RUN_REQUEST, SET_TIME):
            return 0, b''
        if msg_id == UPLOAD_NAME:
            names['upload'] = self.path(text)
            os.makedirs(os.path.dirname(names['upload']), exist_ok=True)
            return 0, b''
        if msg_id == UPLOAD_SIZE:
            size = struct.unpack('>i', payload)[0]
            with open(names['upload'], 'wb') as f:
                self.reply(msg_id, 0, b'')
                while size > 0:
                    chunk = self.request.recv(min(size, 65536))
                    if not chunk:
                        break
                    f.write(chunk)
                    size -= len(chunk)
            print('  received %s' % names['upload'], flush=True)
            return None
        if msg_id == DOWNLOAD_NAME:
            if not os.path.isfile(self.path(text)):
                return ENOENT, b''
            names['download'] = self.path(text)
            return 0, b''
        if msg_id == DOWNLOAD_SIZE:
            return 0, struct.pack('>i', os.path.getsize(names['download']))
        if msg_id == DOWNLOAD_START:
            with open(names['download'], 'rb') as f:
                self.request.sendfile(f)
            return None
        if msg_id == PROCESS_STATUS:
            return (0 if running['garralia270app'] else ESRCH), b''
        if msg_id == PROCESS_STOP:
            if not running.get(text):
                return ESRCH, b''
            running[text] = False
            return 0, b''
        if msg_id in (COPY_SOURCE, COPY_TARGET):
            names[msg_id] = self.path(text)
            return 0, b''
        if msg_id == COPY_CMD:
            os.makedirs(os.path.dirname(names[COPY_TARGET]), exist_ok=True)
            shutil.copyfile(names[COPY_SOURCE], names[COPY_TARGET])
            return 0, b''
        if msg_id == RUN_CMD:
            program = (text.split() or [''])[0]
            if program not in running:
                return NOT_FOUND, b''
            running[program] = True
            return 0, b''
        return EINVAL, b''


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    parser = argparse.ArgumentParser(description='GARRALIA270 device stand-in')
    parser.add_argument('--folder', required=True, help='folder holding the device files')
    parser.add_argument('--host', default='127.0.0.1')
    parser.add_argument('--port', type=int, default=3491)
    args = parser.parse_args()
    server = Server((args.host, args.port), Device)
    server.folder = os.path.abspath(args.folder)
    os.makedirs(server.folder, exist_ok=True)
    print('GARRALIA270 stand-in on %s:%d serving %s' % (args.host, args.port, server.folder), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    main()
