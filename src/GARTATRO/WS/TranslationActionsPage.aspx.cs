using System;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>configuration/Translation/TranslationActions.aspx: runs the action that the request names (TranslationActions.Load writes the answers).</summary>
    public class TranslationActionsPage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            TranslationActions.Load(sender, e);
        }
    }
}
