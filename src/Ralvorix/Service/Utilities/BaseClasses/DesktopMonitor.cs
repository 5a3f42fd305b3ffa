/*
 * Describes one desktop monitor by its PnP device id, manufacturer and model.
 */
using System.Diagnostics;

namespace Ralvorix.Service.Utilities.BaseClasses;

public class DesktopMonitor
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _PNPDEviceID;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _MonitorManufacturer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _Model;

	public string PNPDEviceID
	{
		get
		{
			return this._PNPDEviceID;
		}
		set
		{
			this._PNPDEviceID = value;
		}
	}

	public string MonitorManufacturer
	{
		get
		{
			return this._MonitorManufacturer;
		}
		set
		{
			this._MonitorManufacturer = value;
		}
	}

	public string Model
	{
		get
		{
			return this._Model;
		}
		set
		{
			this._Model = value;
		}
	}

	/// <summary>
	/// All three strings stay null until set, so callers that build display text must handle
	/// missing values.
	/// </summary>
	public DesktopMonitor()
	{
	}
}
