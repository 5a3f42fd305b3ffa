/*
 * Carries the outcome of scanning one computer, as exposed through IComputerScanResult. It holds
 * the result type, a DalteLorVersion string, MAC addresses, per-asset errors, uptime, IP address
 * and asset name. The collections start empty, so a scanner can add MAC addresses or AssetError
 * entries to a fresh instance without creating the lists first.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralvorix.Service.Utilities.BaseClasses;

public class ComputerScanResult : IComputerScanResult
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ScanResultType _ScanResultType;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _DalteLorVersion;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LinkedList<string> _MacAddresses = new LinkedList<string>();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private List<AssetError> _AssetErrors = new List<AssetError>();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private long _Uptime;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _IpAddress;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _AssetName;

	public ScanResultType ScanResultType
	{
		get
		{
			return this._ScanResultType;
		}
		set
		{
			this._ScanResultType = value;
		}
	}

	/// <summary>
	/// Alias of ScanResultType, so both names read and write the same field; setting ScanType = X
	/// and then reading ScanResultType returns X.
	/// </summary>
	public ScanResultType ScanType
	{
		get
		{
			return this.ScanResultType;
		}
		set
		{
			this.ScanResultType = value;
		}
	}

	public string DalteLorVersion
	{
		get
		{
			return this._DalteLorVersion;
		}
		set
		{
			this._DalteLorVersion = value;
		}
	}

	/// <summary>
	/// The setter replaces the whole list, so anyone holding the old reference keeps the old
	/// contents.
	/// </summary>
	public LinkedList<string> MacAddresses
	{
		get
		{
			return this._MacAddresses;
		}
		set
		{
			this._MacAddresses = value;
		}
	}

	/// <summary>
	/// Errors collected during the scan; like MacAddresses, this starts empty, not null.
	/// </summary>
	public List<AssetError> AssetErrors
	{
		get
		{
			return this._AssetErrors;
		}
		set
		{
			this._AssetErrors = value;
		}
	}

	public long Uptime
	{
		get
		{
			return this._Uptime;
		}
		set
		{
			this._Uptime = value;
		}
	}

	public string IpAddress
	{
		get
		{
			return this._IpAddress;
		}
		set
		{
			this._IpAddress = value;
		}
	}

	public string AssetName
	{
		get
		{
			return this._AssetName;
		}
		set
		{
			this._AssetName = value;
		}
	}
}
