using System.Web;

namespace GARTATRO.WS
{
    /// <summary>The help desk's session settings that a session start and the users page set.</summary>
    public class HelpdeskActions2
    {
        /// <summary>
        /// Puts the current user's saved ticket filters (htblsavedcustomfilters, in their order)
        /// in Session["customfilters"]. filtersAdded says the user's standard filters were just
        /// added (HelpdeskUsersActions.AddStandarddFilters calls it so).
        /// </summary>
        public static void SetCustomFiltersInSession(bool filtersAdded)
        {
            HttpContext.Current.Session["customfilters"] = DB.ExecuteDataset("SELECT * FROM htblsavedcustomfilters WHERE userid = @userid ORDER BY sortorder",
                DB.NewDBParameter("@userid", User.Current().UserID));
        }

        /// <summary>The help desk tab the user had open before (Session["prevtabs"]); 0 at a session start.</summary>
        public static void SetPrevTabs(int tab)
        {
            HttpContext.Current.Session["prevtabs"] = tab;
        }
    }
}
