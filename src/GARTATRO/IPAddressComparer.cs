using System;
using System.Collections.Generic;
using System.Net;

/// <summary>
/// Orders IP address cells by their address bytes (10.0.0.9 before 10.0.0.10), IPv4 before IPv6;
/// cells that hold no address (empty, NULL) come first, in text order among themselves.
/// </summary>
internal class IPAddressComparer : IComparer<object> {

    public Int32 Compare(object x, object y) {
        IPAddress a, b;
        bool isA = IPAddress.TryParse(Convert.ToString(x).Trim(), out a);
        bool isB = IPAddress.TryParse(Convert.ToString(y).Trim(), out b);

        if (!isA || !isB) {
            return isA == isB ? StringComparer.OrdinalIgnoreCase.Compare(Convert.ToString(x), Convert.ToString(y)) : (isA ? 1 : -1);
        }

        byte[] ba = a.GetAddressBytes();
        byte[] bb = b.GetAddressBytes();
        if (ba.Length != bb.Length) {
            return ba.Length.CompareTo(bb.Length);
        }
        for (int i = 0; i < ba.Length; i++) {
            if (ba[i] != bb[i]) {
                return ba[i].CompareTo(bb[i]);
            }
        }
        return 0;
    }
}
