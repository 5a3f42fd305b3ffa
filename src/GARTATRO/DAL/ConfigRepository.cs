/*
 * Reads the license key from tsysconfig; no row, a null value or a non-text value gives null.
 */
namespace GARTATRO.DAL
{
    /// <summary>The site's settings in tsysconfig.</summary>
    public class ConfigRepository
    {
        public string GetLicenseKey()
        {
            return DB.ExecuteScalar("SELECT TOP 1 Licensekey FROM tsysconfig") as string;
        }
    }
}
