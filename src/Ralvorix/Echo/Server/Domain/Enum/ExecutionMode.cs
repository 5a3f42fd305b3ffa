namespace Ralvorix.Echo.Server.Domain.Enum
{

    /// <summary>
    /// Values are implicit from zero, with Once at zero, so a default or missing value reads as
    /// Once.
    /// </summary>
    public enum ExecutionMode
    {
        /// <summary>
        /// The scan will be executed once
        /// </summary>
        Once,
        /// <summary>
        /// The scan will be executed after a given interval
        /// </summary>
        Interval,
        /// <summary>
        /// The scan will be executed daily
        /// </summary>
        Daily,
        /// <summary>
        /// The scan will be executed weekly
        /// </summary>
        Weekly,
        /// <summary>
        /// The scan will be executed monthly
        /// </summary>
        Monthly
    }
}
