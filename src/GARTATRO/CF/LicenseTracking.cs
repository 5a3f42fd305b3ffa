/*
 * Fetches the license inventory tables from the database through DB.ExecuteDataset and hands each
 * one back through a ref parameter, replacing whatever DataTable the caller passed in. Load
 * fetches all three tables at once. The three single-table methods run the same queries, so a
 * caller can refresh just one table.
 */
using System.Web;
using  GARTATRO.DAL;

namespace GARTATRO.CF
{
    public static class LicenseTracking
    {
        public static void Load(ref System.Data.DataTable tblLicenses, ref System.Data.DataTable tbloslicenses, ref System.Data.DataTable tblsqllicenses)
        {
            // The left outer join keeps software licenses whose LicenseType has no row in
            // tsyslicensetype; their type columns come back empty.
            tblLicenses = DB.ExecuteDataset("SELECT * FROM tblLicenses LEFT OUTER JOIN tsyslicensetype ON tsyslicensetype.LicenseType = tblLicenses.LicenseType ORDER BY softwareName");
            tbloslicenses = DB.ExecuteDataset("SELECT * FROM tblOsLicenses ORDER BY OS");
            tblsqllicenses = DB.ExecuteDataset("SELECT * FROM tblSqlLicenses ORDER BY Name");
        }
        public static void LoadSoftwareLicences(ref System.Data.DataTable tblLicenses)
        {
            tblLicenses = DB.ExecuteDataset("SELECT * FROM tblLicenses LEFT OUTER JOIN tsyslicensetype ON tsyslicensetype.LicenseType = tblLicenses.LicenseType ORDER BY softwareName");
        }
        public static void LoadWindowsLicences(ref System.Data.DataTable tbloslicenses)
        {
            tbloslicenses = DB.ExecuteDataset("SELECT * FROM tblOsLicenses ORDER BY OS");
        }

        public static void LoadSQLLicences(ref System.Data.DataTable tblsqllicenses)
        {
            tblsqllicenses = DB.ExecuteDataset("SELECT * FROM tblSqlLicenses ORDER BY Name");
        }
    }
}
