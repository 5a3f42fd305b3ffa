/*
 * Handles configuration edits for ticket sources, ticket types and the default source, and builds
 * warning objects that point to related configuration pages. Each handler reads fields from the
 * current HTTP request and runs a parameterized update. It then calls the matching controller or
 * setup update method, logs the change, and writes a JsReturnObject as JSON to the page response.
 * Failures set Error and Emsg on that object, and non-CustomException errors are also written to
 * the error file. The warning builders wrap a caller's dictionary with a fixed image, title and
 * page link.
 */
using GARTATRO.Controllers;
using GARTATRO.Exceptions;
using GARTATRO.WS.Exclude;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Web;
using System.Web.UI;


namespace GARTATRO.CF
{
    public static partial class TicketContentActions
    {

        private static void EditSource()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext request = HttpContext.Current;
            JsReturnObject retval = new JsReturnObject();

            try
            {
                // A missing or non-numeric sourceid makes int.Parse throw inside the try, so the
                // client still gets an error JSON reply.
                int sourceId = int.Parse(request.Request["sourceid"]);
                // A "name" field marks a rename; without it, the edit targets the description. Each
                // column falls back to "value", and only the targeted column is written.
                string strnewsource = request.Request["name"] ?? request.Request["value"];
                string strNewDescription = request.Request["description"] ?? request.Request["value"];
                // Worked case: with both name and description sent, editName is 1 and
                // editDescription is 1, so both columns are written, each from its own field.
                int editName = request.Request["name"] != null ? 1 : 0;
                int editDescription = (request.Request["description"] != null || editName == 0) ? 1 : 0;

                // When a flag is 0, the CASE assigns the column its current value, so one
                // statement serves a rename, a description edit or both.
                DB.ExecuteNonQuery("UPDATE htblsource SET name = CASE WHEN @p5 = 1 THEN @p1 ELSE name END, description = CASE WHEN @p6 = 1 THEN @p4 ELSE description END WHERE sourceid=@p3",
                    DB.NewDBParameter("@p1", strnewsource), DB.NewDBParameter("@p3", sourceId), DB.NewDBParameter("@p4", strNewDescription),
                    DB.NewDBParameter("@p5", editName), DB.NewDBParameter("@p6", editDescription));
                // On success the single returned row carries the submitted value.
                retval.AddedRows.Add(new[] { request.Request["value"] });

                HDSourceController.UpdateHDSource(sourceId);

                // The label says "name" exactly when editName is 1, otherwise "description".
                // originalvalue and value are passed as the old and new values.
                LoggingController.InsertLogItem(1, "Altered " + (request.Request["name"] == null ? "description" : "name") + " of ticket source: '" + request.Request["originalvalue"] + "'. (Ticket sources)", request.Request["originalvalue"], request.Request["value"], User.Current());
            }
            catch (Exception ex)
            {
                // The check compares exact runtime types, so a subclass of CustomException is
                // still logged to file.
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                retval.Error = true;
                retval.Emsg = ex.Message;
                // On failure the returned row carries originalvalue instead of the submitted
                // value.
                retval.AddedRows.Add(new[] { request.Request["originalvalue"] });
            }
            // The JSON is written in both the success and the error path.
            p.Response.Write(retval.GetJson());
        }

        private static void InitialDescription()
        {
            HttpContext request = HttpContext.Current;
            JsReturnObject retval = new JsReturnObject();
            Page p = (Page)HttpContext.Current.Handler;

            // These parses sit outside the try. Bad input throws out of the method, and no JSON is
            // written.
            int tickettypeid = int.Parse(request.Request["tickettypeid"]);
            int initialdesc = int.Parse(request.Request["initialdescription"]);

            try
            {

                // The update is followed by UpdateTicketType, so that method runs with the new row
                // value.
                DB.ExecuteNonQuery("UPDATE htbltickettypes SET initialdescription = @p1 WHERE tickettypeid = @p2", DB.NewDBParameter("@p1", initialdesc), DB.NewDBParameter("@p2", tickettypeid));
                TicketTypeController.UpdateTicketType(tickettypeid);

                LoggingController.InsertLogItem(1, "Altered 'Ticket description' in ticket types table. (Ticket types)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                retval.Error = true;
                retval.Emsg = ex.Message;
            }
            p.Response.Write(retval.GetJson());
        }

        private static void ExtraTicketOptions()
        {
            HttpContext request = HttpContext.Current;
            JsReturnObject retval = new JsReturnObject();
            Page p = (Page)HttpContext.Current.Handler;

            // As in InitialDescription, parsing happens before the try, so a malformed
            // tickettypeid or extraticketoptions escapes without a JSON reply.
            int tickettypeid = int.Parse(request.Request["tickettypeid"]);
            int extraticketoption = int.Parse(request.Request["extraticketoptions"]);
            try
            {
                DB.ExecuteNonQuery("UPDATE htbltickettypes SET extraticketoptions = @p1 WHERE tickettypeid = @p2", DB.NewDBParameter("@p1", extraticketoption), DB.NewDBParameter("@p2", tickettypeid));
                TicketTypeController.UpdateTicketType(tickettypeid);

                LoggingController.InsertLogItem(1, "Altered 'Extra new ticket options' in ticket types table. (Ticket types)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }

                retval.Error = true;
                retval.Emsg = ex.Message;
            }
            p.Response.Write(retval.GetJson());
        }

        private static void EditSourceIcon()
        {
            HttpContext request = HttpContext.Current;
            JsReturnObject retval = new JsReturnObject();
            Page p = (Page)HttpContext.Current.Handler;

            // sourceid is parsed outside the try. The icon string is stored as received.
            int sourceid = int.Parse(request.Request["sourceid"]);
            string sicon = request.Request["sourceicon"];
            try
            {
                DB.ExecuteNonQuery("UPDATE htblsource SET icon = @p1 WHERE sourceid = @p2", DB.NewDBParameter("@p1", sicon), DB.NewDBParameter("@p2", sourceid));
                HDSourceController.UpdateHDSource(sourceid);

                // The request's name field is used only in the log message; the update keys on
                // sourceid alone.
                LoggingController.InsertLogItem(1, "Altered 'Icon' in ticket sources table, row '" + request.Request["name"] + "'. (Ticket sources)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                retval.Error = true;
                retval.Emsg = ex.Message;
            }
            p.Response.Write(retval.GetJson());
        }


        /// <summary>
        /// Sets the default ticket source
        /// </summary>
        public static void SetDefSource()
        {
            HttpContext request = HttpContext.Current;
            Page p = (Page)HttpContext.Current.Handler;
            JsReturnObject retval = new JsReturnObject();

            // The source id comes from the "sid" field, and it is parsed before the try.
            int sourceid = int.Parse(request.Request["sid"]);

            try
            {
                // There is no WHERE clause, so every row of htblsetup receives the new
                // defaultsourceid.
                DB.ExecuteNonQuery("UPDATE htblsetup SET defaultsourceid = @sourceid", DB.NewDBParameter("@sourceid", sourceid));
                General.UpdateHdSetup();

                LoggingController.InsertLogItem(1, "Altered default source'. Set to " + sourceid + ". (Ticket sources)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                retval.Error = true;
                retval.Emsg = ex.Message;
            }
            p.Response.Write(retval.GetJson());
        }

        /// <summary>
        /// Returns an ExpandoObject typed as object, whose Data property refers to the caller's
        /// dictionary rather than a copy. The Link fragment targets the dispatching section of the
        /// e-mail configuration page.
        /// </summary>
        private static object MakeDispatchingWarning(Dictionary<int, string> data)
        {
            dynamic warning = new ExpandoObject();
            warning.Image = "application--arrow.png";
            warning.Title = "Dispatching rules";
            warning.Data = data;
            warning.Link = "configuration/HelpdeskEmail/Default.aspx#tbldispatching_wrapper";
            return warning;
        }

        /// <summary>
        /// Same shape as the dispatching warning. The link targets the templates section of the
        /// e-mail configuration page.
        /// </summary>
        private static object MakeEmailTemplatesWarning(Dictionary<int, string> data)
        {
            dynamic warning = new ExpandoObject();
            warning.Image = "document-template.png";
            warning.Title = "E-mail templates";
            warning.Data = data;
            warning.Link = "configuration/HelpdeskEmail/Default.aspx#tbltemplates_wrapper";
            return warning;
        }

        /// <summary>
        /// Same shape again. The link targets the automatic closing rules on the e-mail
        /// configuration page.
        /// </summary>
        private static object MakeAutoCloseWarning(Dictionary<int, string> data)
        {
            dynamic warning = new ExpandoObject();
            warning.Image = "tick.png";
            warning.Title = "Automatic closing rules";
            warning.Data = data;
            warning.Link = "configuration/HelpdeskEmail/Default.aspx#tblautomaticclose";
            return warning;
        }

        /// <summary>
        /// Unlike the other three warnings, this link points to the helpdesk setup page.
        /// </summary>
        private static object MakeSLAWarning(Dictionary<int, string> data)
        {
            dynamic warning = new ExpandoObject();
            warning.Image = "alarm-clock-select-remain.png";
            warning.Title = "SLAs";
            warning.Data = data;
            warning.Link = "configuration/HelpdeskSetup/Default.aspx#sladd";
            return warning;
        }
    }
}
