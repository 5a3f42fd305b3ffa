/*
 * Reports whether deployment access succeeded, with the user name and SecureString password used.
 */
using System.Security;

namespace Ralvorix.Service.Utilities.BaseClasses;

public class DeploymentAccess
{
	public bool AccessOk;

	public string UserName;

	public SecureString Password;
}
