namespace Ralvorix.Echo.Client.BL.Scanning.Schemas
{
    /// <summary>
    /// Registry paths the Windows scan reads, below SOFTWARE.
    /// </summary>
    public class RegistryPath
    {
        public static readonly RegistryPath MicrosoftNT = new RegistryPath(@"Microsoft\Windows NT\CurrentVersion");
        public static readonly RegistryPath MicrosoftNTCurrently = new RegistryPath(@"Microsoft\Windows\CurrentVersion");

        private readonly string _path;

        private RegistryPath(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The path under HKEY_LOCAL_MACHINE; a 32-bit process on a 64-bit OS reads the Wow6432Node copy.
        /// </summary>
        public string HKLM(bool is32On64Os)
        {
            return (is32On64Os ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\") + _path;
        }
    }
}
