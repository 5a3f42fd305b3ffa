using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/HelpdeskLook/HelpdeskLookActions.aspx: runs the action that the request names
    /// (HelpdeskLookActions.Load writes the answers); asked for the logo without a post, it shows the
    /// upload form (FileLogo) with the error it was sent back with.
    /// </summary>
    public class HelpdeskLookActionsPage : Page
    {
        protected PlaceHolder UploadView;
        protected FileUpload FileLogo;

        protected void Page_Load(object sender, EventArgs e)
        {
            HelpdeskLookActions.Load();
            UploadView.Visible = !IsPostBack && Request["action"] == "hdlogo";
        }
    }
}
