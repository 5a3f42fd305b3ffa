namespace Ralvorix.Echo.Server.Domain.Enum
{
    /// <summary>
    /// Positional values from zero; Scan is also the default value.
    /// </summary>
    public enum RequestFile
    {
        /// <summary>
        /// The "scan" file.
        /// </summary>
        Scan,

        /// <summary>
        /// The "installer" file.
        /// </summary>
        Installer,

        /// <summary>
        /// The "config" file.
        /// </summary>
        Config
    }
}
