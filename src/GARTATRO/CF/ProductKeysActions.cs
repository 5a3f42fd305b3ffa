/*
 * Serves the scanned product keys table. Load reads the "action" request value: on a first request
 * it runs an inline edit, a checkbox or type change, a delete or a toggle of all rows, and on a
 * postback it only adds a key. Every handler works on TsysSerials rows matched by the Product
 * name. All handlers except the toggle then call UpdateController.Update for product keys and
 * insert a log entry. Only the edit and add handlers catch exceptions and write a JSON reply,
 * turning duplicate-name errors from SQL Server or SQL Server Compact into a readable message;
 * exceptions in the other handlers propagate out of Load.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;
using GARTATRO.Controllers;

namespace GARTATRO.CF
{
    public static class ProductKeysActions
    {
        public static void Load(Object sender, EventArgs e)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // Each action value is checked in only one branch. So "actproductkeyadd" sent without
            // a postback does nothing, and neither does an edit action sent on a postback.
            if (!page.IsPostBack)
            {
                switch (context.Request["action"])
                {
                    case "editTsysSerials": EditTsysSerials(); break;
                    case "CHKeditTsysSerials": CHKeditTsysSerials(); break;
                    case "SELECTeditTsysSerials": SELECTeditTsysSerials(); break;
                    case "delTsysSerials": DelTsysSerials(); break;
                    case "toggleAll": ToggleAll(); break;
                }
            }
            else
            {
                switch (context.Request["action"])
                {
                    case "actproductkeyadd": AddProductKey(); break;
                }
            }
        }

        /// <summary>
        /// Deletes the productkeys
        /// </summary>
        private static void DelTsysSerials()
        {
            HttpContext context = HttpContext.Current;
            // The name is HTML-decoded before matching. When the decoded name is empty or
            // whitespace, row_id is taken as the name instead, without decoding.
            string product = HttpUtility.HtmlDecode(context.Request["Product"]);
            if (string.IsNullOrWhiteSpace(product))
                product = context.Request["row_id"];


            // Every row with this product name is deleted.
            DB.ExecuteNonQuery("DELETE FROM TsysSerials WHERE Product=@Product", DB.NewDBParameter("@Product", product));
            UpdateController.Update(Enums.UpdateItem.Productkeys);
            LoggingController.InsertLogItem(Enums.LogType.Delete, "Deleted product key: '" + product + "'. (Scanned product keys)", User.Current());
        }

        /// <summary>
        /// Updates the serialID for the productkey
        /// </summary>
        private static void SELECTeditTsysSerials()
        {
            HttpContext context = HttpContext.Current;
            // Unlike the delete and checkbox handlers, this one matches the name as sent, without
            // HTML-decoding. int.Parse throws on a missing or non-numeric SerialID, and nothing
            // here catches it.
            string product = context.Request["Product"];
            int serialID = int.Parse(context.Request["SerialID"]);

            DB.ExecuteNonQuery("UPDATE TsysSerials  SET SerialID=@SerialID WHERE Product=@Product",
                                    DB.NewDBParameter("@Product", product), DB.NewDBParameter("@SerialID", serialID));
            UpdateController.Update(Enums.UpdateItem.Productkeys);
            LoggingController.InsertLogItem(Enums.LogType.Change, "Altered 'type' of product key: '" + product + "'. (Scanned product keys)", User.Current());
        }

        /// <summary>
        /// Updates the checkboxes as well as the enabled/disbled of the productkeys in order to make sure the scan with OEM keys feature works properly.
        /// </summary>
        private static void CHKeditTsysSerials()
        {
            HttpContext context = HttpContext.Current;
            string product = HttpUtility.HtmlDecode(context.Request["Product"]);
            string sentence = "";
            int value = 0;
            bool prev = false;
            string onlyOne = "";

            // When both Variations and Enabled are sent, only Variations is changed. The current
            // value is read before the update so that the log entry can record both the old and
            // the new state.
            if (context.Request["Variations"] != null)
            {
                prev = Convert.ToBoolean(DB.ExecuteScalar("select variations from tsysserials WHERE Product=@p2",
                                            DB.NewDBParameter("@p2", product)));

                onlyOne = "'var'";
                sentence = "UPDATE TsysSerials SET Variations=@p1 WHERE Product=@p2";
                // Only "1" sets the flag; any other value, "0" included, clears it.
                value = (context.Request["Variations"] == "1") ? 1 : 0;
            }
            else if (context.Request["Enabled"] != null)
            {
                prev = Convert.ToBoolean(DB.ExecuteScalar("select enabled from tsysserials WHERE Product=@p2",
                                            DB.NewDBParameter("@p2", product)));

                onlyOne = "'enabled'";
                sentence = "UPDATE TsysSerials SET Enabled=@p1 WHERE Product=@p2";
                value = (context.Request["Enabled"] == "1") ? 1 : 0;
            }

            // Both statements use @p2 for the product name and @p1 for the new 0 or 1 value.
            DB.ExecuteNonQuery(sentence, DB.NewDBParameter("@p1", value), DB.NewDBParameter("@p2", product));
            UpdateController.Update(Enums.UpdateItem.Productkeys);
            // prev and value go to the log as the old and new booleans, so a checkbox turned on
            // logs false, then true.
            LoggingController.InsertLogItem(Enums.LogType.Change, "Altered " + onlyOne + " checkbox of product key: '" + product + "'. (Scanned product keys)", Convert.ToBoolean(prev), Convert.ToBoolean(value), User.Current(), "checkbox");
        }

        /// <summary>
        /// General edit function for scanned productkeys
        /// </summary>
        private static void EditTsysSerials()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            var JSReturn = new WS.Exclude.JsReturnObject();

            try
            {
                // Each field is taken from its named request value when present, otherwise from
                // "value", which an inline cell edit sends along with "originalvalue". For
                // example, Product=P, Regkey=R and TValue=V matches the row named P, keeps its
                // name and sets Regkey to R and Value to V.
                string newValue = context.Request["Product"] ?? context.Request["value"];
                // When Product is sent, it both finds the row and remains the row's name. A rename
                // therefore relies on value and originalvalue instead.
                string oldValue = context.Request["Product"] ?? context.Request["originalvalue"];
                string regkey = context.Request["Regkey"] ?? context.Request["value"];
                string tvalue = context.Request["TValue"] ?? context.Request["value"];

                DB.ExecuteNonQuery("UPDATE TsysSerials SET Product=@Product,Regkey=@Regkey,Value=@Value  WHERE Product=@OldProduct",
                                    DB.NewDBParameter("@OldProduct", oldValue),
                                    DB.NewDBParameter("@Product", newValue),
                                    DB.NewDBParameter("@Regkey", regkey),
                                    DB.NewDBParameter("@Value", tvalue));
                UpdateController.Update(Enums.UpdateItem.Productkeys);

                // The reply echoes the HTML-encoded "value" so the edited cell shows the text as
                // saved.
                JSReturn.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["value"]) });

                // Request lookups ignore case, so this reads the same "Product" value as above.
                // The log names that product, or the original value when none was sent.
                if (context.Request["product"] == null)
                {
                    LoggingController.InsertLogItem(Enums.LogType.Change, "Altered product key: '" + context.Request["originalvalue"] + "'. (Scanned product keys)", User.Current());
                }
                else
                {
                    LoggingController.InsertLogItem(Enums.LogType.Change, "Altered product key: '" + context.Request["product"] + "'. (Scanned product keys)", User.Current());
                }
            }
            catch (SqlException ex)
            {
                // On failure the original value is echoed so the cell can go back to it. SQL
                // Server errors 2601 and 2627 are the duplicate-key errors the code reports as an
                // existing product name; other errors show their code and message.
                JSReturn.AddedRows.Add(new string[] { context.Request["originalvalue"] });
                JSReturn.Error = true;
                if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                    JSReturn.Emsg = "This Productname already exists! \n Please enter a unique Productname.";
                else
                    JSReturn.Emsg = ex.ErrorCode + ": " + ex.Message;
            }
            catch (System.Data.SqlServerCe.SqlCeException ex)
            {
                // Same handling for SQL Server Compact, where native error 25016 is likewise
                // reported as a duplicate name.
                JSReturn.AddedRows.Add(new string[] { context.Request["originalvalue"] });
                JSReturn.Error = true;
                if (ex.Errors[0].NativeError == 25016)
                    JSReturn.Emsg = "This Productname already exists! \n Please enter a unique Productname.";
                else
                    JSReturn.Emsg = ex.ErrorCode + ": " + ex.Message;
            }
            catch (Exception ex)
            {
                // Only exceptions of exactly the CustomException type are kept out of the error
                // log.
                if (ex.GetType() != typeof(Exceptions.CustomException))
                    ErrorLogging.LogToFile(ex, "");
                JSReturn.Error = true;
                JSReturn.Emsg = ex.Message;
                JSReturn.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Write(JSReturn.GetJson());
        }

        /// <summary>
        /// Adds a unique productkey
        /// </summary>
        private static void AddProductKey()
        {
            WS.Exclude.JsReturnObject JSReturn = new WS.Exclude.JsReturnObject();

            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // An HTML checkbox without a value attribute posts "on" when ticked, so only "on"
            // gives 1. Type is parsed before the try, so a missing or non-numeric type throws out
            // of this method with no reply written.
            int Enabled = context.Request["Enabled"] == "on" ? 1 : 0;
            int Variations = context.Request["Variations"] == "on" ? 1 : 0;
            int SerialID = int.Parse(context.Request["Type"]);
            string productkeyId = context.Request["Product"];
            string regkey = context.Request["Regkey"];
            string value = context.Request["value"];

            // A reply is written only inside this block, so when any of the three values is empty
            // the request gets no JSON at all.
            if (productkeyId != "" && regkey != "" && value != "")
            {
                try
                {
                    string checksum = context.Request["chksm"];

                    // The checksum must match the product, registry key and value joined in that
                    // order. When it does not, nothing is inserted and the reply is written with
                    // no rows and no error.
                    if (General.ValidChecksum(checksum, productkeyId + regkey + value))
                    {
                        DB.ExecuteNonQuery("INSERT INTO TsysSerials(Enabled,Variations,SerialID,Product,Regkey,Value) VALUES(@Enabled,@Variations,@SerialID,@Product,@Regkey,@Value)",
                                                DB.NewDBParameter("@Enabled", Enabled),
                                                DB.NewDBParameter("@Variations", Variations),
                                                DB.NewDBParameter("@SerialID", SerialID),
                                                DB.NewDBParameter("@Product", productkeyId),
                                                DB.NewDBParameter("@Regkey", regkey),
                                                DB.NewDBParameter("@Value", value));
                        UpdateController.Update(Enums.UpdateItem.Productkeys);


                        // Builds the type select for the new row with the option matching SerialID
                        // preselected. For example, SerialID 2 marks the second option, and a
                        // value outside 1 to 3 marks none.
                        string microsoft = (SerialID.ToString(System.Globalization.CultureInfo.InvariantCulture) == "1") ? "selected='selected'" : "";
                        string adobe = (SerialID.ToString(System.Globalization.CultureInfo.InvariantCulture) == "2") ? "selected='selected'" : "";
                        string plain = (SerialID.ToString(System.Globalization.CultureInfo.InvariantCulture) == "3") ? "selected='selected'" : "";
                        StringBuilder sb = new StringBuilder();
                        sb.Append("<select name='SerialID' id='SerialID' title='SerialID'>");
                        sb.Append("<option value='1' " + microsoft + " >Microsoft</option>");
                        sb.Append("<option value='2' " + adobe + " >Adobe</option>");
                        sb.Append("<option value='3' " + plain + " >Plain Text</option>");
                        sb.Append("</select>");
                        // The cells follow the table's column order: enabled checkbox, product,
                        // registry key, value, type select, variations checkbox. The three typed
                        // texts are HTML-encoded.
                        string[] row = {
                                        "<input type='checkbox' " + ConvertChecked(Enabled) + " title='Enabled' class='enable'/>",
                                         HttpUtility.HtmlEncode(productkeyId),
                                         HttpUtility.HtmlEncode(regkey),
                                        HttpUtility.HtmlEncode(value),
                                        sb.ToString(),
                                        "<input type='checkbox' " + ConvertChecked(Variations) + " title='Enabled'/>"
                                    };
                        JSReturn.AddedRows.Add(row);

                        LoggingController.InsertLogItem(Enums.LogType.Add, "Added product key: '" + productkeyId + "'. (Scanned product keys)", User.Current());
                    }
                }
                catch (SqlException ex)
                {
                    // As in the edit handler, a duplicate product name is reported with the
                    // readable message, and any other SQL error with its code and text.
                    JSReturn.AddedRows.Add(new string[] { context.Request["originalvalue"] });
                    JSReturn.Error = true;
                    if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                        JSReturn.Emsg = "This Productname already exists! \n Please enter a unique Productname.";
                    else
                        JSReturn.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    JSReturn.AddedRows.Add(new string[] { context.Request["originalvalue"] });
                    JSReturn.Error = true;
                    if (ex.Errors[0].NativeError == 25016)
                        JSReturn.Emsg = "This Productname already exists! \n Please enter a unique Productname.";
                    else
                        JSReturn.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(Exceptions.CustomException))
                        ErrorLogging.LogToFile(ex, "");
                    JSReturn.Error = true;
                    JSReturn.Emsg = ex.Message;
                    JSReturn.AddedRows.Add(new string[] { context.Request["originalvalue"] });
                }
                page.Response.Write(JSReturn.GetJson());
            }
        }

        /// <summary>
        /// Converts the Enable or Variations integer to a boolean string allowing to properly check or not the added checkbox for an added productkey.
        /// </summary>
        /// <param name="check"></param>
        /// <returns></returns>
        private static string ConvertChecked(int check)
        {
            // Only 1 yields the checked attribute; 0 or any other value leaves the box unticked.
            if (check == 1)
                return "checked='checked'";
            else
                return "";
        }

        /// <summary>
        /// Be aware this only toggles the enabled state
        /// </summary>
        private static void ToggleAll()
        {
            // bool.Parse accepts "true" or "false" in any case and throws on anything else, with
            // no catch here. The update has no WHERE clause, so every product key is enabled or
            // disabled at once.
            bool enabled = bool.Parse(HttpContext.Current.Request["enable"]);

            DB.ExecuteNonQuery("UPDATE TsysSerials SET enabled = @enabled", DB.NewDBParameter("@enabled", enabled));
        }
    }
}
