/*
 * Exposes a root path and an installer file name. It builds an installer path from a version, a
 * scan path from a relay key and asset id, and a config path from a relay key.
 */
namespace Ralvorix.Echo.Server.Domain
{
    public interface IAppSettings
    {
        string RootPath { get; }
        string InstallerFileName { get; }

        string GetInstallerPath(string version);
        string GetScanPath(System.Guid relayKey, System.Guid assetId);
        string GetConfigPath(System.Guid relayKey);
    }
}
