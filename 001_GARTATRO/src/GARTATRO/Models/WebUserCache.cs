namespace GARTATRO.Models
{
    /// <summary>A session user's own cached data, refreshed about once a minute by Global's refresh thread.</summary>
    public class WebUserCache
    {
        public WebUserCache(WebUser user)
        {
            User = user;
        }

        public WebUser User { get; }

        /// <summary>Reads the user's rows again, so rights and agent state changed by others take effect.</summary>
        public void RefreshCache(string sessionId, bool force)
        {
            User.SetUserData();
        }
    }
}
