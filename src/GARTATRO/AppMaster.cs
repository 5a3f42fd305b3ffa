using System.Web.UI;

namespace GARTATRO
{
    /// <summary>The base class of the site's master pages (the help desk's and the client portal's).</summary>
    public class AppMaster : MasterPage
    {
    }
}
