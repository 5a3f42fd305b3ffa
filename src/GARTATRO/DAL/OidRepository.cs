/*
 * Reads the OID keys and their values recorded for one asset, ordered by OID, and maps each row
 * into an OIDKey.
 */
using System.Collections.Generic;
using GARTATRO.Models;

namespace GARTATRO.DAL
{
    /// <summary>The OID keys scanned on assets (tblOIDKeys).</summary>
    public class OidRepository
    {
        public List<OIDKey> GetOidKeys(int assetId)
        {
            return Utils.DataTableToList<OIDKey>(DB.ExecuteDataset("SELECT OID, Value FROM tblOIDKeys WHERE AssetID = @assetId ORDER BY OID",
                DB.NewDBParameter("@assetId", assetId)));
        }
    }
}
