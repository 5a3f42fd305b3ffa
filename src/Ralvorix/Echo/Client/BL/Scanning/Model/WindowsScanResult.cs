/*
 * Aggregates everything a scan of one Windows computer produced. It holds identity and network
 * details, uptime, a version string and errors. It also keeps a typed list for each kind of
 * finding, from installed software and files to SQL Server, cluster and Hyper-V data. It
 * implements IComputerScanResult and holds no logic beyond storage. Every collection starts empty
 * at construction, so any of them can be enumerated before anything is added, but each public
 * setter can swap in another list, including null. IeBars is the one list that outside code can
 * read but can replace only through SetIeBars, from within the same assembly.
 */
using System.Collections.Generic;
using Ralvorix.Echo.Client.IBL;
using Ralvorix.Service.Domain;
using Ralvorix.Service.Domain.HyperV;
using Ralvorix.Service.Domain.SQL_Server;
using Ralvorix.Service.Domain.WindowsCluster;
using Ralvorix.Service.Utilities.BaseClasses;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
	public class WindowsScanResult : IComputerScanResult
	{
		/// <summary>
		/// The type of result this object reports; it keeps the enum's zero value until set.
		/// </summary>
		private ScanResultType _ScanResultType;

		private string _DalteLorVersion;

		/// <summary>
		/// A linked list rather than a List, so entries keep insertion order and can be added
		/// cheaply at either end.
		/// </summary>
		private LinkedList<string> _MacAddresses = new LinkedList<string>();

		private List<AssetError> _AssetErrors = new List<AssetError>();

		/// <summary>
		/// Stored as a long with no unit attached here; it is zero until assigned.
		/// </summary>
		private long _Uptime;

		/// <summary>
		/// IpAddress and AssetName are plain strings and stay null until assigned.
		/// </summary>
		private string _IpAddress;

		private string _AssetName;

		private List<SoftwareInfo> _SoftwareList = new List<SoftwareInfo>();

		private List<ScanFileInfo> _ScanFileInfo = new List<ScanFileInfo>();

		private List<RegistryInfo> _RegistryInfo = new List<RegistryInfo>();

		private List<SerialInfo> _SerialNumbers = new List<SerialInfo>();

		private List<Monitor> _Monitors = new List<Monitor>();

		private List<MappedDrive> _MappedDrives = new List<MappedDrive>();

		private List<ActiveXInfo> _ActiveX = new List<ActiveXInfo>();

		private List<InternetExplorerExtensionInfo> _IeExtensions = new List<InternetExplorerExtensionInfo>();

		private List<InternetExplorerBarInfo> _IeBars = new List<InternetExplorerBarInfo>();

		private List<InternetExplorerBrowserObjectInfo> _IeBrowserObjectHelpers = new List<InternetExplorerBrowserObjectInfo>();

		/// <summary>
		/// WMI results grouped by Section, each with a list of ScanCollection entries. A key
		/// missing from the dictionary means nothing was stored for that section, and calling Add
		/// twice with the same Section throws.
		/// </summary>
		private Dictionary<Section, List<ScanCollection>> _WmiData = new Dictionary<Section, List<ScanCollection>>();

		private List<UserInGroupInfo> _UsersInGroup = new List<UserInGroupInfo>();

		private List<UsbDevice> _UsbDevices = new List<UsbDevice>();

		private List<SqlServer> _SqlServers = new List<SqlServer>();

		private List<WindowsCluster> _WindowsClusters = new List<WindowsCluster>();

		private List<WindowsClusterLog> _WindowsClusterLogs = new List<WindowsClusterLog>();

		private List<HyperVLog> _HyperVLogs = new List<HyperVLog>();

		private List<SharePermissionInfo> _SharePermissions = new List<SharePermissionInfo>();

		private IComputerScan _BasicScan;

		public ScanResultType ScanResultType
		{
			get
			{
				return _ScanResultType;
			}
			set
			{
				_ScanResultType = value;
			}
		}

		public string DalteLorVersion
		{
			get
			{
				return _DalteLorVersion;
			}
			set
			{
				_DalteLorVersion = value;
			}
		}

		public LinkedList<string> MacAddresses
		{
			get
			{
				return _MacAddresses;
			}
			set
			{
				_MacAddresses = value;
			}
		}

		public List<AssetError> AssetErrors
		{
			get
			{
				return _AssetErrors;
			}
			set
			{
				_AssetErrors = value;
			}
		}

		public long Uptime
		{
			get
			{
				return _Uptime;
			}
			set
			{
				_Uptime = value;
			}
		}

		public string IpAddress
		{
			get
			{
				return _IpAddress;
			}
			set
			{
				_IpAddress = value;
			}
		}

		public string AssetName
		{
			get
			{
				return _AssetName;
			}
			set
			{
				_AssetName = value;
			}
		}

		public List<SoftwareInfo> SoftwareList
		{
			get
			{
				return _SoftwareList;
			}
			set
			{
				_SoftwareList = value;
			}
		}

		public List<ScanFileInfo> ScanFileInfo
		{
			get
			{
				return _ScanFileInfo;
			}
			set
			{
				_ScanFileInfo = value;
			}
		}

		public List<RegistryInfo> RegistryInfo
		{
			get
			{
				return _RegistryInfo;
			}
			set
			{
				_RegistryInfo = value;
			}
		}

		public List<SerialInfo> SerialNumbers
		{
			get
			{
				return _SerialNumbers;
			}
			set
			{
				_SerialNumbers = value;
			}
		}

		public List<Monitor> Monitors
		{
			get
			{
				return _Monitors;
			}
			set
			{
				_Monitors = value;
			}
		}

		public List<MappedDrive> MappedDrives
		{
			get
			{
				return _MappedDrives;
			}
			set
			{
				_MappedDrives = value;
			}
		}

		public List<ActiveXInfo> ActiveX
		{
			get
			{
				return _ActiveX;
			}
			set
			{
				_ActiveX = value;
			}
		}

		public List<InternetExplorerExtensionInfo> IeExtensions
		{
			get
			{
				return _IeExtensions;
			}
			set
			{
				_IeExtensions = value;
			}
		}

		/// <summary>
		/// Read-only from outside. The getter returns the live list, so callers can still add
		/// items, but replacing the list needs SetIeBars.
		/// </summary>
		public List<InternetExplorerBarInfo> IeBars => _IeBars;

		/// <summary>
		/// Internal, so only code in this assembly can swap the list; there is no null check, so
		/// passing null leaves IeBars null.
		/// </summary>
		internal void SetIeBars(List<InternetExplorerBarInfo> ieBars)
		{
			_IeBars = ieBars;
		}

		public List<InternetExplorerBrowserObjectInfo> IeBrowserObjectHelpers
		{
			get
			{
				return _IeBrowserObjectHelpers;
			}
			set
			{
				_IeBrowserObjectHelpers = value;
			}
		}

		public Dictionary<Section, List<ScanCollection>> WmiData
		{
			get
			{
				return _WmiData;
			}
			set
			{
				_WmiData = value;
			}
		}

		public List<UserInGroupInfo> UsersInGroup
		{
			get
			{
				return _UsersInGroup;
			}
			set
			{
				_UsersInGroup = value;
			}
		}

		public List<UsbDevice> UsbDevices
		{
			get
			{
				return _UsbDevices;
			}
			set
			{
				_UsbDevices = value;
			}
		}

		public List<SqlServer> SqlServers
		{
			get
			{
				return _SqlServers;
			}
			set
			{
				_SqlServers = value;
			}
		}

		public List<WindowsCluster> WindowsClusters
		{
			get
			{
				return _WindowsClusters;
			}
			set
			{
				_WindowsClusters = value;
			}
		}

		public List<WindowsClusterLog> WindowsClusterLogs
		{
			get
			{
				return _WindowsClusterLogs;
			}
			set
			{
				_WindowsClusterLogs = value;
			}
		}

		public List<HyperVLog> HyperVLogs
		{
			get
			{
				return _HyperVLogs;
			}
			set
			{
				_HyperVLogs = value;
			}
		}

		public List<SharePermissionInfo> SharePermissions
		{
			get
			{
				return _SharePermissions;
			}
			set
			{
				_SharePermissions = value;
			}
		}

		/// <summary>
		/// Holds an IComputerScan reference; nothing here creates it, so it stays null until
		/// assigned.
		/// </summary>
		public IComputerScan BasicScan
		{
			get
			{
				return _BasicScan;
			}
			set
			{
				_BasicScan = value;
			}
		}
	}
}
