/*
 * Serves the helpdesk look settings page, where the "action" request value picks one of three
 * branches after a permission check. On postback, "hdlogo" checks an uploaded image's extension,
 * clears the logo folder, saves the file under a GUID-prefixed name and hands that name back to
 * the parent window through a script. "editlook" writes one htbllook column from the request, logs
 * the old and new values, reloads the look dataset into application state and answers with JSON.
 * "deletelogo" empties the logo folder and answers with JSON. getRadioButtonText turns the stored
 * background mode into a label for the log.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.WS.Exclude;

namespace GARTATRO.CF
{
    public class HelpdeskLookActions
    {

        /// <summary>
        /// Each branch writes its own response and returns; a request with no matching action
        /// leaves the response untouched.
        /// </summary>
        public static void Load()
        {
            System.Web.HttpContext context = HttpContext.Current;

            string color, text;
            object oldValue;

            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            System.Web.HttpContext Context = HttpContext.Current;


            JsReturnObject returnObject = new JsReturnObject();
            // Called before any branch runs, so the EditConfiguration permission check applies to
            // every action, including deletelogo.
            User.Current().CheckRoleRedirect(GARTATRO.Enums.Permission.EditConfiguration);

            string extension;
            bool found;
            string Error;
            if (page.IsPostBack && context.Request["action"] == "hdlogo")
            {
                Error = "error: ";
                FileUpload logo = (FileUpload)page.FindControl("FileLogo");
                // A missing or zero-length upload goes to the else branch below, which redirects
                // back with the file size message instead of saving anything.
                if (logo.PostedFile != null && logo.PostedFile.ContentLength > 0)
                {
                    string Name = System.IO.Path.GetFileName(logo.PostedFile.FileName);
                    // The GUID prefix keeps the saved name unique, so logo.png becomes
                    // "<guid>_logo.png", and that same combined name is what the script returns to
                    // the parent page.
                    string Guid = System.Guid.NewGuid().ToString();
                    string[] Extensions = { ".jpg", ".gif", ".png", ".bmp", ".jpeg" };
                    // Lowercasing lets ".PNG" or ".Jpg" match the list. A name with no extension
                    // yields an empty string, matches nothing and is rejected.
                    extension = System.IO.Path.GetExtension(logo.FileName).ToLower();
                    found = false;

                    foreach (string element in Extensions)
                    {
                        if (element == extension)
                        {
                            found = true;
                            break;
                        }
                    }
                    //If folder doesn't exist, create it.
                    if (!Directory.Exists(FolderMethods.GetPath(LSFolder.HelpdeskLogo)))
                    {
                        Directory.CreateDirectory(FolderMethods.GetPath(LSFolder.HelpdeskLogo));
                    }
                    string path = Context.Server.MapPath("~/helpdesk/") + General.PathCombine("logo", Guid + "_" + Name);
                    try
                    {
                        // The extension check sits inside the try so a rejection takes the same
                        // catch and redirect path as any other failure.
                        if (!found)
                        {
                            Error += "file extension (" + extension + ") is not alllowed.";
                            throw new CustomException(Error);
                        }
                        else
                        {
                            DirectoryInfo folder = new DirectoryInfo(GARTATRO.Enums.FolderMethods.GetPath(LSFolder.HelpdeskLogo));

                            // Every existing file in the logo folder is removed before the new one
                            // is saved, so the folder keeps no earlier logo.
                            foreach (FileInfo file in folder.GetFiles())
                            {
                                file.Delete();
                            }

                            logo.PostedFile.SaveAs(path);
                            LoggingController.InsertLogItem(1, "Altered helpdesk logo. (Helpdesk look)", User.Current());
                            returnObject.AddedRows.Add(new string[] { Guid + "_" + Name });
                            Context.Response.Clear();
                            // The response is only a script that calls closeIframe on the parent
                            // window with the JSON, passing the new file name to the page that
                            // holds this frame.
                            Context.Response.Write("<script>window.parent.closeIframe(" + returnObject.GetJson() + ");</script>");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A CustomException carries a message meant for the user, so only other
                        // exceptions are written to the error log file; either way the message is
                        // sent back in the redirect query string.
                        if (ex.GetType() != typeof(CustomException))
                        {
                            ErrorLogging.LogToFile(ex);
                        }
                        Context.Response.Write(Context.Server.HtmlEncode(ex.Message));
                        Context.Response.Redirect("HelpdeskLookActions.aspx?action=hdlogo&error=" + Context.Server.HtmlEncode(ex.Message));
                    }
                    return;
                }
                else
                {
                    Error += "Filesize has to be between 0MB and " + Context.Application["MaxFileSize"] + "MB.";
                    Context.Response.Redirect("HelpdeskLookActions.aspx?action=hdlogo&error=" + Context.Server.HtmlEncode(Error));
                    return;
                }
            }
            else if (context.Request["action"] == "editlook")
            {
                JsReturnObject returnobject = new JsReturnObject();
                try
                {
                    string id = context.Request["id"];
                    color = context.Request["color"];
                    // The id is spliced into the SQL below as a column name, so it must be
                    // letters, digits and underscores only. A missing id is rejected the same way.
                    if (id == null || !Regex.IsMatch(id, "^[A-Za-z0-9_]+$"))
                    {
                        throw new CustomException("Invalid field.");
                    }
                    //Get new value and update
                    string changeDescription = "";
                    if (context.Request["description"] != null)
                    {
                        changeDescription = context.Request["description"];
                    }
                    // The value is capped at 100 characters. If the color parameter is missing,
                    // this line throws, and the general catch logs the error and reports it.
                    if (color.Length > 100)
                    {
                        throw new CustomException("Your input contains too many characters. Only 100 characters are allowed.");
                    }
                    //Checkbox
                    else if (color == "1" || color == "0")
                    {
                        bool newCheckValue = false;
                        bool oldCheckValue = false;

                        string newRadioValue = "";
                        string oldRadioValue = "";

                        // The values 1 and 0 mean a checkbox, except for singlebg, which is a
                        // radio choice stored as 0 for Gradient and 1 for Single color. The old
                        // value is read before the update so the log can show both.
                        if (id != "singlebg")
                        {
                            newCheckValue = System.Convert.ToBoolean(int.Parse(color));
                            // The column is cast straight to bool, so this path expects a bit
                            // column for every id other than singlebg.
                            oldCheckValue = (bool)DB.ExecuteScalar("Select " + id + " from htbllook");
                        }
                        else
                        {
                            oldRadioValue = getRadioButtonText(System.Convert.ToInt32(DB.ExecuteScalar("Select " + id + " from htbllook")));
                            newRadioValue = getRadioButtonText(int.Parse(color));
                        }

                        // There is no WHERE clause, so the update sets the column on every row of
                        // htbllook.
                        DB.ExecuteNonQuery("UPDATE htbllook SET " + id + "=@p1", DB.NewDBParameter("@p1", int.Parse(color)));

                        if (id == "singlebg")
                        {
                            LoggingController.InsertLogItem(1, "Altered 'background' radiobutton. (Helpdesk look)", oldRadioValue, newRadioValue, User.Current(), "radiobutton");

                        }
                        else
                        {
                            LoggingController.InsertLogItem(1, "Altered '" + changeDescription + "' checkbox. (Helpdesk look)", oldCheckValue, newCheckValue, User.Current(), "checkbox");

                        }
                    }
                    //All other text field
                    else
                    {
                        // Any other value is stored as text. The previous value is fetched first
                        // so the log entry records the change from old to new.
                        oldValue = DB.ExecuteScalar("Select " + id + " from htbllook");
                        DB.ExecuteNonQuery("UPDATE htbllook SET " + id + "=@p1", DB.NewDBParameter("@p1", color));
                        text = context.Request["id"];
                        // Ids not listed in this switch are still updated but leave no log entry.
                        switch (text)
                        {
                            case "name":
                                LoggingController.InsertLogItem(1, "Altered 'Name helpdesk' textbox'. (Helpdesk look)", oldValue, color, User.Current());
                                break;
                            case "colorbg":
                                LoggingController.InsertLogItem(1, "Altered 'Background color' textbox'. (Helpdesk look)", oldValue, color, User.Current());
                                break;
                            case "colorgradient1":
                                LoggingController.InsertLogItem(1, "Altered 'Color 1'. (Helpdesk look)", oldValue, color, User.Current());
                                break;
                            case "colorgradient2":
                                LoggingController.InsertLogItem(1, "Altered 'Color 2'. (Helpdesk look)", oldValue, color, User.Current());
                                break;
                            case "colortext":
                                LoggingController.InsertLogItem(1, "Altered 'Text color'. (Helpdesk look)", oldValue, color, User.Current());
                                break;
                            case "font":
                                LoggingController.InsertLogItem(1, "Altered 'Text font'. (Helpdesk look)", oldValue, color, User.Current());
                                break;
                            case "selectedtabcolor":
                                LoggingController.InsertLogItem(1, "Altered 'Active tab color'. (Helpdesk look)", oldValue, color, User.Current());
                                break;
                            case "selectedtabtext":
                                LoggingController.InsertLogItem(1, "Altered 'Active tab text color'. (Helpdesk look)", oldValue, color, User.Current());
                                break;
                            case "tabcolor":
                                LoggingController.InsertLogItem(1, "Altered 'Inactive tab color'. (Helpdesk look)", oldValue, color, User.Current());
                                break;
                            case "tabtext":
                                LoggingController.InsertLogItem(1, "Altered 'Inactive tab text color'. (Helpdesk look)", oldValue, color, User.Current());
                                break;
                        }
                    }
                    // Reloading the whole table into application state keeps the cached look in
                    // step with the value just written; it runs only when no exception was thrown.
                    context.Application["hdlook"] = DB.ExecuteDataset("SELECT * FROM htbllook");
                }
                catch (SqlException ex)
                {
                    // Error 8152 gets the same 100-character message as the length check above,
                    // while other SQL errors pass on their own message.
                    if (ex.Number == 8152)
                    {
                        returnobject.Emsg = "Your input contains too many characters. Only 100 characters are allowed.";
                    }
                    else
                    {
                        returnobject.Emsg = ex.Message;
                    }
                    returnobject.Error = true;
                }
                catch (Exception ex)
                {
                    // As in the upload branch, only exceptions that are not CustomException go to
                    // the error log file, and the message is returned in the JSON.
                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex);
                    }
                    returnobject.Error = true;
                    returnobject.Emsg = ex.Message;
                }
                context.Response.Write(returnobject.GetJson());
                return;
            }
            else if (context.Request["action"] == "deletelogo")
            {
                // Unlike hdlogo, this branch does not require a postback.
                JsReturnObject returnObj = new JsReturnObject();
                try
                {
                    // Creating the folder first means GetFiles cannot fail on a missing folder, so
                    // deleting when there is no logo still succeeds and is logged.
                    if (!Directory.Exists(FolderMethods.GetPath(LSFolder.HelpdeskLogo)))
                    {
                        Directory.CreateDirectory(FolderMethods.GetPath(LSFolder.HelpdeskLogo));
                    }
                    DirectoryInfo folder = new DirectoryInfo(GARTATRO.Enums.FolderMethods.GetPath(LSFolder.HelpdeskLogo));
                    foreach (FileInfo file in folder.GetFiles())
                    {
                        file.Delete();
                    }
                    LoggingController.InsertLogItem(3, "Deleted helpdesk logo. (Helpdesk look)", User.Current());
                }
                catch
                {
                    // Any failure sets Error without a message, so the caller only learns that the
                    // delete failed.
                    returnObj.Error = true;
                }
                context.Response.Write(returnObj.GetJson());
                return;
            }
        }

        /// <summary>
        /// Maps 0 to "Gradient" and 1 to "Single color"; any other value gives an empty label.
        /// </summary>
        private static string getRadioButtonText(int intValue)
        {
            string res = "";
            if (intValue == 0)
            {
                res = "Gradient";
            }
            if (intValue == 1)
            {
                res = "Single color";
            }
            return res;
        }
    }
}
