using System.Linq;
using System.Web;

namespace GARTATRO.WS
{
    public partial class HelpdeskActions
    {
        /// <summary>
        /// Application "mailservererrors": the status rows of the e-mail accounts that are not
        /// fine (HelpdeskEmailActions.TestEmailAccounts, status other than 0), which the agents'
        /// pages show. Called after each change of the accounts.
        /// </summary>
        public static void RefreshMailServers()
        {
            HttpContext.Current.Application["mailservererrors"] =
                CF.HelpdeskEmailActions.TestEmailAccounts(true).AddedRows.Where(row => row[1] != "0").ToList();
        }
    }
}
