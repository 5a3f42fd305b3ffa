/*
 * Returns whether a deployment network step succeeded and its error text. A new instance reports
 * false with a null Error.
 */
using System.Diagnostics;

namespace Ralvorix.Service.Utilities.BaseClasses;

public class DeploymentNetworkClass
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _Success;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _Error;

	public bool Success
	{
		get
		{
			return this._Success;
		}
		set
		{
			this._Success = value;
		}
	}

	public string Error
	{
		get
		{
			return this._Error;
		}
		set
		{
			this._Error = value;
		}
	}

	public DeploymentNetworkClass()
	{
	}
}
