/*
 * Serves the deployment package pages: Load reads the request's action field and hands it to one
 * handler, which reads further request fields, reads or changes the package, step and condition
 * tables through DB, and in many cases writes a JSON result or a plain value straight into the
 * response. Read actions fill the ref tables and rows Load receives so the page can show them;
 * with no action, only the scan servers and an asset count are loaded. Saving a step runs
 * UpdateOrCreateStep, then a Save method for the step's type, then SaveStep, which inserts or
 * updates the row; condition steps then sync their conditions. Edits stamp the package through
 * EditChangeDetails and add an entry through LoggingController. Steps are ordered by StepNr, and
 * OnSuccess and OnFailure point to other steps by that number, so reordering and deleting rewrite
 * those references while duplicating and importing copy them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.WS.Exclude;
using Newtonsoft.Json;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using System.IO;

namespace GARTATRO.CF
{
    /// <summary>
    /// Keeps no state of its own: every handler takes its input from HttpContext.Current and writes
    /// to its response, and the only values carried between calls are Load's ref arguments and the
    /// database rows, so these methods must run inside an ASP.NET request.
    /// </summary>
    public static class DeploymentActions
    {
        /// <summary>
        /// Entry point for the deployment page. The ref arguments are outputs: each branch fills
        /// only the ones its action needs and leaves the rest as the caller passed them. Requests
        /// without a post back read or edit and usually write their own response; post backs save
        /// steps or add a package.
        /// </summary>
        public static void Load(ref DataTable stepTypes, ref DataTable packages, ref DataTable steps,
            ref DataTable stepConditions, ref DataRow currentStep, ref DataRow currentPackage, ref DataTable conditionTypes,
            ref Dictionary<int, DataTable> conditionNames, ref DataTable software, ref DataTable servers, ref int licensedAssets,
            ref List<string> oss)
        {
            // The permission check runs before the action is read, so it guards every branch
            // below.
            User.Current().CheckRoleRedirect(Permission.Deployment);
            // The current handler must be a Page for this cast to succeed; its IsPostBack value
            // decides below whether the action is a read or edit request or a form save.
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // The action name selects the handler; without it, only the default page data is
            // loaded in the else branch.
            if (context.Request["action"] != null)
            {
                if (!page.IsPostBack)
                {
                    // Matching is done on the lowercased action, so "EditStep" and "editstep"
                    // reach the same case. Several names share a handler: packagetbl and
                    // editpackagename both rename a package, chkpackagetbl and editenabled both
                    // set the enabled flag, and steptbl renames a step.
                    switch (context.Request["action"].ToLower())
                    {
                        case "changerunmode":
                            // Changes the default run mode kept in tsysConfig, not the run mode of
                            // a single package.
                            ChangeDefaultRunMode();
                            break;
                        case "clearlogs":
                            // This case repeats the role test with IsInRole, so logs are cleared
                            // only when that test also passes; otherwise the action does nothing
                            // and writes no response.
                            if (User.Current().IsInRole(Permission.Deployment))
                                ClearLogs();
                            break;
                        case "loadpackages":
                            // Fills packages with every package; the other ref arguments stay as
                            // passed.
                            LoadPackages(ref packages);
                            break;
                        case "editpackage":
                            // Loads the package named by the request's id for editing.
                            GetCurrentPackage(ref currentPackage);
                            break;
                        case "editpackagedescription":
                            EditPackageDescription();
                            break;
                        case "packagetbl":
                            EditPackageName();
                            break;
                        case "editshutdownoption":
                            EditShutdownOption();
                            break;
                        case "editshutdowntime":
                            EditShutdownTime();
                            break;
                        case "editenabled":
                            EditEnabled();
                            break;
                        case "editpackagename":
                            EditPackageName();
                            break;
                        case "edittimeout":
                            EditTimeout();
                            break;
                        case "editrescan":
                            EditRescan();
                            break;
                        case "editrunmode":
                            EditRunMode();
                            break;
                        case "delpackage":
                            DelPackage();
                            break;
                        case "cascadepackage":
                            // Follow-up to a refused package delete: removes the package's
                            // schedule rows and then the package.
                            CascadePackage();
                            break;
                        case "duplicatepackage":
                            // Copies the package named by packageid together with its steps and
                            // their conditions.
                            DuplicatePackage();
                            break;
                        case "chkpackagetbl":
                            EditEnabled();
                            break;
                        case "isshutdownpackage":
                            IsShutDownPackage();
                            break;
                        case "getpackagerunmode":
                            GetRunMode();
                            break;
                        case "exportpackage":
                            // Sends the package as an XML download instead of a page.
                            ExportPackage();
                            break;
                        case "importpackage":
                            // Reads an uploaded XML file and creates a new package from it.
                            ImportPackage();
                            break;
                        case "addstep":
                            // Loads what the add-step form needs: existing steps, step types,
                            // condition types with their names, the software list and the
                            // operating system names.
                            LoadAddStep(ref stepTypes, ref steps, ref conditionTypes, ref conditionNames, ref software, ref oss);
                            break;
                        case "editstep":
                            // Loads one step by the request's stepId plus everything the edit form
                            // shows with it, including its conditions.
                            GetCurrentStep(ref steps, ref currentStep, ref stepTypes, ref stepConditions, ref conditionTypes, ref conditionNames, ref oss);
                            break;
                        case "changestepnr":
                            // Swaps the positions of two steps; the request carries both step ids
                            // and both numbers.
                            ChangeStepNr();
                            break;
                        case "steptbl":
                            EditStepName();
                            break;
                        case "delstep":
                            // Deletes the step whose id is posted as stepID and renumbers the
                            // steps after it.
                            DelStep();
                            break;
                        case "getsteps":
                            // Fills the steps of the package named by the request's id and that
                            // package's row.
                            LoadSteps(ref steps, ref currentPackage);
                            break;
                        case "getsoftwarelist":
                            // Writes the software search result as JSON for a grid.
                            Getsoftwarelist();
                            break;
                        case "isreferenced":
                            // Writes True or False for whether another step of the package points
                            // to this one.
                            isReferenced();
                            break;
                        default:
                            // An unknown action on a request without a post back still loads the
                            // scan servers, the same data shown when no action is given.
                            GetScanServers(ref servers);
                            break;
                    }
                }
                else
                {
                    // On a post back only these three names act; any other action falls through
                    // and nothing is written. addstep and editstep share one handler, and SaveStep
                    // later tells them apart.
                    switch (context.Request["action"].ToLower())
                    {
                        case "addstep":
                        case "editstep":
                            UpdateOrCreateStep();
                            break;
                        case "addpackage":
                            // Creates a package from the posted add form.
                            AddPackage();
                            break;
                    }
                }
            }
            else
            {
                GetScanServers(ref servers);

                // TryParse leaves licensedAssets at 0 if the count's text is not an int, so such a
                // value gives 0 rather than an exception.
                int.TryParse(DB.ExecuteScalar("SELECT COUNT(AssetID) FROM tblAssets WHERE Assettype <> 208").ToString(), out licensedAssets);
            }
        }


        /// <summary>
        /// Deletes every package log row for the server named in the request's ServerName field and
        /// records the clearing in the log; nothing is written back to the response.
        /// </summary>
        private static void ClearLogs()
        {
            string computerName = HttpContext.Current.Request["ServerName"];
            DB.ExecuteNonQuery("DELETE tsysPackageLogs WHERE servername = @servername", DB.NewDBParameter("@servername", computerName));
            // The log text holds the server name exactly as it was posted.
            LoggingController.InsertLogItem(LogItemType.Delete, "Deployment Log of server '" + computerName + "' cleared.", User.Current());
        }

        /// <summary>
        /// Replaces the servers table with every scan server row, sorted by server name.
        /// </summary>
        private static void GetScanServers(ref DataTable servers)
        {
            servers = DB.ExecuteDataset("SELECT * FROM tsysASServers ORDER BY ServerName");
        }

        /// <summary>
        /// Runs for both adding and editing a step. It reads the fields every step type shares,
        /// then hands over to the Save method for the type, which reads its own fields, calls
        /// SaveStep and writes the JSON result itself.
        /// </summary>
        private static void UpdateOrCreateStep()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                // Here id is the package id. A missing or non-numeric id, type, fail or success
                // makes int.Parse throw, and the catch below returns that as the error.
                int packageId = int.Parse(context.Request["id"]);
                string stepName = context.Request["stepName"];
                // Only the empty string is refused here; the message reaches the user through the
                // error JSON.
                if (stepName == "")
                {
                    throw new ArgumentException("Step name must be filled in!");
                }

                // fail and success are step numbers, stored as OnFailure and OnSuccess, naming the
                // step that follows when this one fails or succeeds.
                int stepType = int.Parse(context.Request["type"]);
                int fail = int.Parse(context.Request["fail"]);
                int success = int.Parse(context.Request["success"]);

                // The numbers are the step type ids also used to look up tsysPackageStepTypes. A
                // type outside 1 to 6 matches no case, so no step is saved and no response is
                // written.
                switch (stepType)
                {
                    // install
                    case 1:
                        SaveInstallStep(packageId, stepName, stepType, fail, success);
                        break;
                    // command
                    case 2:
                        SaveCommandStep(packageId, stepName, stepType, fail, success);
                        break;
                    // kill
                    case 3:
                        SaveKillProcessStep(packageId, stepName, stepType, fail, success);
                        break;
                    // script
                    case 4:
                        SaveScriptStep(packageId, stepName, stepType, fail, success);
                        break;
                    // condition-step
                    case 5:
                        SaveConditionStep(packageId, stepName, stepType, fail, success);
                        break;
                    //MSI Uninstall
                    case 6:
                        SaveMSIUninstallStep(packageId, stepName, stepType, fail, success);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The Save methods catch their own errors inside their try blocks, so this catch
                // sees failures in the shared fields read above. CustomException is kept out of
                // the file log; any other error is logged first. Either way the message goes back
                // as JSON with Error set.
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
                context.Response.Write(returnObject.GetJson());
            }
        }

        /// <summary>
        /// Saves an install step (type 1). It checks path, command and success codes, builds the
        /// MSI option string and stores everything through SaveStep; the response is one JSON
        /// object holding either the new grid row or the error.
        /// </summary>
        private static void SaveInstallStep(int packageID, string stepName, int stepType, int failure, int success)
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                string path = context.Request["path"];
                // Only the exact value "," is refused. The request collection joins the values of
                // a repeated key with commas, so this is how two empty fields named path arrive.
                if (path == ",")
                {
                    throw new ArgumentException("There is no path filled in!");
                }
                string command = context.Request["command"];
                if (command == "")
                {
                    throw new ArgumentException("There is no command!");
                }
                // The key is read as succesCodes, so the form must post under that spelling. The
                // value is stored as the step's Exitcodes.
                string exitcodes = context.Request["succesCodes"];
                if (exitcodes == "")
                {
                    throw new ArgumentException("You must at least fill in one success code!");
                }

                string parameters = context.Request["parameters"];
                StringBuilder msiOperations = new StringBuilder();

                // Each of the three MSI options becomes "" when absent, so the string built below
                // never holds the text of a null.
                string msiOperation = (context.Request["msiOperation"] != null) ? context.Request["msiOperation"] : ""; // installtype
                string msiQuiet = (context.Request["msiQuiet"] != null) ? context.Request["msiQuiet"] : ""; // quiet
                string msiNoRestart = (context.Request["msiNoRestart"] != null) ? context.Request["msiNoRestart"] : ""; // norestart
                // A ticked checkbox posts "on" and an unticked one posts nothing, so any other
                // value, including a missing field, means false.
                bool editMode = context.Request["editMode"] == "on";

                // The three options are joined with single spaces whether or not they are set.
                // With an operation X, a quiet value Y and no norestart value the result is "X Y "
                // with a trailing space; with none set it is two spaces. SaveStep trims it when
                // editing, while InsertStep stores it as built.
                msiOperations.Append(msiOperation);
                msiOperations.Append(" ");
                msiOperations.Append(msiQuiet);
                msiOperations.Append(" ");
                msiOperations.Append(msiNoRestart);

                int stepID = 0;
                int stepNr = 0;

                // stepID and stepNr start at 0 and are filled by SaveStep: on add with the new
                // row's id and the next position, on edit with the edited row's id and its stored
                // position. The MSI name and version are not used by this type and are stored
                // empty.
                SaveStep(ref stepID,
                          packageID,
                          ref stepNr,
                          stepName,
                          stepType,
                          failure,
                          success,
                          exitcodes,
                          command,
                          path,
                          parameters,
                          msiOperations.ToString(),
                          "",
                          "",
                          editMode);

                // The grid row lists, in order, the step number, step id, the HTML-encoded name,
                // the name of the step type, the success and failure targets and two empty cells.
                returnObject.AddedRows.Add(new string[] {
                                stepNr.ToString(),
                                stepID.ToString(),
                                HttpUtility.HtmlEncode(stepName),
                                GetStepTypeByID(stepType),
                                success.ToString(),
                                failure.ToString(),
                                "",
                                ""});
            }
            catch (Exception ex)
            {
                // SaveStep logs its failures and rethrows them as CustomException, so this check
                // keeps them from reaching the file log a second time; the validation errors above
                // are ArgumentExceptions and are logged here.
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            context.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Saves a condition step (type 5). The step row is saved first with every text field
        /// empty, then the conditions posted as JSON are inserted, updated or removed to match the
        /// form.
        /// </summary>
        private static void SaveConditionStep(int packageID, string stepName, int stepType, int failure, int success)
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();
            try
            {
                string conditionsValue = context.Request["conditions"];
                // Only the literal empty JSON object is refused at this point.
                if (conditionsValue == "{}")
                {
                    throw new ArgumentException("You must create at least one condition!");
                }

                int stepID = 0;
                int stepNr = 0;

                // The step is saved before any condition is read, so the step exists even if the
                // condition work below fails.
                SaveStep(ref stepID,
                          packageID,
                          ref stepNr,
                          stepName,
                          stepType,
                          failure,
                          success,
                          "",
                          "",
                          "",
                          "",
                          "",
                          "",
                          "",
                          false);

                // Failures in the condition work are caught here rather than by the outer catch,
                // so the step's grid row is still added below, together with the error message.
                try
                {
                    //Create conditions
                    //get the old conditions
                    DataTable oldConditions = null;

                    // On add, the new step has no stored conditions yet. On edit, the current
                    // condition ids are read before saving, so ones dropped in the form can be
                    // deleted afterwards. A stepID of 0 (no step saved) skips this.
                    if (stepID != 0)
                    {
                        oldConditions = DB.ExecuteDataset("SELECT ConditionID FROM tsysPackageStepConditions WHERE PackageStepID = @stepID",
                                                                DB.NewDBParameter("@stepID", stepID));
                    }

                    // Expects a JSON object whose values are string arrays of six entries: type
                    // id, condition id, first specification, second specification, condition name
                    // id and value. For example {"k":["2","new_1","a","b","0","c"]} adds a new
                    // condition of type 2 with no condition name; the keys are not used. A shorter
                    // array throws when a missing index is read, and the inner catch reports it.
                    var returnedConditions = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(conditionsValue);
                    foreach (var condition in returnedConditions)
                    {
                        List<string> trueCondition = condition.Value; //The true values of each condition. 

                        // The first entry is parsed as an int and cast straight to
                        // DeploymentConditionType.
                        DeploymentConditionType conditionType = (DeploymentConditionType)int.Parse(trueCondition[0]);

                        string spec1 = "";
                        // A JSON null in a text entry becomes an empty string; present values are
                        // trimmed.
                        if (trueCondition[2] != null)
                        {
                            spec1 = trueCondition[2].Trim();
                        }

                        int conditionNameId = 0;

                        // A null name id stays 0, which both the insert and the update store as
                        // NULL.
                        if (trueCondition[4] != null)
                        {
                            conditionNameId = int.Parse(trueCondition[4]);
                        }

                        string spec2 = "";

                        if (trueCondition[3] != null)
                        {
                            spec2 = trueCondition[3].Trim();
                        }

                        string value = "";
                        if (trueCondition[5] != null)
                        {
                            value = trueCondition[5].Trim();
                        }

                        //If it's new, insert it. If not, update it. 
                        if (trueCondition[1].Split('_')[0] == "new")
                        {
                            // An id whose part before the first underscore is "new", such as
                            // "new_3", marks a condition created in the form and is inserted for
                            // this step. Any other id is taken as an existing ConditionID and
                            // updated in place.
                            InsertCondition(stepID, conditionType, spec1, spec2, value, conditionNameId);
                        }
                        else
                        {
                            const string sqlUpdateCondition =
                                "UPDATE tsysPackageStepConditions SET ConditionNameID = @ConditionNameID, ConditionTypeID = @ConditionTypeID," +
                                " SpecificationOne = @SpecificationOne, SpecificationTwo = @SpecificationTwo, Value = @Value " +
                                "WHERE ConditionID = @ConditionID";

                            // A name id of 0 and, for a Registry condition, a second specification
                            // of "(default)" in any letter case are stored as NULL, the same rule
                            // InsertCondition applies to new conditions.
                            DB.ExecuteNonQuery(sqlUpdateCondition,
                                DB.NewDBParameter("@ConditionNameID", conditionNameId == 0 ? (object) DBNull.Value : conditionNameId),
                                DB.NewDBParameter("@ConditionTypeID", conditionType),
                                DB.NewDBParameter("@SpecificationOne", spec1),
                                DB.NewDBParameter("@SpecificationTwo", conditionType == DeploymentConditionType.Registry && spec2.ToLowerInvariant() == "(default)" ? (object) DBNull.Value : spec2),
                                DB.NewDBParameter("@ConditionID", condition.Value[1]),
                                DB.NewDBParameter("@Value", value));

                        }
                    }
                    //delete old conditions that aren't used
                    if (oldConditions != null)
                    {
                        // Removes stored conditions the form no longer sends. Each ConditionID
                        // read before the loop above is compared as text with the second entry of
                        // every posted condition; ids of new conditions start with "new" and so
                        // match nothing, and rows inserted just now were not part of the earlier
                        // read, so they are kept.
                        foreach (DataRow dr in oldConditions.Rows)
                        {
                            //oldcondition
                            bool delete = true;
                            foreach (var condition in returnedConditions.Values)
                            {
                                //ConditionID
                                if (dr["ConditionID"].ToString() == condition[1])
                                {
                                    delete = false;
                                }
                            }
                            if (delete)
                            {
                                DB.ExecuteNonQuery("DELETE tsysPackageStepConditions WHERE ConditionID=@ConditionID",
                                    DB.NewDBParameter("@ConditionID", dr["ConditionID"]));
                            }
                        }
                    }
                }
                catch (ArgumentException ex)
                {
                    // Both catches record the message the same way and log nothing to file; the
                    // step stays saved, and conditions already written before the failure stay as
                    // they are.
                    returnObject.Error = true;
                    returnObject.Emsg = ex.Message;
                }
                catch (Exception ex)
                {
                    returnObject.Error = true;
                    returnObject.Emsg = ex.Message;
                }


                // Added even when the condition work failed, so the page receives the row and the
                // error together.
                returnObject.AddedRows.Add(new string[] {
                                stepNr.ToString(),
                                stepID.ToString(),
                                HttpUtility.HtmlEncode(stepName),
                                GetStepTypeByID(stepType),
                                success.ToString(),
                                failure.ToString(),
                                "",
                                ""});
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            context.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Saves a kill step (type 3). The process name is stored in the step's Path column and the
        /// two flag values are joined into Parameters.
        /// </summary>
        private static void SaveKillProcessStep(int packageID, string stepName, int stepType, int failure, int success)
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                string command = context.Request["command"];
                if (command == "")
                {
                    throw new ArgumentException("There is no command!");
                }
                string exitcodes = context.Request["succesCodes"];
                if (exitcodes == "")
                {
                    throw new ArgumentException("You must at least fill in one success code!");
                }
                // Passed to SaveStep as its path argument.
                string processName = context.Request["processName"];
                if (processName == "")
                {
                    throw new ArgumentException("The process Name is not filled in!");
                }

                // Either flag may be missing; a missing one adds nothing to the string, so with
                // neither posted the parameters are a single space, and with both they are the two
                // values separated by one space.
                string forceParam = context.Request["forceParam"];
                string childKillParam = context.Request["childKillParam"];
                bool editMode = context.Request["editMode"] == "on";

                string parameters;
                parameters = forceParam + " " + childKillParam;

                int stepID = 0;
                int stepNr = 0;

                // Command and success codes are required above; the MSI options, name and version
                // are not used by this type and are stored empty.
                SaveStep(ref stepID,
                          packageID,
                          ref stepNr,
                          stepName,
                          stepType,
                          failure,
                          success,
                          exitcodes,
                          command,
                          processName,
                          parameters,
                          "",
                          "",
                          "",
                          editMode);

                returnObject.AddedRows.Add(new string[] {
                                stepNr.ToString(),
                                stepID.ToString(),
                                HttpUtility.HtmlEncode(stepName),
                                GetStepTypeByID(stepType),
                                success.ToString(),
                                failure.ToString(),
                                "",
                                ""});
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            context.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Saves a script step (type 4). It asks for the same path, command, success codes and
        /// parameters as the install step but stores no MSI options.
        /// </summary>
        private static void SaveScriptStep(int packageID, string stepName, int stepType, int failure, int success)
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                string path = context.Request["path"];
                // As for the install step, only the comma-joined empty value is refused.
                if (path == ",")
                {
                    throw new ArgumentException("There is no path filled in!");
                }
                string command = context.Request["command"];
                if (command == "")
                {
                    throw new ArgumentException("There is no command!");
                }
                string exitcodes = context.Request["succesCodes"];
                if (exitcodes == "")
                {
                    throw new ArgumentException("You must at least fill in one success code!");
                }

                string parameters = context.Request["parameters"];
                bool editMode = context.Request["editMode"] == "on";

                int stepID = 0;
                int stepNr = 0;

                SaveStep(ref stepID,
                          packageID,
                          ref stepNr,
                          stepName,
                          stepType,
                          failure,
                          success,
                          exitcodes,
                          command,
                          path,
                          parameters,
                          "",
                          "",
                          "",
                          editMode);

                returnObject.AddedRows.Add(new string[] {
                                stepNr.ToString(),
                                stepID.ToString(),
                                HttpUtility.HtmlEncode(stepName),
                                GetStepTypeByID(stepType),
                                success.ToString(),
                                failure.ToString(),
                                "",
                                ""});
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            context.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Saves a command step (type 2). Only the command and the success codes are stored; path,
        /// parameters and the MSI fields are saved empty and edit mode is false.
        /// </summary>
        private static void SaveCommandStep(int packageID, string stepName, int stepType, int failure, int success)
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                string command = context.Request["command"];
                if (command == "")
                {
                    throw new ArgumentException("There is no command!");
                }
                string exitcodes = context.Request["succesCodes"];
                if (exitcodes == "")
                {
                    throw new ArgumentException("You must at least fill in one success code!");
                }

                int stepID = 0;
                int stepNr = 0;

                SaveStep(ref stepID,
                          packageID,
                          ref stepNr,
                          stepName,
                          stepType,
                          failure,
                          success,
                          exitcodes,
                          command,
                          "",
                          "",
                          "",
                          "",
                          "",
                          false);

                returnObject.AddedRows.Add(new string[] {
                                stepNr.ToString(),
                                stepID.ToString(),
                                HttpUtility.HtmlEncode(stepName),
                                GetStepTypeByID(stepType),
                                success.ToString(),
                                failure.ToString(),
                                "",
                                ""});
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            context.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Saves an MSI uninstall step (type 6), identified by the software name and an optional
        /// version; it needs no command or path, and edit mode is false.
        /// </summary>
        private static void SaveMSIUninstallStep(int packageID, string stepName, int stepType, int failure, int success)
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                string exitcodes = context.Request["succesCodes"];

                if (exitcodes == "")
                {
                    throw new ArgumentException("You must at least fill in one success code!");
                }
                string MSIName = context.Request["MSIName"];

                if (MSIName == "")
                {
                    throw new ArgumentException("The software name must be filled in!");
                }

                // The version is read without any check and may be empty.
                string MSIVersion = context.Request["MSIVersion"];

                int stepID = 0;
                int stepNr = 0;

                SaveStep(ref stepID,
                          packageID,
                          ref stepNr,
                          stepName,
                          stepType,
                          failure,
                          success,
                          exitcodes,
                          "",
                          "",
                          "",
                          "",
                          MSIName,
                          MSIVersion,
                          false);

                returnObject.AddedRows.Add(new string[] {
                                stepNr.ToString(),
                                stepID.ToString(),
                                HttpUtility.HtmlEncode(stepName),
                                GetStepTypeByID(stepType),
                                success.ToString(),
                                failure.ToString(),
                                "",
                                ""});
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            context.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Inserts or updates the step row, depending on the request's action. The comparison here
        /// is case-sensitive ("addStep"/"editStep"), while Load lowercases the action before
        /// dispatching. Any other casing reaches neither branch, and stepID and stepNr stay 0.
        /// Exceptions are logged to file and passed on to the caller, which reports the error.
        /// </summary>
        private static void SaveStep(ref int stepID, int packageID, ref int stepNr, string stepName, int stepType, int failure, int success
                                     , string exitcodes, string commandline, string path, string parameters, string msiParameters, string msiName, string msiVersion, bool editMode)
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                if (context.Request["action"] == "addStep")
                {
                    // A new step is numbered one past the current count, so it goes to the end: a
                    // package with steps 1, 2 and 3 gets step 4. This matches the numbering only
                    // while a package's steps run from 1 to n without gaps, which DelStep keeps by
                    // renumbering.
                    stepNr = GetStepCountOfPackage(packageID) + 1;
                    stepID = InsertStep(packageID, stepNr, stepName, stepType, failure, success, exitcodes, commandline, path, parameters, msiParameters, msiName, msiVersion, editMode);
                    EditChangeDetails(packageID);
                }
                else if (context.Request["action"] == "editStep")
                {
                    // On edit the step id comes from the request's stepID field, and the stored
                    // StepNr is read back so the grid row returned to the page shows the step's
                    // current position.
                    stepID = int.Parse(context.Request["stepID"]);
                    stepNr = int.Parse(DB.ExecuteDataset("SELECT stepNr FROM tsysPackageSteps WHERE PackageStepID = @PackageStepID",
                                                         DB.NewDBParameter("@PackageStepID", stepID)).Rows[0]["StepNr"].ToString());

                    // Every editable column is overwritten. Text values are trimmed, and path,
                    // command line, MSI parameters and parameters also pass through
                    // General.TransformQuotes; the step's number and package stay unchanged.
                    DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps SET
                        StepName = @StepName
                        , StepType = @StepType
                        , Path = @Path
                        , Commandline = @Commandline
                        , Parameters = @Parameters
                        , MSIParameters = @MSIParameters
                        , Exitcodes = @Exitcodes
                        , OnFailure = @OnFailure
                        , OnSuccess = @OnSuccess
                        , MSIVersion = @MSIVersion
                        , MSIName = @MSIName
                        , EditMode = @EditMode 
                         WHERE PackageStepID = @StepID",

                        DB.NewDBParameter("@StepName", stepName.Trim()),
                        DB.NewDBParameter("@StepType", stepType),
                        DB.NewDBParameter("@Path", General.TransformQuotes(path.Trim())),
                        DB.NewDBParameter("@Commandline", General.TransformQuotes(commandline.Trim())),
                        DB.NewDBParameter("@MSIParameters", General.TransformQuotes(msiParameters.Trim())),
                        DB.NewDBParameter("@Parameters", General.TransformQuotes(parameters.Trim())),
                        DB.NewDBParameter("@Exitcodes", exitcodes.Trim()),
                        DB.NewDBParameter("@OnFailure", failure),
                        DB.NewDBParameter("@OnSuccess", success),
                        DB.NewDBParameter("@StepID", stepID),
                        DB.NewDBParameter("@MSIName", msiName.Trim()),
                        DB.NewDBParameter("@MSIVersion", msiVersion.Trim()),
                        DB.NewDBParameter("@EditMode", editMode));

                    // Stamps the package as changed by the current user before the log entry is
                    // written.
                    EditChangeDetails(packageID);

                    // The package name is read only for the log text.
                    var packagename = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", packageID));
                    LoggingController.InsertLogItem(LogItemType.Modify, "Altered step '" + stepName + "' in package '" + packagename + "' (Packages).", User.Current());
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
                // Rethrowing as CustomException keeps the message text while the callers' catch
                // blocks, which skip file logging for that type, avoid logging the same error
                // twice.
                throw new CustomException(ex.Message, "");
            }
        }

        /// <summary>
        /// Inserts a step row and logs it. A failure in the insert or the log is passed on to the
        /// caller.
        /// </summary>
        private static int InsertStep(int packageID, int stepNr, string stepName, int stepType, int failure, int success
                                     , string exitcodes, string commandline, string path, string parameters, string msiParameters, string msiName, string msiVersion, bool editMode)
        {
            int stepID;
            // The new row's id comes back through ExecuteInsert's out argument. Values are stored
            // as given, without trimming; path, command line, MSI parameters and parameters pass
            // through General.TransformQuotes, as in the edit branch of SaveStep.
            DB.ExecuteInsert(@"INSERT INTO tsysPackageSteps(PackageID, StepNr, StepName, StepType, Path, Commandline, Parameters, MSIParameters, Exitcodes, OnFailure, OnSuccess, MSIName, MSIVersion, EditMode) 
                    VALUES(@PackageID, @StepNr, @StepName, @StepType, @Path, @Commandline,@Parameters, @MSIParameters, @Exitcodes, @Failure, @Succes, @MSIName, @MSIVersion, @EditMode)",
                        out stepID,
                        DB.NewDBParameter("@StepName", stepName),
                        DB.NewDBParameter("@StepType", stepType),
                        DB.NewDBParameter("@Path", General.TransformQuotes(path)),
                        DB.NewDBParameter("@Commandline", General.TransformQuotes(commandline)),
                        DB.NewDBParameter("@MSIParameters", General.TransformQuotes(msiParameters)),
                        DB.NewDBParameter("@Parameters", General.TransformQuotes(parameters)),
                        DB.NewDBParameter("@Exitcodes", exitcodes),
                        DB.NewDBParameter("@Failure", failure),
                        DB.NewDBParameter("@Succes", success),
                        DB.NewDBParameter("@PackageID", packageID),
                        DB.NewDBParameter("@StepNr", stepNr),
                        DB.NewDBParameter("@MSIName", msiName),
                        DB.NewDBParameter("@MSIVersion", msiVersion),
                        DB.NewDBParameter("@EditMode", editMode));

            // The package name is read only for the log text.
            var packagename = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", packageID));
            LoggingController.InsertLogItem(LogItemType.Add, "Added step '" + stepName + "' to package '" + packagename + "' (Packages).", User.Current());
            return stepID;
        }

        /// <summary>
        /// Handles the inline rename of a step. The new name comes from the request's value field
        /// and is stored as posted; the change details are then stamped on the package that owns
        /// the step.
        /// </summary>
        private static void EditStepName()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            string stepName = context.Request["value"];
            string PackageStepID = context.Request["stepID"];

            DB.ExecuteNonQuery("UPDATE tsysPackageSteps SET StepName=@StepName WHERE PackageStepID=@PackageStepID",
                                            DB.NewDBParameter("@PackageStepID", PackageStepID),
                                            DB.NewDBParameter("@StepName", stepName));

            // The owning package id is looked up from the step row, because the request carries
            // only the step id.
            EditChangeDetails(int.Parse(DB.ExecuteScalar("SELECT PackageID FROM tsysPackageSteps WHERE PackageStepID = @PackageStepID",
                                                                            DB.NewDBParameter("@PackageStepID", PackageStepID)).ToString()));

            // The name echoed back to the page is HTML-encoded.
            returnObject.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["value"]) });

            context.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Swaps the positions of two steps and rewrites the OnSuccess and OnFailure references in
        /// the package so they follow the steps to their new numbers. The request gives stepNr and
        /// stepID for one step and swapNr and swapID for the other; the numbers are taken as posted
        /// and not read from the table.
        /// </summary>
        private static void ChangeStepNr()
        {
            HttpContext context = HttpContext.Current;
            int packageID;
            int swapNr;

            int stepNr = int.Parse(context.Request["stepNr"]);
            int stepID = int.Parse(context.Request["stepID"]);
            int swapID = int.Parse(context.Request["swapID"]);
            swapNr = int.Parse(context.Request["swapNr"]);
            packageID = int.Parse(context.Request["packageID"]);

            // The numbers are swapped first: the step stepID gets swapNr and the step swapID gets
            // stepNr. The reference updates below run afterwards, so their StepNr filters see the
            // new numbers.
            DB.ExecuteNonQuery("UPDATE tsysPackageSteps SET StepNr=@StepNr WHERE PackageStepID=@PackageStepID",
                               DB.NewDBParameter("@StepNr", swapNr),
                               DB.NewDBParameter("@PackageStepID", stepID));

            DB.ExecuteNonQuery("UPDATE tsysPackageSteps SET StepNr=@StepNr WHERE PackageStepID=@PackageStepID",
                               DB.NewDBParameter("@StepNr", stepNr),
                               DB.NewDBParameter("@PackageStepID", swapID));

            // OnSuccess references are swapped through 0 as a marker. With stepNr 2 and swapNr 3,
            // rows pointing to 2 are set to 0, rows pointing to 3 are set to 2, then rows at 0 are
            // set to 3. The first update skips the row now numbered swapNr and the second the row
            // now numbered stepNr.
            DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps SET OnSuccess=0 WHERE OnSuccess=@stepNr AND StepNr <> @swapNr AND PackageID=@PackageID",
                                DB.NewDBParameter("@stepNr", stepNr),
                                DB.NewDBParameter("@swapNr", swapNr),
                                DB.NewDBParameter("@PackageID", packageID));

            DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps SET OnSuccess=@stepNr WHERE OnSuccess=@swapNr AND StepNr <> @stepNr AND PackageID=@PackageID",
                                DB.NewDBParameter("@stepNr", stepNr),
                                DB.NewDBParameter("@swapNr", swapNr),
                                DB.NewDBParameter("@PackageID", packageID));

            // Rows left at 0 take swapNr, which completes the swap of success targets.
            DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps SET OnSuccess=@swapNr WHERE OnSuccess=0 AND PackageID=@PackageID",
                                DB.NewDBParameter("@swapNr", swapNr),
                                DB.NewDBParameter("@PackageID", packageID));

            // OnFailure uses the same marker in the opposite order: rows pointing to swapNr go to
            // 0, rows pointing to stepNr go to swapNr, then the rows at 0 take stepNr. With stepNr
            // 2 and swapNr 3, failure targets of 3 become 2 and those of 2 become 3.
            DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps SET OnFailure=0 WHERE OnFailure=@swapNr AND StepNr <> @stepNr AND PackageID=@PackageID",
                                DB.NewDBParameter("@swapNr", swapNr),
                                DB.NewDBParameter("@stepNr", stepNr),
                                DB.NewDBParameter("@PackageID", packageID));

            DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps SET OnFailure=@swapNr WHERE OnFailure=@stepNr AND StepNr <> @swapNr AND PackageID=@PackageID",
                                DB.NewDBParameter("@swapNr", swapNr),
                                DB.NewDBParameter("@stepNr", stepNr),
                                DB.NewDBParameter("@PackageID", packageID));


            DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps SET OnFailure=@stepNr WHERE OnFailure=0 AND PackageID=@PackageID",
                                DB.NewDBParameter("@stepNr", stepNr),
                                DB.NewDBParameter("@PackageID", packageID));

            EditChangeDetails(packageID);

            // The name is read by step id after the swap, so it is the name of the step that was
            // moved; the log entry also carries the old and new numbers.
            var stepname = (string)DB.ExecuteScalar("SELECT StepName FROM tsysPackageSteps WHERE PackageStepID = @id ", DB.NewDBParameter("@id", stepID));
            var packagename = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", packageID));
            LoggingController.InsertLogItem(LogItemType.Modify, "Altered order of step '" + stepname + "' in package '" + packagename + "' (Packages).", stepNr, swapNr, User.Current());
        }

        /// <summary>
        /// Deletes a step, closes the gap in the numbering and repoints references: a reference to
        /// the deleted step becomes -1, and references to later steps drop by one so they still
        /// point to the same step.
        /// </summary>
        private static void DelStep()
        {
            HttpContext context = HttpContext.Current;
            int stepID, TotalStepNr, DeletedStepNr;
            // Note the naming: stepNr holds the posted PackageStepID of the step to delete, and
            // stepID below receives that step's StepNr.
            int stepNr = int.Parse(context.Request["stepID"]);
            int PackageID, onSuccess, OnFailure, currentID;
            PackageID = int.Parse(DB.ExecuteScalar("SELECT PackageID FROM tsysPackageSteps WHERE PackageStepID = @id ", DB.NewDBParameter("@id", stepNr)).ToString());

            DataTable Steps;
            // All the package's steps are read once, ordered by StepNr, and the values in this
            // table drive every update below, so the renumbering does not change what the
            // reference checks compare.
            Steps = DB.ExecuteDataset(@"SELECT PackageStepID, StepNr, onSuccess, onFailure FROM tsysPackageSteps WHERE PackageID = @p ORDER BY StepNr ",
                                        DB.NewDBParameter("@p", PackageID));
            // The primary key lets Rows.Find locate the deleted step by its PackageStepID.
            Steps.PrimaryKey = new DataColumn[] { Steps.Columns["PackageStepID"] };
            TotalStepNr = Steps.Rows.Count - 1;

            // DeletedStepNr is the deleted step's index in the sorted table and TotalStepNr the
            // last index, so the renumbering below runs only when the deleted step is not the last
            // one.
            DeletedStepNr = Steps.Rows.IndexOf(Steps.Rows.Find(stepNr));
            stepID = int.Parse(Steps.Rows[DeletedStepNr]["StepNr"].ToString());

            if (DeletedStepNr != TotalStepNr)
            {
                // renumber the following steps
                for (int i = 1; i + DeletedStepNr < Steps.Rows.Count; i++)
                {
                    // Each later row gets the number stepID + i - 1. Deleting step 2 of steps 1 to
                    // 4: the row at index 2 (number 3) becomes 2 and the row at index 3 (number 4)
                    // becomes 3.
                    currentID = int.Parse(Steps.Rows[DeletedStepNr + i]["PackageStepID"].ToString());

                    DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps 
                                        SET StepNr=@StepNr WHERE PackageStepID=@PackageStepID",
                                       DB.NewDBParameter("@PackageStepID", currentID),
                                       DB.NewDBParameter("@StepNr", stepID + i - 1));
                }
            }

            // References are fixed for every row of the package, including the one about to be
            // deleted, using the numbers read before the renumbering.
            foreach (DataRow dr in Steps.Rows)
            {
                onSuccess = int.Parse(dr["onSuccess"].ToString());
                OnFailure = int.Parse(dr["onFailure"].ToString());
                currentID = int.Parse(dr["PackageStepID"].ToString());
                // With step 2 deleted, a success target of 2 becomes -1, a target of 4 becomes 3,
                // and a target of 1 is left alone.
                if (onSuccess == stepID)
                {
                    DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps SET OnSuccess = @onSuccess WHERE PackageStepID = @PackageStepID",
                                    DB.NewDBParameter("@onSuccess", -1),
                                    DB.NewDBParameter("@PackageStepID", currentID));
                }
                else if (onSuccess > stepID)
                {
                    DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps SET OnSuccess = @onSuccess WHERE PackageStepID = @PackageStepID",
                                    DB.NewDBParameter("@onSuccess", onSuccess - 1),
                                    DB.NewDBParameter("@PackageStepID", currentID));
                }
                // The same rule for failure targets: equal to the deleted number becomes -1,
                // larger values drop by one.
                if (OnFailure == stepID)
                {
                    DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps SET OnFailure = @OnFailure WHERE PackageStepID = @PackageStepID",
                                    DB.NewDBParameter("@OnFailure", -1),
                                    DB.NewDBParameter("@PackageStepID", currentID));
                }
                else if (OnFailure > stepID)
                {
                    DB.ExecuteNonQuery(@"UPDATE tsysPackageSteps SET OnFailure = @OnFailure WHERE PackageStepID = @PackageStepID",
                                    DB.NewDBParameter("@OnFailure", OnFailure - 1),
                                    DB.NewDBParameter("@PackageStepID", currentID));
                }
            }
            {
                // The name is read before the delete so the log entry can still show it; the row
                // is deleted only after the other rows have been repointed.
                var stepname = (string)DB.ExecuteScalar("SELECT StepName FROM tsysPackageSteps WHERE PackageStepID = @id ", DB.NewDBParameter("@id", stepNr));
                DB.ExecuteNonQuery("DELETE tsysPackageSteps WHERE PackageStepID=@PackageStepID",
                                    DB.NewDBParameter("@PackageStepID", stepNr));
                EditChangeDetails(PackageID);
                {
                    var packagename = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", PackageID));
                    LoggingController.InsertLogItem(LogItemType.Modify, "Deleted step '" + stepname + "' in package '" + packagename + "' (Packages).", User.Current());
                }
            }
        }

        /// <summary>
        /// Fills the step list and the package row for the package named by the request's id; both
        /// helpers read that same field.
        /// </summary>
        private static void LoadSteps(ref DataTable steps, ref DataRow editPackage)
        {
            GetSteps(ref steps);
            GetCurrentPackage(ref editPackage);
        }

        private static void LoadAddStep(ref DataTable stepTypes, ref DataTable steps, ref DataTable conditionTypes, ref Dictionary<int, DataTable> conditionNames, ref DataTable software, ref List<string> oss)
        {
            GetSteps(ref steps);
            GetStepTypes(ref stepTypes);
            GetConditionTypes(ref conditionTypes);
            // Condition names are built after the condition types because GetConditionNames runs
            // one query per type row.
            GetConditionNames(ref conditionNames, conditionTypes);
            // Unlike Getsoftwarelist, this list is not limited to MSI entries and has no search
            // filter; DISTINCT leaves one row per name and version pair.
            software = DB.ExecuteDataset(@"SELECT DISTINCT su.SoftwareName, s.SoftwareVersion FROM tblSoftware s
                                           JOIN tblSoftwareUni su ON su.SoftID = s.SoftID");

            //OS
            DataTable dtOs = DB.ExecuteDataset(@"SELECT DISTINCT OSName, MAX(SortOrder) as SortOrder FROM tsysOS WHERE OSCode <> '0' GROUP BY OSName ORDER BY SortOrder DESC");
            // OS names come one per name, each grouped with its highest SortOrder and listed from
            // highest to lowest; rows whose OSCode is '0' are left out.
            oss = dtOs.AsEnumerable().Select(row => (string)row["OSName"]).ToList();
        }

        /// <summary>
        /// Answers a grid's server-side search for MSI software: the first and second search fields
        /// filter name and version, and the result is written as a JSON object with two totals and
        /// an aaData array of rows keyed "0" and "1".
        /// </summary>
        private static void Getsoftwarelist()
        {
            StringBuilder b = new StringBuilder();
            string resultString;
            HttpContext context = HttpContext.Current;

            // Both search terms are wrapped in % for a LIKE match anywhere in the text; an empty
            // or missing term becomes "%%" and matches every value.
            string name = '%' + context.Request["sSearch_0"] + '%';
            string version = '%' + context.Request["sSearch_1"] + '%';

            b = new StringBuilder();
            DataTable dtSoftware = DB.ExecuteDataset(@"SELECT DISTINCT su.SoftwareName, s.SoftwareVersion FROM tblSoftware s
                             JOIN tblSoftwareUni su ON su.SoftID = s.SoftID
                             WHERE s.MSI = @msi
                             AND su.SoftwareName LIKE @softName
                             AND s.SoftwareVersion LIKE @version",
                             DB.NewDBParameter("@softName", name),
                             DB.NewDBParameter("@version", version),
                             DB.NewDBParameter("@msi", true));
            int iTotalRecords, iTotalDisplayRecords;
            // Both totals are the size of the filtered result, since no other count is queried.
            iTotalRecords = iTotalDisplayRecords = dtSoftware.Rows.Count;
            foreach (DataRow dataRow in dtSoftware.AsEnumerable())
            {
                b.Append("{");
                // Each value is HTML-encoded and then turned into a JSON literal by
                // JSONHelper.ToJSON before it is placed in the row object.
                b.Append(string.Format("\"0\":{0},", JSONHelper.ToJSON(HttpUtility.HtmlEncode(dataRow["softwareName"].ToString()))));
                b.Append(string.Format("\"1\":{0}", JSONHelper.ToJSON(HttpUtility.HtmlEncode(dataRow["softwareVersion"].ToString()))));
                b.Append("},");
            }

            resultString = b.ToString();
            // Removes the comma after the last row object; with no rows the string is empty and
            // aaData becomes [].
            if (resultString.Length > 1)
            {
                resultString = resultString.Remove(resultString.Length - 1);
            }

            // Compose JSON partition this way.
            b.Clear();
            // Two rows give {"iTotalRecords": 2,"iTotalDisplayRecords": 2,"aaData":
            // [{...},{...}]}.
            b.Append("{");
            b.Append("\"iTotalRecords\": ");
            b.Append(iTotalRecords);
            b.Append(",");
            b.Append("\"iTotalDisplayRecords\": ");
            b.Append(iTotalDisplayRecords);
            b.Append(",");
            b.Append("\"aaData\": [");
            b.Append(resultString);
            b.Append("]");
            b.Append("}");
            resultString = b.ToString();

            // Clears buffered output before writing, so only this JSON follows in the response.
            context.Response.Clear();
            context.Response.Write(resultString);
        }

        /// <summary>
        /// Reads the steps of the package whose id is in the request's id field, with the name of
        /// each step's type in place of its number, ordered by position.
        /// </summary>
        private static void GetSteps(ref DataTable steps)
        {
            int PackageID = int.Parse(HttpContext.Current.Request["id"]);
            steps = DB.ExecuteDataset(@"SELECT s.PackageStepID, s.StepNr, s.StepName , s.OnFailure, s.OnSuccess, st.StepTypeName StepType 
                                        FROM tsysPackageSteps s 
                                        JOIN tsysPackageStepTypes st ON st.StepType = s.StepType 
                                        WHERE s.PackageID = @p1 
                                        ORDER BY s.StepNr",
                                        DB.NewDBParameter("@p1", PackageID));
            // Keyed by PackageStepID so a step can be looked up with Rows.Find.
            steps.PrimaryKey = new DataColumn[] { steps.Columns["PackageStepID"] };
        }

        /// <summary>
        /// Loads one step for the edit form. currentStep is the first row for the request's stepId,
        /// and Rows[0] throws when there is none; the step list still uses the package id in the
        /// request's id field.
        /// </summary>
        private static void GetCurrentStep(ref DataTable steps, ref DataRow currentStep, ref DataTable stepTypes,
            ref DataTable conditions, ref DataTable conditionTypes, ref Dictionary<int, DataTable> conditionNames, ref List<string> oss)
        {
            int stepId = int.Parse(HttpContext.Current.Request["stepId"]);
            currentStep = DB.ExecuteDataset("SELECT * FROM tsysPackageSteps WHERE PackageStepID = @p1",
                                                DB.NewDBParameter("@p1", stepId)).Rows[0];
            GetStepTypes(ref stepTypes);
            GetSteps(ref steps);
            GetStepConditions(ref conditions);
            GetConditionTypes(ref conditionTypes);
            GetConditionNames(ref conditionNames, conditionTypes);

            //OS
            DataTable dtOs = DB.ExecuteDataset(@"SELECT DISTINCT OSName, MAX(SortOrder) as SortOrder FROM tsysOS WHERE OSCode <> '0' GROUP BY OSName ORDER BY SortOrder DESC");
            oss = dtOs.AsEnumerable().Select(row => (string)row["OSName"]).ToList();
        }

        /// <summary>
        /// Every step type row, used for the type choices.
        /// </summary>
        private static void GetStepTypes(ref DataTable stepTypes)
        {
            stepTypes = DB.ExecuteDataset("SELECT * FROM tsysPackageStepTypes");
        }

        private static string GetStepTypeByID(int id)
        {
            // Returns the display name for a step type id; Rows[0] throws when the id has no row,
            // and in the Save methods that reaches their catch and becomes the error response.
            return DB.ExecuteDataset("SELECT StepTypeName FROM tsysPackageStepTypes WHERE StepType = @p", DB.NewDBParameter("@p", id)).Rows[0][0].ToString();
        }

        /// <summary>
        /// Tells whether any other step of the same package points to this step's number through
        /// OnSuccess or OnFailure. The result is written to the response as True or False and also
        /// returned.
        /// </summary>
        private static bool isReferenced()
        {
            HttpContext context = HttpContext.Current;

            int stepid = int.Parse(context.Request["id"]);

            // All three subqueries use the same step id: one gives its StepNr, one its PackageID,
            // and the last condition leaves the step itself out, so a step pointing to itself does
            // not count.
            const string sqlQuery = @"SELECT PackageStepID FROM tsysPackageSteps 
                                    WHERE (OnSuccess IN (SELECT StepNr FROM tsysPackageSteps WHERE PackageStepID = @id) 
                                    OR OnFailure IN (SELECT StepNr FROM tsysPackageSteps WHERE PackageStepID = @id))
                                    AND PackageID IN (SELECT PackageID FROM tsysPackageSteps WHERE PackageStepID = @id) 
                                    AND PackageStepID <> @id";

            var result = DB.ExecuteDataset(sqlQuery, DB.NewDBParameter("@id", stepid)).Rows.Count != 0;

            context.Response.Write(result);
            return result;
        }

        /// <summary>
        /// Creates a package from the add form. Durations are turned into seconds before storing,
        /// the new id comes back from InsertPackage, and the response is a JSON row for the package
        /// grid or the error.
        /// </summary>
        private static void AddPackage()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();
            try
            {
                string packageName = context.Request["packageName"];

                // Only an empty name is refused; the name is trimmed when inserted.
                if (packageName == "")
                {
                    throw new ArgumentException("Name must be filled in!");
                }

                string desc = context.Request["description"];

                //MINUTES
                int minutes = int.Parse(context.Request["timeOutMins"]);

                // HOURS
                int hours = int.Parse(context.Request["timeOutHours"]);
                // The maximum duration is kept in seconds: 30 minutes and 1 hour give 30*60 +
                // 1*3600 = 5400.
                int maxDuration = (minutes * 60) + (hours * 3600);

                // Zero minutes together with zero hours are refused with this message.
                if (maxDuration == 0)
                {
                    throw new ArgumentException("Maximum duration must be at least 1 minute!");
                }

                int shutdownOption = 0;

                // A missing shutdown option means 0, and with option 0 the time fields below are
                // not read at all.
                if (context.Request["shutdownOption"] != null)
                {
                    shutdownOption = int.Parse(context.Request["shutdownOption"]);
                }

                int sec = 0;
                int min = 0;
                int hour = 0;


                if (shutdownOption != 0)
                {
                    // seconds
                    sec = int.Parse(context.Request["shutdownSec"]);

                    // min
                    min = int.Parse(context.Request["shutdownMin"]);
                    // hour
                    hour = int.Parse(context.Request["shutdownHour"]);
                }
                // Shutdown time in seconds: 30 seconds, 5 minutes and 0 hours give 30 + 300 + 0 =
                // 330; with option 0 it stays 0.
                int shutdownTime = sec + (min * 60) + (hour * 3600);

                // Checked by presence only, as with an HTML checkbox: any posted value turns
                // rescan on, and a missing field turns it off.
                bool rescan = context.Request["rescan"] != null;

                //Runmode
                int runMode = int.Parse(context.Request["runMode"]);

                //Insert the package. 
                int packageID = InsertPackage(packageName, desc, shutdownOption, maxDuration, shutdownTime, rescan, runMode);


                // This grid row reports the package as enabled.
                returnObject.AddedRows.Add(new string[] { bool.TrueString,
                                                "",
                                                HttpUtility.HtmlEncode(packageName),
                                                packageID.ToString(),
                                                ""
                                                });

                //writing a log
                LoggingController.InsertLogItem(LogItemType.Add, "Added package: '" + context.Request["packagename"] + "' (Packages).", User.Current());
            }
            catch (Exception ex)
            {
                // Parse failures of the numeric fields, the empty-name and zero-duration checks
                // and insert errors all end here.
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            context.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Inserts a package, using the current user as creator. A failure is thrown to the caller,
        /// which reports it.
        /// </summary>
        private static int InsertPackage(string name, string description, int shutdownOption, int maxDuration, int shutdownTime, bool rescan, int runMode)
        {
            int packageID;
            try
            {
                // Only the name is trimmed; the creator is the current user's display name, and
                // the new PackageID comes back through the out argument.
                DB.ExecuteInsert(@"INSERT INTO tsysPackages(PackageName, Description, Timeout, Rescan ,ShutdownOption, ShutdownTime, Createdby, RunMode) VALUES( @PackageName, @Description, @Timeout, @Rescan, @ShutdownOption, @ShutdownTime, @Createdby, @RunMode)",
                                 out packageID,
                                 DB.NewDBParameter("@Description", description),
                                 DB.NewDBParameter("@PackageName", name.Trim()),
                                 DB.NewDBParameter("@ShutdownOption", shutdownOption),
                                 DB.NewDBParameter("@Timeout", maxDuration),
                                 DB.NewDBParameter("@Rescan", rescan),
                                 DB.NewDBParameter("@ShutdownTime", shutdownTime),
                                 DB.NewDBParameter("@Createdby", User.Current().Displayname),
                                 DB.NewDBParameter("@RunMode", runMode));
            }
            catch (Exception)
            {
                throw;
            }
            return packageID;
        }

        /// <summary>
        /// Handles the inline rename of a package. The old name is read first so the log entry can
        /// hold both names; the response echoes the new name HTML-encoded.
        /// </summary>
        private static void EditPackageName()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            string packageName = context.Request["value"];
            string PackageID = context.Request["PackageID"];
            var oldName = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", PackageID));

            DB.ExecuteNonQuery("UPDATE tsysPackages SET PackageName = @PackageName WHERE PackageID=@PackageID",
                               DB.NewDBParameter("@PackageID", PackageID),
                               DB.NewDBParameter("@PackageName", packageName.Trim()),
                               DB.NewDBParameter("@Changedby", User.Current().Displayname));

            returnObject.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(packageName) });
            EditChangeDetails(int.Parse(PackageID));
            context.Response.Write(returnObject.GetJson());
            LoggingController.InsertLogItem(LogItemType.Modify, "Altered name of package: '" + oldName + "' (Packages).", oldName, packageName, User.Current());
        }

        /// <summary>
        /// Saves a new package description as posted, without trimming, and logs the old and new
        /// text. Unlike the name edit, it writes nothing to the response.
        /// </summary>
        private static void EditPackageDescription()
        {
            HttpContext context = HttpContext.Current;
            string value = context.Request["value"];
            string id = context.Request["id"];
            var oldValue = (string)DB.ExecuteScalar("Select description from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", id));
            var packagename = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", id));
            DB.ExecuteNonQuery("UPDATE tsysPackages SET Description=@Description WHERE PackageID=@PackageID",

                               DB.NewDBParameter("@PackageID", id),
                               DB.NewDBParameter("@Description", value),
                               DB.NewDBParameter("@Changedby", User.Current().Displayname));
            EditChangeDetails(int.Parse(id));
            LoggingController.InsertLogItem(LogItemType.Modify, "Altered description of package: '" + packagename + "' (Packages).", oldValue, value, User.Current());
        }

        /// <summary>
        /// Sets the final action of a package. HasSchedule runs before the update, so a package
        /// with an enabled, visible schedule leads to UpdateController.Update for deployment.
        /// </summary>
        private static void EditShutdownOption()
        {
            HttpContext context = HttpContext.Current;

            int value = int.Parse(context.Request["value"]);
            string id = context.Request["id"];
            HasSchedule(id);
            // The cast to int expects ShutdownOption to be stored as a non-null int.
            int oldValue = (int)DB.ExecuteScalar("Select ShutdownOption from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", id));
            var packagename = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", id));

            DB.ExecuteNonQuery("UPDATE tsysPackages SET ShutdownOption=@ShutdownOption WHERE PackageID=@PackageID",
                               DB.NewDBParameter("@PackageID", id),
                               DB.NewDBParameter("@ShutdownOption", value),
                               DB.NewDBParameter("@Changedby", User.Current().Displayname));

            EditChangeDetails(int.Parse(id));

            string newValueString = "";
            string oldValueString = "";
            // Values 0, 1 and 2 get names for the log; any other value logs as an empty string.
            switch (oldValue)
            {
                case 0:
                    oldValueString = "No final action";
                    break;
                case 1:
                    oldValueString = "Shutdown";
                    break;
                case 2:
                    oldValueString = "Reboot";
                    break;
            }
            switch (value)
            {
                case 0:
                    newValueString = "No final action";
                    break;
                case 1:
                    newValueString = "Shutdown";
                    break;
                case 2:
                    newValueString = "Reboot";
                    break;
            }
            LoggingController.InsertLogItem(LogItemType.Modify, "Altered final action of package: '" + packagename + "' (Packages).", oldValueString, newValueString, User.Current());
        }

        /// <summary>
        /// Sets the package's shutdown time from seconds, minutes and hours and logs the old and
        /// new times split into hours, minutes and seconds.
        /// </summary>
        private static void EditShutdownTime()
        {
            HttpContext context = HttpContext.Current;
            int sec = int.Parse(context.Request["secs"]);
            int min = int.Parse(context.Request["mins"]);
            int hour = int.Parse(context.Request["hours"]);
            string id = context.Request["id"];

            var oldValue = (int)DB.ExecuteScalar("Select ShutdownTime from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", id));
            var packagename = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", id));
            HasSchedule(id);
            // Stored in seconds: 15 seconds, 2 minutes and 1 hour give 15 + 120 + 3600 = 3735.
            int value = sec + (min * 60) + (hour * 3600);
            DB.ExecuteNonQuery("UPDATE tsysPackages SET ShutdownTime=@ShutdownTime WHERE PackageID=@PackageID",
                               DB.NewDBParameter("@PackageID", id),
                               DB.NewDBParameter("@ShutdownTime", value));

            EditChangeDetails(int.Parse(id));

            // The new time is logged as entered, not normalized, so 90 minutes stays as 0 hours
            // and 90 mins.
            string newTime = hour + " hours, " + min + " mins, " + sec + " secs";

            //Split the old value into hours, mins and secs
            double resultingSecs = oldValue % 3600 % 60;
            // The stored old value is split back: 3725 seconds leaves 3725 % 3600 = 125, giving 5
            // seconds (125 % 60), 2 minutes (floor of 125 / 60) and 1 hour (floor of 3725 / 3600).
            double resultingMins = Math.Floor((oldValue % 3600) / 60d);
            double resultingHours = Math.Floor(oldValue / 3600d);
            string oldTime = resultingHours + " hours, " + resultingMins + " mins, " + resultingSecs + " secs";

            LoggingController.InsertLogItem(LogItemType.Modify, "Altered shutdown time of package: '" + packagename + "' (Packages).", oldTime, newTime, User.Current());
        }

        /// <summary>
        /// Sets the package's maximum duration from minutes and hours, stored in seconds as
        /// AddPackage stores it: 45 minutes and 2 hours give 45*60 + 2*3600 = 9900.
        /// </summary>
        private static void EditTimeout()
        {
            HttpContext context = HttpContext.Current;
            int min = int.Parse(context.Request["mins"]);
            int hours = int.Parse(context.Request["hours"]);
            string id = context.Request["id"];


            int value = (min * 60) + (hours * 3600);
            int oldValue = (int)DB.ExecuteScalar("Select Timeout from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", id));
            var packagename = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", id));
            DB.ExecuteNonQuery("UPDATE tsysPackages SET Timeout=@Timeout WHERE PackageID=@PackageID",
                               DB.NewDBParameter("@PackageID", id),
                               DB.NewDBParameter("@Timeout", value));

            EditChangeDetails(int.Parse(id));

            string newValue = hours + " hours, " + min + " mins, ";


            //Split the old value into hours and mins
            double resultingMins = Math.Floor((oldValue % 3600) / 60d);
            // The old value is split into whole hours and the minutes left over: 5400 seconds
            // gives 1 hour and 30 minutes, and leftover seconds are dropped.
            double resultingHours = Math.Floor(oldValue / 3600d);
            string oldTime = resultingHours + " hours, " + resultingMins + " mins";

            LoggingController.InsertLogItem(LogItemType.Modify, "Altered max. duration of package: '" + packagename + "' (Packages).", oldTime, newValue, User.Current());
        }

        /// <summary>
        /// Sets the Enabled flag from the request's enabled field, where only 1 means true. The log
        /// records the previous state as the opposite of the new one rather than reading it from
        /// the row.
        /// </summary>
        private static void EditEnabled()
        {
            HttpContext context = HttpContext.Current;

            bool enabled = int.Parse(context.Request["enabled"]) == 1;
            string packageID = context.Request["packageID"];

            HasSchedule(packageID);

            var packagename = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", packageID));
            DB.ExecuteNonQuery("UPDATE tsysPackages SET Enabled=@Enabled WHERE PackageID=@PackageID",
                               DB.NewDBParameter("@PackageID", packageID),
                               DB.NewDBParameter("@Enabled", enabled));
            EditChangeDetails(int.Parse(packageID));
            LoggingController.InsertLogItem(LogItemType.Modify, "Altered 'Enabled' checkbox of package: '" + packagename + "' (Packages).", !enabled, enabled, User.Current());
        }

        private static void EditRescan()
        {
            HttpContext context = HttpContext.Current;

            // value must parse as a bool, "true" or "false" in any letter case, or bool.Parse
            // throws.
            bool rescan = bool.Parse(context.Request["value"]);
            string id = context.Request["id"];
            HasSchedule(id);
            var packagename = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", id));
            DB.ExecuteNonQuery("UPDATE tsysPackages SET Rescan=@Rescan WHERE PackageID=@id", DB.NewDBParameter("@id", id), DB.NewDBParameter("@Rescan", rescan));

            EditChangeDetails(int.Parse(id));

            LoggingController.InsertLogItem(LogItemType.Modify, "Altered 'Rescan' checkbox of package: '" + packagename + "' (Packages).", !rescan, rescan, User.Current());
        }

        /// <summary>
        /// Calls UpdateController.Update for deployment when the package has at least one schedule
        /// row that is both enabled and visible. The edits that use it call it before writing their
        /// change.
        /// </summary>
        private static void HasSchedule(string id)
        {
            var dr = DB.ExecuteDataset("SELECT * FROM tsysPackageSchedule WHERE PackageID= @id AND Enabled=1 AND Visible=1", DB.NewDBParameter("@id", id));
            if (dr.Rows.Count > 0)
            {
                UpdateController.Update(UpdateItem.Deployment);
            }
        }

        /// <summary>
        /// Sets a package's run mode. The value -1 skips the schedule check; -1, 1, 2 and 3 each
        /// get a name in the log.
        /// </summary>
        private static void EditRunMode()
        {
            HttpContext context = HttpContext.Current;

            int value = int.Parse(context.Request["value"]);
            string id = context.Request["id"];
            if (value != -1)
                HasSchedule(id);

            var packagename = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", id));

            int oldValue = (int)DB.ExecuteScalar("Select runmode from tsyspackages WHERE PackageID=@id", DB.NewDBParameter("@id", id));

            DB.ExecuteNonQuery("UPDATE tsysPackages SET RunMode=@RunMode WHERE PackageID=@PackageID",
                               DB.NewDBParameter("@PackageID", id),
                               DB.NewDBParameter("@RunMode", value));

            EditChangeDetails(int.Parse(id));

            string newValueName = "";
            // A value without a case logs as an empty string; ChangeDefaultRunMode uses the same
            // names.
            switch (value)
            {
                case -1:
                    newValueName = "Select On Deployment";
                    break;

                case 1:
                    newValueName = "System Account";
                    break;

                case 2:
                    newValueName = "Scanning Credentials";
                    break;

                case 3:
                    newValueName = "Currently Logged On";
                    break;
            }

            string oldValueName = "";
            switch (oldValue)
            {
                case -1:
                    oldValueName = "Select On Deployment";
                    break;
                case 1:
                    oldValueName = "System Account";
                    break;
                case 2:
                    oldValueName = "Scanning Credentials";
                    break;
                case 3:
                    oldValueName = "Currently Logged On";
                    break;
            }
            LoggingController.InsertLogItem(LogItemType.Modify, "Altered run mode of package: '" + packagename + "' (Packages).", oldValueName, newValueName, User.Current());
        }

        /// <summary>
        /// Stamps the package with the current user's display name and the database server's
        /// current time from getDate(). A failure is logged to file unless it is a CustomException
        /// and is not passed on, so the edit that called this still completes.
        /// </summary>
        private static void EditChangeDetails(int packageID)
        {
            JsReturnObject returnObject = new JsReturnObject();
            try
            {
                DB.ExecuteNonQuery("UPDATE tsysPackages SET Changedby = @Changedby, Lastchanged = getDate() WHERE PackageID=@PackageID",
                                DB.NewDBParameter("@PackageID", packageID),
                                DB.NewDBParameter("@Changedby", User.Current().Displayname));
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }
        }

        /// <summary>
        /// Copies a package with all its steps and their conditions. The copy's name gets the
        /// prefix "Copy - ". The variable oldPackageID receives the new package's id.
        /// </summary>
        private static void DuplicatePackage()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            // The source package comes from the request's packageid field; Rows[0] throws when no
            // such package exists.
            int packageID = int.Parse(context.Request["packageid"]);

            // Get package info
            DataRow package = DB.ExecuteDataset("SELECT * FROM tsysPackages WHERE PackageID = @id", DB.NewDBParameter("@id", packageID)).Rows[0];

            int oldPackageID;

            // Duplicate package and get the new packageID
            DB.ExecuteInsert(@" INSERT INTO tsysPackages (PackageName, Description, CreatedBy, Enabled, ShutdownOption, ShutdownTime, Timeout, Rescan, RunMode) 
                                VALUES (@PackageName,@Description,@CreatedBy,@Enabled,@ShutdownOption,@ShutdownTime,@Timeout,@Rescan,@RunMode)",
                                out oldPackageID,
                                DB.NewDBParameter("@CreatedBy", User.Current().Displayname),
                                DB.NewDBParameter("@PackageName", "Copy - " + package["PackageName"]),
                                DB.NewDBParameter("@Description", package["Description"]),
                                DB.NewDBParameter("@Enabled", package["Enabled"]),
                                DB.NewDBParameter("@ShutdownOption", package["ShutdownOption"]),
                                DB.NewDBParameter("@ShutdownTime", package["ShutdownTime"]),
                                DB.NewDBParameter("@Timeout", package["Timeout"]),
                                DB.NewDBParameter("@Rescan", package["Rescan"]),
                                DB.NewDBParameter("@RunMode", package["RunMode"]));

            // Get the package steps
            DataRowCollection steps = DB.ExecuteDataset("SELECT * FROM tsysPackageSteps WHERE PackageID = @id", DB.NewDBParameter("@id", packageID)).Rows;

            // Steps keep their StepNr, OnSuccess and OnFailure, and since those refer to step
            // numbers within one package, the copy's steps point to each other the same way the
            // originals do.
            foreach (DataRow step in steps)
            {
                // Receives the copied step's id; the step's conditions are linked to it below, so
                // the copy's conditions are separate rows from the original's.
                int newStepID;

                // Insert the package step
                DB.ExecuteInsert(@" INSERT INTO tsysPackageSteps (PackageID, StepNr, StepType, StepName, OnSuccess, OnFailure, Path, Parameters, Exitcodes,Commandline, MSIParameters, MSIName, MSIVersion, EditMode) 
                                    VALUES(@PackageID,@StepNr, @StepType, @StepName, @OnSuccess, @OnFailure, @Path, @Parameters, @Exitcodes, @Commandline, @MSIParameters, @MSIName, @MSIVersion, @EditMode)",
                                    out newStepID,
                                    DB.NewDBParameter("@PackageID", oldPackageID),
                                    DB.NewDBParameter("@StepNr", step["StepNr"]),
                                    DB.NewDBParameter("@StepType", step["StepType"]),
                                    DB.NewDBParameter("@StepName", step["StepName"]),
                                    DB.NewDBParameter("@OnSuccess", step["OnSuccess"]),
                                    DB.NewDBParameter("@OnFailure", step["OnFailure"]),
                                    DB.NewDBParameter("@Path", step["Path"]),
                                    DB.NewDBParameter("@Parameters", step["Parameters"]),
                                    DB.NewDBParameter("@Exitcodes", step["Exitcodes"]),
                                    DB.NewDBParameter("@Commandline", step["Commandline"]),
                                    DB.NewDBParameter("@MSIParameters", step["MSIParameters"]),
                                    DB.NewDBParameter("@MSIName", step["MSIName"]),
                                    DB.NewDBParameter("@MSIVersion", step["MSIVersion"]),
                                    DB.NewDBParameter("@EditMode", step["EditMode"]));

                // Get the package step conditions
                foreach (DataRow condition in DB.ExecuteDataset("SELECT * FROM tsysPackageStepConditions WHERE PackageStepID = @id",
                                                                        DB.NewDBParameter("@id", step["PackageStepID"])).Rows)
                {
                    // Insert the package step conditions
                    DB.ExecuteNonQuery(@"INSERT INTO tsysPackageStepConditions (PackageStepID, ConditionTypeID, SpecificationOne, SpecificationTwo, ConditionNameID, Value) 
                                         VALUES (@PackageStepID, @ConditionTypeID, @SpecificationOne, @SpecificationTwo, @ConditionNameID, @Value)",
                                         DB.NewDBParameter("@PackageStepID", newStepID),
                                         DB.NewDBParameter("@ConditionTypeID", condition["ConditionTypeID"]),
                                         DB.NewDBParameter("@SpecificationOne", condition["SpecificationOne"]),
                                         DB.NewDBParameter("@SpecificationTwo", condition["SpecificationTwo"]),
                                         DB.NewDBParameter("@ConditionNameID", condition["ConditionNameID"]),
                                         DB.NewDBParameter("@Value", condition["Value"]));
                }
            }
            {
                // Get new package to insert into DataTable
                DataRow newPackage = DB.ExecuteDataset("SELECT * FROM tsysPackages WHERE PackageID = @id", DB.NewDBParameter("@id", oldPackageID)).Rows[0];

                // The new package is read back so the grid row shows the stored enabled value and
                // name; the row has the same layout AddPackage and ImportPackage return.
                returnObject.AddedRows.Add(new string[] { newPackage["enabled"].ToString(), "", HttpUtility.HtmlEncode(newPackage["PackageName"].ToString()), newPackage["PackageID"].ToString(), "" });
                context.Response.Write(returnObject.GetJson());
            }
        }

        /// <summary>
        /// Deletes a package. When the database refuses, the response asks whether to delete it
        /// together with its linked configurations and names cascadePackage as the follow-up
        /// action.
        /// </summary>
        private static void DelPackage()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                int packageID = int.Parse(context.Request["packageID"]);
                // The log uses the name sent in the request's packagename field, not one read from
                // the table.
                DB.ExecuteNonQuery("DELETE tsysPackages WHERE PackageID=@PackageID", DB.NewDBParameter("@PackageID", packageID));

                LoggingController.InsertLogItem(LogItemType.Delete, "Deleted package '" + context.Request["packagename"] + "' (Packages).", User.Current());
            }
            catch (SqlException)
            {
                // Any SqlException from this block is answered with the cascade prompt; the Action
                // value matches the cascadepackage case in Load once lowercased.
                returnObject.Error = true;
                returnObject.ErrorType = "Cascade";
                returnObject.Emsg = "There is still one or more deployment configuration(s) linked to this package!<br/>Do you want to delete this package with its configurations?";
                returnObject.Action = "cascadePackage";
            }
            catch (System.Data.SqlServerCe.SqlCeException)
            {
                // The SQL Server Compact exception gets the same prompt as the SqlException above.
                returnObject.Error = true;
                returnObject.ErrorType = "Cascade";
                returnObject.Emsg = "There is still one or more deployment configuration(s) linked to this package!<br/>Do you want to delete this package with its configurations?";
                returnObject.Action = "cascadePackage";
            }
            context.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Deletes the package's schedule rows and then the package itself; nothing is logged or
        /// written to the response.
        /// </summary>
        private static void CascadePackage()
        {
            int id = int.Parse(HttpContext.Current.Request["id"]);
            DB.ExecuteNonQuery("DELETE tsysPackageSchedule WHERE PackageID=@PackageID", DB.NewDBParameter("@PackageID", id));
            DB.ExecuteNonQuery("DELETE tsysPackages WHERE PackageID=@PackageID", DB.NewDBParameter("@PackageID", id));
        }

        /// <summary>
        /// Creates a package from an uploaded XML file in the layout ExportPackage writes. The
        /// package is inserted first, then each step and its conditions; when one fails, the
        /// failing step and then the package are deleted before the error reaches the outer catch,
        /// which answers with one fixed message.
        /// </summary>
        private static void ImportPackage()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();
            try
            {
                // The file must be posted under the field name XML.
                if (context.Request.Files["XML"] == null)
                {
                    throw new CustomException("No file was selected", "");
                }

                //get the posted file
                HttpPostedFile postedFile = context.Request.Files["XML"];
                //Check what type of file it is
                if (postedFile.ContentType != "text/xml")
                {
                    // The content type sent with the upload is checked, and only text/xml passes.
                    throw new CustomException("The uploaded file has a wrong extension. Please select an xml file.", "");
                }
                //Check the size
                if (postedFile.ContentLength > 1000000) //1Mb
                {
                    // Files over 1,000,000 bytes are refused. The messages of these
                    // CustomExceptions are replaced by the outer catch's fixed message.
                    throw new CustomException("This package is too big. Packages of this size are not allowed", "");
                }

                // create the settings
                System.Xml.XmlDocument doc = new XmlDocument() {XmlResolver = null};
                // load the stream with the doc settings
                doc.Load(postedFile.InputStream);

                // Only the first Package element is read. Name, Description, ShutdownOption,
                // ShutdownTime, MaxDuration and Rescan must be present, because reading InnerText
                // from a missing node throws.
                var package = doc.GetElementsByTagName("Package")[0];
                var packageName = HttpUtility.HtmlDecode(package.SelectSingleNode("Name").InnerText);
                var packageDescription = HttpUtility.HtmlDecode(package.SelectSingleNode("Description").InnerText);
                var packageShutdownOption = int.Parse(package.SelectSingleNode("ShutdownOption").InnerText);
                var packageShutdownTime = int.Parse(package.SelectSingleNode("ShutdownTime").InnerText);
                var packageMaxDuration = int.Parse(package.SelectSingleNode("MaxDuration").InnerText);
                var packageRescan = bool.Parse(package.SelectSingleNode("Rescan").InnerText);
                // RunMode is optional and becomes -1 when the element is absent.
                var packageRunMode = package.SelectSingleNode("RunMode") != null ? int.Parse(package.SelectSingleNode("RunMode").InnerText) : -1;

                //Insert the package
                int newPackageID;

                // The package is inserted before its steps so they can be linked to its new id.
                newPackageID = InsertPackage(packageName,
                                    packageDescription,
                                    packageShutdownOption,
                                    packageMaxDuration,
                                    packageShutdownTime,
                                    packageRescan,
                                    packageRunMode);

                // This catch deletes the new package when any step or condition fails, then
                // rethrows.
                try
                {
                    //step
                    foreach (XmlNode stepnode in package.SelectSingleNode("Steps").SelectNodes("Step"))
                    {
                        // Step numbers and the success and failure targets are copied as written
                        // in the file, so the imported steps refer to each other the same way they
                        // did when exported.
                        var stepstepnr = int.Parse(stepnode.SelectSingleNode("Nr").InnerText);
                        var stepStepname = HttpUtility.HtmlDecode(stepnode.SelectSingleNode("Name").InnerText);
                        var stepStepType = int.Parse(stepnode.SelectSingleNode("Type").InnerText);
                        var stepReturncode = HttpUtility.HtmlDecode(stepnode.SelectSingleNode("ReturnCodes").InnerText);
                        var stepSuccess = int.Parse(stepnode.SelectSingleNode("Success").InnerText);
                        var stepFailure = int.Parse(stepnode.SelectSingleNode("Failure").InnerText);
                        var stepPath = HttpUtility.HtmlDecode(stepnode.SelectSingleNode("Path").InnerText);
                        var stepParameters = HttpUtility.HtmlDecode(stepnode.SelectSingleNode("Parameters").InnerText);
                        var stepMSIParameters = HttpUtility.HtmlDecode(stepnode.SelectSingleNode("MSIParameters").InnerText);
                        var stepMSIName = HttpUtility.HtmlDecode(stepnode.SelectSingleNode("MSIName").InnerText);
                        var stepMSIVersion = HttpUtility.HtmlDecode(stepnode.SelectSingleNode("MSIVersion").InnerText);
                        var stepCommand = HttpUtility.HtmlDecode(stepnode.SelectSingleNode("Command").InnerText);
                        bool editMode;
                        // EditMode is optional; without it the step is stored with edit mode off.
                        if (stepnode.SelectSingleNode("EditMode") != null)
                        {
                            editMode = bool.Parse(stepnode.SelectSingleNode("EditMode").InnerText);
                        }
                        else
                        {
                            editMode = false;
                        }

                        //create a step
                        var stepID = InsertStep(newPackageID,
                                    stepstepnr,
                                    stepStepname,
                                    stepStepType,
                                    stepFailure,
                                    stepSuccess,
                                    stepReturncode,
                                    stepCommand,
                                    stepPath,
                                    stepParameters,
                                    stepMSIParameters,
                                    stepMSIName,
                                    stepMSIVersion,
                                    editMode);

                        // If a condition fails, the step inserted just above is deleted before the
                        // error is rethrown.
                        try
                        {
                            //condition
                            foreach (XmlNode conditionnode in stepnode.SelectSingleNode("Conditions").SelectNodes("Condition"))
                            {
                                var conditionType = (DeploymentConditionType)int.Parse(conditionnode.SelectSingleNode("Type").InnerText);
                                var conditionSpecOne = HttpUtility.HtmlDecode(conditionnode.SelectSingleNode("SpecOne").InnerText);
                                var conditionSpecTwo = HttpUtility.HtmlDecode(conditionnode.SelectSingleNode("SpecTwo").InnerText);
                                string conditionValue;
                                int conditionOp;
                                // Operator holds the condition name id, as ExportPackage writes
                                // it. TryParse leaves 0 for an empty or non-numeric value, and
                                // InsertCondition stores 0 as NULL.
                                int.TryParse(conditionnode.SelectSingleNode("Operator").InnerText, out conditionOp);
                                conditionValue = HttpUtility.HtmlDecode(conditionnode.SelectSingleNode("Value").InnerText);

                                //create condition
                                InsertCondition(stepID,
                                                conditionType,
                                                conditionSpecOne,
                                                conditionSpecTwo,
                                                conditionValue,
                                                conditionOp);
                            }
                        }
                        catch (Exception)
                        {
                            //delete the created step
                            DB.ExecuteNonQuery("DELETE tsysPackageSteps WHERE packageStepID = @PackageStepID",
                                                    DB.NewDBParameter("@PackageStepID", stepID));
                            throw;
                        }
                    }
                }
                catch (Exception)
                {
                    //delete the created package
                    DB.ExecuteNonQuery("DELETE tsysPackages WHERE packageID = @packageID",
                                            DB.NewDBParameter("@packageID", newPackageID));
                    throw;
                }

                LoggingController.InsertLogItem(LogItemType.Modify, "Package '" + packageName + "' imported (Packages).", User.Current());
                returnObject.AddedRows.Add(new string[] { bool.TrueString,
                                                "",
                                                HttpUtility.HtmlEncode(packageName),
                                                newPackageID.ToString(),
                                                ""
                                                });
            }
            catch
            {
                // Whatever went wrong, the page gets this same message, and nothing is logged to
                // file.
                returnObject.Error = true;
                returnObject.Emsg = "Could not process this file. The package might be invalid";
            }
            context.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Sends one package as an XML download. Package holds Name, Description, ShutdownOption,
        /// ShutdownTime, MaxDuration, Rescan, RunMode, Steps and SoftwareVersion, each Step holds
        /// its fields and a Conditions list, and ImportPackage reads the same element names.
        /// </summary>
        private static void ExportPackage()
        {
            HttpContext context = HttpContext.Current;

            XDocument package = new XDocument();

            int packageID = int.Parse(context.Request["PackageID"]);

            //general package info
            DataRow generalPackageInfo = DB.ExecuteDataset("SELECT * FROM tsysPackages WHERE PackageID = @PackageID",
                                                   DB.NewDBParameter("@PackageID", packageID)).Rows[0];

            // The application-wide webversion value is written as SoftwareVersion; ImportPackage
            // does not read it back.
            var version = context.Application["webversion"].ToString();

            var xmlPackageElem = new XElement("Package");
            var xmlPackageNameElem = new XElement("Name");
            var xmlPackageDescriptionElem = new XElement("Description");
            var xmlPackageShutdownOptionElem = new XElement("ShutdownOption");
            var xmlPackageShutdownTimeElem = new XElement("ShutdownTime");
            var xmlPackageMaxDurationElem = new XElement("MaxDuration");
            var xmlPackageRescanElem = new XElement("Rescan");
            var xmlPackageStepsElem = new XElement("Steps");
            var xmlPackageRunModeElem = new XElement("RunMode");
            var xmlPackageVersionElem = new XElement("SoftwareVersion");

            //name
            xmlPackageNameElem.Value = generalPackageInfo["PackageName"].ToString();
            xmlPackageElem.Add(xmlPackageNameElem);

            //Description
            xmlPackageDescriptionElem.Value = generalPackageInfo["Description"].ToString();
            xmlPackageElem.Add(xmlPackageDescriptionElem);

            //ShutdownOption
            xmlPackageShutdownOptionElem.Value = generalPackageInfo["ShutdownOption"].ToString();
            xmlPackageElem.Add(xmlPackageShutdownOptionElem);

            //ShutdownTime
            xmlPackageShutdownTimeElem.Value = generalPackageInfo["ShutdownTime"].ToString();
            xmlPackageElem.Add(xmlPackageShutdownTimeElem);

            //MaxDur
            xmlPackageMaxDurationElem.Value = generalPackageInfo["TimeOut"].ToString();
            // The Timeout column is exported under the name MaxDuration, the name ImportPackage
            // reads.
            xmlPackageElem.Add(xmlPackageMaxDurationElem);

            //Rescan
            xmlPackageRescanElem.Value = generalPackageInfo["Rescan"].ToString();
            xmlPackageElem.Add(xmlPackageRescanElem);

            //Runmode
            xmlPackageRunModeElem.Value = generalPackageInfo["RunMode"].ToString();
            xmlPackageElem.Add(xmlPackageRunModeElem);


            //get stepinfo
            foreach (DataRow steprow in DB.ExecuteDataset("SELECT * FROM tsysPackageSteps WHERE PackageID = @PackageID ORDER BY StepNr ASC",
                                                  DB.NewDBParameter("@PackageID", packageID)).Rows)
            {
                var xmlPackageStepElem = new XElement("Step");
                var xmlPackageStepNumberElem = new XElement("Nr");
                var xmlPackageStepNameElem = new XElement("Name");
                var xmlPackageStepTypeElem = new XElement("Type");
                var xmlPackageStepReturnCodesElem = new XElement("ReturnCodes");
                var xmlPackageStepSuccessElem = new XElement("Success");
                var xmlPackageStepFailureElem = new XElement("Failure");
                var xmlPackageStepPathElem = new XElement("Path");
                var xmlPackageStepParametersElem = new XElement("Parameters");
                var xmlPackageStepMSIParametersElem = new XElement("MSIParameters");
                var xmlPackageStepMSIName = new XElement("MSIName");
                var xmlPackageStepMSIVersion = new XElement("MSIVersion");
                var xmlPackageStepCommandElem = new XElement("Command");
                var xmlPackageStepEditModeElem = new XElement("EditMode");
                var xmlPackageStepConditionsElem = new XElement("Conditions");

                //Step nr
                xmlPackageStepNumberElem.Value = steprow["StepNr"].ToString();
                // Steps are exported in StepNr order along with their numbers, so the OnSuccess
                // and OnFailure targets exported with them still match after import.
                xmlPackageStepElem.Add(xmlPackageStepNumberElem);

                //Step name
                xmlPackageStepNameElem.Value = steprow["StepName"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepNameElem);

                //Type
                xmlPackageStepTypeElem.Value = steprow["StepType"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepTypeElem);

                //ReturnCodes
                xmlPackageStepReturnCodesElem.Value = steprow["Exitcodes"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepReturnCodesElem);

                //Success
                xmlPackageStepSuccessElem.Value = steprow["OnSuccess"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepSuccessElem);

                //Failure
                xmlPackageStepFailureElem.Value = steprow["OnFailure"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepFailureElem);

                //Path
                xmlPackageStepPathElem.Value = steprow["Path"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepPathElem);

                //Parameters
                xmlPackageStepParametersElem.Value = steprow["Parameters"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepParametersElem);

                //MSIParameters
                xmlPackageStepMSIParametersElem.Value = steprow["MSIParameters"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepMSIParametersElem);

                //MSIName
                xmlPackageStepMSIName.Value = steprow["MSIName"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepMSIName);

                //MSIVersion
                xmlPackageStepMSIVersion.Value = steprow["MSIVersion"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepMSIVersion);

                //Command
                xmlPackageStepCommandElem.Value = steprow["Commandline"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepCommandElem);

                //EditMode
                xmlPackageStepEditModeElem.Value = steprow["EditMode"].ToString();
                xmlPackageStepElem.Add(xmlPackageStepEditModeElem);

                //conditions
                foreach (DataRow conditionrow in DB.ExecuteDataset("SELECT * FROM tsysPackageStepConditions WHERE PackageStepID = @StepID",
                                                 DB.NewDBParameter("@StepID", steprow["PackageStepID"])).Rows)
                {
                    var xmlPackageStepConditionsConditionElem = new XElement("Condition");
                    var xmlPackageStepConditionsConditionTypeElem = new XElement("Type");
                    var xmlPackageStepConditionsConditionSpecTwoElem = new XElement("SpecTwo");
                    var xmlPackageStepConditionsConditionSpecOneElem = new XElement("SpecOne");
                    var xmlPackageStepConditionsConditionOperatorelem = new XElement("Operator");
                    var xmlPackageStepConditionsConditionValueElem = new XElement("Value");

                    //Type
                    xmlPackageStepConditionsConditionTypeElem.Value = conditionrow["ConditionTypeID"].ToString();
                    xmlPackageStepConditionsConditionElem.Add(xmlPackageStepConditionsConditionTypeElem);

                    //SpecOne
                    xmlPackageStepConditionsConditionSpecOneElem.Value = conditionrow["SpecificationOne"].ToString();
                    xmlPackageStepConditionsConditionElem.Add(xmlPackageStepConditionsConditionSpecOneElem);

                    //SpecTwo
                    xmlPackageStepConditionsConditionSpecTwoElem.Value = conditionrow["SpecificationTwo"].ToString();
                    xmlPackageStepConditionsConditionElem.Add(xmlPackageStepConditionsConditionSpecTwoElem);

                    //Operator
                    xmlPackageStepConditionsConditionOperatorelem.Value = conditionrow["ConditionNameID"].ToString();
                    // The condition name id is written as Operator, and ImportPackage reads it
                    // back into the same column; a NULL id becomes an empty element.
                    xmlPackageStepConditionsConditionElem.Add(xmlPackageStepConditionsConditionOperatorelem);

                    //Value
                    xmlPackageStepConditionsConditionValueElem.Value = conditionrow["Value"].ToString();
                    xmlPackageStepConditionsConditionElem.Add(xmlPackageStepConditionsConditionValueElem);

                    //add cond to the cond list
                    xmlPackageStepConditionsElem.Add(xmlPackageStepConditionsConditionElem);
                }
                //add conds to the element
                xmlPackageStepElem.Add(xmlPackageStepConditionsElem);

                //add element to steps collection
                xmlPackageStepsElem.Add(xmlPackageStepElem);
            }
            //add the produced steps element
            xmlPackageElem.Add(xmlPackageStepsElem);

            //Version element
            xmlPackageVersionElem.Value = version;
            xmlPackageElem.Add(xmlPackageVersionElem);


            package.Add(xmlPackageElem);

            // The content type and the attachment header make the browser save the response as a
            // file named after the package.
            HttpContext.Current.Response.ContentType = "application/XML";
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment; filename=\"" + generalPackageInfo["PackageName"] + ".xml\"");
            // The document is saved to a memory stream first and then copied to the response
            // output in one write.
            using (MemoryStream ms = new MemoryStream())
            {
                package.Save(ms);
                ms.WriteTo(context.Response.OutputStream);
            }
        }


        /// <summary>
        /// Every package, sorted by name and keyed by PackageID for Rows.Find.
        /// </summary>
        private static void LoadPackages(ref DataTable packages)
        {
            packages = DB.ExecuteDataset("SELECT * FROM tsysPackages ORDER BY PackageName");
            packages.PrimaryKey = new DataColumn[] { packages.Columns["PackageID"] };
        }

        /// <summary>
        /// Reads the package whose id is in the request's id field. A non-numeric id throws from
        /// int.Parse, which sits outside the try; a failing query or an id with no row is
        /// swallowed, and currentPackage keeps the value it came in with.
        /// </summary>
        private static void GetCurrentPackage(ref DataRow currentPackage)
        {
            var id = int.Parse(HttpContext.Current.Request["id"]);
            try
            {
                currentPackage = DB.ExecuteDataset("SELECT * FROM tsysPackages WHERE PackageID = @p1", DB.NewDBParameter("@p1", id)).Rows[0];
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The number of steps in the package; SaveStep adds one to it to number a new step.
        /// </summary>
        private static int GetStepCountOfPackage(int packageId) {
            return int.Parse(DB.ExecuteDataset("SELECT COUNT(*) FROM tsysPackageSteps WHERE PackageID = @p", DB.NewDBParameter("@p", packageId)).Rows[0][0].ToString());
        }

        /// <summary>
        /// Writes True when the package's ShutdownOption is anything other than 0, otherwise False,
        /// and returns the same value.
        /// </summary>
        private static bool IsShutDownPackage()
        {
            HttpContext context = HttpContext.Current;
            bool isShutdownPackage = false;

            if (int.Parse(DB.ExecuteScalar("SELECT ShutdownOption FROM tsysPackages WHERE packageID = @ID", DB.NewDBParameter("@ID", context.Request["packageID"])).ToString()) != 0)
            {
                isShutdownPackage = true;
            }
            context.Response.Write(isShutdownPackage);

            return isShutdownPackage;
        }

        /// <summary>
        /// Writes the package's stored run mode as a number and returns it.
        /// </summary>
        private static int GetRunMode()
        {
            HttpContext context = HttpContext.Current;
            int packageId = int.Parse(context.Request["PackageID"]);

            int result = int.Parse(
                            DB.ExecuteScalar("SELECT TOP 1 RunMode FROM tsysPackages WHERE PackageID = @PackageID",
                                              DB.NewDBParameter("@PackageID", packageId)).ToString());
            context.Response.Write(result);

            return result;
        }

        #region package step CONDITIONS
        /// <summary>
        /// The conditions for a step
        /// </summary>
        /// <param name="conditions">This Datatable is filled in with conditions</param>
        private static void GetStepConditions(ref DataTable conditions)
        {
            int stepId = int.Parse(HttpContext.Current.Request["stepId"]);
            // The condition name is joined with LEFT JOIN because ConditionNameID may be NULL; the
            // type join is an inner join, so a condition whose type row is missing is left out.
            conditions = DB.ExecuteDataset(@"SELECT c.ConditionID, c.PackageStepID, c.ConditionTypeID, ct.TypeName AS ConditionType, c.SpecificationOne, c.SpecificationTwo, c.ConditionNameID, c.Value, cn.ConditionName 
                                            FROM tsysPackageStepConditions c
                                            LEFT JOIN tsysPackageStepConditionNames cn ON c.ConditionNameID = cn.ConditionNameID
                                            JOIN tsysPackageStepConditionTypes ct ON c.ConditionTypeID = ct.ConditionTypeID
                                            WHERE PackageStepID=@PackageStepID",
                                            DB.NewDBParameter("@PackageStepID", stepId));
            conditions.PrimaryKey = new DataColumn[] { conditions.Columns["StepConditionID"] };
        }

        private static void GetConditionTypes(ref DataTable conditionTypes)
        {
            conditionTypes = DB.ExecuteDataset("SELECT * FROM tsysPackageStepConditionTypes");
        }

        /// <summary>
        /// Builds a new dictionary from condition type id to the condition names linked to that
        /// type, with one query per type row. A type with no linked names still gets an entry
        /// holding an empty table.
        /// </summary>
        private static void GetConditionNames(ref Dictionary<int, DataTable> conditionNames, DataTable conditionTypes)
        {
            conditionNames = new Dictionary<int, DataTable>();

            // Loop through the conditiontypes
            foreach (DataRow conditionType in conditionTypes.Rows)
            {
                // Get the conditionnames that are assigned to the conditiontype
                const string sqlQuery = @"SELECT * FROM tsysPackageStepConditionNames c 
                                           JOIN tsysPackageStepConditionLinks l ON c.ConditionNameID = l.ConditionNameID
                                           WHERE l.ConditionTypeID = @id";
                // Dictionary.Add throws if the same type id appears twice in conditionTypes.
                DataTable dtConditionNames = DB.ExecuteDataset(sqlQuery, DB.NewDBParameter("@id", conditionType["ConditionTypeID"]));

                // Add the conditiontype and the conditions to the dictionary
                conditionNames.Add(int.Parse(conditionType["ConditionTypeID"].ToString()), dtConditionNames);
            }
        }

        /// <summary>
        /// Inserts one condition and returns its new id. An op of 0 stores NULL as ConditionNameID,
        /// and for a Registry condition a second specification of "(default)", in any letter case,
        /// is stored as NULL.
        /// </summary>
        private static int InsertCondition(int stepID, DeploymentConditionType conditionType, string specOne, string specTwo, string value, int op)
        {
            int conditionID;

            const string sqlInsertCondition = 
                "INSERT INTO tsysPackageStepConditions(PackageStepID, ConditionTypeID, ConditionNameID, SpecificationOne, SpecificationTwo, Value) " +
                "VALUES( @PackageStepID, @ConditionTypeID, @ConditionNameID, @SpecificationOne, @SpecificationTwo, @Value)";

            DB.ExecuteInsert(sqlInsertCondition,
                    out conditionID,
                    DB.NewDBParameter("@ConditionTypeID", conditionType),
                    DB.NewDBParameter("@ConditionNameID", op != 0 ? (object)op : DBNull.Value),
                    DB.NewDBParameter("@SpecificationOne", specOne),
                    DB.NewDBParameter("@SpecificationTwo", conditionType == DeploymentConditionType.Registry && specTwo.ToLowerInvariant() == "(default)" ? (object) DBNull.Value : specTwo),
                    DB.NewDBParameter("@Value", value),
                    DB.NewDBParameter("@PackageStepID", stepID));
            return conditionID;
        }
        #endregion
        
        /// <summary>
        /// Sets the default deployment run mode in tsysConfig, calls UpdateController.Update for
        /// TsysConfig and logs the change with the same names EditRunMode uses.
        /// </summary>
        private static void ChangeDefaultRunMode()
        {
            int value = int.Parse(HttpContext.Current.Request["runMode"]);

            // The old value is read from the first config row only, while the UPDATE below has no
            // WHERE clause and sets every config row.
            int oldValue = (int)DB.ExecuteScalar("Select TOP 1 DeploymentRunMode from tsysConfig");


            DB.ExecuteNonQuery("UPDATE tsysConfig SET DeploymentRunMode = @DeploymentRunMode", DB.NewDBParameter("@DeploymentRunMode", value));

            UpdateController.Update(UpdateItem.TsysConfig);

            string newValueName = "";
            switch (value)
            {
                case -1:
                    newValueName = "Select On Deployment";
                    break;

                case 1:
                    newValueName = "System Account";
                    break;

                case 2:
                    newValueName = "Scanning Credentials";
                    break;

                case 3:
                    newValueName = "Currently Logged On";
                    break;
            }

            string oldValueName = "";
            switch (oldValue)
            {
                case -1:
                    oldValueName = "Select On Deployment";
                    break;
                case 1:
                    oldValueName = "System Account";
                    break;
                case 2:
                    oldValueName = "Scanning Credentials";
                    break;
                case 3:
                    oldValueName = "Currently Logged On";
                    break;
            }
            LoggingController.InsertLogItem(LogItemType.Modify, "Default run mode altered (Deployment).", oldValueName, newValueName, User.Current());
        }

        /// <summary>
        /// Returns false when the default package share, its user name or its password is empty or
        /// NULL; a NULL column reads as "" through ToString. Only the first tsysConfig row is
        /// checked.
        /// </summary>
        public static bool IsShareFilledIn()
        {
            bool filledIn = true;

            // Rows[0] throws when tsysConfig has no rows.
            DataRow dr = DB.ExecuteDataset("SELECT DefaultPackageShare, DefaultShareUsername, DefaultSharePassword FROM tsysConfig").Rows[0];

            string defaultPackageShare = dr["DefaultPackageShare"].ToString();
            string defaultShareUsername = dr["DefaultShareUsername"].ToString();
            string defaultSharePassword = dr["DefaultSharePassword"].ToString();

            if (string.IsNullOrEmpty(defaultPackageShare) || string.IsNullOrEmpty(defaultShareUsername) || string.IsNullOrEmpty(defaultSharePassword))
            {
                filledIn = false;
            }

            return filledIn;
        }
    }
}
