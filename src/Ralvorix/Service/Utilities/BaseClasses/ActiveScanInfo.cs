/*
 * Holds the scan bookkeeping for one asset: when it was last scanned, its OU value, whether a user
 * is logged in, and whether a rescan is forced. Subclasses decide how an entry is queued.
 */
using System;
using System.Diagnostics;

namespace Ralvorix.Service.Utilities.BaseClasses;

public abstract class ActiveScanInfo
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DateTime _LastScan;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _OU;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _LoggedIn;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _ForceRescan;

	public DateTime LastScan
	{
		get
		{
			return this._LastScan;
		}
		set
		{
			this._LastScan = value;
		}
	}

	public string OU
	{
		get
		{
			return this._OU;
		}
		set
		{
			this._OU = value;
		}
	}

	public bool LoggedIn
	{
		get
		{
			return this._LoggedIn;
		}
		set
		{
			this._LoggedIn = value;
		}
	}

	public bool ForceRescan
	{
		get
		{
			return this._ForceRescan;
		}
		set
		{
			this._ForceRescan = value;
		}
	}

	/// <summary>
	/// Each subclass supplies its own queuing; the base class only keeps the state the queue reads.
	/// </summary>
	public abstract void AddToScanQueue();

	protected ActiveScanInfo()
	{
	}
}
