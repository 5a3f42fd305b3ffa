/*
 * Declares the helpdesk actions page handler, which extends helpdesk_HelpdeskActions and sets up
 * its string resources, control tree and file dependencies when the framework initializes it.
 * Requests go straight to the inherited page pipeline, and a small factory class builds new page
 * instances.
 */
namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.MobileControls;
    using System.Data.Odbc;
    using Ralvorix;
    
    
    public partial class helpdesk_helpdeskactions_aspx : global::helpdesk_HelpdeskActions, System.Web.IHttpHandler {
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Base initialization runs before this page adds its own resources and controls.
            base.FrameworkInitialize();
            base.SetStringResourcePointer(__stringResource, 0);
            __BuildControlTree(this);
            base.AddWrappedFileDependencies(__fileDependencies);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public override int GetTypeHashCode() {
            // Returns a fixed value, so every instance reports the same type hash.
            return -1830814352;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            // Adds no behavior; the inherited page pipeline handles the whole request.
            base.ProcessRequest(context);
        }
    }
}
namespace __ASP {
    internal class FastObjectFactory_app_web_vtqb2ffx {
        
        /// <summary>
        /// The private constructor keeps the factory from being instantiated; its creation method
        /// is static.
        /// </summary>
        private FastObjectFactory_app_web_vtqb2ffx() {
        }
        
        private static object Create_ASP_helpdesk_helpdeskactions_aspx() {
            // Each call returns a new page instance.
            return new ASP.helpdesk_helpdeskactions_aspx();
        }
    }
}
