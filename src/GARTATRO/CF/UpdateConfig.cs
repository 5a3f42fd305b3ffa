/*
 * Always fills the caller's table with the scan server names after the EditConfiguration check. On
 * an "update" action it also stores the new UpdateCheck flag, logs the old and new values, and
 * passes TsysConfig to UpdateController.
 */
using System;
using System.Data;
using System.Dynamic;
using System.Linq;
using GARTATRO.Controllers;
using System.Web;
using GARTATRO.Exceptions;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.CF
{
    public static class UpdateConfig
    {
        public static void Load(ref DataTable scanservers, ref bool multipleServers, ref bool customReports)
        {
            HttpContext ctx = HttpContext.Current;
            User.Current().CheckRoleRedirect(Permission.EditConfiguration);
            scanservers = DB.ExecuteDataset("SELECT Servername FROM tsysASServers");

            if (ctx.Request["action"] == "update")
            {
                // Boolean.Parse accepts only "true" or "false" in any case, and anything else
                // throws out of Load, since nothing here catches it.
                Boolean value = Boolean.Parse(ctx.Request["value"]);
                // The old value is read before the UPDATE so that the log entry records the actual
                // change.
                Boolean oldvalue = (Boolean)DB.ExecuteScalar("Select updatecheck from tsysconfig");
                string description = "";
                if (ctx.Request["description"] != null)
                {
                    description = ctx.Request["description"];
                }
                DB.ExecuteNonQuery("UPDATE TsysConfig SET UpdateCheck=@UpdateCheck", DB.NewDBParameter("@UpdateCheck", value));
                LoggingController.InsertLogItem(1, "Altered '" + description + "' checkbox. (Your Ralvorix license)", oldvalue, value, User.Current(), "checkbox");
                UpdateController.Update(UpdateItem.TsysConfig);
            }
        }
    }
}
