namespace Ralvorix.Echo.Client.BL.Enumerators
{
    /// <summary>
    /// The registry root a Windows scan reads from; the values are those of Microsoft.Win32.RegistryHive.
    /// </summary>
    public enum RegistryRootKey
    {
        HKEY_LOCAL_MACHINE = unchecked((int)0x80000002)
    }
}
