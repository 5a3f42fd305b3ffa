/*
 * Orders strings case-insensitively under the current culture by what GARTATRO.General.GetAssetID
 * returns for each.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Threading;

internal class AssetuniqueComparer : IComparer<string> {
    /// <summary>
    /// The culture is fixed when the comparer is created.
    /// </summary>
    System.StringComparer _s = System.StringComparer.Create(System.Threading.Thread.CurrentThread.CurrentCulture, true);


    public AssetuniqueComparer() {

    }

    public Int32 Compare(string x, string y) {

        x = GARTATRO.General.GetAssetID(x);

        y = GARTATRO.General.GetAssetID(y);

        return _s.Compare(x, y);
    }
}
