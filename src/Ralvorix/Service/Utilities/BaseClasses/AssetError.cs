/*
 * Describes one error recorded against an asset. It holds the asset id, an AssetErrorType
 * category, the error text, a CFGname value and a Teller counter. Every member is a plain
 * read/write property, and a new instance starts with zero ids, the enum's default type and null
 * strings.
 */
using System.Diagnostics;

namespace Ralvorix.Service.Utilities.BaseClasses;

public class AssetError
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _Teller;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _AssetId;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private AssetErrorType _Errortype;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _ErrorText;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _CFGname;

	public int Teller
	{
		get
		{
			return this._Teller;
		}
		set
		{
			this._Teller = value;
		}
	}

	public int AssetId
	{
		get
		{
			return this._AssetId;
		}
		set
		{
			this._AssetId = value;
		}
	}

	/// <summary>
	/// Defaults to the AssetErrorType member whose value is zero until a caller sets it.
	/// </summary>
	public AssetErrorType Errortype
	{
		get
		{
			return this._Errortype;
		}
		set
		{
			this._Errortype = value;
		}
	}

	public string ErrorText
	{
		get
		{
			return this._ErrorText;
		}
		set
		{
			this._ErrorText = value;
		}
	}

	public string CFGname
	{
		get
		{
			return this._CFGname;
		}
		set
		{
			this._CFGname = value;
		}
	}

	public AssetError()
	{
	}
}
