using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.Controllers;
using GARTATRO.Enums;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/Translation/Default.aspx: the web console's languages, as the cache holds them;
    /// its forms go to TranslationActions.aspx.
    /// </summary>
    public class TranslationPage : Page
    {
        protected GridView languages;

        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.User.Current().CheckRoleRedirect(Permission.EditConfiguration);
            languages.DataSource = TranslationController.GetCachedLanguages().Values.OrderBy(l => l.Id).ToList();
            languages.DataBind();
        }
    }
}
