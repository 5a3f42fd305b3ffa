using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using GARTATRO.CF;
using Newtonsoft.Json;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/TicketContent/TicketContentActions.aspx: runs the action that the request names
    /// (the handlers write their own answers); a removal asked without a post answers with the
    /// warnings that TicketContentActions.Load gathered, as JSON.
    /// </summary>
    public class TicketContentActionsPage : Page
    {
        protected string Warnings = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            List<string> icons = null;
            DataTable customFields = null;
            DataTable customFieldTypes = null;
            List<object> returnList = null;
            TicketContentActions.Load(sender, e, ref icons, ref customFields, ref customFieldTypes, ref returnList);
            if (returnList.Count > 0)
            {
                Warnings = JsonConvert.SerializeObject(returnList);
            }
        }
    }
}
