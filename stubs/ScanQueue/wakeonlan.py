#!/usr/bin/env python3
# Stand-in for the scanning service's Wake-on-LAN (the service is not in the tree): takes the
# Wake-on-LAN requests the web console queued for one scanning server (tsysscanqueue, Type 5),
# sends each asset's magic packet (six 0xFF bytes, then its MAC sixteen times) over UDP to the
# port of the setting tsysconfig.wolport, at the address --address (127.0.0.1: no broadcast to
# another network), and removes the request. Other queued scans stay.
import argparse
import socket
import sqlite3


def magic_packet(mac):
    digits = ''.join(c for c in mac if c in '0123456789abcdefABCDEF')
    if len(digits) != 12:
        return None
    return b'\xff' * 6 + bytes.fromhex(digits) * 16


def main():
    parser = argparse.ArgumentParser(description='Sends the queued Wake-on-LAN packets of a scanning server.')
    parser.add_argument('--db', required=True, help="the web console's database file")
    parser.add_argument('--server', required=True, help='the scanning server whose queue is read')
    parser.add_argument('--address', default='127.0.0.1', help='where the packets go')
    args = parser.parse_args()

    db = sqlite3.connect(args.db)
    port = db.execute("SELECT wolport FROM tsysconfig").fetchone()[0]
    rows = db.execute("SELECT tsysscanqueue.QueueID, tblAssets.AssetName, tblAssets.Mac FROM tsysscanqueue "
                      "LEFT JOIN tblAssets ON tblAssets.AssetID = tsysscanqueue.Scantarget "
                      "WHERE tsysscanqueue.Type = 5 AND tsysscanqueue.Servername = ?", (args.server,)).fetchall()
    with socket.socket(socket.AF_INET, socket.SOCK_DGRAM) as sock:
        for queue_id, name, mac in rows:
            packet = magic_packet(mac or '')
            if packet is None:
                print('%s: no MAC address, nothing sent' % name)
            else:
                sock.sendto(packet, (args.address, port))
                print('%s: magic packet for %s sent to %s:%d' % (name, mac, args.address, port))
            db.execute("DELETE FROM tsysscanqueue WHERE QueueID = ?", (queue_id,))
    db.commit()


if __name__ == '__main__':
    main()
