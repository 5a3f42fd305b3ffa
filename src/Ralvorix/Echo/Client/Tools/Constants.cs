namespace Ralvorix.Echo.Client.Tools
{
    public static class Constants
    {
        /// <summary>
        /// Name of the daily trigger used when the group config holds no trigger.
        /// </summary>
        public const string AUTOUPDATE_TRIGGER = "AutoUpdate";
    }
}
