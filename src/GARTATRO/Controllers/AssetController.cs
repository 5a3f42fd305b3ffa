/*
 * Removes an asset and everything tied to it, and maintains the asset's MAC addresses and
 * AssetUnique key. DeleteAssetWithSubData reads the asset type and host type and runs one
 * type-specific cleanup through the VMware repository or the Azure, AWS and Intune components. It
 * then disables the linked DalteLor record and removes picture files, relations and finally the
 * asset row. Container types recurse into their children first. ValidateAssetMac throws on a
 * malformed or taken MAC, SaveAssetMac stores one, and UpdateAssetUnique rebuilds the key with
 * GetAssetUnique from stored fields plus one new value, writing it only when it changed and is
 * unique.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using GARTATRO.Controllers.Azure;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Models;
using GARTATRO.Models.AWS;
using GARTATRO.Models.Azure;
using GARTATRO.Controllers.Aws;
using Ralvorix.Scanning;
using AssetType = Ralvorix.Service.Utilities.BaseClasses.AssetTypes;

namespace GARTATRO.Controllers
{
  /// <summary>
  /// Deletes assets together with their VMware, Azure, AWS, Intune, DalteLor and picture data,
  /// validates and stores MAC addresses, and computes the AssetUnique key.
  /// </summary>
  public class AssetController
  {
    #region Fields

    /// <summary>
    /// Azure VM and resource group cleanup goes through this controller: VM and resource group id
    /// lookups, clearing network interface references and row deletion.
    /// </summary>
    private readonly AzureController _azureController;
    private readonly IntuneRepository _intuneRepository;

    private readonly AwsController _awsController;
    private readonly AssetRepository _assetRepository;
    private readonly VmwareRepository _vmwareRepository;
    private readonly DalteLorRepository _dalteLorRepository;
    private readonly AssetMacAddressRepository _assetMacAddressRepository;
    private readonly OidRepository _oidRepository;

    #endregion

    #region Constructor

    /// <summary>
    /// Every dependency is required; a null for any of them throws at construction with the
    /// parameter name in the exception.
    /// </summary>
    public AssetController(AssetRepository assetRepository, VmwareRepository vmwareRepository, DalteLorRepository dalteLorRepository,
      AssetMacAddressRepository assetMacAddressRepository, OidRepository oidRepository, AzureController azureController, IntuneRepository intuneRepository, AwsController awsController)
    {
      _assetRepository = assetRepository ?? throw new ArgumentException("assetRepository");
      _vmwareRepository = vmwareRepository ?? throw new ArgumentException("vmwareRepository");
      _dalteLorRepository = dalteLorRepository ?? throw new ArgumentException("dalteLorRepository");
      _assetMacAddressRepository = assetMacAddressRepository ?? throw new ArgumentException("assetMacAddressRepository");
      _oidRepository = oidRepository ?? throw new ArgumentException("oidRepository");
      _azureController = azureController ?? throw new ArgumentException("azureController");
      _awsController = awsController ?? throw new ArgumentException("awsController");
      _intuneRepository = intuneRepository ?? throw new ArgumentNullException("intuneRepository");
    }

    #endregion

    #region Methods

    public DataTable LoadLimitedNetworkInfo(int assetId)
    {
      return _assetRepository.GetLimitedNetworkInfo(assetId);
    }

    /// <summary>
    /// Stores the MAC in upper case for the asset unless the first row found for that MAC already
    /// belongs to this asset. A MAC whose first row belongs to a different asset still gets a new
    /// row for this one.
    /// </summary>
    public void SaveAssetMac(string mac, int assetId)
    {
      var result = false;

      // Upper-casing keeps lookup and insert consistent, e.g. "aa:bb:cc:dd:ee:ff" is searched for
      // and stored as "AA:BB:CC:DD:EE:FF".
      DataTable dtMacAddress = _assetMacAddressRepository.GetMacAddressDataForMacAddress(mac.ToUpper());
      // Only the first matching row is inspected, and the cast expects AssetID to hold an int.
      if (dtMacAddress.Rows.Count > 0 && (int) dtMacAddress.Rows[0]["AssetID"] == assetId)
        result = true;

      if (!result)
      {
        //there is no assetmac found linked to this asset so add it
        _assetMacAddressRepository.InsertNewMacAddress(mac.ToUpper(), assetId);
      }
    }

    public void ValidateAssetMac(string mac, int assetId)
    {
      // Accepts exactly six two-digit hex groups, each of the first five followed by ':' or '-',
      // in any letter case; "aa-bb-cc-dd-ee-ff" passes, "aabbccddeeff" and "aa:bb:cc:dd:ee" do
      // not.
      Regex checkmacregex = new Regex("^([0-9A-F]{2}[:-]){5}([0-9A-F]{2})$", RegexOptions.IgnoreCase);
      if (!checkmacregex.IsMatch(mac))
      {
        // A format failure throws a plain Exception, while an in-use MAC throws CustomException
        // below, so callers can tell the two cases apart by type.
        throw new Exception("Invalid MAC address.");
      }

      bool macIsUsed = false;
      var existingAssetId = "";

      // The MAC is checked in two places, as an AssetUnique key and in the asset MAC table, and
      // both lookups also receive the asset id.
      DataTable dtAssetUnique = _assetRepository.GetAssetDataForAssetUnique(mac, assetId);
      DataTable dtMacAddress = _assetMacAddressRepository.GetMacAddressDataForMacAddress(mac, assetId);

      if (dtAssetUnique.Rows.Count > 0)
      {
        macIsUsed = true;
        existingAssetId = dtAssetUnique.Rows[0]["AssetID"].ToString();
      }

      // When both tables match, this later assignment wins, so the reported asset id comes from
      // the MAC table.
      if (dtMacAddress.Rows.Count > 0)
      {
        macIsUsed = true;
        existingAssetId = dtMacAddress.Rows[0]["AssetID"].ToString();
      }

      if (macIsUsed)
      {
        // The id of the asset already holding the MAC travels with the exception.
        throw new CustomException("This MAC address is already in use.", existingAssetId);
      }
    }

    /// <summary>
    /// type names which stored field the value replaces: "Assettype" (parsed as int, so a
    /// non-numeric value throws), "IPAddress" or "Mac". Any other type recomputes from stored
    /// fields only. Domain and AssetName always come from the stored row.
    /// </summary>
    public void UpdateAssetUnique(int assetId, string value, string type)
    {
      DataTable dtAssetUniqueFields = _assetRepository.GetAssetUniqueFields(assetId);

      // An asset with no unique-fields row is left untouched without error.
      if (dtAssetUniqueFields.Rows.Count == 0)
      {
        return;
      }

      string assetUnique = GetAssetUnique(type == "Assettype" ? int.Parse(value) : (int) dtAssetUniqueFields.Rows[0]["Assettype"],
        dtAssetUniqueFields.Rows[0]["Domain"].ToString(), dtAssetUniqueFields.Rows[0]["AssetName"].ToString(),
        type == "IPAddress" ? value : dtAssetUniqueFields.Rows[0]["IPAddress"].ToString(),
        type == "Mac" ? value : dtAssetUniqueFields.Rows[0]["Mac"].ToString());

      // Nothing is written when the recomputed key equals the stored one. Because GetAssetUnique
      // returns a fresh GUID when MAC and IP are both empty, such an asset gets a new key on every
      // call.
      if (assetUnique != dtAssetUniqueFields.Rows[0]["AssetUnique"].ToString())
      {
        //first check if the asset unique value is unique

        bool isUnique = _assetRepository.AssetHasUniqueAssetUnique(assetUnique, assetId);

        //if not unique then throw exception
        if (!isUnique)
        {
          // Unlike the MAC conflict in ValidateAssetMac, no asset id is passed with this
          // exception.
          throw new CustomException("Conflict with another asset detected.", "");
        }

        _assetRepository.UpdateAssetUnique(assetUnique, assetId);
      }
    }

    /// <summary>
    /// Builds the key by priority. Type -1 uses domain and name, e.g. "CORP" and "PC1" give
    /// CORP\PC1\1. Any other type uses the MAC as given, else the IP with \1 appended (IP x gives
    /// x\1), else a new random GUID. Only the empty string counts as missing, so a null MAC is
    /// returned as null.
    /// </summary>
    public string GetAssetUnique(int assettype, string domain, string assetname, string IPaddress, string MACaddress)
    {
      switch (assettype)
      {
        case -1:
          return domain + "\\" + assetname + "\\1";

        default:
          if (MACaddress != "")
          {
            return MACaddress;
          }

          if (IPaddress != "")
          {
            return IPaddress + @"\1";
          }

          break;
      }

      return Guid.NewGuid().ToString();
    }

    public List<OIDKey> GetOidKeys(int assetId)
    {
      return _oidRepository.GetOidKeys(assetId);
    }

    /// <summary>
    /// Sums the per-asset return values, which count only Azure VMs and AWS EC2 instances, not
    /// every asset removed; e.g. a VPC holding two instances plus a plain Windows asset yields 2 +
    /// 0 = 2.
    /// </summary>
    internal int DeleteAssetsWithSubData(List<int> assetIds, bool addLogging = false)
    {
      int result = 0;
      foreach (var id in assetIds)
      {
        result += DeleteAssetWithSubData(id, addLogging);
      }

      return result;
    }

    /// <summary>
    /// Removes type-specific sub-data first, then the DalteLor link, pictures, relations and the
    /// asset row. When isOnlyDeleteSubData is true, only AWS EC2 instances and Azure VMs go on to
    /// the asset-level steps. Returns 0 for an unknown id.
    /// </summary>
    internal int DeleteAssetWithSubData(int assetId, bool addLogging = false, bool isOnlyDeleteSubData = false)
    {
      var result = 0;

      // An unknown id returns before anything is deleted.
      DataTable dtAsset = _assetRepository.GetAssetType(assetId);
      if (dtAsset.Rows.Count == 0)
      {
        return 0;
      }

      var assetType = (AssetType) dtAsset.Rows[0]["AssetType"];
      // A host type of 0 becomes HostType.None; any other number is cast straight to the enum and
      // decides the Windows and Linux branches below.
      int dalteLorHosttypeNr = _assetRepository.GetHostType(assetId);
      HostType hostType = HostType.None;
      if (dalteLorHosttypeNr != 0)
      {
        hostType = (HostType) dalteLorHosttypeNr;
      }

      // At most one type-specific cleanup runs; types without a case go straight to the shared
      // asset-level steps.
      switch (assetType)
      {
        case AssetType.Vmwareserver:
          int hostId = _vmwareRepository.GetHostId(assetId);
          // A host id of 0 means no VMware host row is linked, so there is nothing to clean up.
          if (hostId != 0)
          {
            DeleteVmwareServer(hostId);
          }

          break;

        case AssetType.VmwareGuest:
          int guestId = _vmwareRepository.GetGuestId(assetId);
          if (guestId != 0)
          {
            DeleteVmwareGuest(guestId);
          }

          break;

        case AssetType.VCenter:
          int vcenterId = _vmwareRepository.GetVcenterId(assetId);
          if (vcenterId != 0)
          {
            // After the vCenter tree is removed, a guest row for the same asset is looked up and
            // cleaned as well.
            DeleteVcenter(vcenterId);

            guestId = _vmwareRepository.GetGuestId(assetId);
            if (guestId != 0)
            {
              DeleteVmwareGuest(guestId);
            }
          }

          break;
        case AssetType.AzureVM:
          //delete linkage to VM in network interfaces
          int vmId = _azureController.GetVirtualMachineId(assetId);
          // An AzureVM asset with no VM row skips cleanup and adds nothing to the count; interface
          // references to the VM are cleared before the VM row is deleted.
          if (vmId != 0)
          {
            _azureController.SetVmIdInNetworkInterfaceToNull(vmId);
            // delete virtual machine
            _azureController.DeleteAzureVirtualMachine(vmId);

            result += 1;//add azure VM to the counter
          }

          break;
        case AssetType.Windows:
        case AssetType.Linux:
          // For Windows and Linux, cloud data is found only through the host type. AWS removes the
          // instance record and skips the Azure check, Azure removes the VM and its interface
          // references, and any other host type has no cleanup here. Neither branch adds to the
          // returned count.
          if (hostType == HostType.AWS)
          {
            var awsInstance = _awsController.GetAwsInstanceByAwsAssetId(assetId);
            if (awsInstance != null)
            {
              _awsController.DeleteAwsInstanceByInstanceId(awsInstance.AwsInstanceId);
            }
            break;
          }

          if (hostType == HostType.Azure)
          {
            int awmVMid = _azureController.GetVirtualMachineId(assetId);
            _azureController.SetVmIdInNetworkInterfaceToNull(awmVMid);
            _azureController.DeleteAzureVirtualMachine(awmVMid);
          }

          break;
        // All mobile device types share one cleanup. The device link is removed before
        // CleanupEmptyContainers, so containers emptied by this deletion are also removed.
        case AssetType.IOS:
        case AssetType.WindowsPhone:
        case AssetType.Android:
        case AssetType.CellPhone:
        case AssetType.iPad:
        case AssetType.iPod:
        case AssetType.iPhone:
          //if an intune device is deleted we will delete it's linkage to a asset
          _intuneRepository.DeleteIntuneDeviceForAsset(assetId);

          //after that, cleanup all empty containers for intune (administrative units, device categories)
          _intuneRepository.CleanupEmptyContainers();
          break;
        case AssetType.AzureResourceGroup:
          //before we delete a azure resource group, verify if a linked azure resource group exists
          int resourceGroupId = _azureController.GetResourceGroupId(assetId);

          if (resourceGroupId != 0)
          {
            //then retrieve VMs for that resource group
            List<AzureVirtualMachine> azureVMs = _azureController.GetAzureVMsByResourceGroup(resourceGroupId) ?? new List<AzureVirtualMachine>();

            if (azureVMs.Count > 0)
            {
              foreach (AzureVirtualMachine azureVm in azureVMs)
              {
                // Each VM is removed as a full asset through recursion. Since AzureVM is exempt
                // from the early return, the child asset row is deleted too, and it adds 1 when
                // its VM row exists; e.g. three linked VMs give 3.
                result += DeleteAssetWithSubData(azureVm.AssetId, false, true);
              }
            }

            _azureController.DeleteResourceGroup(assetId); //cascade deletes to VM's
          }

          break;
        case AssetType.AwsEc2Instance:
          var instance = _awsController.GetAwsInstanceByAwsAssetId(assetId);
          if (instance != null)
          {
            _awsController.DeleteAwsInstanceByInstanceId(instance.AwsInstanceId);
          }

          // The count rises even when no instance record is found, unlike the AzureVM case.
          result += 1; //add as counter
          break;
        case AssetType.AwsEc2Vpc:
        case AssetType.AwsEc2Classic:
          // The container is fetched with its instances, and each instance asset is deleted
          // through recursion, adding that call's own count.
          List<AwsInstance> awsInstances = _awsController.GetAwsContainerByAssetId(assetId, true).AwsInstances;
          // An empty container still falls through to the shared deletion of its own asset.
          if (awsInstances.Count == 0) break;

          foreach (var awsInstance in awsInstances)
          {
              result += DeleteAssetWithSubData(awsInstance.AssetId, false, true);
          }
          break;
      }

      //when only subdata should be deleted, we should return the resulting counts
      if (isOnlyDeleteSubData && assetType != AssetType.AwsEc2Instance &&
          assetType != AssetType.AzureVM)
      {
        // For other types reached this way, the asset row, its pictures, relations and DalteLor
        // link stay in place.
        return result;
      }

      //delete daltelor data, disabled so the user can deploy a new daltelor on the asset
      Guid echoAssetId = _dalteLorRepository.GetDalteLorId(assetId);
      // The agent record is disabled and unlinked rather than deleted, so a new DalteLor can be
      // deployed on the machine.
      if (echoAssetId != Guid.Empty)
      {
        DisableDalteLorAsset(echoAssetId);
      }

      //delete asset pictures
      DeleteAssetPictures(assetId);

      //do logging
      if (addLogging)
      {
        // The name is read here, before DeleteAsset removes the row, and logged under the current
        // user.
        var assetName = _assetRepository.GetAssetName(assetId);
        LoggingController.InsertLogItem(ItemType.Assets, "Deleted asset with name '" + assetName + "'. (Assets)", User.Current());
      }

      //Delete the asset from the asset relations
      DeleteAssetRelation(assetId);

      //Delete the asset itself
      DeleteAsset(assetId);

      return result;
    }

    private void DeleteAssetPictures(int assetId)
    {
      // Pictures are files named after the asset id in the web app's assetpictures folder: a
      // working copy with a (temp) suffix and the final .jpg, and missing files are skipped.
      // HttpContext.Current is null outside a request, so this needs one.
      string path = HttpContext.Current.Server.MapPath(@"~/assetpictures/\" + assetId);

      if (System.IO.File.Exists(path + "(temp).jpg"))
      {
        System.IO.File.Delete(path + "(temp).jpg");
      }

      if (System.IO.File.Exists(path + ".jpg"))
      {
        System.IO.File.Delete(path + ".jpg");
      }
    }

    private void DeleteAsset(int assetId)
    {
      _assetRepository.DeleteAsset(assetId);
    }

    private void DeleteAssetRelation(int assetId)
    {
      _assetRepository.DeleteAssetRelation(assetId);
    }

    /// <summary>
    /// Only the guest's networks and snapshots are removed here.
    /// </summary>
    private void DeleteVmwareGuest(int guestId)
    {
      _vmwareRepository.DeleteGuestNetworks(guestId);
      _vmwareRepository.DeleteGuestSnapShots(guestId);
    }

    /// <summary>
    /// Child data goes before the host record: networks, then disks on the host's datastores, then
    /// host-datastore rows and product info. The datastore ids are collected before those rows are
    /// deleted.
    /// </summary>
    private void DeleteVmwareServer(int hostId)
    {
      //first delete all networks
      _vmwareRepository.DeleteHostNetworks(hostId);

      //then get datastoreIds
      int[] datastoreIds = _vmwareRepository.GetDatastoreIdsForHost(hostId);
      // The disk delete is skipped when the host has no datastores.
      if (datastoreIds.Length != 0)
      {
        //delete disks from datastores
        _vmwareRepository.DeleteDisksForDatastores(datastoreIds);
      }

      //delete hostdatastores
      _vmwareRepository.DeleteHostDatastores(hostId);

      //delete host productinfo
      _vmwareRepository.DeleteHostProductInfo(hostId);

      //delete host record
      _vmwareRepository.DeleteHostRecord(hostId);
    }

    /// <summary>
    /// Works from the datacenters inward: cluster references on datastores and hosts are cleared
    /// before the clusters are deleted, and datastores and hosts are unlinked rather than deleted.
    /// Then the datacenters, product info and vCenter row go. With no datacenters, only the last
    /// two steps run.
    /// </summary>
    private void DeleteVcenter(int vcenterId)
    {
      //get datacenterIds for vcenter
      int[] datacenterIds = _vmwareRepository.GetDatacenterIdsForVcenter(vcenterId);
      if (datacenterIds.Length != 0)
      {
        //get datastoreclusters
        int[] datastoreclusterIds = _vmwareRepository.GetDatastoreClusterIdsForDatacenters(datacenterIds);
        if (datastoreclusterIds.Length != 0)
        {
          // Clearing these references first keeps the datastores and hosts while their cluster
          // rows are removed.
          _vmwareRepository.SetDatastoreClusterIdToNullForDatastores(datastoreclusterIds);
          _vmwareRepository.SetDatastoreClusterIdToNullForHosts(datastoreclusterIds);
          _vmwareRepository.DeleteDastoreClusterConfigRulesForDatastoreClusters(datastoreclusterIds);
          _vmwareRepository.DeleteDatastoreClusterVirtualMachineOverridesForDatastoreClusters(datastoreclusterIds);
          _vmwareRepository.DeleteDatastoreClustersForDatacenters(datacenterIds);
        }

        //get hostclusters
        int[] hostclusterIds = _vmwareRepository.GetHostClusterIdsForDatacenters(datacenterIds);
        if (hostclusterIds.Length != 0)
        {
          _vmwareRepository.SetHostClusterIdToNullForHosts(hostclusterIds);
          _vmwareRepository.DeleteHostClustersForDatacenters(datacenterIds);
        }

        //unlink datastores
        _vmwareRepository.UnlinkDatastoresFromDatacenters(datacenterIds);

        //unlink hosts
        _vmwareRepository.UnlinkDHostsFromDatacenters(datacenterIds);

        //delete datacenters
        _vmwareRepository.DeleteDatacentersForVcenter(vcenterId);
      }

      //delete vcenter productinfo
      _vmwareRepository.DeleteVcenterProductInfo(vcenterId);

      //delete vcenter record
      _vmwareRepository.DeleteVcenter(vcenterId);
    }

    /// <summary>
    /// The DalteLor record is disabled and unlinked instead of deleted, and flagging it as changed
    /// comes last, after both updates.
    /// </summary>
    private void DisableDalteLorAsset(Guid echoAssetId)
    {
      _dalteLorRepository.DisableDalteLorAsset(echoAssetId);

      //remove assetreference
      _dalteLorRepository.RemoveAssetReference(echoAssetId);

      // force evaluation of daltelor changes
      _dalteLorRepository.SetAssetChanged(echoAssetId);
    }

    #endregion
  }
}
