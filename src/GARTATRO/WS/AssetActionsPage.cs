using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;

namespace GARTATRO.WS
{
    /// <summary>
    /// The asset actions page (AssetActions.aspx): AssetActions.Load answers the action of the
    /// request; the page itself shows only the forms its posts read (a document upload, a comment to edit, the fields of a mass edit).
    /// </summary>
    public class AssetActionsPage : NoViewStatePage
    {
        protected FileUpload fileup;
        protected TextBox docname;
        protected string Comment;
        protected DataTable CustomFieldValues = new DataTable();
        protected bool ShowPage;

        protected void Page_Load(object sender, EventArgs e)
        {
            AssetActions.Load(sender, e, fileup, docname, out Comment, ref CustomFieldValues);
            string action = Request["action"];
            ShowPage = !IsPostBack && (action == null || action == "addDoc" || action == "editcomment" || action == "assetfieldschange");
        }

        protected static string H(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
