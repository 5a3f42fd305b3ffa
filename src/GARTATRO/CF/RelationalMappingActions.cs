/*
 * Serves the asset relation types table. Load runs an inline edit or a delete on any request
 * carrying that action, and saves a new type only on a postback. Each handler writes one JSON
 * reply from a JsReturnObject, turning any exception into the reply's error message and logging
 * those that are not a CustomException. The edit refuses types marked Standard, and the delete
 * refuses a type still used by asset or user relations. Added types are numbered from 200 upward
 * and saved as non-standard, so they stay editable.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Data.SqlClient;
using GARTATRO.Controllers;

namespace GARTATRO.CF
{
    public static class RelationalMappingActions
    {
        public static void Load(Object sender, EventArgs e)
        {
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;

            switch (context.Request["action"])
            {
                case "relationtypestable": EditRelationtypes(); break;
                case "removerelationtype": RemoveRelationtype(); break;
            }

            // Checked after the first switch, so an edit or delete runs whether or not the request
            // is a postback; only the add needs a postback.
            if (page.IsPostBack)
            {
                string action = context.Request["action"];
                switch (action)
                {
                    case "addrelationtype": Saveaddrelationtype(); break;
                }
            }
        }

        /// <summary>
        /// Removes a relationtype
        /// </summary>
        private static void RemoveRelationtype()
        {
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            var JSReturn = new WS.Exclude.JsReturnObject();

            try
            {
                int relationtype = int.Parse(context.Request["RelationType"]);
                // Uses of the type are counted in both asset relations and asset-user relations.
                // For example, 1 asset relation and 2 user relations give 3 and the message "There
                // are still 3 assets using this relation type...", and nothing is deleted.
                int count = (int)DB.ExecuteScalar("SELECT Count(RelationID) FROM tblAssetRelations WHERE Type=@p1", DB.NewDBParameter("@p1", relationtype));
                count += (int)DB.ExecuteScalar("SELECT Count(RelationID) FROM tblAssetUserRelations WHERE Type=@p1", DB.NewDBParameter("@p1", relationtype));
                if (count != 0)
                {
                    throw new Exceptions.CustomException(
                        "There " + (count > 1 ? "are" : "is") + " still " + count + " " + (count > 1 ? "assets" : "asset") +
                        " using this relation type. Please assign another relation type to " + (count > 1 ? "these assets" : "this asset") + " first.", "");
                }
                // Reached only when the combined count is 0.
                DB.ExecuteNonQuery("DELETE FROM tsysAssetRelationTypes WHERE RelationTypeID=@RelationTypeID", DB.NewDBParameter("@RelationTypeID", relationtype));
                // The logged name comes from the "relationtypename" request value, not from the
                // deleted row.
                LoggingController.InsertLogItem(Enums.LogType.Delete, "Deleted relation type: '" + context.Request["relationtypename"] + "'. (Relation types)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                    ErrorLogging.LogToFile(ex, "");
                JSReturn.Error = true;
                JSReturn.Emsg = ex.Message;
            }
            page.Response.Write(JSReturn.GetJson());
        }

        /// <summary>
        /// General edit call for relationtypes
        /// </summary>
        private static void EditRelationtypes()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext currentContext = HttpContext.Current;

            var JSReturn = new WS.Exclude.JsReturnObject();

            try
            {
                int relationtype = int.Parse(currentContext.Request["RelationType"]);
                // Missing named fields fall back to "value", the single field an inline cell edit
                // sends.
                string relationTypename = currentContext.Request["RelationTypename"] ?? currentContext.Request["value"];
                string relationTypenameReverse = currentContext.Request["RelationTypenameReverse"] ?? currentContext.Request["value"];
                string relationTypeIcon10 = currentContext.Request["RelationTypeIcon10"] ?? currentContext.Request["value"];
                string relationTypeIcon16 = currentContext.Request["RelationTypeIcon16"] ?? currentContext.Request["value"];

                // An unknown id has no row, so Rows[0] throws and the reply carries that error. A
                // type whose Standard column reads "1" is refused before any update.
                DataRow row = DB.ExecuteDataset("SELECT Standard FROM tsysAssetRelationTypes WHERE RelationTypeID=@p1", DB.NewDBParameter("@p1", relationtype)).Rows[0];
                if (row[0].ToString() == "1") throw new Exceptions.CustomException("This item is locked!!!", "");
                DB.ExecuteNonQuery("UPDATE tsysAssetRelationTypes SET Name=@Name, RelationTypeIcon10=@RelationTypeIcon10, RelationTypeIcon16=@RelationTypeIcon16, ReverseName=@ReverseName WHERE RelationTypeID=@RelationTypeID"
                                    , DB.NewDBParameter("@RelationTypeID", relationtype)
                                    , DB.NewDBParameter("@Name", relationTypename)
                                    , DB.NewDBParameter("@RelationTypeIcon10", relationTypeIcon10)
                                    , DB.NewDBParameter("@RelationTypeIcon16", relationTypeIcon16)
                                    , DB.NewDBParameter("@ReverseName", relationTypenameReverse));

                // Echoes the HTML-encoded "value" for the edited cell.
                JSReturn.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(currentContext.Request["value"]) });

                // Request lookups ignore case, so this is the same "RelationTypename" value read
                // above. The log uses it or, when it is absent, the original value.
                if (currentContext.Request["relationtypename"] == null)
                {
                    LoggingController.InsertLogItem(Enums.LogType.Change, "Altered relation type: '" + currentContext.Request["originalvalue"] + "'. (Relation types)", User.Current());
                }
                else
                {
                    LoggingController.InsertLogItem(Enums.LogType.Change, "Altered relation type: '" + currentContext.Request["relationtypename"] + "'. (Relation types)", User.Current());
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                    ErrorLogging.LogToFile(ex, "");
                JSReturn.Error = true;
                JSReturn.Emsg = ex.Message;
                // The original value is echoed so the cell can show it again after a failure.
                JSReturn.AddedRows.Add(new string[] { currentContext.Request["originalvalue"] });
            }
            page.Response.Write(JSReturn.GetJson());
        }

        /// <summary>
        /// Saving a new relation type function
        /// </summary>
        private static void Saveaddrelationtype()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext currentContext = HttpContext.Current;

            var JSReturn = new WS.Exclude.JsReturnObject();

            string icon10 = currentContext.Request["icon10"];
            string icon16 = currentContext.Request["icon16"];
            string name = currentContext.Request["name"];
            string nameReverse = currentContext.Request["reversename"];

            // Only the two names are required; empty icons are accepted. When either name is
            // empty, nothing is written to the response.
            if (name != "" && nameReverse != "")
            {
                try
                {
                    // The checksum covers the name, reverse name and both icon names joined in
                    // that order. A mismatch adds nothing, and the reply has no rows and no error.
                    string checksum = currentContext.Request["chksm"];

                    //Verify the validity of the checksum.
                    if (General.ValidChecksum(checksum, name + nameReverse + icon10 + icon16))
                    {
                        //Get next relationTypeId
                        int relationTypeId = Convert.ToInt32(DB.ExecuteScalar("SELECT Max(RelationTypeID) FROM tsysAssetRelationTypes")) + 1;
                        // New ids are one above the highest existing id but never below 200. For
                        // example, a highest id of 12 gives 200, and a highest id of 205 gives
                        // 206.
                        if (relationTypeId < 200)
                            relationTypeId = 200;

                        // Standard is always 0 here, so an added type passes the lock check in
                        // EditRelationtypes.
                        DB.ExecuteNonQuery("INSERT INTO tsysAssetRelationTypes(RelationTypeID, Name, Standard, RelationTypeIcon10, RelationTypeIcon16, ReverseName) VALUES(@RelationTypeID,@Name,0,@RelationTypeIcon10,@RelationTypeIcon16,@ReverseName)",
                                            DB.NewDBParameter("@RelationTypeID", relationTypeId),
                                            DB.NewDBParameter("@Name", name),
                                            DB.NewDBParameter("@RelationTypeIcon10", icon10),
                                            DB.NewDBParameter("@RelationTypeIcon16", icon16),
                                            DB.NewDBParameter("@ReverseName", nameReverse));

                        // The cells are the icon16 image under the site's images folder, name,
                        // reverse name, new id and the two icon file names. All user-entered text
                        // is HTML-encoded.
                        string[] row = {
                                    "<img src='" + General.PathPrefix() + "images/" + HttpUtility.HtmlEncode(icon16) + "'/>",
                                     HttpUtility.HtmlEncode(name),
                                     HttpUtility.HtmlEncode(nameReverse),
                                     relationTypeId.ToString(),
                                     HttpUtility.HtmlEncode(icon10),
                                     HttpUtility.HtmlEncode(icon16)  
                                };
                        JSReturn.AddedRows.Add(row);

                        LoggingController.InsertLogItem(Enums.LogType.Add, "Added relation type: '" + name + "'. (Relation types)", User.Current());
                    }
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(Exceptions.CustomException))
                        ErrorLogging.LogToFile(ex, "");
                    JSReturn.Error = true;
                    JSReturn.Emsg = ex.Message;
                    JSReturn.AddedRows.Add(new string[] { currentContext.Request["originalvalue"] });
                }
                // Reached only when both names were given, whether or not the checksum matched or
                // the insert failed.
                page.Response.Write(JSReturn.GetJson());
            }
        }
    }
}
