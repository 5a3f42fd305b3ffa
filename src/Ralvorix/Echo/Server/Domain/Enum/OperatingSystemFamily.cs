namespace Ralvorix.Echo.Server.Domain.Enum
{
    /// <summary>
    /// The OperatingSystemFamily enum is the possible operating systems that the agent is currently supporting
    /// </summary>
    public enum OperatingSystemFamily
    {
        /// <summary>
        /// Windows operating system (32-bit and 64-bit versions)
        /// </summary>
        Windows = 1,

        /// <summary>
        /// Unix operating system
        /// </summary>
        Mac = 2,

        /// <summary>
        /// Linux operating system
        /// </summary>
        Linux = 3
    }
}
