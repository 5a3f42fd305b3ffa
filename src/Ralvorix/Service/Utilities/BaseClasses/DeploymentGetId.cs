/*
 * Groups two DataTables of ids and flags whether an asset id column exists.
 */
using System.Data;

namespace Ralvorix.Service.Utilities.BaseClasses;

public class DeploymentGetId
{
	public DataTable Ids;

	public DataTable OtherIds;

	public bool HasAssetIdColumn;
}
