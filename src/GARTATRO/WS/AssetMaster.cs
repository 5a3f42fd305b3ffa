/*
 * Gathers, in one call, most of what the asset pages show about one asset and hands it back
 * through Init's many ref and out parameters. Init reads AssetID from the request and loads one
 * wide asset row. That row's Assettype and the lowercased name of the current page class then
 * decide which further queries and controller lookups run: switch ports, vPro, VMware, Citrix,
 * Azure, AWS and Intune records, scan exclusions, relations and ticket counts. Action lists and
 * custom field names are cached in application state, which every request shares. When editing is
 * off, MakeTypeSpecificMenuItem turns the same row into the asset's menu tree, and CreateAzureMenu
 * and CreateAwsMenu build submenus that several branches reuse. Without an AssetID, only the
 * new-asset title and the custom names are set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Aws;
using GARTATRO.Controllers.Azure;
using GARTATRO.Controllers.Citrix;
using GARTATRO.Controllers.Exchange;
using GARTATRO.Controllers.Intune;
using GARTATRO.Controllers.Powershell;
using GARTATRO.Controllers.vCenter;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Models;
using GARTATRO.Models.AWS;
using GARTATRO.Models.Azure;
using GARTATRO.Models.Citrix;
using GARTATRO.Models.Exchange;
using GARTATRO.Models.Intune;
using GARTATRO.Models.Powershell;
using GARTATRO.Models.vCenter;

namespace GARTATRO.WS {
    /// <summary>
    /// Holds no state of its own. Every result goes back to the page through Init's ref and out
    /// parameters, and the private helpers only build menu items from values they are given.
    /// </summary>
    public static class AssetMaster {
        // This function intends to lower the amount of asset queries run by returning a single dataset containing
        // most of the asset data that is needed across most of the asset webpages
        public static void Init(object sender, EventArgs e, ref string actionpath, ref DataTable dsActiveDirectory, ref DataTable dsAdvanced, ref DataTable dsAsset, ref DataTable dsAssetVendor, ref DataTable dsBasic, out DataTable dsCustomNames, ref DataTable dsDiskspace, ref DataTable dsErrors, ref DataTable dsToners, ref DataTable dsWindowsNetwork, ref DataTable dsOnlyIpAndMac, ref DataTable dsSNMPInterfaces, ref DataTable dsVmwareNetwork, ref DataTable dsDoNotScan, ref bool hasErrors, ref bool editing, out bool newasset, out string currentpage, ref ContentPlaceHolder assethead, ref DataTable dsSNMPInterfaces2, out string assetimage, ref DataTable dsLinuxNetwork, ref DataTable dsAssetRelationsChildren, ref DataTable dsAssetRelationsParents, ref DataTable dsUserRelations, ref DataTable location, ref DataTable coordinates, ref bool IsVistaOrLater, ref string relationoffset, ref DataTable combinedrelations, ref DataTable dsMacintoshNetwork, ref int docsCount, ref int commentCount, ref int deploymentCount, ref DataTable dsDomainExclude, ref DataTable dsTypeExclude, ref int tickets, ref int unclosedtickets, ref bool createticket, ref bool vproenabled, ref string vprourl, ref string vproversion, ref DataTable dsIPExclude, ref int licensedAssets, ref string memoryname, ref DataTable dsSound, ref DataTable dsMotherboard, ref DataTable dsGraphics, ref DataTable dsOptical, ref List<OIDKey> oidKeys, ref CitrixPool dsPool, ref List<CitrixHost> dsHost, ref List<CitrixGuest> dsGuest, ref List<CitrixPhysicalInterface> dsCitrixPhysicalInterface, ref List<CitrixVirtualInterface> dsCitrixVirtualInterface, ref List<CitrixNetwork> dsCitrixNetwork, ref CitrixStorage dsCitrixDefaultStorage, ref CitrixStorage dsCitrixCrashDumpStorage, ref CitrixStorage dsCitrixSuspendImageStorage, ref List<CitrixStorage> dsCitrixStorage, ref List<CitrixVirtualBlockDevice> dsCitrixVirtualBlockDevice, ref List<CitrixAppliance> citrixAppliances, ref List<VmwareGuestNetwork> dsGuestNetwork, ref List<Snapshot> dsGuestSnapshot, ref List<AssetMenuItem> menuItems, ref Esxi vmwareHost, ref EsxiCluster vmwareHostCluster, ref DataCenter vmwareDataCenter, ref List<VirtualMachine> vmwareGuests, ref List<Datastore> vmwareDatastores, ref VmwareProductInfo vmwareProductInfo, ref List<DataCenter> vmwareDatacenters, ref List<EsxiCluster> vmwareHostClusters, ref List<DatastoreCluster> vmwareDatastoreClusters, ref List<Esxi> vmwareHosts, ref List<PowershellDefinition> powershellDefinitions, ref ResourceGroup resourceGroup, ref AzureVirtualMachine azureVirtualMachine, ref AwsInstance dsAwsInstance, ref List<AwsNetworkInterface> dsAwsNetworkInterfaces, ref List<AwsVolume> dsAwsVolumes, ref List<AwsSecurityGroup> dsAwsSecurityGroups, ref AwsContainer dsAwsContainer, ref IntuneDevice intuneDevice, ref ExchangeServer exchangeServerData) {
            // Must run inside an ASP.NET request whose handler is a Page, because the handler is
            // cast to Page and its header title is set. Outputs are filled only on the paths that
            // reach them, and any ref parameter a branch skips keeps the caller's value, so
            // callers should pass initialised tables, lists and values. Some ref lists, such as
            // the AWS interfaces, volumes and security groups, are appended to rather than
            // replaced, so they must not be null.
            var page = (Page)HttpContext.Current.Handler;

            // Request values are read by key through the HttpRequest indexer, which searches the
            // query string, then form fields, cookies and server variables. So AssetID, new and
            // rid can also arrive from a form post.
            var current = HttpContext.Current;
            int id;
            // assetimage and currentpage are out parameters, so they get empty defaults here. That
            // keeps them assigned even when the page lookup below fails or no AssetID is given.
            assetimage = "";
            currentpage = "";

            // These two controllers serve the Azure and AWS lookups done in Init itself. The asset
            // controller below is built with its own separate instances.
            var azureController = new AzureController(new AzureRepository());
            var awsController = new AwsController(new AwsRepository());
            
            // Used for LoadLimitedNetworkInfo, the fallback when no detailed network rows exist,
            // and for GetOidKeys near the end.
            var assetController = new AssetController(new AssetRepository(), new VmwareRepository(), new DalteLorRepository(), new AssetMacAddressRepository(), new OidRepository(), new AzureController(new AzureRepository()), new IntuneRepository(), new AwsController(new AwsRepository()));

            try {
                // Compiled WebForms pages have class names such as ASP.asset_aspx, so lowercasing
                // gives keys like "asp.asset_aspx" and "asp.editasset_aspx", which the comparisons
                // below match. If assethead or its Page is null, the exception is swallowed and
                // currentpage stays empty, which turns off every page-specific branch.
                currentpage = assethead.Page.GetType().FullName.ToLowerInvariant();
            }
            catch {
                // ignored
            }

            // An AssetID that is present but not an integer, such as "12a", throws. An absent
            // AssetID leaves id at 0 and takes the new-asset path at the end, so id is only used
            // once the parameter has parsed.
            if(!int.TryParse(current.Request["AssetID"], out id) && current.Request["AssetID"] != null) {
                throw new Exception("Invalid AssetID detected");
            }

            // Counts every asset whose Assettype is not 208. If the scalar does not parse,
            // TryParse leaves licensedAssets at 0. This runs on every call, including the
            // new-asset path.
            int.TryParse(DB.ExecuteScalar("SELECT COUNT(AssetID) FROM tblAssets WHERE Assettype <> 208", true).ToString(), out licensedAssets);

            // editing is a ref flag, so this line can only switch it on; on other pages it keeps
            // the caller's value. The flag later decides whether the relation tables load and
            // whether the menu is built.
            if(currentpage == "asp.editasset_aspx") {
                editing = true;
            }

            // Reset before the vPro lookup, so it ends up true only when that lookup finds a
            // version for this asset.
            vproenabled = false;
            // Independent of AssetID: only the literal value "1" marks a new asset.
            newasset = current.Request["new"] == "1";

            // Everything up to the matching else runs only when an AssetID was given. The else
            // branch serves the new-asset form.
            if(current.Request["AssetID"] != null) {
                // One wide row that combines core columns, custom fields, state, OS, location and
                // virtualisation links. The left joins leave esxihostname,
                // hostNameFromCurrentGuest, currentGuestId, currentVmwareGuestID, azureVmID and
                // IntuneDeviceId null when the asset has no such link, and later steps branch on
                // those nulls. The inner joins need matching rows in tblAssetCustom, tblState,
                // tsysAssetTypes and an IP location; if any is missing, the result is empty and
                // the asset is treated as not found.
                dsAsset = DB.ExecuteDataset(@"SELECT tblAssets.ManualMAC, tblAssets.ipaddress, tblAssetCustom.LockSystemSKU, tblAssetCustom.SystemSKU, tblAssets.OScode,tblAssets.FQDN, 
                                            tblAssets.Description, tblAssets.Uptime, tblOperatingsystem.Caption AS OS, tblAssets.SP, tblAssets.Memory, tblAssets.Processor AS [Processor type], 
                                            tblAssets.NrProcessors AS Processors, tblAssets.Domain, tblAssets.IPAddress AS [IP Address], tblAssets.FQDN, tblAssets.Firstseen AS [First seen], 
                                            tblAssets.Lastseen, tblAssets.LastDalteLor, tblAssets.Userdomain, tblAssets.Username, tblADusers.Displayname, tblAssets.AssetName, tblAssets.OScode + '.' + tblAssets.BuildNumber AS Build,
                                            COALESCE (tsysvendorlogos.logo, N'space.gif') AS Vendorlogo, tblAssets.Scanserver, tblComputersystem.SystemType, tblAssets.Lasttried, 
                                            AllLocations.IPLocation, tblAssets.Assettype, tsysAssetTypes.AssetTypename, tsysAssetTypes.AssetTypeIcon10, tsysAssetTypes.AssetTypeIcon16, 
                                            tsysAssetTypes.AssetTypeIcon48, tblAssets.Mac, tblAssets.AssetUnique, tblAssets.LastSaved, tblAssets.HostTypeId, tsysHostType.HostTypeIcon, tblAssetCustom.CustID, tblAssetCustom.AssetID, 
                                            tblAssetCustom.State, tblAssetCustom.PurchaseDate, tblAssetCustom.Warrantydate, tblAssetCustom.LastPatched, tblAssetCustom.SystemSKU, 
                                            tblAssetCustom.LastFullbackup, tblAssetCustom.LastFullimage, tblAssetCustom.OrderNumber, tblAssetCustom.Comments, tblAssetCustom.Location, 
                                            tblAssetCustom.LocationLock, tblAssetCustom.Building, tblAssetCustom.Department, tblAssetCustom.Branchoffice, tblAssetCustom.BarCode, 
                                            tblAssetCustom.Manufacturer, tblAssetCustom.ManufacturerLock, tblAssetCustom.Contact, tblAssetCustom.ContactLock, tblAssetCustom.Model, 
                                            tblAssetCustom.ModelLock, tblAssetCustom.HTTPTitle, tblAssetCustom.HttpServer, tblAssetCustom.HttpsServer, tblAssetCustom.SnmpOID, 
                                            tblAssetCustom.SMTPheader, tblAssetCustom.FTPheader, tblAssetCustom.Lastchanged, tblAssetCustom.Serialnumber, tblAssetCustom.SerialnumberLock, 
                                            tblAssetCustom.Printedpages, tblAssetCustom.Printerstatus, tblAssetCustom.Custom1, tblAssetCustom.Custom2, tblAssetCustom.Custom3, tblAssetCustom.Custom4, 
                                            tblAssetCustom.Custom5, tblAssetCustom.Custom6, tblAssetCustom.Custom7, tblAssetCustom.Custom8, tblAssetCustom.Custom9, tblAssetCustom.Custom10, 
                                            tblAssetCustom.Custom11, tblAssetCustom.Custom12, tblAssetCustom.Custom13, tblAssetCustom.Custom14, tblAssetCustom.Custom15, tblAssetCustom.Custom16, 
                                            tblAssetCustom.Custom17, tblAssetCustom.Custom18, tblAssetCustom.Custom19, tblAssetCustom.Custom20, tblAssetCustom.DNSName,tblAssetCustom.PurchaseDateLock, 
                                            tblAssetCustom.WarrantyDateLock, tblAssetCustom.SSHServer, tblState.Statename, tblAssets.AssetNameLock, tblAssets.AssetTypeLock, tblAssets.Descriptionlock, tblAssetCustom.HardwareVersion,tblAssetCustom.SoftwareVersion,tblAssetCustom.FirmwareVersion,tblAssetCustom.DeviceVersion,
                                            tblLinuxSystem.OSRelease, tblMacOSInfo.SystemVersion, tblAssetCustom.PreventCleanup, tblAssetCustom.PrintedColorPages , tblAssetCustom.PrintedMonoPages ,tsysOS.OSname, tblAssets.Version, tsysOS.Sortorder,
                                            CASE WHEN tblAssets.LastLsFallBack >= tblAssets.Lastseen THEN '1' ELSE '0' END AS lsfallback, tblCitrixPool.Name as xenpool,
                                            tblCitrixPool.AssetId AS xenpoolassetid, tblVmwareInfo.HostName AS esxihostname, tblVmwareInfo.AssetID AS esxihostassetid, tblVmwareInfo_host.ManagementServerIp,
                                            tblVmwareVcenters.AssetID AS vcenterassetid, VmwareAsset.AssetName AS vcentername, tblCitrixGuest_current.GuestId As currentGuestId,
                                            tblCitrixHost_current.Name As hostNameFromCurrentGuest, tblCitrixHost_current.AssetID As hostAssetIdFromCurrentGuest, 
                                            tblVmwareGuest.GuestID AS currentVmwareGuestID, tblVmwareInfo_host.VmwareID AS currentVmwareHostID, vCenterAsset.IpAddress AS vCenterIpAddress,
                                            tblAzureVirtualMachine.Id as azureVmID, tblAzureResourceGroup.AssetId As ResourceGroupAssetId, tblAzureResourceGroup.Name as ResourceGroupName, tblAzureResourceGroup.SubscriptionId,
                                            tblIntuneDevice.Id AS IntuneDeviceId
                                            FROM tblState 
                                            INNER JOIN tblAssetCustom ON tblState.State = tblAssetCustom.State 
                                            INNER JOIN tsysAssetTypes  
                                            INNER JOIN tblAssets 
                                            INNER JOIN (SELECT tblAssets_1.AssetID, tsysIPLocations.IPLocation FROM tblAssets AS tblAssets_1 INNER JOIN tsysIPLocations ON tblAssets_1.LocationID = 
                                                        tsysIPLocations.LocationID) AS AllLocations ON 
                                                        tblAssets.AssetID = AllLocations.AssetID ON tsysAssetTypes.AssetType = tblAssets.Assettype ON tblAssetCustom.AssetID = tblAssets.AssetID 
                                            LEFT OUTER JOIN tblMacOSInfo ON tblAssets.AssetID = tblMacOSInfo.AssetID 
                                            LEFT OUTER JOIN tblLinuxSystem ON tblAssets.AssetID = tblLinuxSystem.AssetID 
                                            LEFT OUTER JOIN tblCitrixHost ON tblAssets.AssetID = tblCitrixHost.AssetID 
                                            LEFT OUTER JOIN tblCitrixPool ON tblCitrixHost.PoolId = tblCitrixPool.PoolId 
                                            LEFT OUTER JOIN tsysvendorlogos ON tblAssetCustom.Manufacturer = tsysvendorlogos.Vendor 
                                            LEFT OUTER JOIN tblComputersystem ON tblAssets.AssetID = tblComputersystem.AssetID 
                                            LEFT OUTER JOIN tblADusers ON tblAssets.Userdomain = tblADusers.Userdomain AND tblAssets.Username = tblADusers.Username 
                                            LEFT OUTER JOIN tblOperatingsystem ON tblAssets.AssetID = tblOperatingsystem.AssetID 
                                            LEFT OUTER JOIN tsysOS ON tsysOS.OScode = tblAssets.OScode 
                                            LEFT OUTER JOIN tblVmwareGuest ON tblVmwareGuest.AssetID = tblAssets.AssetID
                                            LEFT OUTER JOIN tblVmwareInfo ON tblVmwareInfo.VmwareID = tblVmwareGuest.HostID
                                            LEFT OUTER JOIN tblVmwareInfo AS tblVmwareInfo_host ON tblVmwareInfo_host.AssetID = tblAssets.AssetID
                                            LEFT OUTER JOIN tblVmwareDatacenters ON tblVmwareDatacenters.DatacenterID = tblVmwareInfo_host.DatacenterID
                                            LEFT OUTER JOIN tblVmwareVcenters ON tblVmwareVcenters.VcenterID = tblVmwareDatacenters.VcenterID
                                            LEFT OUTER JOIN tblAssets AS VmwareAsset ON VmwareAsset.AssetID = tblVmwareVcenters.AssetID
                                            LEFT OUTER JOIN tblAssets AS vCenterAsset ON tblVmwareVCenters.AssetID = vCenterAsset.AssetID
                                            LEFT OUTER JOIN tblCitrixGuest AS tblCitrixGuest_current ON tblCitrixGuest_current.AssetID = tblAssets.AssetID
                                            LEFT OUTER JOIN tblCitrixHost AS tblCitrixHost_current ON tblCitrixHost_current.HostId = tblCitrixGuest_current.HostId
                                            LEFT OUTER JOIN tblAzureVirtualMachine ON tblAzureVirtualMachine.AssetId = tblAssets.AssetID
                                            LEFT OUTER JOIN tblAzureResourceGroup ON tblAzureResourceGroup.Id = tblAzureVirtualMachine.AzureResourceGroupId
                                            LEFT OUTER JOIN tblAWSInstance ON tblAWSInstance.AssetId = tblassets.AssetID
                                            LEFT OUTER JOIN tsysHostType ON tsysHostType.HostTypeId = tblAssets.HostTypeId
                                            LEFT OUTER JOIN tblIntuneDevice ON tblIntuneDevice.AssetId = tblAssets.AssetID
                                            WHERE (tblAssets.AssetID = @assetid)", true,
                                     DB.NewDBParameter("@assetid", id));

                // If an asset is not found, redirect to the new merged asset, otherwise 404
                if(dsAsset.Rows.Count == 0) {
                    // Merged assets leave a link from the old id to the new one in
                    // tblAssetMergeLinks. With no link the scalar is null, and newAssetId falls to
                    // 0, which selects the not-found page.
                    var result = DB.ExecuteScalar(
                        "SELECT NewAssetID FROM tblAssetMergeLinks WHERE OldAssetID=@OldAssetID", true,
                        DB.NewDBParameter("@OldAssetID", id));
                    int newAssetId = result != null ? int.Parse(result.ToString()) : 0;
                    if(newAssetId != 0) {
                        // Response.Redirect with only a URL ends the response. So for a missing
                        // asset, the code below that reads dsAsset.Rows[0] is not reached.
                        current.Response.Redirect("~/asset.aspx?AssetID=" + newAssetId);
                    }
                    else {
                        // With no merge link, the user goes to the not-found page, which again
                        // ends the response.
                        current.Response.Redirect("~/AssetNotFound.aspx");
                    }
                }

                // Only the row counts of these three queries are kept: documents, comments, and
                // package-log entries joined to their packages, all for this asset.
                docsCount = DB.ExecuteDataset("SELECT * FROM tblAssetDocs where assetid=@assetid order by docname asc", true, DB.NewDBParameter("@assetid", id)).Rows.Count;
                commentCount = DB.ExecuteDataset("SELECT * FROM tblAssetComments where assetid=@assetid order by commentid desc", true, DB.NewDBParameter("@assetid", id)).Rows.Count;
                deploymentCount = DB.ExecuteDataset("SELECT * FROM tsysPackageLogs pl JOIN tsysPackages p ON p.PackageID = pl.PackageID WHERE assetid = @assetid", true, DB.NewDBParameter("@assetid", id)).Rows.Count;

                // Defaults to false, so an empty or unreadable OScode counts as older. The try
                // block swallows any failure while reading the column.
                IsVistaOrLater = false;

                try {
                    if(dsAsset.Rows[0]["OScode"].ToString().Length > 0) {
                        int oscVersion;
                        // Takes the major part of OScode. For "6.1.7601" the split gives "6",
                        // which parses and exceeds 5, so the flag is true. "5.1" gives 5 and
                        // false, and a non-numeric major part fails TryParse and gives false. The
                        // flag later adds the Performance Information, USB Devices and Features
                        // menu entries.
                        IsVistaOrLater = int.TryParse(dsAsset.Rows[0]["OScode"].ToString().Split('.')[0], out oscVersion)
                                         && oscVersion > 5;
                    }
                }
                catch(Exception) {
                }

                // Handed back for the page to use; its value comes from General.GetActionPath.
                actionpath = General.GetActionPath();

                // The basic action list is cached in application state, which every request and
                // user shares. The first request queries the enabled, non-advanced actions in sort
                // order and stores the table, and later requests reuse it. Changes to tsysactions
                // therefore show only after the DsBasic entry is cleared.
                if(current.Application["DsBasic"] == null) {
                    dsBasic = DB.ExecuteDataset("SELECT ActionID, Description, Action, Icon, confirmation,ishyperlink FROM tsysactions WHERE (enabled = 1) AND (Advanced IS NULL OR " +
                                                "Advanced = 0) ORDER BY sortorder", true);
                    current.Application["DsBasic"] = dsBasic;
                }
                else {
                    dsBasic = (DataTable)current.Application["DsBasic"];
                }

                // Same caching scheme under the DsAdvanced key, for the enabled actions with
                // Advanced = 1.
                if(current.Application["DsAdvanced"] == null) {
                    dsAdvanced = DB.ExecuteDataset("SELECT ActionID, Description, Action, Icon, confirmation,ishyperlink FROM tsysactions WHERE (enabled = 1) AND (Advanced = 1) ORDER BY sortorder", true);
                    current.Application["DsAdvanced"] = dsAdvanced;
                }
                else {
                    dsAdvanced = (DataTable)current.Application["DsAdvanced"];
                }

                // Custom field names use the same cache under the DsCustomNames key, which the
                // new-asset branch also reads and fills.
                if(current.Application["DsCustomNames"] == null) {
                    dsCustomNames = DB.ExecuteDataset("select * from tsyscustomnames order by customname", true);
                    current.Application["DsCustomNames"] = dsCustomNames;
                }
                else {
                    dsCustomNames = (DataTable)current.Application["DsCustomNames"];
                }


                // An empty result has already redirected above, so this guards the many Rows[0]
                // reads that follow.
                if(dsAsset.Rows.Count > 0) {
                    // The asset name is HTML-encoded before it becomes the page title, so markup
                    // characters in a name show as plain text.
                    page.Header.Title = HttpUtility.HtmlEncode(dsAsset.Rows[0]["Assetname"].ToString());
                    // assetimage gets the AssetTypeIcon16 value that the big query joins in from
                    // tsysAssetTypes.
                    assetimage = dsAsset.Rows[0]["AssettypeIcon16"].ToString();

                    if(currentpage == "asp.asset_aspx") {
                        // The vendor link lookup runs only on the summary page, keyed by the
                        // asset's Manufacturer custom field.
                        dsAssetVendor = DB.ExecuteObject("web50getassetlink", true,
                                                         DB.NewDBParameter("@vendor",
                                                                           dsAsset.Rows[0]["Manufacturer"].ToString()));
                    }

                    // Scan errors come from the web50errors stored procedure. hasErrors is set to
                    // whether it returned any row, so it never keeps a stale caller value here.
                    dsErrors = DB.ExecuteObject("web50errors", true,
                                                DB.NewDBParameter("@AssetID", id));

                    if(dsErrors.Rows.Count > 0) {
                        hasErrors = true;
                    }
                    else {
                        hasErrors = false;
                    }

                    // Type -1 assets get the hardware summary tables, vPro details and Exchange
                    // data on any page. Every other type goes through the else-if chain, which
                    // runs only on the summary page.
                    if((int)dsAsset.Rows[0]["Assettype"] == -1) {
                        // Keeps only the first row's memory type name, trimmed. The WHERE clause
                        // excludes MemoryType 0, and memoryname keeps the caller's value when
                        // nothing matches.
                        DataTable ramTable = DB.ExecuteDataset("select TsysMemorytypes.MemoryName FROM TsysMemorytypes INNER JOIN tblPhysicalMemory ON TsysMemorytypes.Memorytype = tblPhysicalMemory.MemoryType WHERE tblPhysicalMemory.MemoryType <> 0 and assetid=@assetid", true, DB.NewDBParameter("@assetid", id));
                        if(ramTable != null && ramTable.Rows.Count > 0) {
                            memoryname = ramTable.Rows[0]["Memoryname"].ToString().Trim();
                        }

                        // Sound, motherboard, graphics and optical tables are filled for type -1
                        // assets on every page, not only the summary page.
                        dsSound = DB.ExecuteDataset(@"SELECT DISTINCT Caption FROM tblSoundDevice WHERE (AssetID = @assetid) ORDER BY Caption", true, DB.NewDBParameter("@assetid", id));
                        dsMotherboard = DB.ExecuteDataset(@"SELECT  Manufacturer, Product FROM tblBaseBoard WHERE (AssetID = @assetid)", true, DB.NewDBParameter("@assetid", id));
                        // Groups adapters by vendor and caption and keeps the largest AdapterRAM
                        // of each group. It then drops empty captions and captions that match the
                        // mirror, Mirage, hook-driver or remote-control patterns, so each vendor
                        // and caption pair appears once.
                        dsGraphics = DB.ExecuteDataset(@"SELECT DISTINCT MAX(AdapterRAM) AS MaxRam, AdapterCompatibility, Caption
                                                        FROM            tblVideoController
                                                        WHERE        (AssetID = @assetid)
                                                        GROUP BY AdapterCompatibility, Caption
                                                        HAVING        (NOT (Caption LIKE N'%Mirror %')) AND (NOT (Caption LIKE N'%Mirage Driver%')) AND (NOT (Caption LIKE N'%hook driver%')) AND (NOT (Caption LIKE N'%remote control%')) and caption <>'' 
                                                        ORDER BY Caption", true, DB.NewDBParameter("@assetid", id));
                        // DISTINCT removes repeated caption and drive pairs, and the rows come
                        // back ordered by drive.
                        dsOptical = DB.ExecuteDataset(@"SELECT DISTINCT Caption, Drive FROM tblCDROMDrive WHERE (AssetID = @assetid) ORDER BY Drive", true, DB.NewDBParameter("@assetid", id));

                        if(currentpage == "asp.asset_aspx") {
                            // Lists IP-enabled adapters that have an address. The right outer
                            // joins keep an adapter even when no switch port has seen its MAC;
                            // when one has, the switch asset and port fields fill in. Newest
                            // sightings come first.
                            dsWindowsNetwork = DB.ExecuteDataset(@"SELECT     tblNetwork.DefaultIPGateway, tblNetwork.Description, tblNetwork.IPAddress, tblNetwork.IPSubnet, tblNetwork.MACaddress, tblAssets.AssetID AS SwitchAssetID, 
                                tblAssets.AssetName AS switchassetname, tblSNMPAssetMac.IfIndex, tblSNMPInfo.Portname, tblSNMPInfo.ifDescription,tblSNMPInfo.ifName, tblSNMPInfo.ifAlias, tblSNMPAssetMac.LastSeen
                                FROM tblSNMPInfo RIGHT OUTER JOIN
                                tblSNMPAssetMac ON tblSNMPInfo.AssetID = tblSNMPAssetMac.AssetID AND tblSNMPInfo.IfIndex = tblSNMPAssetMac.IfIndex LEFT OUTER JOIN
                                tblAssets ON tblSNMPAssetMac.AssetID = tblAssets.AssetID RIGHT OUTER JOIN
                                tblNetwork ON tblSNMPAssetMac.AssetMacAddress = tblNetwork.MACaddress
                                WHERE (NOT (tblNetwork.IPAddress IS NULL)) AND (tblNetwork.IPEnabled = 1) AND (tblNetwork.AssetID = @assetid)
                                ORDER BY tblSNMPAssetMac.LastSeen DESC", true, DB.NewDBParameter("@assetid", id));

                            
                            // Active Directory and disk space data come from stored procedures
                            // that take the asset id as @comp.
                            dsActiveDirectory = DB.ExecuteObject("Web50GetAD", true, DB.NewDBParameter("@comp", id));
                            dsDiskspace = DB.ExecuteObject("web50getdiskspace", true,
                                                           DB.NewDBParameter("@comp", id));

                            // When no adapter row qualifies, the asset controller's lighter IP and
                            // MAC data is used instead. The Linux, Macintosh and catch-all
                            // branches below use the same fallback.
                            if(dsWindowsNetwork.Rows.Count == 0) {
                                dsOnlyIpAndMac = assetController.LoadLimitedNetworkInfo(id);
                            }
                        }

                        // The vPro lookup passes the AssetID from the loaded row as a string
                        // rather than id; both refer to the same asset.
                        var vp = DB.ExecuteDataset("select * from tblVproAMT where assetid=@assetid", true,
                                                   DB.NewDBParameter("@assetid",
                                                                     dsAsset.Rows[0]["assetid"].ToString()));
                        if(vp.Rows.Count > 0) {
                            // HTTPVersion is preferred, and RMCPPingVersion is used only when
                            // HTTPVersion is null or empty. Either one being set switches
                            // vproenabled on.
                            if(vp.Rows[0]["HTTPVersion"] != DBNull.Value &&
                               vp.Rows[0]["HTTPVersion"].ToString() != "") {
                                vproversion = vp.Rows[0]["HTTPVersion"].ToString();
                                vproenabled = true;
                            }
                            else if(vp.Rows[0]["RMCPPingVersion"] != DBNull.Value &&
                                    vp.Rows[0]["RMCPPingVersion"].ToString() != "") {
                                vproversion = vp.Rows[0]["RMCPPingVersion"].ToString();
                                vproenabled = true;
                            }

                            if(vproenabled && dsAsset.Rows[0]["IP Address"] != DBNull.Value) {
                                if((bool)vp.Rows[0]["HTTPS"]) {
                                    vprourl = "https://" + (string)dsAsset.Rows[0]["IP Address"] + ":16993";
                                }
                                else {
                                    vprourl = "http://" + (string)dsAsset.Rows[0]["IP Address"] + ":16992";
                                }
                            }
                        }

                        // Looked up only for type -1 assets. The menu builder adds an Exchange
                        // submenu when this is non-null. For other types, exchangeServerData keeps
                        // the caller's value.
                        exchangeServerData = ExchangeServerController.GetServerByAssetId((int)dsAsset.Rows[0]["AssetID"]);
                    }
                    else if(currentpage == "asp.asset_aspx") {
                        // Reached only on the summary page, for types other than -1. It lists
                        // every SNMP interface of this asset with its type name, one row per MAC
                        // seen on that interface, or one row when none is seen. Where the
                        // interface's own MAC appears on another device's port, that device and
                        // port are added, and ifName and ifAlias come from that port first, else
                        // from this interface.
                        dsSNMPInterfaces = DB.ExecuteDataset(@"SELECT tblSNMPIfTypes.IfTypename, tblSNMPAssetMac.AssetMacAddress, tblSNMPAssetMac_1.IfIndex AS SwitchIfIndex, tblAssets_2.AssetName AS SwitchAssetname, 
                                               tblAssets_2.AssetID AS Switchassetid, tblSNMPInfo_1.IfIndex, tblSNMPInfo_1.Portname, tblSNMPInfo_1.IfDescription, tblSNMPInfo_1.IfType, tblSNMPInfo_1.Uplink, 
                                               tblSNMPInfo_1.IfMTU, tblSNMPInfo_1.IfSpeed, tblSNMPInfo_1.IfIPAddress, tblSNMPInfo_1.IfMask, tblSNMPInfo_1.IfMacaddress, tblSNMPInfo_1.IfAdminstatus, 
                                               tblSNMPInfo_1.IfOperstatus, tblSNMPAssetMac.LastSeen, tblSNMPInfo_1.Vlan, tblSNMPInfo.IfDescription AS descriptionpn, 
                                               coalesce(tblSNMPInfo.ifName, tblSNMPInfo_1.ifName) as ifName, coalesce(tblSNMPInfo.ifAlias, tblSNMPInfo_1.ifAlias) as ifAlias
                                               FROM tblSNMPIfTypes 
                                               RIGHT JOIN tblSNMPAssetMac AS tblSNMPAssetMac_1 
                                               JOIN tblSNMPInfo ON tblSNMPAssetMac_1.IfIndex = tblSNMPInfo.IfIndex AND tblSNMPAssetMac_1.AssetID = tblSNMPInfo.AssetID 
                                               LEFT JOIN tblAssets AS tblAssets_2 ON tblSNMPAssetMac_1.AssetID = tblAssets_2.AssetID 
                                               RIGHT JOIN tblSNMPInfo AS tblSNMPInfo_1 ON tblSNMPAssetMac_1.AssetMacAddress = tblSNMPInfo_1.IfMacaddress ON tblSNMPIfTypes.IfType = tblSNMPInfo_1.IfType 
                                               LEFT JOIN tblSNMPAssetMac ON tblSNMPInfo_1.IfIndex = tblSNMPAssetMac.IfIndex AND tblSNMPInfo_1.AssetID = tblSNMPAssetMac.AssetID
                                               WHERE (tblSNMPInfo_1.AssetID = @assetid)
                                               ORDER BY tblSNMPInfo_1.IfIndex", true, DB.NewDBParameter("@assetid", id));

                        // The reverse view: every MAC address seen on this asset's ports, resolved
                        // through tblAssetMacAddress to the asset that owns it, sorted by port
                        // index. The inner join to tsysAssetTypes after the outer joins keeps only
                        // MACs that resolve to a known asset.
                        dsSNMPInterfaces2 = DB.ExecuteDataset(@"SELECT tblAssets.AssetID AS deviceassetid, tblAssets.AssetName AS deviceassetname, tblAssets.Assettype AS deviceassettype, 
                                                tsysAssetTypes.AssetTypeIcon16 AS deviceAssetTypeIcon16, tsysAssetTypes.AssetTypeIcon10 AS deviceAssetTypeIcon10, tblSNMPAssetMac.AssetMacAddress, 
                                                tblSNMPAssetMac.AssetID, tblSNMPAssetMac.IfIndex
                                                FROM tblSNMPAssetMac LEFT OUTER JOIN
                                                tblAssetMacAddress ON tblAssetMacAddress.Mac = tblSNMPAssetMac.AssetMacAddress LEFT OUTER JOIN
                                                tblAssets ON tblAssetMacAddress.AssetID = tblAssets.AssetID INNER JOIN
                                                tsysAssetTypes ON tsysAssetTypes.AssetType = tblAssets.Assettype
                                                WHERE (tblSNMPAssetMac.AssetID = @assetid) ORDER BY tblSNMPAssetMac.IfIndex ASC", true, DB.NewDBParameter("@assetid", id));

                        // Type 16 loads its rows from tblcustdevprinter, ordered by tonernr.
                        if((int)dsAsset.Rows[0]["Assettype"] == 16) {
                            dsToners = DB.ExecuteDataset("select * from tblcustdevprinter where assetid=@assetid order by tonernr", true, DB.NewDBParameter("@assetid", id));
                        }

                        if((int)dsAsset.Rows[0]["Assettype"] == 18) {
                            var hostController = new VCenterHostController(new VmwareRepository());
                            var clusterController = new VCenterHostClusterController(new VmwareRepository());
                            var dcController = new VCenterDataCenterController(new VmwareRepository());

                            // Every later type 18 lookup depends on this host record. If it is
                            // missing, the cluster, datacenter, guests, datastores and network
                            // outputs keep the caller's values.
                            vmwareHost = hostController.GetHostByAssetId(id);

                            if(vmwareHost != null) {
                                // A cluster or datacenter id of 0 or less gives null without a
                                // lookup. Guests, datastores and networks are keyed by the host's
                                // VmwareId, not by the asset id.
                                vmwareHostCluster = vmwareHost.EsxiClusterId > 0 ? clusterController.GetClusterByClusterId((int)vmwareHost.EsxiClusterId) : null; 
                                vmwareDataCenter = vmwareHost.DatacenterId > 0 ? dcController.GetDataCenterByDataCenterId((int)vmwareHost.DatacenterId) : null;
                                vmwareGuests = hostController.GetGuestsByHostId(vmwareHost.VmwareId, true);
                                vmwareDatastores = hostController.GetDatastoresByHostId(vmwareHost.VmwareId, true);
                                dsVmwareNetwork = hostController.GetDbNetworksByHostId(vmwareHost.VmwareId);
                            }
                        }
                        else if((int)dsAsset.Rows[0]["Assettype"] == 69) {
                            // For type 69, every list is keyed by the VCenterID from the product
                            // info record. When that record is missing, none of them load.
                            var vCenterController = new VCenterController(new VmwareRepository());

                            vmwareProductInfo = vCenterController.GetCenterProductInfoByAssetId(id);

                            if(vmwareProductInfo != null) {
                                vmwareDatacenters = vCenterController.GetDataCentersByVCenterId(vmwareProductInfo.VCenterID, true);
                                vmwareHostClusters = vCenterController.GetHostClustersByVCenterId(vmwareProductInfo.VCenterID);
                                vmwareDatastoreClusters = vCenterController.GetDatastoreClustersByVCenterId(vmwareProductInfo.VCenterID);
                                vmwareHosts = vCenterController.GetHostsByVCenterId(vmwareProductInfo.VCenterID);
                                vmwareDatastores = vCenterController.GetDatastoresByVCenterId(vmwareProductInfo.VCenterID);
                                dsVmwareNetwork = vCenterController.GetNetworksByVCentertId(vmwareProductInfo.VCenterID);
                            }
                        }
                        else if((int)dsAsset.Rows[0]["Assettype"] == 11 || (int)dsAsset.Rows[0]["Assettype"] == 12) {
                            // When IPv6 is present, it is appended after " . ", so Ipv4 A and Ipv6
                            // B give "A . B". A null Ipv4 makes the whole expression null, and the
                            // WHERE clause drops that row, along with rows whose MAC is null or
                            // empty.
                            dsLinuxNetwork = DB.ExecuteDataset(@"SELECT tblLinuxNetworkDetection.Name, tblLinuxNetworkDetection.Ipv4 + CASE WHEN tblLinuxNetworkDetection.Ipv6 IS NULL 
                                                 THEN '' ELSE ' . ' + tblLinuxNetworkDetection.Ipv6 END AS ipaddress, tblLinuxNetworkDetection.Subnetmask, tblLinuxNetworkDetection.Mac, 
                                                 tblAssets.AssetID AS SwitchAssetID, tblAssets.AssetName AS switchassetname, tblSNMPAssetMac.IfIndex, tblSNMPInfo.Portname, 
                        tblSNMPInfo.IfDescription, tblSNMPInfo.ifName, tblSNMPInfo.ifAlias, tblSNMPAssetMac.LastSeen
                                                 FROM tblLinuxNetworkDetection LEFT OUTER JOIN
                                                 tblSNMPAssetMac ON tblLinuxNetworkDetection.Mac = tblSNMPAssetMac.AssetMacAddress LEFT OUTER JOIN
                                                 tblSNMPInfo ON tblSNMPAssetMac.AssetID = tblSNMPInfo.AssetID AND 
                                                 tblSNMPAssetMac.IfIndex = tblSNMPInfo.IfIndex LEFT OUTER JOIN
                                                 tblAssets ON tblSNMPAssetMac.AssetID = tblAssets.AssetID
                                                 WHERE (tblLinuxNetworkDetection.AssetID = @assetid) AND 
                                                 (NOT (tblLinuxNetworkDetection.Ipv4 + CASE WHEN tblLinuxNetworkDetection.Ipv6 IS NULL 
                                                 THEN '' ELSE ' . ' + tblLinuxNetworkDetection.Ipv6 END IS NULL)) AND (COALESCE (tblLinuxNetworkDetection.Mac, N'') <> '')
                                                ORDER BY tblSNMPAssetMac.LastSeen DESC", true, DB.NewDBParameter("@assetid", id));

                            // Same fallback as for Windows adapters, used when no Linux interface
                            // row qualifies.
                            if(dsLinuxNetwork.Rows.Count == 0) {
                                dsOnlyIpAndMac = assetController.LoadLimitedNetworkInfo(id);
                            }
                        }
                        else if((int)dsAsset.Rows[0]["Assettype"] == 13) {
                            // A Macintosh row needs a non-empty IPv4 and a non-empty MAC. A null
                            // IPv4 is coalesced to an empty string first, so null and empty are
                            // filtered the same way. Each row carries the switch port where its
                            // MAC was last seen, newest first.
                            dsMacintoshNetwork = DB.ExecuteDataset(@"SELECT tblMacNetwork.Name, COALESCE (tblMacNetwork.Ipv4, N'') AS ipaddress, tblMacNetwork.Ipv4Mask AS Subnetmask, 
                                                     tblMacNetwork.Mac, tblMacNetwork.Gateway, tblAssets.AssetID AS SwitchAssetID, tblAssets.AssetName AS switchassetname, 
                                                     tblSNMPAssetMac.IfIndex, tblSNMPInfo.Portname, tblSNMPInfo.IfDescription, tblSNMPInfo.ifName, tblSNMPInfo.ifAlias, tblSNMPAssetMac.LastSeen
                                                     FROM tblMacNetwork LEFT OUTER JOIN
                                                     tblSNMPAssetMac ON tblMacNetwork.Mac = tblSNMPAssetMac.AssetMacAddress LEFT OUTER JOIN
                                                     tblSNMPInfo ON tblSNMPAssetMac.AssetID = tblSNMPInfo.AssetID AND 
                                                     tblSNMPAssetMac.IfIndex = tblSNMPInfo.IfIndex LEFT OUTER JOIN
                                                     tblAssets ON tblSNMPAssetMac.AssetID = tblAssets.AssetID
                                                     WHERE (COALESCE (tblMacNetwork.Ipv4, N'') <> '') AND (tblMacNetwork.AssetID = @assetid) AND (COALESCE (tblMacNetwork.Mac, N'') <> '')
                                                     ORDER BY tblSNMPAssetMac.LastSeen DESC", true, DB.NewDBParameter("@assetid", id));

                            if(dsMacintoshNetwork.Rows.Count == 0) {
                                dsOnlyIpAndMac = assetController.LoadLimitedNetworkInfo(id);
                            }
                        }
                        else if((int)dsAsset.Rows[0]["Assettype"] == 73) {
                            // Type 73 loads only its Azure resource group; no network fallback
                            // runs for it.
                            resourceGroup = azureController.GetResourceGroupByAssetId(id);
                        }
                        else if((int)dsAsset.Rows[0]["Assettype"] != 74) {
                            // Catch-all for the remaining types except 74. dsSNMPInterfaces was
                            // just filled above, but only the type 18 and 69 branches fill
                            // dsVmwareNetwork, so here it holds the table the caller passed in.
                            // Both must be empty for the limited IP and MAC fallback to run.
                            if(dsSNMPInterfaces.Rows.Count == 0 && dsVmwareNetwork.Rows.Count == 0) {
                                dsOnlyIpAndMac = assetController.LoadLimitedNetworkInfo(id);
                            }
                        }
                    
                        // This check sits outside the network chain, so a type 71 asset gets both
                        // its network tables and its pool details. Hosts, interfaces and networks
                        // are keyed by the pool's PoolId.
                        if((int)dsAsset.Rows[0]["Assettype"] == 71) {
                            dsPool = CitrixPoolController.GetPoolByAssetId(id);
                            if(dsPool != null) {
                                int poolId = dsPool.PoolId;
                                dsHost = CitrixPoolController.GetHostsByPoolId(poolId, true);
                                dsCitrixPhysicalInterface = CitrixPoolController.GetPhysicalInterfacesByPoolId(poolId);
                                dsCitrixVirtualInterface = CitrixPoolController.GetVirtualInterfacesByPoolId(poolId);
                                dsCitrixNetwork = CitrixPoolController.GetNetworksByPoolId(poolId, true);

                                // The three special storage ids are nullable. Each storage is
                                // fetched only when the pool names one; otherwise its output keeps
                                // the caller's value.
                                if(dsPool.DefaultStorageId.HasValue) {
                                    dsCitrixDefaultStorage = CitrixPoolController.GetStorageByStorageId((int)dsPool.DefaultStorageId);
                                }
                                if(dsPool.CrashDumpStorageId.HasValue) {
                                    dsCitrixCrashDumpStorage = CitrixPoolController.GetStorageByStorageId((int)dsPool.CrashDumpStorageId);
                                }
                                if(dsPool.SuspendImageStorageId.HasValue) {
                                    dsCitrixSuspendImageStorage = CitrixPoolController.GetStorageByStorageId((int)dsPool.SuspendImageStorageId);
                                }

                                // All storages and appliances of the pool load last, independent
                                // of the three special storages above.
                                dsCitrixStorage = CitrixPoolController.GetStoragesByPoolId(poolId);
                                citrixAppliances = CitrixPoolController.GetAppliancesByPoolId(poolId);
                            }
                        }

                        // Type 52 loads the guests by asset id, then the host record, because the
                        // physical interfaces and storages are keyed by HostId. When no host
                        // record exists, the loop below walks whatever list dsCitrixStorage
                        // already held.
                        if((int)dsAsset.Rows[0]["Assettype"] == 52) {
                            dsGuest = CitrixHostController.GetGuestsByAssetId(id, true);
                            CitrixHost dsHostHost = CitrixHostController.GetHostByAssetId(id);
                            if(dsHostHost != null) {
                                int hostId = dsHostHost.HostId;
                                dsCitrixPhysicalInterface = CitrixHostController.GetPhysicalInterfacesByHostId(hostId);
                                dsCitrixStorage = CitrixHostController.GetStoragesByHostId(hostId);
                            }

                            // Each storage object is filled in place with its physical block
                            // devices and virtual disk images. The objects in dsCitrixStorage
                            // therefore carry these nested lists to the page.
                            foreach(CitrixStorage storage in dsCitrixStorage) {
                                storage.CitrixPhysicalBlockDevices =
                                    CitrixHostController.GetPhysicalBlockDevicesByStorageId(storage.StorageId);
                                storage.CitrixVirtualDiskImages =
                                    CitrixHostController.GetVirtualDiskImagesByStorageId(storage.StorageId);
                            }
                        }
                    }

                    // Unlike the blocks above, the AWS, Azure, Intune and guest loads from here on
                    // run on every page, for any asset type that matches.
                    if((int)dsAsset.Rows[0]["Assettype"] == 78) {
                        dsAwsInstance = awsController.GetAwsInstanceAndExtrasByAwsAssetId(id, true, true, true, true, true, true, true, true, true);

                        if(dsAwsInstance != null) {
                            // The container is fetched separately by the instance's AwsContainerId
                            // and attached to the instance object, so pages that read
                            // dsAwsInstance see it too.
                            var awsContainer = awsController.GetAwsContainerByAwsContainerId(dsAwsInstance.AwsContainerId, true, true, true, true, true, true, true, true, true, true, true);
                            dsAwsInstance.AwsContainer = awsContainer;

                            // Copied into the caller's lists with Add, so those lists must exist.
                            // Items are appended, so a list that already holds entries is
                            // extended, not replaced.
                            foreach(var nic in dsAwsInstance.AwsNetworkInterfaces) {
                                dsAwsNetworkInterfaces.Add(nic);
                            }
                            foreach(var volume in dsAwsInstance.AwsVolumes) {
                                dsAwsVolumes.Add(volume);
                            }
                            foreach(var sg in dsAwsInstance.AwsInstanceSecurityGroups) {
                                // Each instance-to-group link carries a collection of security
                                // groups, and all of them are appended to the flat list.
                                dsAwsSecurityGroups.AddRange(sg.AwsSecurityGroups);
                            }
                        }
                    }
                    if((int)dsAsset.Rows[0]["Assettype"] == 76) {
                        // Type 76 loads its container directly by asset id rather than through an
                        // instance.
                        dsAwsContainer = awsController.GetAwsContainerByAssetId(id, true, true, true, true, true, true, true, true, true, true, true);
                    }


                    // azureVmID comes from the left join to tblAzureVirtualMachine, so a non-null
                    // value means this asset has an Azure VM record.
                    if(dsAsset.Rows[0]["azureVmID"] != DBNull.Value) {
                        azureVirtualMachine = azureController.GetVmByAssetId(id);
                    }

                    // Likewise, a non-null IntuneDeviceId means the asset is linked to an Intune
                    // device. The controller is created only when it is needed.
                    if(dsAsset.Rows[0]["IntuneDeviceId"] != DBNull.Value) {
                        var intuneController = new IntuneController(new IntuneRepository());
                        intuneDevice = intuneController.GetDeviceForAssetId(id);
                    }

                    // esxihostname is reached through tblVmwareGuest.HostID, so it is non-empty
                    // only for assets recorded as VMware guests; a null column's ToString is empty
                    // and skips the block. Networks and snapshots need the guest's GuestId, so
                    // they load only when the guest record exists.
                    if(!String.IsNullOrEmpty(dsAsset.Rows[0]["esxihostname"].ToString())) {
                        var guestController = new VCenterGuestController(new VmwareRepository());
                        var dsGuestGuest = guestController.GetGuestByAssetId(id);
                        if(dsGuestGuest != null) {
                            dsGuestNetwork = guestController.GetNetworksByGuestId(dsGuestGuest.GuestId);
                            dsGuestSnapshot = guestController.GetSnaphostsByGuestId(dsGuestGuest.GuestId);
                        }
                    }
                    if(!String.IsNullOrEmpty(dsAsset.Rows[0]["hostNameFromCurrentGuest"].ToString())) {
                        // hostNameFromCurrentGuest is set when the asset has a tblCitrixGuest row
                        // whose host exists. This call supplies the GuestId that keys the virtual
                        // interfaces and block devices.
                        var guestController = CitrixGuestController.GetGuestByAssetId(id);
                        if(dsGuest != null) {
                            int guestId = guestController.GuestId;
                            dsCitrixVirtualInterface = CitrixGuestController.GetVirtualInterfaces(guestId);
                            dsCitrixVirtualBlockDevice = CitrixGuestController.GetVirtualBlockDevices(guestId);
                        }
                    }

                    // The stored asset name is the LIKE pattern and the asset's name is the value,
                    // so an entry "LAB-%" matches "LAB-07". Spaces around the stored name are
                    // trimmed, and the entry must name the same scan server.
                    dsDoNotScan = DB.ExecuteDataset("select * from TsysDonotscan where @assetname like RTRIM(LTRIM(assetname)) AND ServerName = @sn", true, DB.NewDBParameter("@assetname", dsAsset.Rows[0]["assetname"].ToString()), DB.NewDBParameter("@sn", dsAsset.Rows[0]["Scanserver"].ToString()));
                    // The exclusion checks run as a cascade. IP exclusions are read only when no
                    // do-not-scan entry matched, domain exclusions only when no IP entry matched
                    // either, and type exclusions only when none of the three did. The first kind
                    // with a match stops the cascade, and the later kinds keep the caller's
                    // tables.
                    if(dsDoNotScan.Rows.Count == 0) {
                        dsIPExclude = DB.ExecuteDataset("select * from tsysIPExclude where ServerName = @sn", true,
                                                        DB.NewDBParameter("@IPAddress",
                                                                          dsAsset.Rows[0]["IPAddress"].ToString()),
                                                        DB.NewDBParameter("@sn", dsAsset.Rows[0]["Scanserver"].ToString()));
                        // Only the exclusions that hold the asset's IP address stay: a single
                        // address, or a range "from-to" with both ends included.
                        var ipComparer = new IPAddressComparer();
                        // Select() returns a separate array of the rows, so rows can be marked
                        // deleted while the loop walks it.
                        foreach(DataRow exclusion in dsIPExclude.Select()) {
                            // Appending the value to itself gives both ends from one split. A
                            // single address "A" becomes "A-A", so both ends are A. A range "A-B"
                            // becomes "A-B-A-B", which splits into A, B, A, B, so ends[0] is A and
                            // ends[1] is B.
                            string[] ends = (exclusion["IPaddress"] + "-" + exclusion["IPaddress"]).Split('-');
                            // A row is dropped when the asset's address sorts before the start or
                            // after the end under IPAddressComparer.
                            if(ipComparer.Compare(dsAsset.Rows[0]["IPAddress"], ends[0]) < 0 || ipComparer.Compare(dsAsset.Rows[0]["IPAddress"], ends[1]) > 0)
                                exclusion.Delete();
                        }
                        // Delete only marks rows; AcceptChanges removes them. This way the
                        // Rows.Count checks below count only the matching exclusions.
                        dsIPExclude.AcceptChanges();
                    }
                    if(dsDoNotScan.Rows.Count == 0 && dsIPExclude.Rows.Count == 0) {
                        // Domain exclusions match the asset's Domain column exactly, for the same
                        // scan server.
                        dsDomainExclude = DB.ExecuteDataset("SELECT * FROM tsysDomainExclude WHERE DomainName = @dom AND ServerName = @sn", true, DB.NewDBParameter("@dom", dsAsset.Rows[0]["Domain"].ToString()), DB.NewDBParameter("@sn", dsAsset.Rows[0]["Scanserver"].ToString()));
                    }
                    if(dsDoNotScan.Rows.Count == 0 && dsIPExclude.Rows.Count == 0 && dsDomainExclude.Rows.Count == 0) {
                        // Type exclusions match the asset's Assettype, passed as a string, for the
                        // same scan server.
                        dsTypeExclude = DB.ExecuteDataset("SELECT * FROM tsysAssetTypeExclude WHERE AssetType = @type AND ServerName = @sn", true, DB.NewDBParameter("@type", dsAsset.Rows[0]["Assettype"].ToString()), DB.NewDBParameter("@sn", dsAsset.Rows[0]["Scanserver"].ToString()));
                    }

                    // OID keys load for every existing asset, whatever its type or the current
                    // page.
                    oidKeys = assetController.GetOidKeys(id);
                }
                // The three relation tables load only when editing is on.
                if(editing) {
                    // Parents are the assets in relations where this asset is the child, named by
                    // the relation type's Name. Relation type 14 is excluded here and read
                    // separately by the location query below.
                    dsAssetRelationsParents = DB.ExecuteDataset(@"SELECT tblAssetRelations.StartDate, tblAssetRelations.RelationID, tblAssetRelations.Comments, tblAssetRelations.ParentAssetID, tblAssets.AssetName AS ParentAssetName, tsysAssetTypes.AssetTypeIcon16 AS iconParent, tsysAssetRelationTypes.Name AS Type, tsysAssetRelationTypes.RelationTypeIcon16 AS iconType FROM tblAssets INNER JOIN tblAssetRelations ON tblAssets.AssetID = tblAssetRelations.ParentAssetID INNER JOIN tsysAssetTypes ON tblAssets.Assettype = tsysAssetTypes.AssetType INNER JOIN tsysAssetRelationTypes ON tblAssetRelations.Type = tsysAssetRelationTypes.RelationTypeID WHERE tblAssetRelations.ChildAssetID = @assetid AND tsysAssetRelationTypes.RelationTypeID <> 14 ORDER BY tsysAssetRelationTypes.Name, tblAssetRelations.StartDate, tblAssets.AssetName, tblAssetRelations.Comments", true, DB.NewDBParameter("@assetid", id));

                    // Children use ReverseName for the type, so each relation reads from this
                    // asset's side. No relation type is excluded here.
                    dsAssetRelationsChildren = DB.ExecuteDataset(@"SELECT tblAssetRelations.StartDate, tblAssetRelations.RelationID, tblAssetRelations.Comments, tblAssetRelations.ChildAssetID, tblAssets.AssetName AS ChildAssetName, tsysAssetTypes.AssetTypeIcon16 AS iconChild, tsysAssetRelationTypes.ReverseName AS Type, tsysAssetRelationTypes.RelationTypeIcon16 AS iconType FROM tblAssetRelations INNER JOIN tblAssets AS tblAssets ON tblAssetRelations.ChildAssetID = tblAssets.AssetID INNER JOIN tsysAssetTypes AS tsysAssetTypes ON tblAssets.Assettype = tsysAssetTypes.AssetType INNER JOIN tsysAssetRelationTypes ON tblAssetRelations.Type = tsysAssetRelationTypes.RelationTypeID WHERE tblAssetRelations.ParentAssetID = @assetid ORDER by tsysAssetRelationTypes.ReverseName, tblAssetRelations.StartDate, tblAssets.AssetName, tblAssetRelations.Comments", true, DB.NewDBParameter("@assetid", id));

                    // User relations need a matching tblADusers row; the inner join leaves out any
                    // relation whose user has no row there.
                    dsUserRelations = DB.ExecuteDataset(@"SELECT tblAssetUserRelations.StartDate, tblAssetUserRelations.RelationID, tblAssetUserRelations.Comments, tblADusers.Name AS [User], tblAssetUserRelations.Username, tblAssetUserRelations.Userdomain, tsysAssetRelationTypes.Name AS Type, tsysAssetRelationTypes.RelationTypeIcon16 AS iconType FROM tblAssetUserRelations INNER JOIN tsysAssetRelationTypes ON tblAssetUserRelations.Type = tsysAssetRelationTypes.RelationTypeID INNER JOIN tblADusers ON tblAssetUserRelations.Username = tblADusers.Username AND tblAssetUserRelations.Userdomain = tblADusers.Userdomain WHERE tblAssetUserRelations.AssetID = @assetid ORDER BY tsysAssetRelationTypes.ReverseName, tblAssetUserRelations.StartDate, tblADusers.Name, tblAssetUserRelations.Comments, tblAssetUserRelations.Username, tblAssetUserRelations.Userdomain", true, DB.NewDBParameter("@assetid", id));

                    // All three tables pass through Utils.RemoveDuplicateRows keyed on RelationID,
                    // so each relation shows once even if the joins repeated it.
                    dsAssetRelationsParents = Utils.RemoveDuplicateRows(dsAssetRelationsParents, "tblAssetRelations", "RelationID", true);
                    dsAssetRelationsChildren = Utils.RemoveDuplicateRows(dsAssetRelationsChildren, "tblAssetRelations", "RelationID", true);
                    dsUserRelations = Utils.RemoveDuplicateRows(dsUserRelations, "tblAssetUserRelations", "RelationID", true);
                }

                // Location parents are the assets linked to this one by relation type 14, with
                // this asset as the child. They load on every page for an existing asset.
                location = DB.ExecuteDataset(@"SELECT tblAssets.AssetID, tblAssets.AssetName, tblAssetRelations.RelationID FROM tblAssets INNER JOIN
                                             tblAssetRelations ON tblAssets.AssetID = tblAssetRelations.ParentAssetID
                                             WHERE (tblAssetRelations.Type = 14) AND (tblAssetRelations.ChildAssetID = @id)", true, DB.NewDBParameter("@id", id));

                // Compared as a string, so the Assettype value must format as "66". For these
                // assets, the children of type 14 relations load with their posX and posY. The
                // display name falls back to domain and user name joined by backslashes when the
                // AD display name is null or empty.
                if(dsAsset.Rows[0]["assettype"].ToString() == "66") {
                    coordinates = DB.ExecuteDataset(@"SELECT tblAssets.AssetID, tblAssets.AssetName, tsysAssetTypes.AssetTypeIcon16 AS Icon, tblAssetRelations.posX, tblAssetRelations.posY, 
                                                tblAssetRelations.RelationID, tblAssets.Username, tblAssets.Userdomain, 
                                                CASE WHEN tblAdusers.Displayname IS NULL OR tblAdusers.Displayname = '' THEN tblAssets.Userdomain + '\\' + tblAssets.Username ELSE tblAdusers.Displayname END AS Displayname
                                                FROM tblAssetRelations INNER JOIN
                                                tblAssets AS tblAssets_1 ON tblAssetRelations.ParentAssetID = tblAssets_1.AssetID INNER JOIN
                                                tblAssets ON tblAssetRelations.ChildAssetID = tblAssets.AssetID INNER JOIN
                                                tsysAssetTypes ON tblAssets.Assettype = tsysAssetTypes.AssetType LEFT OUTER JOIN
                                                tblADusers ON tblADusers.Username = tblAssets.Username AND tblADusers.Userdomain = tblAssets.Userdomain
                                                WHERE (tblAssetRelations.Type = 14) AND (tblAssets_1.AssetID = @assetid)", true, DB.NewDBParameter("@assetid", id));
                    // Adds a column whose cells each hold a nested DataTable, filled in the loop
                    // with that child asset's user relations of type 12.
                    coordinates.Columns.Add("relations", typeof(DataTable));

                    // Runs one extra query per child row, so the number of queries grows with the
                    // number of positioned children.
                    foreach(DataRow d in coordinates.Rows) {
                        // Stripping carriage returns and line feeds changes the table value
                        // itself, so every later reader of coordinates sees the single-line name.
                        d["AssetName"] = d["AssetName"].ToString().Replace("\n", "").Replace("\r", "");
                        // Find other relations for the user
                        d["relations"] = DB.ExecuteDataset(@"SELECT DISTINCT tblAssetUserRelations.Userdomain, tblAssetUserRelations.Username, CASE WHEN tblAdusers.Displayname IS NULL OR tblAdusers.Displayname = '' THEN tblAdusers.Userdomain + '\\' + tblAdusers.Username ELSE tblAdusers.Displayname END AS Displayname
                                                                FROM tblAssetUserRelations INNER JOIN tblADusers ON tblAssetUserRelations.Userdomain = tblAdusers.Userdomain AND tblAssetUserRelations.Username = tblADusers.Username
                                                                WHERE tblAssetUserRelations.AssetID = @p1 AND tblAssetUserRelations.Type = 12 AND tblAdusers.Userdomain + tblAdusers.Username <> @userdomname", true, DB.NewDBParameter("@p1", d["AssetID"]), DB.NewDBParameter("@userdomname", d["Userdomain"].ToString() + d["Username"].ToString()));
                    }
                }


                // Runs only when a rid value is present. It reads that relation's position as
                // "posX;posY", so posX 120 and posY 45 give "120;45".
                if(current.Request["rid"] != null) {
                    relationoffset = DB.ExecuteScalar("SELECT convert(nvarchar(10),posX) + ';' + convert(nvarchar(10),posY) AS [offset] FROM tblAssetRelations WHERE RelationID=@p1",
                                                      true, DB.NewDBParameter("@p1", current.Request["rid"])).ToString();
                }

                // Three relation sets in one table: parents except type 14, children of any type
                // named by ReverseName, and user relations marked isuser 1 with otherassetid 0.
                // All three select the same ten columns in the same order, as UNION requires, and
                // UNION also drops rows that are identical across them.
                combinedrelations = DB.ExecuteDataset(@"SELECT tblAssetRelations.StartDate, tblAssets_1.AssetName AS assetname, '' AS uname, '' AS udom, tblAssetRelations.Comments, tblAssetRelations.ParentAssetID AS otherassetid, 
                                                      tsysAssetTypes_1.AssetTypeIcon16 AS icon, tsysAssetRelationTypes.Name AS Type, tsysAssetRelationTypes.RelationTypeIcon16 AS iconType, 0 AS isuser
                                                      FROM tblAssets AS tblAssets_1 INNER JOIN
                                                      tblAssetRelations ON tblAssets_1.AssetID = tblAssetRelations.ParentAssetID INNER JOIN
                                                      tsysAssetTypes AS tsysAssetTypes_1 ON tblAssets_1.Assettype = tsysAssetTypes_1.AssetType INNER JOIN
                                                      tsysAssetRelationTypes ON tblAssetRelations.Type = tsysAssetRelationTypes.RelationTypeID
                                                      WHERE (tblAssetRelations.ChildAssetID = @assetid) AND (tsysAssetRelationTypes.RelationTypeID <> 14)
                                                      UNION
                                                      SELECT tblAssetRelations_1.StartDate, tblAssets.AssetName AS assetname, '' AS uname, '' AS udom, tblAssetRelations_1.Comments, tblAssetRelations_1.ChildAssetID AS otherassetid, 
                                                      tsysAssetTypes.AssetTypeIcon16 AS icon, tsysAssetRelationTypes_1.ReverseName AS Type, tsysAssetRelationTypes_1.RelationTypeIcon16 AS iconType, 
                                                      0 AS isuser
                                                      FROM tblAssetRelations AS tblAssetRelations_1 INNER JOIN
                                                      tblAssets AS tblAssets ON tblAssetRelations_1.ChildAssetID = tblAssets.AssetID INNER JOIN
                                                      tsysAssetTypes AS tsysAssetTypes ON tblAssets.Assettype = tsysAssetTypes.AssetType INNER JOIN
                                                      tsysAssetRelationTypes AS tsysAssetRelationTypes_1 ON tblAssetRelations_1.Type = tsysAssetRelationTypes_1.RelationTypeID
                                                      WHERE (tblAssetRelations_1.ParentAssetID = @assetid)
                                                      UNION
                                                      SELECT tblAssetUserRelations.StartDate, tblADusers.Name AS assetname, tblAssetUserRelations.Username AS uname, tblAssetUserRelations.Userdomain AS udom, tblAssetUserRelations.Comments, 
                                                      0 AS otherassetid, '' AS icon, tsysAssetRelationTypes_2.Name AS Type, tsysAssetRelationTypes_2.RelationTypeIcon16 AS iconType, 1 AS isuser
                                                      FROM tblAssetUserRelations INNER JOIN
                                                      tsysAssetRelationTypes AS tsysAssetRelationTypes_2 ON tblAssetUserRelations.Type = tsysAssetRelationTypes_2.RelationTypeID INNER JOIN
                                                      tblADusers ON tblAssetUserRelations.Username = tblADusers.Username AND tblAssetUserRelations.Userdomain = tblADusers.Userdomain
                                                      WHERE     (tblAssetUserRelations.AssetID = @assetid)", true, DB.NewDBParameter("@assetid", id));

                // The view sorts in memory by start date, then type, then name. ToTable copies the
                // rows in that order, so combinedrelations is sorted without an ORDER BY in the
                // SQL.
                var dv = combinedrelations.DefaultView;
                dv.Sort = "StartDate ASC, Type ASC, assetname ASC";
                combinedrelations = dv.ToTable();


                // The helpdesk setup table is read from application state and must already be
                // there, with disablehelpdesk on its first row. Ticket counts and the
                // create-ticket flag are computed only while the helpdesk is enabled.
                if(!(bool)((DataTable)current.Application["hdsetup"]).Rows[0]["disablehelpdesk"]) {
                    List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                    // True when the user lacks the AccessAllTickets permission. For agents it
                    // decides whether the team restriction is appended to both count queries.
                    bool ticketAccess = !User.Current().IsInRole(Permission.AccessAllTickets);
                    string column = "";
                    var userId = User.Current().UserID.ToString();

                    if(User.Current().IsAgent()) {
                        var agentid = User.Current().AgentID.ToString();
                        int amount = 2;
                        // GetTeamLimitation returns an SQL fragment in its first slot and that
                        // fragment's parameter list in its second. The agent id is then added to
                        // that list.
                        Object[] versions = HelpdeskActions.GetTeamLimitation(ref amount, null);
                        parameters = (List<IDbDataParameter>)versions[1];
                        column = versions[0].ToString();
                        parameters.Add(DB.NewDBParameter("@agentid", agentid));
                    }
                    // Both count queries share this list. @userid and @p1 are added for every
                    // user, and agents also carry the team parameters and @agentid.
                    parameters.Add(DB.NewDBParameter("@userid", userId));
                    parameters.Add(DB.NewDBParameter("@p1", id));

                    // Counts the tickets linked to this asset. Agents with AccessAllTickets see
                    // all of them, agents without it get the team fragment appended, and
                    // non-agents see only tickets they raised or are related to. int.Parse throws
                    // if the scalar is not a number.
                    tickets = int
                        .Parse(DB.ExecuteScalar(@"SELECT COUNT(htblticket.ticketid) AS Expr1 FROM htblticketasset INNER JOIN
                                                    htblticket ON htblticketasset.ticketid = htblticket.ticketid INNER JOIN
                                                    tblAssets ON htblticketasset.assetid = tblAssets.AssetID LEFT OUTER JOIN
                                                    htblticketteam ON htblticketteam.ticketid = htblticket.ticketid WHERE tblAssets.AssetID = @p1 " +
                                               (User.Current().IsAgent()
                                                    ? (ticketAccess ? column : "")
                                                    : "AND (htblticket.fromuserid = @userid OR htblticket.ticketid IN (SELECT ticketid FROM htblticketuserrelation WHERE userid = @userid))"),
                                               true, parameters.ToArray())
                                   .ToString());

                    // Same filters, plus ticketstateid <> 1, so this counts only the asset's
                    // tickets that are not in state 1.
                    unclosedtickets = int.Parse(
                        DB.ExecuteScalar(@"SELECT COUNT(htblticket.ticketid) AS Expr1 FROM htblticketasset INNER JOIN
                                                    htblticket ON htblticketasset.ticketid = htblticket.ticketid INNER JOIN
                                                    tblAssets ON htblticketasset.assetid = tblAssets.AssetID LEFT OUTER JOIN
                                                    htblticketteam ON htblticketteam.ticketid = htblticket.ticketid WHERE tblAssets.AssetID = @p1 AND htblticket.ticketstateid <> 1 " +
                                         (User.Current().IsAgent()
                                              ? (ticketAccess ? column : "")
                                              : "AND (htblticket.fromuserid = @userid OR htblticket.ticketid IN (SELECT ticketid FROM htblticketuserrelation WHERE userid = @userid))"),
                                         true, parameters.ToArray()).ToString());

                    // Every agent gets createticket set while the helpdesk is enabled.
                    if(User.Current().IsAgent()) {
                        createticket = true;
                    }
                    else {
                        // A non-agent may create a ticket only when they hold a user relation to
                        // this asset whose type is listed in htblshownclientrelations. Otherwise
                        // createticket keeps the caller's value.
                        if(DB.ExecuteDataset(@"SELECT htblshownclientrelations.RelationTypeID FROM htblshownclientrelations INNER JOIN
                                            tblAssetUserRelations ON htblshownclientrelations.RelationTypeID = tblAssetUserRelations.Type
                                            WHERE tblAssetUserRelations.Username = @p1 AND tblAssetUserRelations.Userdomain = @p2 AND tblAssetUserRelations.AssetID = @p3",
                                             true, DB.NewDBParameter("@p1", User.Current().UserName), DB.NewDBParameter("@p2", User.Current().UserDomain), DB.NewDBParameter("@p3", id)).Rows.Count > 0) {
                            createticket = true;
                        }
                    }
                }

                // The menu and the PowerShell results are built only when editing is off.
                if(!editing) {
                    // Passes the loaded asset row. exchangeServerData is either the server found
                    // for a type -1 asset in this call or the value the caller passed in.
                    menuItems = MakeTypeSpecificMenuItem(dsAsset.Rows[0], currentpage, IsVistaOrLater, exchangeServerData);
                    powershellDefinitions = PowershellResultController.GetResultsByAssetId(id);
                }
            }
            else {
                // With no AssetID, only the title and the cached custom names are set; every other
                // output keeps the caller's value.
                page.Header.Title = "New Asset";

                // Shares the DsCustomNames application-state entry with the existing-asset path,
                // so whichever path runs first fills it.
                if(current.Application["DsCustomNames"] == null) {
                    dsCustomNames = DB.ExecuteDataset("select * from tsyscustomnames order by customname", true);
                    current.Application["DsCustomNames"] = dsCustomNames;
                }
                else {
                    dsCustomNames = (DataTable)current.Application["DsCustomNames"];
                }
            }
        }

        /// <summary>
        /// Builds the asset's menu as a list of top-level items with nested children, using only
        /// columns of the one asset row. The local mainmenu collects the type's configuration
        /// submenu. A branch that adds it to the list itself clears addmenu; otherwise the final
        /// step appends it when it has children. The Citrix and VMware guest sections add their
        /// items into whatever mainmenu holds at that point, which may already be in the list.
        /// </summary>
        private static List<AssetMenuItem> MakeTypeSpecificMenuItem(DataRow dr, string currentpage, bool IsVistaOrLater, ExchangeServer exchangeServerData) {
            // Several string locals are reused with different meanings in different branches.
            // xenserverCommon carries Azure flags for type 74, and azureCommon holds the Mac
            // hardware URL in one branch and the lin flag in another, so read each value from its
            // nearest assignment.
            string lhOsCommon;
            string xenserverCommon;
            AssetMenuItem mainmenu;
            string vmCommon;
            string leftHandCommon;
            string azureCommon;
            AssetMenuItem tmp;
            string azureSubCommon;
            AssetMenuItem tmpAzureMenu;
            AssetMenuItem intune;
            string intuneCommon;
            AssetMenuItem intuneApps;
            AssetMenuItem tmpAWSMenu;
            AssetMenuItem tmpLeftHandCommon;
            AssetMenuItem config;
            AssetMenuItem tmpmenu;
            AssetMenuItem systemsub;

            string lhCommon;
            string showAzureCommon;
            string xenSubcommon;
            var menulist = new List<AssetMenuItem>();
            // Cleared once a branch has put mainmenu into menulist, so the final step does not add
            // the same item twice.
            bool addmenu = true;

            // A null or empty memory column counts as no memory data, because DBNull's ToString is
            // an empty string.
            bool haveMemory = !String.IsNullOrEmpty(dr["memory"].ToString());
            // Windows menus need type -1 and a non-empty OS caption. A type -1 asset without an OS
            // caption is not Windows here, so with memory data and no Intune link it gets the
            // hardwarelinux tree instead.
            bool IsWindows = (int)dr["assettype"] == -1 && !String.IsNullOrEmpty(dr["OS"].ToString());


            // Summary is always the first item. The fourth argument is "seltext" only on the
            // summary page, and other top-level items use the same test for their own pages.
            menulist.Add(new AssetMenuItem(dr["AssettypeIcon16"].ToString(),
                                           "Summary", General.PathPrefix() + "asset.aspx?AssetID=" + dr["AssetID"],
                                           currentpage == "asp.asset_aspx" ? "seltext" : ""));

            // Starts as an empty placeholder with no title or children. The guest sections test
            // its empty Title, and the final step skips it while it has no children.
            mainmenu = new AssetMenuItem();

            if((int)dr["assettype"] == 71) {
                // Type 71 gets a pool configuration menu; each child URL adds maindet, cfgname and
                // subdet to the pool page address. Query parts are joined with &amp;, the
                // HTML-escaped ampersand.
                xenserverCommon = General.PathPrefix() + "configcitrixpool.aspx?AssetID=" + dr["AssetID"];
                
                mainmenu = new AssetMenuItem("config.png", "Config", xenserverCommon + "&amp;subdet=Patch&amp;long=0",
                                             currentpage == "asp.configcitrixpool_aspx" ? "seltext" : "");
                mainmenu.Items.Add(new AssetMenuItem("patch.png",
                                                     "Patch",
                                                     xenserverCommon + "&amp;maindet=citrixpool&amp;cfgname=Patch&amp;subdet=Patch",
                                                     General.getSubclass("Patch")));
                mainmenu.Items.Add(new AssetMenuItem("restriction.png", "Restriction", xenserverCommon + "&amp;maindet=citrixpool&amp;cfgname=Restriction&amp;subdet=Restriction", General.getSubclass("Restriction")));
                mainmenu.Items.Add(new AssetMenuItem("otherconfiguration.png", "Other configuration", xenserverCommon + "&amp;maindet=citrixpool&amp;cfgname=OtherConfiguration&amp;subdet=OtherConfiguration", General.getSubclass("Other")));
                mainmenu.Items.Add(new AssetMenuItem("user.png", "Users", xenserverCommon + "&amp;maindet=citrixpool&amp;cfgname=User&amp;subdet=User", General.getSubclass("User")));
                mainmenu.Items.Add(new AssetMenuItem("template.png", "Templates", xenserverCommon + "&amp;maindet=citrixpool&amp;cfgname=Template&amp;subdet=Template", General.getSubclass("Template")));
            }
            else if((int)dr["assettype"] == 18) {
                // Type 18 gets two children on the VMware server page, ESXi server and Product
                // info, which differ only in subdet.
                vmCommon = General.PathPrefix() + "configvmwareserver.aspx?AssetID=" + dr["AssetID"];

                mainmenu = new AssetMenuItem("config.png", "Config", vmCommon + "&amp;subdet=Vmwareserver&amp;long=0",
                                             currentpage == "asp.configvmwareserver_aspx" ? "seltext" : "");
                mainmenu.Items.Add(new AssetMenuItem("vmware16.png", "ESXi server", vmCommon + "&amp;cfgname=Vmwareserver&amp;subdet=Vmwareserver", General.getSubclass("Vmwareserver")));
                mainmenu.Items.Add(new AssetMenuItem("systemproduct.png", "Product info", vmCommon + "&amp;cfgname=Vmwareserver&amp;subdet=Productinfo",
                                                     General.getSubclass("Productinfo")));
            }

            // An Intune link adds two top-level items right after Summary, whatever the type. It
            // also keeps the hardwarelinux tree below from being built.
            if(dr["IntuneDeviceId"] != DBNull.Value) {
                intuneCommon = General.PathPrefix() + "Asset/Intune/";
                intune = new AssetMenuItem("intune.png", "Intune", intuneCommon + "IntuneDeviceDetails.aspx?AssetID=" + dr["AssetID"] + "&amp;maindet=Intune", General.getSubclass("Intune"));
                intuneApps = new AssetMenuItem("intuneApplications.png", "Applications", intuneCommon + "IntuneApplications.aspx?AssetID=" + dr["AssetID"] + "&amp;maindet=Applications", General.getSubclass("Applications"));

                menulist.Add(intune);
                menulist.Add(intuneApps);
            }
            // For type 74 with an Azure VM, the Config item points at the Azure network page. The
            // shared parameter string reports win, lin and vm as 0 and showAzure as 1 to each
            // Azure child.
            if((int)dr["assettype"] == 74 && dr["azureVmID"] != DBNull.Value) {
                xenserverCommon = "&amp;win=0&amp;lin=0&amp;vm=0&amp;showAzure=1";
                mainmenu = new AssetMenuItem("config.png", "Config", General.PathPrefix() + "Asset/Azure/Network.aspx?AssetID=" + dr["AssetID"] + "&amp;maindet=azure&amp;cfgname=azure&amp;subdet=AzureNetwork&amp;icon=azure&Title=Azure Network" + xenserverCommon, General.getSubclass("azurenetwork"));
                tmpAzureMenu = CreateAzureMenu(dr["AssetID"].ToString(), xenserverCommon);
                mainmenu.Items.Add(tmpAzureMenu);
            }
            else if((int)dr["assettype"] == 78) {
                // Type 78 gets a Config item on the AWS instance page with the shared AWS submenu
                // built from the same base URL. Like the type 71, 18 and 74 items, it is appended
                // only by the final step.
                vmCommon = General.PathPrefix() + "hardwareawsinstance.aspx?AssetID=" + dr["AssetID"];
                mainmenu = new AssetMenuItem("config.png", "Config", vmCommon + "&amp;maindet=awsinstance&amp;cfgname=aws&amp;subdet=AwsInstance&amp;long=1", currentpage == "asp.hardwareawsinstance_aspx" ? "seltext" : "");
                tmpAWSMenu = CreateAwsMenu(vmCommon);
                mainmenu.Items.Add(tmpAWSMenu);
            }

            // The hardwarelinux tree is built for non-Windows assets other than types 74, 13, 69,
            // 18 and 72, only when memory data exists or the type is 52, and only with no Intune
            // link. For a type 71 or 78 asset that meets these conditions, this branch replaces
            // the Config item built above.
            if(!IsWindows && ((int)dr["assettype"] != 74) && ((int)dr["assettype"] != 13) && ((int)dr["assettype"] != 69) && (int)dr["assettype"] != 18 && (int)dr["assettype"] != 72) {
                
                if(haveMemory || (int)dr["assettype"] == 52) {
                    if(dr["IntuneDeviceId"] == DBNull.Value) {
                        leftHandCommon = General.PathPrefix() + "hardwarelinux.aspx?AssetID=" + dr["AssetID"];

                        // These flags tell the target page which sections apply. Type 52 with a
                        // VMware guest id and no Azure VM gives "&amp;xen=1", then
                        // "&amp;lin=1&amp;vm=1", then "&amp;showAzure=0".
                        lhOsCommon = (int)dr["assettype"] == 52 ? "&amp;xen=1" : "&amp;xen=0";
                        lhCommon = "&amp;lin=1&amp;vm=" + (!String.IsNullOrEmpty(dr["currentVmwareGuestID"].ToString()) ? "1" : "0");
                        showAzureCommon = "&amp;showAzure=" + (!String.IsNullOrEmpty(dr["azureVmID"].ToString()) ? "1" : "0");
                        tmpmenu = new AssetMenuItem("config.png", "Config", leftHandCommon + "&amp;maindet=System&amp;subdet=System&amp;long=1" + lhOsCommon + lhCommon + showAzureCommon, currentpage == "asp.hardwarelinux_aspx" ? "seltext" : "");
                        systemsub = new AssetMenuItem("systemproduct.png", "System", leftHandCommon + "&amp;maindet=System&amp;subdet=System&amp;long=1" + lhOsCommon + lhCommon + showAzureCommon,
                                                      General.getSubclass("System"));

                        tmpmenu.Items.Add(systemsub);

                        // Type 52 adds a XenServer group whose children reuse the lin, vm and
                        // showAzure flags through xenserverCommon.
                        if((int)dr["assettype"] == 52) {
                            xenserverCommon = lhCommon + showAzureCommon;
                            tmp = new AssetMenuItem("XENserver1_16.png", "XenServer", leftHandCommon + "&amp;maindet=xenserver&amp;cfgname=Host&amp;subdet=Host&amp;long=1" + lhOsCommon + xenserverCommon,
                                                    General.getSubclass("xenserver"));
                            tmp.Items.Add(new AssetMenuItem("XENServer_Host16.png", "Host", leftHandCommon + "&amp;maindet=xenserver&amp;cfgname=Host&amp;subdet=Host&amp;long=1" + lhOsCommon + xenserverCommon, General.getSubclass("Host")));
                            tmp.Items.Add(new AssetMenuItem("PCIs.png", "PCIs", leftHandCommon + "&amp;maindet=xenserver&amp;cfgname=PCIs&amp;subdet=PCIs&amp;long=0" + lhOsCommon + xenserverCommon, General.getSubclass("PCIs")));
                            tmp.Items.Add(new AssetMenuItem("PhysicalCPUs.png", "Physical CPUs", leftHandCommon + "&amp;maindet=xenserver&amp;cfgname=PhysicalCPUs&amp;subdet=PhysicalCPUs&amp;long=0" + lhOsCommon + xenserverCommon,
                                                            General.getSubclass("PhysicalCPUs")));
                            tmp.Items.Add(new AssetMenuItem("CrashDumps.png", "Crash Dumps", leftHandCommon + "&amp;maindet=xenserver&amp;cfgname=CrashDumps&amp;subdet=CrashDumps&amp;long=0" + lhOsCommon + xenserverCommon,
                                                            General.getSubclass("CrashDumps")));

                            // The Extra Info parent links to the first info type, so the list must
                            // hold at least one entry. Each type then becomes a child whose subdet
                            // is ExtraInfo_ followed by its InfoTypeId.
                            List<CitrixHostExtraInfoType> citrixHostInfoTypes = CitrixHostController.GetExtraInfoTypes();
                            tmpLeftHandCommon = new AssetMenuItem("ExtraInfo.png", "Extra Info", leftHandCommon + "&amp;maindet=xenserver&amp;cfgname=" + citrixHostInfoTypes[0].Name + "&amp;subdet=ExtraInfo_" + citrixHostInfoTypes[0].InfoTypeId + lhOsCommon + xenserverCommon, General.getSubclass("ExtraInfo"));
                            foreach(var xenExtraInfo in citrixHostInfoTypes) {
                                tmpLeftHandCommon.Items.Add(new AssetMenuItem(xenExtraInfo.ExtraInfoTypeIcon16, xenExtraInfo.Name, leftHandCommon + "&amp;maindet=xenserver&amp;cfgname=" + xenExtraInfo.Name + "&amp;subdet=ExtraInfo_" + xenExtraInfo.InfoTypeId + lhOsCommon + xenserverCommon, General.getSubclass("ExtraInfo" + xenExtraInfo.InfoTypeId)));
                            }
                            tmp.Items.Add(tmpLeftHandCommon);

                            tmp.Items.Add(new AssetMenuItem("patches.png", "Patches", leftHandCommon + "&amp;maindet=xenserver&amp;cfgname=Patches&amp;subdet=Patches&amp;long=0" + lhOsCommon + xenserverCommon,
                                                            General.getSubclass("Patches")));
                            tmpmenu.Items.Add(tmp);
                        }

                        // mainmenu is reused as a scratch item for the Hardware, Display and
                        // Network groups; each group is added under tmpmenu before mainmenu is
                        // reassigned.
                        mainmenu = new AssetMenuItem("hardware.png", "Hardware", leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Processor&amp;subdet=Processor&amp;long=0" + lhOsCommon + lhCommon + showAzureCommon,
                                                     General.getSubclass("hardware"));
                        mainmenu.Items.Add(new AssetMenuItem("processor.png", "Processor", leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Processor&amp;subdet=Processor&amp;long=0" + lhOsCommon + lhCommon + showAzureCommon,
                                                             General.getSubclass("Processor")));
                        mainmenu.Items.Add(new AssetMenuItem("memoryarray.png", "Memory devices", leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Processor&amp;subdet=Memorydevices&amp;long=0"
                                                                                + lhOsCommon + lhCommon + showAzureCommon, General.getSubclass("Memorydevices")));
                        mainmenu.Items.Add(new AssetMenuItem("memory.png", "Memory controller", leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Processor&amp;subdet=Memorycontroller&amp;long=1" + lhOsCommon + lhCommon + showAzureCommon,
                                                             General.getSubclass("Memorycontroller")));
                        mainmenu.Items.Add(new AssetMenuItem("bios.png", "Bios", leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Processor&amp;subdet=Bios&amp;long=1" + lhOsCommon + lhCommon + showAzureCommon,
                                                             General.getSubclass("Bios")));
                        mainmenu.Items.Add(new AssetMenuItem("baseboard.png", "Baseboard", leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Processor&amp;subdet=Baseboard&amp;long=1" + lhOsCommon + lhCommon + showAzureCommon,
                                                             General.getSubclass("Baseboard")));
                        mainmenu.Items.Add(new AssetMenuItem("sound.png", "Sound", leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Processor&amp;subdet=Sound&amp;long=1" + lhOsCommon + lhCommon + showAzureCommon,
                                                             General.getSubclass("Sound")));
                        mainmenu.Items.Add(new AssetMenuItem("memoryarray.png", "Memory modules", leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Processor&amp;subdet=Memorymodules&amp;long=0" + lhOsCommon + lhCommon + showAzureCommon,
                                                             General.getSubclass("Memorymodules")));
                        mainmenu.Items.Add(new AssetMenuItem("hardware.png", "PCI-cards", leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Processor&amp;subdet=pcicards&amp;long=0" + lhOsCommon + lhCommon + showAzureCommon,
                                                             General.getSubclass("pcicards")));
                        mainmenu.Items.Add(new AssetMenuItem("chassis.png", "Enclosure", leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Processor&amp;subdet=Enclosure&amp;long=1" + lhOsCommon + lhCommon + showAzureCommon,
                                                             General.getSubclass("Enclosure")));

                        tmpmenu.Items.Add(mainmenu);

                        mainmenu = new AssetMenuItem("display.png", "Display", leftHandCommon + " &amp;maindet=display&amp;cfgname=VIDEOCONTROLLER&amp;subdet=Video&amp;long=1&amp;title=Monitor" + lhOsCommon + lhCommon + showAzureCommon,
                                                     General.getSubclass("display"));
                        mainmenu.Items.Add(new AssetMenuItem("video.png", "Video card",
                                                             leftHandCommon + "&amp;maindet=display&amp;cfgname=VIDEOCONTROLLER&amp;subdet=Video&amp;long=1" + lhOsCommon + lhCommon + showAzureCommon,
                                                             General.getSubclass("Video")));

                        tmpmenu.Items.Add(mainmenu);

                        mainmenu = new AssetMenuItem("networkclient.png", "Network", leftHandCommon + "&amp;maindet=network&amp;cfgname=Network&amp;subdet=Network&amp;Title=Network" + lhOsCommon + lhCommon + showAzureCommon,
                                                     General.getSubclass("network"));
                        mainmenu.Items.Add(new AssetMenuItem("network.png", "Network", leftHandCommon + "&amp;maindet=network&amp;cfgname=Network&amp;subdet=Network" + lhOsCommon + lhCommon + showAzureCommon,
                                                             General.getSubclass("Network")));
                        tmpmenu.Items.Add(mainmenu);

                        // The Disk group uses the separate config variable but follows the same
                        // build-then-attach pattern.
                        config = new AssetMenuItem("diskpartition.png", "Disk", leftHandCommon + "&amp;maindet=disk&amp;cfgname=HARDDISK&amp;subdet=Diskpartition&amp;long=0" + lhOsCommon + lhCommon + showAzureCommon,
                                                   General.getSubclass("disk"));
                        config.Items.Add(new AssetMenuItem("diskpartition.png", "Partitions",
                                                           leftHandCommon + "&amp;maindet=disk&amp;cfgname=harddisk&amp;subdet=Diskpartition&amp;long=0" + lhOsCommon + lhCommon + showAzureCommon,
                                                           General.getSubclass("Diskpartition")));
                        config.Items.Add(new AssetMenuItem("drives.png", "Volumes",
                                                           leftHandCommon + "&amp;maindet=disk&amp;cfgname=Volumes&amp;subdet=Volumes" + lhOsCommon + lhCommon + showAzureCommon,
                                                           General.getSubclass("Volumes")));
                        config.Items.Add(new AssetMenuItem("cdrom.png", "CDrom",
                                                           leftHandCommon + "&amp;maindet=disk&amp;cfgname=Cdrom&amp;subdet=Cdrom&amp;long=1" + lhOsCommon + lhCommon + showAzureCommon,
                                                           General.getSubclass("Cdrom")));

                        tmpmenu.Items.Add(config);

                        // An Azure VM link adds the shared Azure submenu, passed the same flags as
                        // the other links in this tree.
                        if(dr["azureVmID"] != DBNull.Value) {
                            azureSubCommon = lhOsCommon + lhCommon + showAzureCommon;
                            tmpAzureMenu = CreateAzureMenu(dr["AssetID"].ToString(), azureSubCommon);
                            tmpmenu.Items.Add(tmpAzureMenu);
                        }

                        // AWS presence is checked by asking a new controller for an instance by
                        // asset id. A found instance adds the AWS submenu under Config.
                        AwsController awsController = new AwsController(new AwsRepository());
                        if (awsController.GetAwsInstanceByAwsAssetId(Convert.ToInt32(dr["AssetID"])) != null)
                        {
                            tmpAWSMenu = CreateAwsMenu(General.PathPrefix() + "hardwareawsinstance.aspx?AssetID=" + dr["AssetID"]);
                            tmpmenu.Items.Add(tmpAWSMenu);
                        }

                        // tmpmenu becomes mainmenu, so the guest sections below add into the
                        // Config item already in the list. addmenu is cleared so the final step
                        // does not add it again.
                        menulist.Add(tmpmenu);
                        mainmenu = tmpmenu;
                        addmenu = false;

                        // Software follows Config in the list and is marked selected on the
                        // softlinux page.
                        menulist.Add(new AssetMenuItem("software.png", "Software", General.PathPrefix() + "softlinux.aspx?AssetID=" + dr["AssetID"],
                                                       currentpage == "asp.softlinux_aspx" ? "seltext" : ""));
                    }
                }
            }
            else if((int)dr["assettype"] == 13 & haveMemory) {
                // For type 13 with memory data, azureCommon holds the Mac hardware page URL. This
                // branch adds Software to the list but not Config, which the final step appends,
                // so Config follows Software.
                azureCommon = General.PathPrefix() + "hardwaremac.aspx?AssetID=" + dr["AssetID"];

                mainmenu = new AssetMenuItem("config.png", "Config", azureCommon + "&amp;subdet=System&amp;long=1",
                                             currentpage == "asp.hardwaremac_aspx" ? "seltext" : "");

                mainmenu.Items.Add(new AssetMenuItem("systemproduct.png", "System hardware",
                                                     azureCommon + "&amp;subdet=System&amp;long=1",
                                                     General.getSubclass("System")));
                mainmenu.Items.Add(new AssetMenuItem("video.png", "Display",
                                                     azureCommon + "&amp;subdet=Display&amp;long=1",
                                                     General.getSubclass("Display")));
                mainmenu.Items.Add(new AssetMenuItem("diskpartition.png", "Partitions",
                                                     azureCommon + "&amp;subdet=Diskpartition&amp;long=0",
                                                     General.getSubclass("Diskpartition")));
                mainmenu.Items.Add(new AssetMenuItem("firewire.png", "Firewire",
                                                     azureCommon + "&amp;subdet=Firewire&amp;long=1",
                                                     General.getSubclass("Firewire")));
                mainmenu.Items.Add(new AssetMenuItem("network.png", "Network",
                                                     azureCommon + "&amp;subdet=Network",
                                                     General.getSubclass("Network")));
                mainmenu.Items.Add(new AssetMenuItem("macos.png", "Operating system",
                                                     azureCommon + "&amp;subdet=MacOS&amp;long=1",
                                                     General.getSubclass("MacOS")));
                mainmenu.Items.Add(new AssetMenuItem("cdrom.png", "CDrom", azureCommon + "&amp;subdet=Cdrom&amp;long=1",
                                                     General.getSubclass("Cdrom")));
                mainmenu.Items.Add(new AssetMenuItem("memoryarray.png", "Memory",
                                                     azureCommon + "&amp;subdet=Memorydevices&amp;long=0",
                                                     General.getSubclass("Memorydevices")));
                mainmenu.Items.Add(new AssetMenuItem("modem.png", "Modem",
                                                     azureCommon + "&amp;subdet=Modem&amp;long=1",
                                                     General.getSubclass("Modem")));
                mainmenu.Items.Add(new AssetMenuItem("network.png", "Network volumes",
                                                     azureCommon + "&amp;subdet=NetworkVolumes",
                                                     General.getSubclass("NetworkVolumes")));

                // The Mac Software item gets an empty class, so it is never marked as selected.
                menulist.Add(new AssetMenuItem("software.png", "Software",
                                               General.PathPrefix() + "softmac.aspx?AssetID=" + dr["AssetID"], ""));
            }
            else if(IsWindows) {
                // Windows tree: one Config parent with groups for Windows, Hardware, Devices,
                // Scanned info, Display, Network, Disk, User info and Internet Explorer. Top-level
                // Software, optional Exchange, Performance and optional Uptime items follow it.
                leftHandCommon = General.PathPrefix() + "hardware.aspx?AssetID=" + dr["AssetID"];
                // Every Windows link carries these flags. A VMware guest with an Azure VM gives
                // "&amp;win=1&amp;lin=0&amp;vm=1" and "&amp;showAzure=1".
                lhOsCommon = "&amp;win=1&amp;lin=0&amp;vm=" + (!String.IsNullOrEmpty(dr["currentVmwareGuestID"].ToString()) ? "1" : "0");
                xenSubcommon = "&amp;showAzure=" + (!String.IsNullOrEmpty(dr["azureVmID"].ToString()) ? "1" : "0");

                mainmenu = new AssetMenuItem("config.png", "Config",
                                             leftHandCommon + "&amp;maindet=windows&amp;cfgname=OS&amp;subdet=OS&amp;long=1&amp;Title=Windows : Operating system" + lhOsCommon + xenSubcommon,
                                             currentpage == "asp.hardware_aspx" ? "seltext" : "");
                config = new AssetMenuItem("os.png", "Windows",
                                           leftHandCommon +
                                           "&amp;maindet=windows&amp;cfgname=OS&amp;subdet=OS&amp;long=1&amp;Title=Windows : Operating system" + lhOsCommon + xenSubcommon,
                                           General.getSubclass("windows"));
                config.Items.Add(new AssetMenuItem("os.png", "OS",
                                                   leftHandCommon + "&amp;maindet=windows&amp;cfgname=OS&amp;subdet=OS&amp;long=1&amp;Title=Windows : Operating system" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("OS")));
                config.Items.Add(new AssetMenuItem("processes.png", "Processes",
                                                   leftHandCommon + "&amp;maindet=windows&amp;cfgname=process&amp;subdet=processes&amp;Title=Windows : Processes" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("processes")));
                config.Items.Add(new AssetMenuItem("quickfix.png", "Quickfix",
                                                   leftHandCommon + "&amp;maindet=windows&amp;cfgname=quickfix&amp;subdet=quickfix&amp;Title=Windows : Quick fix" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("quickfix")));
                config.Items.Add(new AssetMenuItem("autorun.png", "Autorun",
                                                   leftHandCommon + "&amp;maindet=windows&amp;cfgname=autorun&amp;subdet=autorun&amp;Title=Windows : Autorun" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("autorun")));
                config.Items.Add(new AssetMenuItem("pagefile.png", "Page file",
                                                   leftHandCommon +
                                                   "&amp;maindet=windows&amp;cfgname=pagefile&amp;subdet=pagefile&amp;long=1&amp;Title=Windows : Page file" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("pagefile")));
                config.Items.Add(new AssetMenuItem("recovery.png", "Recovery",
                                                   leftHandCommon +
                                                   "&amp;maindet=windows&amp;cfgname=OSRecovery&amp;subdet=Recovery&amp;long=1&amp;Title=Configuration : Recovery" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Recovery")));
                // Performance Information is added only when IsVistaOrLater is set, that is, when
                // the OS code's major part is above 5.
                if(IsVistaOrLater) {
                    config.Items.Add(new AssetMenuItem("Performanceinfo.png", "Performance Information",
                                                       leftHandCommon +
                                                       "&amp;maindet=windows&amp;cfgname=WINSAT&amp;subdet=Performanceinfo&amp;long=1&amp;Title=Configuration : Performance Information" + lhOsCommon + xenSubcommon,
                                                       General.getSubclass("Performanceinfo")));
                }
                config.Items.Add(new AssetMenuItem("environment.png", "Environment",
                                                   leftHandCommon +
                                                   "&amp;maindet=windows&amp;cfgname=environment&amp;subdet=environment&amp;Title=Configuration : Environment" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("environment")));

                config.Items.Add(new AssetMenuItem("componentcategory.png", "COM",
                                                   leftHandCommon + "&amp;maindet=windows&amp;cfgname=COMAPPLICATION&amp;subdet=Com&amp;title=Installation : COM" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Com")));
                config.Items.Add(new AssetMenuItem("system.png", "System",
                                                   leftHandCommon +
                                                   "&amp;maindet=windows&amp;cfgname=COMPSYSTEM &amp;subdet=System&amp;long=1&amp;Title=Configuration : System" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("System")));
                config.Items.Add(new AssetMenuItem("services.png", "Services",
                                                   leftHandCommon + "&amp;maindet=windows&amp;cfgname=services&amp;subdet=services&amp;Title=Windows : Services" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("services")));
                config.Items.Add(new AssetMenuItem("shares.png", "Shares",
                                                   leftHandCommon + "&amp;maindet=windows&amp;cfgname=shares&amp;subdet=shares&amp;Title=Windows : Shares" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("shares")));
                config.Items.Add(new AssetMenuItem("codecs.png", "Codecs",
                                                   leftHandCommon + "&amp;maindet=windows&amp;cfgname=codec&amp;subdet=codecs&amp;title=Installation : Codecs" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("codecs")));
                config.Items.Add(new AssetMenuItem("boot.png", "Boot",
                                                   leftHandCommon +
                                                   "&amp;maindet=windows&amp;cfgname=BOOTCONFIG&amp;subdet=Boot&amp;long=1&amp;Title=Configuration : Boot" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Boot")));
                config.Items.Add(new AssetMenuItem("shares.png", "Mapped drives", leftHandCommon + "&amp;maindet=windows&amp;cfgname=mappeddrives&amp;subdet=mappeddrives&amp;Title=Windows : User mapped drives" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("mappeddrives")));
                config.Items.Add(new AssetMenuItem("encryptablevolumes.png", "Encryptable volumes",
                                                   leftHandCommon + "&amp;maindet=windows&amp;cfgname=ENCRYPTABLEVOLUME&amp;subdet=encryptablevolumes&amp;Title=Windows : Encryptable volumes" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("encryptablevolumes")));
                config.Items.Add(new AssetMenuItem("componentcategory.png", "Components",
                                                   leftHandCommon + "&amp;maindet=windows&amp;cfgname=COMPONENTCAT	&amp;subdet=componentcategory&amp;title=Installation : Component category" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("componentcategory")));
                config.Items.Add(new AssetMenuItem("componentcategory.png", "DCOM",
                                                   leftHandCommon + "&amp;maindet=windows&amp;cfgname=DCOMAPP&amp;subdet=dcom&amp;title=Installation : DCOM" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("dcom")));
                mainmenu.Items.Add(config);

                config = new AssetMenuItem("hardware.png", "Hardware",
                                           leftHandCommon +
                                           "&amp;maindet=hardware&amp;cfgname=COMPSYSPROD&amp;subdet=SystemProduct&amp;long=1&amp;title=Hardware : System product" + lhOsCommon + xenSubcommon,
                                           General.getSubclass("hardware"));
                config.Items.Add(new AssetMenuItem("systemproduct.png", "System product",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=COMPSYSPROD&amp;subdet=SystemProduct&amp;long=1&amp;title=Hardware : System product" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("SystemProduct")));
                config.Items.Add(new AssetMenuItem("processor.png", "Processor",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Processor&amp;subdet=Processor&amp;long=1&amp;title=Hardware : Processor" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Processor")));
                config.Items.Add(new AssetMenuItem("baseboard.png", "Baseboard",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Baseboard&amp;subdet=Baseboard&amp;long=1&amp;title=Hardware : Baseboard" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Baseboard")));
                config.Items.Add(new AssetMenuItem("scsi.png", "Scsi",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Scsi&amp;subdet=Scsi&amp;long=1&amp;title=Hardware : SCSI" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Scsi")));
                config.Items.Add(new AssetMenuItem("pcmcia.png", "Pcmcia",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Pcmcia&amp;subdet=Pcmcia&amp;long=1&amp;title=Hardware : PCMCIA" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Pcmcia")));
                config.Items.Add(new AssetMenuItem("PortableBattery.png", "Portable battery",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=PortableBattery&amp;subdet=PortableBattery&amp;long=1&amp;title=Hardware : Portable battery" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("PortableBattery")));
                config.Items.Add(new AssetMenuItem("serialport.png", "Serial port",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Serialport&amp;subdet=Serialport&amp;long=1&amp;title=Hardware : Serial port" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Serialport")));
                config.Items.Add(new AssetMenuItem("bios.png", "Bios",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Bios&amp;subdet=Bios&amp;long=1&amp;title=Hardware : Bios" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Bios")));
                config.Items.Add(new AssetMenuItem("memory.png", "Memory",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Memory&amp;subdet=Memory&amp;long=1&amp;title=Hardware : Memory" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Memory")));
                config.Items.Add(new AssetMenuItem("chassis.png", "System chassis",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=SYSTEMENCLOSURE&amp;subdet=Chassis&amp;long=1&amp;title=Hardware : System chassis" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Chassis")));
                config.Items.Add(new AssetMenuItem("onboard.png", "Onboard",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=ONBOARDDEVICE&amp;subdet=Onboard&amp;long=1&amp;title=Hardware : Onboard" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Onboard")));
                config.Items.Add(new AssetMenuItem("sound.png", "Sound",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Sound&amp;subdet=Sound&amp;long=1&amp;title=Hardware : Sound" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Sound")));
                config.Items.Add(new AssetMenuItem("usb.png", "Usb",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=USBCONTROLLER&amp;subdet=Usb&amp;long=1&amp;title=Hardware : USB" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Usb")));
                config.Items.Add(new AssetMenuItem("infrared.png", "Infrared",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Infrared&amp;subdet=Infrared&amp;long=1&amp;title=Hardware : Infrared" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Infrared")));
                config.Items.Add(new AssetMenuItem("battery.png", "Battery",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Battery&amp;subdet=Battery&amp;long=1&amp;title=Hardware : Battery" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Battery")));
                config.Items.Add(new AssetMenuItem("parallelport.png", "Parallel port",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Parallelport&amp;subdet=Parallelport&amp;long=1&amp;title=Hardware : Parallel port" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Parallelport")));
                config.Items.Add(new AssetMenuItem("bus.png", "Bus",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Bus&amp;subdet=Bus&amp;title=Hardware : Bus" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Bus")));
                config.Items.Add(new AssetMenuItem("memoryarray.png", "Memory Array",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=MemoryArray&amp;subdet=MemoryArray&amp;long=1&amp;title=Hardware : MemoryArray" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("MemoryArray")));

                config.Items.Add(new AssetMenuItem("tpm.png", "Trusted platform modules",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=TPM&amp;subdet=tpm&amp;Title=Windows : Trusted platform modules" + lhOsCommon + xenSubcommon, General.getSubclass("tpm")));
                config.Items.Add(new AssetMenuItem("portconnector.png", "Ports",
                                                   leftHandCommon + "&amp;maindet=hardware&amp;cfgname=Portconnector&amp;subdet=Portconnector&amp;title=Hardware : Port connector" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Portconnector")));

                // USB Devices depends on the same IsVistaOrLater flag.
                if(IsVistaOrLater) {
                    config.Items.Add(new AssetMenuItem("usb.png", "USB Devices",
                                                       leftHandCommon + "&amp;maindet=hardware&amp;cfgname=USBDevices&amp;subdet=USBDevices&amp;Title=Hardware : USB Devices" + lhOsCommon + xenSubcommon,
                                                       General.getSubclass("USBDevices")));
                }

                mainmenu.Items.Add(config);

                config = new AssetMenuItem("devices.png", "Devices",
                                           leftHandCommon + "&amp;maindet=devices&amp;cfgname=Pointing&amp;subdet=Pointing&amp;long=1&amp;Title=Devices : Mouse" + lhOsCommon + xenSubcommon,
                                           General.getSubclass("devices"));
                config.Items.Add(new AssetMenuItem("pointing.png", "Mouse",
                                                   leftHandCommon + "&amp;maindet=devices&amp;cfgname=pointing&amp;subdet=Pointing&amp;long=1&amp;title=Hardware : Pointing device" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Pointing")));
                config.Items.Add(new AssetMenuItem("keyboard.png", "Keyboard",
                                                   leftHandCommon + "&amp;maindet=devices&amp;cfgname=Keyboard&amp;subdet=Keyboard&amp;long=1&amp;title=Hardware : Keyboard" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Keyboard")));
                config.Items.Add(new AssetMenuItem("printers.png", "Printer",
                                                   leftHandCommon + "&amp;maindet=devices&amp;cfgname=Printers&amp;subdet=Printers&amp;title=Hardware : Printer" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Printers")));
                config.Items.Add(new AssetMenuItem("tape.png", "Tape",
                                                   leftHandCommon + "&amp;maindet=devices&amp;cfgname=Tape&amp;subdet=Tape&amp;long=1&amp;title=Hardware : Tape" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Tape")));
                config.Items.Add(new AssetMenuItem("modem.png", "Modem",
                                                   leftHandCommon + "&amp;maindet=devices&amp;cfgname=potsmodem&amp;subdet=Modem&amp;long=1&amp;title=Hardware : Modem" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Modem")));
                mainmenu.Items.Add(config);

                config = new AssetMenuItem("extra.png", "Scanned info",
                                           leftHandCommon + "&amp;maindet=scanned&amp;cfgname=Files&amp;subdet=File&amp;long=1&amp;Title=Extra : Scanned files" + lhOsCommon + xenSubcommon,
                                           General.getSubclass("scanned"));
                config.Items.Add(new AssetMenuItem("file.png", "File info",
                                                   leftHandCommon + "&amp;maindet=scanned&amp;cfgname=Files&amp;subdet=File&amp;long=1&amp;Title=Extra : Scanned files" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("File")));
                config.Items.Add(new AssetMenuItem("registry.png", "Registry keys",
                                                   leftHandCommon + "&amp;maindet=scanned&amp;cfgname=Registry&amp;subdet=Registry&amp;long=1&amp;Title=Extra : Scanned registry keys" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Registry")));
                mainmenu.Items.Add(config);

                config = new AssetMenuItem("display.png", "Display",
                                           leftHandCommon + "&amp;maindet=display&amp;cfgname=DESKTOPMON&amp;subdet=Desktopmonitor&amp;long=1&amp;title=Monitor" + lhOsCommon + xenSubcommon,
                                           General.getSubclass("display"));
                config.Items.Add(new AssetMenuItem("desktopmonitor.png", "Monitor",
                                                   leftHandCommon + "&amp;maindet=display&amp;cfgname=DESKTOPMON&amp;subdet=Desktopmonitor&amp;long=1&amp;Title=Configuration : Desktop monitor" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Desktopmonitor")));
                config.Items.Add(new AssetMenuItem("display.png", "Display",
                                                   leftHandCommon + "&amp;maindet=display&amp;cfgname=DISPLAYCONF&amp;subdet=Display&amp;long=1&amp;Title=Configuration : Display" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Display")));
                config.Items.Add(new AssetMenuItem("video.png", "Video card",
                                                   leftHandCommon + "&amp;maindet=display&amp;cfgname=VIDEOCONTROLLER&amp;subdet=Video&amp;long=1&amp;title=Hardware : Video" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Video")));
                config.Items.Add(new AssetMenuItem("displaycontroller.png", "Display controller",
                                                   leftHandCommon + "&amp;maindet=display&amp;cfgname=DISPLAYCONTRCONF&amp;subdet=Displaycontroller&amp;long=1&amp;Title=Configuration : Display controller" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Displaycontroller")));
                config.Items.Add(new AssetMenuItem("desktop.png", "Desktop",
                                                   leftHandCommon + "&amp;maindet=display&amp;cfgname=Desktop&amp;subdet=Desktop&amp;long=1&amp;Title=Configuration : Desktop" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Desktop")));

                mainmenu.Items.Add(config);

                config = new AssetMenuItem("networkclient.png", "Network",
                                           leftHandCommon + "&amp;maindet=network&amp;cfgname=Network&amp;subdet=Network&amp;Title=Network" + lhOsCommon + xenSubcommon,
                                           General.getSubclass("network"));
                config.Items.Add(new AssetMenuItem("network.png", "Network",
                                                   leftHandCommon + "&amp;maindet=network&amp;cfgname=Network&amp;subdet=Network&amp;title=Hardware : Network" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Network")));
                config.Items.Add(new AssetMenuItem("networkclient.png", "Network client",
                                                   leftHandCommon +
                                                   "&amp;maindet=network&amp;cfgname=networkclient&amp;subdet=networkclient&amp;Title=Windows : Network client" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("networkclient")));
                mainmenu.Items.Add(config);

                config = new AssetMenuItem("diskpartition.png", "Disk",
                                           leftHandCommon +
                                           "&amp;maindet=disk&amp;cfgname=HARDDISK&amp;subdet=Drives&amp;Title=Configuration : Harddisk" + lhOsCommon + xenSubcommon,
                                           General.getSubclass("Drives"));
                config.Items.Add(new AssetMenuItem("drives.png", "Harddisk",
                                                   leftHandCommon + "&amp;maindet=disk&amp;cfgname=harddisk&amp;subdet=Drives&amp;Title=Windows : Harddisk" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Drives")));
                config.Items.Add(new AssetMenuItem("diskpartition.png", "Partitions",
                                                   leftHandCommon +
                                                   "&amp;maindet=disk&amp;cfgname=Diskpartition&amp;subdet=Diskpartition&amp;long=1&amp;Title=Configuration : Disk partition" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Diskpartition")));
                config.Items.Add(new AssetMenuItem("volume.png", "Volumes",
                                                   leftHandCommon + "&amp;maindet=disk&amp;cfgname=Volume&amp;subdet=Volume&amp;Title=Configuration : Volumes" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("volume")));
                config.Items.Add(new AssetMenuItem("ide.png", "IDE",
                                                   leftHandCommon + "&amp;maindet=disk&amp;cfgname=IDECONTROLLER&amp;subdet=IDE&amp;long=1&amp;title=Hardware : IDE" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("IDE")));
                config.Items.Add(new AssetMenuItem("drives.png", "Diskdrive",
                                                   leftHandCommon + "&amp;maindet=disk&amp;cfgname=Floppy&amp;subdet=Floppy&amp;long=1&amp;title=Hardware : Diskdrive" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Floppy")));
                config.Items.Add(new AssetMenuItem("cdrom.png", "CDrom",
                                                   leftHandCommon + "&amp;maindet=disk&amp;cfgname=Cdrom&amp;subdet=Cdrom&amp;long=1&amp;title=Hardware : CDrom" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("Cdrom")));
                mainmenu.Items.Add(config);

                // User info is marked selected from the maindet request value rather than through
                // General.getSubclass.
                config = new AssetMenuItem("users.png", "User info",
                                           leftHandCommon + "&amp;maindet=userinfo&amp;subdet=logoninfo&amp;Title=User info : Last logon" + lhOsCommon + xenSubcommon,
                                           (HttpContext.Current.Request["maindet"] != null && HttpContext.Current.Request["maindet"] == "userinfo") ? "seltext" : "");
                config.Items.Add(new AssetMenuItem("logoninfo.png", "Last logon",
                                                   leftHandCommon + "&amp;maindet=userinfo&amp;subdet=logoninfo&amp;Title=User info : Last logon" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("logoninfo")));
                config.Items.Add(new AssetMenuItem("user.png", "Users",
                                                   leftHandCommon + "&amp;maindet=userinfo&amp;cfgname=users&amp;subdet=users&amp;Title=User info : Defined users" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("users")));
                config.Items.Add(new AssetMenuItem("groups.png", "Groups",
                                                   leftHandCommon + "&amp;maindet=userinfo&amp;cfgname=groups&amp;subdet=groups&amp;Title=User info : Defined groups" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("groups")));
                config.Items.Add(new AssetMenuItem("users.png", "Users in Groups",
                                                   leftHandCommon +
                                                   "&amp;maindet=userinfo&amp;cfgname=usersingroup&amp;subdet=useringroups&amp;Title=User info : Users in windows groups" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("useringroups")));
                mainmenu.Items.Add(config);

                config = new AssetMenuItem("ie.png", "Internet Explorer",
                                           leftHandCommon + "&amp;maindet=ie&amp;cfgname=IEACTIVEX&amp;subdet=activex&amp;Title=Internet explorer : Active-X" + lhOsCommon + xenSubcommon,
                                           General.getSubclass("ie"));
                config.Items.Add(new AssetMenuItem("activex.png", "ActiveX",
                                                   leftHandCommon + "&amp;maindet=ie&amp;cfgname=IEActiveX&amp;subdet=activex&amp;Title=Internet explorer : Active-X" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("activex")));
                config.Items.Add(new AssetMenuItem("activex.png", "Browser Bars",
                                                   leftHandCommon + "&amp;maindet=ie&amp;cfgname=IEBARS&amp;subdet=bars&amp;Title=Internet explorer : Browser Bars" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("bars")));
                config.Items.Add(new AssetMenuItem("activex.png", "Browser Helper Objects",
                                                   leftHandCommon + "&amp;maindet=ie&amp;cfgname=IEbho&amp;subdet=bho&amp;Title=Internet explorer : Browser helper objects" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("bho")));
                config.Items.Add(new AssetMenuItem("activex.png", "Browser Extensions",
                                                   leftHandCommon + "&amp;maindet=ie&amp;cfgname=IEEXT&amp;subdet=ieextensions&amp;Title=Internet explorer : Browser Extensions" + lhOsCommon + xenSubcommon,
                                                   General.getSubclass("ieextensions")));
                mainmenu.Items.Add(config);

                // Config enters the list here, before its Azure and AWS children are added further
                // down. Those children still appear because the list holds the same object.
                menulist.Add(mainmenu);
                addmenu = false;

                var softcompCommon = General.PathPrefix() + "softcomp.aspx?AssetID=" + dr["AssetID"];

                tmp = new AssetMenuItem("software.png", "Software", softcompCommon + "&amp;maindet=software&amp;Title=Software : Software",
                                        currentpage == "asp.softcomp_aspx" ? "seltext" : "");

                tmp.Items.Add(new AssetMenuItem("software.png", "Software",
                                                softcompCommon + "&amp;maindet=software&amp;cfgname=Software&amp;subdet=Pointing&amp;long=1&amp;Title=Software : Software",
                                                General.getSubclass("software")));

                // Features appears only when IsVistaOrLater is set.
                if(IsVistaOrLater) {
                    tmp.Items.Add(new AssetMenuItem("features.png", "Features",
                                                    softcompCommon + "&amp;maindet=features&amp;cfgname=Features&amp;subdet=Pointing&amp;long=1&amp;Title=Features : Features",
                                                    General.getSubclass("features")));
                }
                // License Keys appears only for users with the ViewLicenseKeys permission.
                if(User.Current().IsInRole(Permission.ViewLicenseKeys)) {
                    tmp.Items.Add(new AssetMenuItem("key.png", "License Keys",
                                                    softcompCommon + "&amp;maindet=licenses&amp;cfgname=Licenses&amp;subdet=Pointing&amp;long=1&amp;Title=Licenses : Licenses",
                                                    General.getSubclass("licenses")));
                }

                tmp.Items.Add(new AssetMenuItem("bug16.png", "Antivirus",
                                                softcompCommon + "&amp;maindet=antivirus&amp;cfgname=Antivirus&amp;subdet=Pointing&amp;long=1&amp;Title=Antivirus : Antivirus",
                                                General.getSubclass("antivirus")));
                tmp.Items.Add(new AssetMenuItem("sqlserver16.png", "SQL Server Information",
                                                softcompCommon + "&amp;maindet=sqlserverinfo&amp;cfgname=Sqlserverinfo&amp;subdet=Pointing&amp;long=1&amp;Title=SQL Server Info : SQL Server Info",
                                                General.getSubclass("sqlserverinfo")));
                menulist.Add(tmp);

                // Exchange appears only when exchangeServerData is non-null; its children differ
                // only by subdet.
                if(exchangeServerData != null) {
                    var exchangeCommon = General.PathPrefix() + "AssetExchange.aspx?AssetID=" + dr["AssetID"];

                    tmp = new AssetMenuItem("exchange16.png", "Exchange",
                                            exchangeCommon + "&amp;maindet=exchange&amp;subdet=server",
                                            General.getSubclass("exchange"));

                    tmp.Items.Add(new AssetMenuItem("exchange16.png", "Server", exchangeCommon + "&amp;maindet=exchange&amp;subdet=server",
                                                    General.getSubclass("server")));
                    tmp.Items.Add(new AssetMenuItem("group.png", "Groups", exchangeCommon + "&amp;maindet=exchange&amp;subdet=groups",
                                                    General.getSubclass("groups")));
                    tmp.Items.Add(new AssetMenuItem("license.png", "CALs", exchangeCommon + "&amp;maindet=exchange&amp;subdet=cals",
                                                    General.getSubclass("cals")));
                    tmp.Items.Add(new AssetMenuItem("user.png", "Users", exchangeCommon + "&amp;maindet=exchange&amp;subdet=users",
                                                    General.getSubclass("users")));
                    tmp.Items.Add(new AssetMenuItem("mail.png", "Mailboxes", exchangeCommon + "&amp;maindet=exchange&amp;subdet=mailboxes",
                                                    General.getSubclass("mailboxes")));
                    tmp.Items.Add(new AssetMenuItem("arrow_refresh.png", "Active Sync Devices",
                                                    exchangeCommon + "&amp;maindet=exchange&amp;subdet=activesyncdevices",
                                                    General.getSubclass("activesyncdevices")));

                    menulist.Add(tmp);
                }

                // Performance pages sit under Asset/Performance with one page per metric; the
                // parent links to the CPU page.
                string perfCommon = General.PathPrefix() + "Asset/Performance/";
                tmp = new AssetMenuItem("performance.png", "Performance", perfCommon + "cpu.aspx?AssetID=" + dr["AssetID"] + "&amp;maindet=performance&amp;subdet=cpu&amp;long=1&amp;Title=Performance : CPU", General.getSubclass("performance"));

                tmp.Items.Add(new AssetMenuItem("processor.png", "CPU", perfCommon + "cpu.aspx?AssetID=" + dr["AssetID"] + "&amp;maindet=performance&amp;subdet=cpu&amp;long=1&amp;Title=Performance : CPU", General.getSubclass("cpu")));
                tmp.Items.Add(new AssetMenuItem("memory.png", "Memory", perfCommon + "memory.aspx?AssetID=" + dr["AssetID"] + "&amp;maindet=performance&amp;subdet=Memory&amp;long=1&amp;Title=Performance : Memory", General.getSubclass("memory")));
                tmp.Items.Add(new AssetMenuItem("drives.png", "Disks", perfCommon + "disks.aspx?AssetID=" + dr["AssetID"] + "&amp;maindet=performance&amp;subdet=Disks&amp;long=1&amp;Title=Performance : Disks", General.getSubclass("disks")));
                tmp.Items.Add(new AssetMenuItem("networkclient.png", "Network", perfCommon + "network.aspx?AssetID=" + dr["AssetID"] + "&amp;maindet=performance&amp;subdet=Network&amp;long=1&amp;Title=Performance : Network", General.getSubclass("network")));


                menulist.Add(tmp);

                // Uptime appears only with the AccessUptimeInformation permission. Its children
                // are marked selected when maindet is week or month.
                if(User.Current().IsInRole(Permission.AccessUptimeInformation)) {
                    string uptimeCommon = General.PathPrefix() + "uptime.aspx?AssetID=" + dr["AssetID"];

                    tmp = new AssetMenuItem("book_open.png", "Uptime", uptimeCommon + "&amp;maindet=week&amp;Title=Uptime : Week",
                                            currentpage == "asp.uptime_aspx" ? "seltext" : "");
                    tmp.Items.Add(new AssetMenuItem("book_open.png", "Week Calendar", uptimeCommon + "&amp;maindet=week&amp;Title=Uptime : Week",
                                                    HttpContext.Current.Request["maindet"] == "week" ? "seltext" : ""));
                    tmp.Items.Add(new AssetMenuItem("book.png", "Month Calendar", uptimeCommon + "&amp;maindet=month&amp;Title=Uptime : Month",
                                                    HttpContext.Current.Request["maindet"] == "month" ? "seltext" : ""));

                    menulist.Add(tmp);
                }

                // The Azure submenu reuses the Windows flags, passed to CreateAzureMenu as one
                // string.
                if(dr["azureVmID"] != DBNull.Value) {
                    azureCommon = lhOsCommon + xenSubcommon;
                    tmpAzureMenu = CreateAzureMenu(dr["AssetID"].ToString(), azureCommon);
                    mainmenu.Items.Add(tmpAzureMenu);
                }

                // As in the Linux tree, AWS presence is checked by asset id with a new controller,
                // and a found instance adds the AWS submenu under Config.
                AwsController awsController = new AwsController(new AwsRepository());
                if (awsController.GetAwsInstanceByAwsAssetId(Convert.ToInt32(dr["AssetID"])) != null)
                {
                    tmpAWSMenu = CreateAwsMenu(General.PathPrefix() + "hardwareawsinstance.aspx?AssetID=" + dr["AssetID"]);
                    mainmenu.Items.Add(tmpAWSMenu);
                }

            }

            // For Citrix guests, items go into the current mainmenu. If it is still the untitled
            // placeholder, a Config item on the Citrix guest page replaces it, and the final step
            // appends that item.
            if(!string.IsNullOrEmpty(dr["currentGuestId"].ToString())) {
                List<CitrixGuestExtraInfoType> citrixGuestInfoTypes = CitrixGuestController.GetExtraInfoTypes();

                xenSubcommon = General.PathPrefix() + "configcitrixguest.aspx?AssetID=" + dr["AssetID"];
                if(String.IsNullOrEmpty(mainmenu.Title)) {
                    mainmenu = new AssetMenuItem("config.png", "Config", xenSubcommon + "&amp;maindet=Citrixguest&amp;subdet=Citrixguest&amp;long=1", currentpage == "asp.configcitrixguest_aspx" ? "seltext" : "");
                }
                mainmenu.Items.Add(new AssetMenuItem("XENServer_Guest16.png", "Citrix Guest", xenSubcommon + "&amp;maindet=Citrixguest&amp;subdet=Citrixguest&amp;long=1", General.getSubclass("Citrixguest")));

                // Needs at least one guest info type, because the parent links to the first. Each
                // child uses ExtraInfo_ plus its InfoTypeId both in subdet and in the class
                // lookup.
                AssetMenuItem extraInfoCitrix = new AssetMenuItem("ExtraInfo.png", "Extra Info", xenSubcommon + "&amp;maindet=extrainfo&amp;cfgname=" + citrixGuestInfoTypes[0].Name + "&amp;subdet=ExtraInfo_" + citrixGuestInfoTypes[0].InfoTypeId, General.getSubclass("ExtraInfo_" + citrixGuestInfoTypes[0].InfoTypeId));
                foreach(var citrixExtraInfo in citrixGuestInfoTypes) {
                    extraInfoCitrix.Items.Add(new AssetMenuItem(citrixExtraInfo.ExtraInfoTypeIcon16, citrixExtraInfo.Name, xenSubcommon + "&amp;maindet=extrainfo&amp;cfgname=" + citrixExtraInfo.Name + "&amp;subdet=ExtraInfo_" + citrixExtraInfo.InfoTypeId, General.getSubclass("ExtraInfo_" + citrixExtraInfo.InfoTypeId)));
                }
                mainmenu.Items.Add(extraInfoCitrix);
            }

            // For VMware guests, the link carries win, vm, lin and xen flags, and vm is 1 because
            // this block requires the guest id. The lin test repeats the hardwarelinux condition
            // but skips the checks for types 74, 69 and 18 and for the Intune link. A Windows
            // guest gives win=1, vm=1, lin=0, xen=0.
            if(!string.IsNullOrEmpty(dr["currentVmwareGuestID"].ToString())) {
                xenSubcommon = General.PathPrefix() + "configvmwareguest.aspx?AssetID=" + dr["AssetID"] + "&amp;maindet=Vmwareguest&amp;subdet=Vmwareguest";
                lhOsCommon = "&amp;win=" + (IsWindows ? "1" : "0");
                lhCommon = "&amp;vm=" + (!String.IsNullOrEmpty(dr["currentVmwareGuestID"].ToString()) ? "1" : "0");
                azureCommon = "&amp;lin=" + (!IsWindows && (int)dr["assettype"] != 13 && (int)dr["assettype"] != 72 && (haveMemory || (int)dr["assettype"] == 52) ? "1" : "0");
                xenserverCommon = "&amp;xen=" + ((int)dr["assettype"] == 52 ? "1" : "0");

                // This fallback Config item takes its class from General.getSubclass rather than
                // from a page-name comparison.
                if(String.IsNullOrEmpty(mainmenu.Title)) {
                    mainmenu = new AssetMenuItem("config.png", "Config", xenSubcommon + "&amp;long=0" + xenserverCommon + lhCommon + lhOsCommon + azureCommon, General.getSubclass("Vmwareguest"));
                }
                mainmenu.Items.Add(new AssetMenuItem("vmwareguest16.png", "VMware Guest", xenSubcommon + "&amp;long=1" + xenserverCommon + lhCommon + lhOsCommon + azureCommon, General.getSubclass("Vmwareguest")));
            }

            // Appends mainmenu only when no branch has already done so and it has children, so an
            // untouched placeholder never shows.
            if(addmenu && mainmenu.Items.Count > 0) {
                menulist.Add(mainmenu);
            }

            return menulist;
        }

        /// <summary>
        /// Builds the Azure submenu for one asset: the parent and its first child link to the same
        /// Network page, followed by Disks and Extensions. additionalParameters is appended
        /// unchanged to each URL, so callers pass strings that begin with &amp;amp;.
        /// </summary>
        private static AssetMenuItem CreateAzureMenu(string assetId, string additionalParameters) {
            string azureCommon = General.PathPrefix() + "Asset/Azure/";
            AssetMenuItem tmpAzureMenu = new AssetMenuItem("azure.png", "Azure", azureCommon + "Network.aspx?AssetID=" + assetId + "&amp;maindet=azure&amp;cfgname=azure&amp;subdet=AzureNetwork&amp;icon=azure&Title=Azure Network" + additionalParameters, General.getSubclass("azure"));
            tmpAzureMenu.Items.Add(new AssetMenuItem("azureNetworkInterface.png", "Azure Network", azureCommon + "Network.aspx?AssetID=" + assetId + "&amp;maindet=azure&amp;cfgname=azure&amp;subdet=AzureNetwork&amp;icon=azure&Title=Azure Network" + additionalParameters, General.getSubclass("azurenetwork")));
            tmpAzureMenu.Items.Add(new AssetMenuItem("azureDisk.png", "Azure Disks", azureCommon + "Disks.aspx?AssetID=" + assetId + "&amp;maindet=azure&amp;cfgname=azure&amp;subdet=AzureDisks&amp;icon=azure&Title=Azure Disks" + additionalParameters, General.getSubclass("azuredisks")));
            tmpAzureMenu.Items.Add(new AssetMenuItem("azureExtension.png", "Azure Extensions", azureCommon + "Extensions.aspx?AssetID=" + assetId + "&amp;maindet=azure&amp;cfgname=azure&amp;subdet=AzureExtensions&amp;icon=azure&Title=Azure Extensions" + additionalParameters, General.getSubclass("azureextensions")));

            return tmpAzureMenu;
        }

        /// <summary>
        /// lhCommon must already end with the AssetID query value, such as the hardwareawsinstance
        /// page address with an id, because only further parameters are appended to it.
        /// </summary>
        private static AssetMenuItem CreateAwsMenu(string lhCommon) {
            // Items = { ... } is a collection initializer: it calls Add on the Items collection
            // the constructor created rather than assigning a new one, so AssetMenuItem must
            // create Items itself. The seven children differ only by subdet, the long flag and the
            // icon.
            return new AssetMenuItem("aws_instance16.png", "AWS Instance", lhCommon + "&amp;maindet=awsinstance&amp;cfgname=aws&amp;subdet=AWSInstance&amp;long=1", General.getSubclass("AwsInstance")) {
                Items = {
                        new AssetMenuItem("aws_ami16.png", "AMI", lhCommon + "&amp;maindet=awsinstance&amp;cfgname=aws&amp;subdet=AWSAMI&amp;long=1", General.getSubclass("AWSAMI")),
                        new AssetMenuItem("aws_tags16.png", "Tags", lhCommon + "&amp;maindet=awsinstance&amp;cfgname=aws&amp;subdet=AWSTags&amp;long=0", General.getSubclass("AWSTags")),
                        new AssetMenuItem("Host1_16.png", "Host", lhCommon + "&amp;maindet=awsinstance&amp;cfgname=aws&amp;subdet=AWSHost&amp;long=1", General.getSubclass("AWSHost")),
                        new AssetMenuItem("hardware.gif", "Network", lhCommon + "&amp;maindet=awsinstance&amp;cfgname=aws&amp;subdet=AWSNetwork&amp;long=0", General.getSubclass("AWSNetwork")),
                        new AssetMenuItem("awsinterfaces.gif", "Interfaces", lhCommon + "&amp;maindet=awsinstance&amp;cfgname=aws&amp;subdet=AWSInterfaces&amp;long=0", General.getSubclass("AWSInterfaces")),
                        new AssetMenuItem("awsvolumes.png", "Volumes", lhCommon + "&amp;maindet=awsinstance&amp;cfgname=aws&amp;subdet=AWSVolumes&amp;long=0", General.getSubclass("AWSVolumes")),
                        new AssetMenuItem("awsSecurities.png", "Security groups", lhCommon + "&amp;maindet=awsinstance&amp;cfgname=aws&amp;subdet=AWSSecurityGroups&amp;long=0", General.getSubclass("AWSSecurityGroups"))
                                  }
            };
        }
    }
}
