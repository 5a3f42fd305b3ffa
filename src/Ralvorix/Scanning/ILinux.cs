namespace Ralvorix.Scanning
{
    /// <summary>
    /// A Linux/Unix asset as LinuxScanning scans it.
    /// </summary>
    public interface ILinux : IAsset
    {
    }
}
