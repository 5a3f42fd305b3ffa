using System.Linq;
using GARTATRO.Models.Intune;

namespace GARTATRO.DAL
{
    /// <summary>
    /// The Intune data (tblIntuneDevice, linked to its administrative unit and device category in
    /// tblIntuneAdministrativeUnit and tblIntuneDeviceCategory).
    /// </summary>
    public class IntuneRepository
    {
        public IntuneDevice GetDeviceForAssetId(int assetId)
        {
            return Utils.DataTableToList<IntuneDevice>(DB.ExecuteDataset("SELECT Id, AssetId FROM tblIntuneDevice WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId))).FirstOrDefault();
        }

        public void DeleteIntuneDeviceForAsset(int assetId)
        {
            DB.ExecuteNonQuery("DELETE FROM tblIntuneDevice WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId));
        }

        /// <summary>Removes the administrative units and device categories that no device uses any more.</summary>
        public void CleanupEmptyContainers()
        {
            DB.ExecuteNonQuery("DELETE FROM tblIntuneAdministrativeUnit WHERE Id NOT IN (SELECT AdministrativeUnitId FROM tblIntuneDevice WHERE AdministrativeUnitId IS NOT NULL)");
            DB.ExecuteNonQuery("DELETE FROM tblIntuneDeviceCategory WHERE Id NOT IN (SELECT DeviceCategoryId FROM tblIntuneDevice WHERE DeviceCategoryId IS NOT NULL)");
        }
    }
}
