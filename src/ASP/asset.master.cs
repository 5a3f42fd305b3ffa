/*
 * Code-behind for a master page: on load it reads the licence from the application cache, then
 * passes every other public field to GARTATRO.WS.AssetMaster.Init in one call, and Init fills
 * them. The fields are public so that the master markup and its content pages can read them once
 * Page_Load has run. Most tables and lists start empty rather than null. The single model objects
 * (pool, host, instance and so on) start null and stay null unless Init assigns them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using GARTATRO.Models;
using GARTATRO.Models.AWS;
using GARTATRO.Models.Azure;
using GARTATRO.Models.Citrix;
using GARTATRO.Models.Exchange;
using GARTATRO.Models.Intune;
using GARTATRO.Models.Powershell;
using GARTATRO.Models.vCenter;

namespace ASP
{
    /// <summary>
    /// The asset pages' master (asset.master): AssetMaster.Init fills the asset's data, its relations,
    /// counts and menu, which the master and its pages show.
    /// </summary>
    public class asset_master : GARTATRO.AppMaster
    {
        /// <summary>
        /// Passed by ref, so Init can work with this placeholder and can also replace the reference
        /// the page holds.
        /// </summary>
        public ContentPlaceHolder assethead;
        /// <summary>The site's licence, whose feature rule the asset pages' sections follow.</summary>
        public GARTATRO.License license;
        /// <summary>
        /// Strings start as "" so that a page reading one that Init never assigned gets an empty
        /// string rather than null.
        /// </summary>
        public string actionpath = "";
        /// <summary>
        /// Each table starts as an empty DataTable. Because it is passed by ref, Init can fill it
        /// in place or hand back a different table. A table Init leaves alone reaches the pages
        /// with no rows rather than as null.
        /// </summary>
        public DataTable dsActiveDirectory = new DataTable();
        public DataTable dsAdvanced = new DataTable();
        public DataTable dsAsset = new DataTable();
        public DataTable dsAssetVendor = new DataTable();
        public DataTable dsBasic = new DataTable();
        /// <summary>
        /// Passed as out, so Init must assign it before a normal return, and this initial empty
        /// table is always replaced.
        /// </summary>
        public DataTable dsCustomNames = new DataTable();
        public DataTable dsDiskspace = new DataTable();
        public DataTable dsErrors = new DataTable();
        public DataTable dsToners = new DataTable();
        public DataTable dsWindowsNetwork = new DataTable();
        public DataTable dsOnlyIpAndMac = new DataTable();
        public DataTable dsSNMPInterfaces = new DataTable();
        public DataTable dsVmwareNetwork = new DataTable();
        public DataTable dsDoNotScan = new DataTable();
        /// <summary>
        /// Flags default to false. hasErrors and editing go to Init by ref, while newasset is an
        /// out argument and is therefore always set by Init.
        /// </summary>
        public bool hasErrors;
        public bool editing;
        public bool newasset;
        /// <summary>
        /// Like assetimage, this is an out argument, so it is null only if Init assigns null.
        /// </summary>
        public string currentpage;
        public DataTable dsSNMPInterfaces2 = new DataTable();
        public string assetimage;
        public DataTable dsLinuxNetwork = new DataTable();
        public DataTable dsAssetRelationsChildren = new DataTable();
        public DataTable dsAssetRelationsParents = new DataTable();
        public DataTable dsUserRelations = new DataTable();
        public DataTable location = new DataTable();
        public DataTable coordinates = new DataTable();
        public bool IsVistaOrLater;
        public string relationoffset = "";
        public DataTable combinedrelations = new DataTable();
        public DataTable dsMacintoshNetwork = new DataTable();
        /// <summary>
        /// Counters start at 0 and stay 0 for the pages if Init does not change them.
        /// </summary>
        public int docsCount;
        public int commentCount;
        public int deploymentCount;
        public DataTable dsDomainExclude = new DataTable();
        public DataTable dsTypeExclude = new DataTable();
        public int tickets;
        public int unclosedtickets;
        public bool createticket;
        public bool vproenabled;
        public string vprourl = "";
        public string vproversion = "";
        public DataTable dsIPExclude = new DataTable();
        public int licensedAssets;
        public string memoryname = "";
        public DataTable dsSound = new DataTable();
        public DataTable dsMotherboard = new DataTable();
        public DataTable dsGraphics = new DataTable();
        public DataTable dsOptical = new DataTable();
        /// <summary>
        /// Lists start empty, so pages can loop over them without a null check unless Init assigns
        /// null.
        /// </summary>
        public List<OIDKey> oidKeys = new List<OIDKey>();
        /// <summary>
        /// Has no initializer, like the other single objects below. Pages must therefore allow for
        /// null when Init does not set it.
        /// </summary>
        public CitrixPool dsPool;
        public List<CitrixHost> dsHost = new List<CitrixHost>();
        public List<CitrixGuest> dsGuest = new List<CitrixGuest>();
        public List<CitrixPhysicalInterface> dsCitrixPhysicalInterface = new List<CitrixPhysicalInterface>();
        public List<CitrixVirtualInterface> dsCitrixVirtualInterface = new List<CitrixVirtualInterface>();
        public List<CitrixNetwork> dsCitrixNetwork = new List<CitrixNetwork>();
        public CitrixStorage dsCitrixDefaultStorage;
        public CitrixStorage dsCitrixCrashDumpStorage;
        public CitrixStorage dsCitrixSuspendImageStorage;
        public List<CitrixStorage> dsCitrixStorage = new List<CitrixStorage>();
        public List<CitrixVirtualBlockDevice> dsCitrixVirtualBlockDevice = new List<CitrixVirtualBlockDevice>();
        public List<CitrixAppliance> citrixAppliances = new List<CitrixAppliance>();
        public List<VmwareGuestNetwork> dsGuestNetwork = new List<VmwareGuestNetwork>();
        public List<Snapshot> dsGuestSnapshot = new List<Snapshot>();
        public List<AssetMenuItem> menuItems = new List<AssetMenuItem>();
        public Esxi vmwareHost;
        public EsxiCluster vmwareHostCluster;
        public DataCenter vmwareDataCenter;
        public List<VirtualMachine> vmwareGuests = new List<VirtualMachine>();
        public List<Datastore> vmwareDatastores = new List<Datastore>();
        public VmwareProductInfo vmwareProductInfo;
        public List<DataCenter> vmwareDatacenters = new List<DataCenter>();
        public List<EsxiCluster> vmwareHostClusters = new List<EsxiCluster>();
        public List<DatastoreCluster> vmwareDatastoreClusters = new List<DatastoreCluster>();
        public List<Esxi> vmwareHosts = new List<Esxi>();
        public List<PowershellDefinition> powershellDefinitions = new List<PowershellDefinition>();
        public ResourceGroup resourceGroup;
        public AzureVirtualMachine azureVirtualMachine;
        public AwsInstance dsAwsInstance;
        public List<AwsNetworkInterface> dsAwsNetworkInterfaces = new List<AwsNetworkInterface>();
        public List<AwsVolume> dsAwsVolumes = new List<AwsVolume>();
        public List<AwsSecurityGroup> dsAwsSecurityGroups = new List<AwsSecurityGroup>();
        public AwsContainer dsAwsContainer;
        public IntuneDevice intuneDevice;
        public ExchangeServer exchangeServerData;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The cache entry is cast directly. A missing entry leaves license null, and an entry
            // of another type throws InvalidCastException here, before Init runs.
            license = (GARTATRO.License)GARTATRO.Controllers.CacheController.GetFromCache(GARTATRO.Enums.CacheItem.License);
            // The argument order must match Init's parameter list exactly. Fields passed by ref
            // carry their initial values in (empty tables and lists, "" strings, false, 0, null),
            // and afterwards each holds whatever Init left in that parameter. The four out
            // arguments (dsCustomNames, newasset, currentpage, assetimage) are always assigned. If
            // Init throws, each field keeps whatever Init had already written to it, since ref and
            // out arguments write straight to the field.
            GARTATRO.WS.AssetMaster.Init(sender, e, ref actionpath, ref dsActiveDirectory, ref dsAdvanced, ref dsAsset, ref dsAssetVendor, ref dsBasic, out dsCustomNames, ref dsDiskspace, ref dsErrors, ref dsToners, ref dsWindowsNetwork, ref dsOnlyIpAndMac, ref dsSNMPInterfaces, ref dsVmwareNetwork, ref dsDoNotScan, ref hasErrors, ref editing, out newasset, out currentpage, ref assethead, ref dsSNMPInterfaces2, out assetimage, ref dsLinuxNetwork, ref dsAssetRelationsChildren, ref dsAssetRelationsParents, ref dsUserRelations, ref location, ref coordinates, ref IsVistaOrLater, ref relationoffset, ref combinedrelations, ref dsMacintoshNetwork, ref docsCount, ref commentCount, ref deploymentCount, ref dsDomainExclude, ref dsTypeExclude, ref tickets, ref unclosedtickets, ref createticket, ref vproenabled, ref vprourl, ref vproversion, ref dsIPExclude, ref licensedAssets, ref memoryname, ref dsSound, ref dsMotherboard, ref dsGraphics, ref dsOptical, ref oidKeys, ref dsPool, ref dsHost, ref dsGuest, ref dsCitrixPhysicalInterface, ref dsCitrixVirtualInterface, ref dsCitrixNetwork, ref dsCitrixDefaultStorage, ref dsCitrixCrashDumpStorage, ref dsCitrixSuspendImageStorage, ref dsCitrixStorage, ref dsCitrixVirtualBlockDevice, ref citrixAppliances, ref dsGuestNetwork, ref dsGuestSnapshot, ref menuItems, ref vmwareHost, ref vmwareHostCluster, ref vmwareDataCenter, ref vmwareGuests, ref vmwareDatastores, ref vmwareProductInfo, ref vmwareDatacenters, ref vmwareHostClusters, ref vmwareDatastoreClusters, ref vmwareHosts, ref powershellDefinitions, ref resourceGroup, ref azureVirtualMachine, ref dsAwsInstance, ref dsAwsNetworkInterfaces, ref dsAwsVolumes, ref dsAwsSecurityGroups, ref dsAwsContainer, ref intuneDevice, ref exchangeServerData);
        }
    }
}
