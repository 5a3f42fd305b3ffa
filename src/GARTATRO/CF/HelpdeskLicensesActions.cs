/*
 * Handles license actions chosen by the "action" request value, using the cached License and a
 * LicenseController built over a ConfigRepository. Adding a submitted key and editing the agent
 * license run only on postback, while deleting the agent key runs on any request with that action.
 */
using System;
using System.Web;
using GARTATRO.Controllers;

namespace GARTATRO.CF
{
    public class HelpdeskLicensesActions
    {
        public static void Load(object sender, System.EventArgs e)
        {
            LicenseController controller;
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            System.Web.HttpContext context = HttpContext.Current;
            License l = (License)CacheController.GetFromCache(GARTATRO.Enums.CacheItem.License);
            controller = new LicenseController(new GARTATRO.DAL.ConfigRepository());
            switch (context.Request["action"])
            {
                case "addagentlicense":
                    if (page.IsPostBack)
                    {
                        string key = context.Request["licensekey"];
                        // The cached License tests the key first. A nonzero result Key adds it as
                        // an agent license, while zero makes the controller build a new License
                        // from the key and store it.
                        if ((int)l.TestAgentLicense(key).Key != 0)
                        {
                            controller.AddAgentLicense(key);
                        }
                        else
                        {
                            License addLicense = controller.CreateLicenseWithKey(key);
                            controller.AddLicense(addLicense);
                        }
                    }
                    break;
                case "deletekey":
                    controller.DeleteAgentKey();
                    break;
                case "editagentlicense":
                    if (page.IsPostBack)
                    {
                        controller.EditAgentLicense();
                    }
                    break;
            }
        }
    }
}
