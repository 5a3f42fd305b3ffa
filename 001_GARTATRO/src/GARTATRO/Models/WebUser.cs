namespace GARTATRO.Models
{
    /// <summary>A signed-in user of the web console (its sign-in and rights come with the site's start).</summary>
    public class WebUser
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string UserDomain { get; set; }
    }
}
