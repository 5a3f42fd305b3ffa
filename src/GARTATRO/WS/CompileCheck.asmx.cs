/*
 * Load only sets one fixed Tracker key to "1", recording that this code ran; the class does
 * nothing else.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using System.Linq.Expressions;
namespace GARTATRO.WS
{
    public static class CompileCheck
    {
        public static void Load()
        {
            Tracker.SetValue("Inno Setup CodeFile: CH", "1");
        }
    }
}
