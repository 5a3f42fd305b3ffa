namespace Ralvorix.Echo.Server.Domain.Enum
{
    /// <summary>
    /// Values are implicit and positional; a sender and receiver must agree on the order, so new
    /// actions belong at the end.
    /// </summary>
    public enum RequestAction
    {
        /// <summary>
        /// No action at all.
        /// </summary>
        NoAction,

        /// <summary>
        /// The hello command from echo.
        /// </summary>
        Hello,

        /// <summary>
        /// There is not a valid action received.
        /// </summary>
        InvalidAction,

        /// <summary>
        /// The asset status action.
        /// </summary>
        AssetStatus,

        /// <summary>
        /// The scan data action.
        /// </summary>
        ScanData,

        /// <summary>
        /// The software update action.
        /// </summary>
        Update,

        /// <summary>
        /// The configuration action.
        /// </summary>
        Config,

        /// <summary>
        /// The fetching data action.
        /// </summary>
        FetchData,

        /// <summary>
        /// The general configuration action.
        /// </summary>
        GeneralConfig,

        /// <summary>
        /// The group configuration action.
        /// </summary>
        GroupConfig
    }
}
