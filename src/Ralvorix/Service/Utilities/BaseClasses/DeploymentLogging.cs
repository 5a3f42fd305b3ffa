/*
 * Holds the fields of one deployment log entry: asset, package and schedule ids, error code and
 * message, server and target details, and result flags. LastStepID is an object, so it can hold
 * any type or null.
 */
namespace Ralvorix.Service.Utilities.BaseClasses;

public class DeploymentLogging
{
	public int TypeID;

	public int AssetID;

	public int Errorcode;

	public int PackageID;

	public int PackageScheduleID;

	public string Errormessage;

	public string Servername;

	public string Ipaddress;

	public string Guid;

	public string Version;

	public string Executor;

	public string Destination;

	public string ScheduleName;

	public bool IsVisible;

	public bool Success;

	public object LastStepID;

	public bool DeployerPresent;

	public int RunMode;
}
