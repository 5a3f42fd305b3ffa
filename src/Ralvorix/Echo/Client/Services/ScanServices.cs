namespace Ralvorix.Echo.Client.Services
{
    public static class ScanServices
    {
        /// <summary>
        /// File name, in the install folder, of the agent installer an update brings.
        /// </summary>
        public const string InstallerFileName = "DalteLorAgentSetup.exe";
    }
}
