/*
 * Handles the scanning credentials' requests. Load checks the caller's role, picks a handler by
 * the "action" request value and always writes one JSON reply from a JsReturnObject. Handlers
 * report broken rules by throwing CustomException, and Load turns that into the reply's error
 * message; any other exception is also written to the error log. After a change, each handler
 * calls UpdateController.Update for the item it changed and, except for unmapping, inserts a log
 * entry. SelectLoad stands apart and only returns the credential list for the picker.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using GARTATRO.Controllers;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.WS.Exclude;

namespace GARTATRO.CF
{
    /// <summary>
    /// The scanning credentials' actions (Scanning/Credentials/credentialsactions.aspx): a credential added,
    /// edited or deleted, and credentials mapped to a scanning target or unmapped. Passwords are stored encoded
    /// with the site's credential key.
    /// </summary>
    public static class Credentialsactions
    {
        /// <summary>
        /// One controller over a CredentialRepository, created once and shared by every request
        /// through this static class.
        /// </summary>
        private static readonly CredentialController CredentialController = new CredentialController(new CredentialRepository());

        /// <summary>The credentials to choose from (SelectCredential.aspx).</summary>
        public static DataTable SelectLoad(object sender, EventArgs e)
        {
            // Clone copies only the schema. A column's DataType can only change while the table
            // holds no data, so CredType is switched to int on the empty copy first. Each row is
            // then imported, and its CredType value is converted into the int column.
            var credentials = DB.ExecuteDataset("SELECT CredID, Credname, Username, CredType FROM tsysCredentials ORDER BY Credname");
            var result = credentials.Clone();
            result.Columns["CredType"].DataType = typeof(int);
            foreach (DataRow row in credentials.Rows)
                result.ImportRow(row);
            return result;
        }

        /// <summary>Runs the action the request names and writes its JSON answer.</summary>
        public static void Load(object sender, EventArgs e)
        {
            // Called before the try, so whatever it does for a caller without the Sysadmin role is
            // not caught and turned into a JSON error.
            User.Current().CheckRoleRedirect(Permission.Sysadmin);
            HttpContext context = HttpContext.Current;
            var ret = new JsReturnObject();
            try
            {
                // A missing or unknown action matches no case, so the default reply object is
                // written and nothing is done.
                switch (context.Request["action"])
                {
                    case "addcredential": AddCredential(context, ret); break;
                    case "editcredential": EditCredential(context); break;
                    case "deletecredential": DeleteCredential(context); break;
                    case "addcred": MapCredentials(context); break;
                    case "delmapping":
                        // The mapping to remove is found by the target id "toid" and the kind
                        // parsed from "to". An unknown kind throws before anything is removed.
                        CredentialMappingsController.RemoveMapping(context.Request["toid"], MappingType(context));
                        UpdateController.Update(UpdateItem.CredentialGroups);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The exact type is compared, so only CustomException itself skips the error log;
                // its subclasses and all other exceptions are logged.
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex);
                ret.Error = true;
                ret.Emsg = ex.Message;
            }
            ((Page)context.Handler).Response.Write(ret.GetJson());
        }

        private static void AddCredential(HttpContext context, JsReturnObject ret)
        {
            // A missing name becomes "" and fails CheckName. Passing 0 as the id excludes only a
            // row with CredID 0 from the duplicate check.
            string name = (context.Request["credname"] ?? "").Trim();
            CheckName(name, 0);
            var encryption = (CredentialEncryption)context.Application["CredentialEncryption"];
            // The password is encoded with the algorithm held in application state, and a missing
            // password is encoded as "". int.Parse on credtype below throws on a missing or
            // non-numeric value, and the reply then carries that error.
            string password = encryption.CredentialEncryptionAlgorithm.EncodePassword(context.Request["password"] ?? "");
            var type = (CredentialType)int.Parse(context.Request["credtype"]);
            // "global" is a checkbox value, so only "on" makes the credential global. The
            // encryption hash is stored with the credential.
            int credId = CredentialController.AddCredential(name, (context.Request["username"] ?? "").Trim(), password, false, type,
                context.Request["global"] == "on", encryption.credentialEncryptionHash, null);
            UpdateController.Update(UpdateItem.Credentials);
            LoggingController.InsertLogItem(LogStatus.Success, "Added credential: '" + name + "'(Credentials)", User.Current());
            // The new row is sent back as its id and its HTML-encoded name.
            ret.AddedRows.Add(new[] { credId.ToString(), HttpUtility.HtmlEncode(name) });
        }

        private static void EditCredential(HttpContext context)
        {
            int credId = int.Parse(context.Request["credid"]);
            string name = (context.Request["credname"] ?? "").Trim();
            // Passing the credential's own id lets it keep its current name, while a name used by
            // another credential is still refused.
            CheckName(name, credId);
            DB.ExecuteNonQuery("UPDATE tsysCredentials SET Credname = @name, Username = @username WHERE CredID = @credid",
                DB.NewDBParameter("@name", name), DB.NewDBParameter("@username", (context.Request["username"] ?? "").Trim()), DB.NewDBParameter("@credid", credId));
            // A blank password leaves the stored password and hash unchanged. Only a new password
            // is encoded and written, together with the current hash, or NULL when no hash value
            // is set.
            if (!string.IsNullOrEmpty(context.Request["password"]))
            {
                var encryption = (CredentialEncryption)context.Application["CredentialEncryption"];
                DB.ExecuteNonQuery("UPDATE tsysCredentials SET Password = @password, KeyHash = @hash WHERE CredID = @credid",
                    DB.NewDBParameter("@password", encryption.CredentialEncryptionAlgorithm.EncodePassword(context.Request["password"])),
                    DB.NewDBParameter("@hash", encryption.credentialEncryptionHash.HasValue ? (object)encryption.credentialEncryptionHash.Value : DBNull.Value),
                    DB.NewDBParameter("@credid", credId));
            }
            UpdateController.Update(UpdateItem.Credentials);
            LoggingController.InsertLogItem(1, "Altered credential: '" + name + "'(Credentials)", User.Current());
        }

        /// <summary>A credential still mapped to a scanning target is kept.</summary>
        private static void DeleteCredential(HttpContext context)
        {
            int credId = int.Parse(context.Request["credid"]);
            // Every credential of every cached mapping is checked. The first match throws, so
            // nothing is deleted and the reply carries the message.
            foreach (var mapping in CredentialMappingsController.GetCachedCredentialMappings().Values)
                foreach (var credential in mapping.Credentials.Values)
                    if (credential.CredID == credId)
                        throw new CustomException("This credential is still mapped to a scanning target.", "");
            CredentialController.DeleteCredential(credId);
            UpdateController.Update(UpdateItem.Credentials);
            LoggingController.InsertLogItem(LogStatus.Delete, "Deleted credential with id " + credId + " (Credentials)", User.Current());
        }

        /// <summary>Maps the selected credentials to the target "toid" of the kind "to", after those it holds.</summary>
        private static void MapCredentials(HttpContext context)
        {
            var type = MappingType(context);
            string targetId = context.Request["toid"];
            // The ids come from "selected[]" or "selected", whichever the form sends, or none at
            // all. Credentials the target already holds keep their order, and new ones are
            // numbered after them. For example, a target holding 2 credentials with 3 ids selected
            // gives orders 3, 4 and 5.
            string[] selected = context.Request.Form.GetValues("selected[]") ?? context.Request.Form.GetValues("selected") ?? new string[0];
            // Cached mappings are keyed by the kind's integer value, an underscore and the target
            // id. A target with no mapping yet starts at order 0.
            CredentialMappingsController.GetCachedCredentialMappings().TryGetValue((int)type + "_" + targetId, out var current);
            int order = current == null ? 0 : current.Credentials.Count;
            foreach (string credId in selected)
                CredentialMappingsController.AddCredentialToMapping(type, targetId, int.Parse(credId), ++order);
            UpdateController.Update(UpdateItem.CredentialGroups);
            LoggingController.InsertLogItem(LogStatus.Success, "Mapped " + selected.Length + " credential(s) to a scanning target. (Credentials)", User.Current());
        }

        private static CredentialMappingType MappingType(HttpContext context)
        {
            CredentialMappingType type;
            // SelectCredential.aspx's kinds: "ipr" an IP range; aws, azure, office365 and intune the enum's names.
            if (!Enum.TryParse(context.Request["to"] == "ipr" ? "IPRange" : context.Request["to"], true, out type) || !Enum.IsDefined(typeof(CredentialMappingType), type))
                throw new CustomException("Unknown scanning target type.", "");
            return type;
        }

        private static void CheckName(string name, int credId)
        {
            // Names are checked in this order: empty, then longer than 100 characters, then
            // already used by any credential whose id differs from credId.
            if (name.Length == 0)
                throw new CustomException("Please enter a name for the credential.", "");
            if (name.Length > 100)
                throw new CustomException("The allowed max. charachters of the name field is 100.", "");
            if (DB.ExecuteDataset("SELECT CredID FROM tsysCredentials WHERE Credname = @name AND CredID <> @credid",
                    DB.NewDBParameter("@name", name), DB.NewDBParameter("@credid", credId)).Rows.Count > 0)
                throw new CustomException("This credential name is already in use.", "");
        }
    }
}
