namespace Ralvorix.Scanning
{
    /// <summary>
    /// A Mac asset as MacScanning scans it.
    /// </summary>
    public interface IMac : IAsset
    {
        /// <summary>
        /// SSH scan port
        /// </summary>
        int SshPort { get; set; }
    }
}
