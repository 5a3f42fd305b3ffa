/*
 * Runs one scan from the client app settings and the INI settings and returns an
 * IComputerScanResult. The caller also passes in the IIniFileManager that the scan can use.
 */
using Ralvorix.Echo.Server.Domain;
using Ralvorix.Echo.Server.Domain.Model;
using Ralvorix.Service.Utilities.BaseClasses;

namespace Ralvorix.Echo.Client.IBL
{
    public interface IScanningManager
    {
        IComputerScanResult ExecuteScan(IAppSettingsClient appSettings, EchoIniInfo iniSettings,
            IIniFileManager iniFileManager);
    }
}
