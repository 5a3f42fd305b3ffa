/*
 * Serves the translation configuration requests. Load checks the EditConfiguration permission,
 * then picks one handler from the request's "action" value, and an unknown action writes nothing.
 * The read handlers write JSON from TranslationController, while the enable and default-language
 * updates write nothing on success. Every handler catches its own errors and writes the message
 * back as JSON. Editing a translation rewrites the language's lang_<code>.cfg file under ~/lang/
 * and then updates the cached translation container for that key and language.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Controllers;
using System.Web;
using GARTATRO.Exceptions;
using GARTATRO.Enums;
using GARTATRO.Models;
using System.IO;
using System.Text;
using static GARTATRO.Tr;
using System.Web.UI;
using Newtonsoft.Json;
using GARTATRO.WS.Exclude;

namespace GARTATRO.CF
{
    public static class TranslationActions
    {
        public static void Load(object sender, EventArgs e)
        {
            HttpContext ctx = HttpContext.Current;
            // The permission check comes before the switch, so it applies to every action below.
            User.Current().CheckRoleRedirect(Permission.EditConfiguration);
            string action = ctx.Request["action"];

            switch (action)
            {
                case "getTranslation":
                    GetTranslation();
                    break;
                case "tblTranslations":
                    EditTranslation();
                    break;
                case "enableLanguage":
                    EnableLanguage();
                    break;
                case "getDefaultLanguage":
                    GetDefaultLanguage();
                    break;
                case "updateDefaultLanguage":
                    UpdateDefaultLanguage();
                    break;
            }
        }

        private static void UpdateDefaultLanguage()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext ctx = HttpContext.Current;
            try
            {
                // Nothing is written on success, so the client receives a body only when the
                // controller throws.
                TranslationController.UpdateDefaultLanguage(ctx.Request["selectedLanguageCode"]);
            }
            catch (Exception ex) //Catch gets the error message from the controller, not from here.
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                // Newtonsoft serializes the pair as {"Key":"Error","Value":message}, which is the
                // error shape these handlers share, apart from EditTranslation.
                KeyValuePair<string, string> error = new KeyValuePair<string, string>("Error", ex.Message);
                page.Response.Write(JsonConvert.SerializeObject(error));
            }
        }

        private static void GetDefaultLanguage()
        {
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                LanguageModel model = TranslationController.GetDefaultLanguage();
                page.Response.Write(JsonConvert.SerializeObject(model));
            }
            catch (Exception ex) //Catch gets the error message from the controller, not from here.
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                KeyValuePair<string, string> error = new KeyValuePair<string, string>("Error", ex.Message);
                page.Response.Write(JsonConvert.SerializeObject(error));
            }
        }

        private static void EnableLanguage()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext ctx = HttpContext.Current;
            try
            {
                string languageCode = ctx.Request["selectedLanguageCode"];
                string enabled = ctx.Request["languageEnabled"];
                TranslationController.UpdateLanguage(languageCode, enabled);
            }
            catch (Exception ex) //Catch gets the error message from the controller, not from here.
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                KeyValuePair<string, string> error = new KeyValuePair<string, string>("Error", ex.Message);
                page.Response.Write(JsonConvert.SerializeObject(error));
            }
        }

        private static void GetTranslation()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext ctx = HttpContext.Current;
            try
            {
                string languageCode = ctx.Request["selectedLanguageCode"];
                DataTable dt = TranslationController.GetTranslationsByLanguage(languageCode);
                page.Response.Write(JsonConvert.SerializeObject(dt));
            }
            catch (Exception ex) //Catch gets the error message from the controller, not from here.
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                KeyValuePair<string, string> error = new KeyValuePair<string, string>("Error", ex.Message);
                page.Response.Write(JsonConvert.SerializeObject(error));
            }
        }

        private static void EditTranslation()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext ctx = HttpContext.Current;
            // Collects the result row and the error state, so that exactly one JSON body is
            // written after the try/catch, whether the edit succeeded or not.
            JsReturnObject jro = new JsReturnObject();
            string tempContent;
            try
            {
                string languageCode = ctx.Request["selectedLanguageCode"];
                string key = HttpUtility.UrlDecode(ctx.Request["key"]);
                // Only < and > are escaped to entities; & and every other character are stored in
                // the file and the cache as sent.
                string value = ctx.Request["value"].Replace("<", "&lt;").Replace(">", "&gt;");
                // Trailing separators are trimmed so that the folder compares equal to
                // Path.GetDirectoryName of a file directly inside it.
                string langFolder = Path.GetFullPath(ctx.Server.MapPath("~/lang/")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                var LanguageFile = Path.GetFullPath(langFolder + string.Format("/lang_{0}.cfg", languageCode));
                // Rejects codes that move the file away from ~/lang/. For example, a code of "a/b"
                // resolves to lang/lang_a/b.cfg, whose directory lang/lang_a does not match, so
                // the exception is thrown before any file is touched.
                if (!string.Equals(Path.GetDirectoryName(LanguageFile), langFolder, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("Invalid language code.");
                }
                string genContent = "";

                // The cache is read before the file is written, but it is only changed after the
                // write succeeds.
                TranslationContainer tc = (TranslationContainer)CacheController.GetFromCache(CacheItem.TranslationContainer);

                if (System.IO.File.Exists(LanguageFile))
                {
                    tempContent = System.IO.File.ReadAllText(LanguageFile, System.Text.Encoding.UTF8);
                    // Splitting on \n alone leaves a trailing \r on CRLF lines, and that \r is
                    // removed before the key comparison below.
                    string[] tempArray = tempContent.Split(new string [] { "\n" }, StringSplitOptions.None);
                    bool newCertificate = false;
                    genContent = "";

                    foreach (string translationAction in tempArray)
                    {
                        string tempArrayContent = translationAction;

                        // Empty lines are skipped, so they disappear from the rewritten file.
                        if (!string.IsNullOrEmpty(translationAction))
                        {
                            if (Strings.Right(translationAction, 1) == "\r")
                            {
                                tempArrayContent = Strings.Mid(translationAction, 0, translationAction.Length - 1);
                            }

                            // A line matches when it starts with the key followed by a tab, and
                            // every matching line is replaced. For example, key "Save" with value
                            // "Store" turns "Save\tOld" into "Save\tStore", and all other lines
                            // are copied with CRLF endings.
                            if (tempArrayContent.StartsWith(key + "\t"))
                            {
                                genContent = genContent + key + "\t" + value + "\r\n";
                                newCertificate = true;
                            }
                            else
                            {
                                genContent = genContent + tempArrayContent + "\r\n";
                            }
                        }
                    }

                    if (!newCertificate)
                    {
                        genContent = genContent + key + "\t" + value + "\r\n";
                    }
                }
                else
                {
                    // A missing file is created holding only this one pair.
                    genContent = key + "\t" + value + "\r\n";
                }
                System.IO.File.WriteAllText(LanguageFile, genContent, System.Text.Encoding.UTF8);

                #region Add to or update cache
                var languages = (Dictionary<int, LanguageModel>)CacheController.GetFromCache(CacheItem.Languages);
                // If no cached language has this code, .Value is null and reading Id throws after
                // the file has already been written, so the error response goes out with the file
                // changed.
                int langid = languages.FirstOrDefault(x => x.Value.Code == languageCode).Value.Id;

                // A key that is new to the cache first gets an empty Translation entry, so the
                // indexer below has an object to set the language text on.
                if (!tc.Translations.ContainsKey(key))
                {
                    tc.Translations[key] = new Translation() { Key = key };
                }

                ((Translation)tc.Translations[key]).Trans[langid] = value;
                jro.AddedRows.Add(new string[] { value });
                #endregion
            }
            catch (Exception ex) //Catch gets the error message from the controller, not from here.
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                jro.Error = true;
                jro.Emsg = ex.Message;
                // On failure the row carries the request's "originalvalue", so the client gets
                // back the text it had before the edit.
                jro.AddedRows.Add(new string[] { ctx.Request["originalvalue"] });
            }
            page.Response.Write(jro.GetJson());
            return;
        }
    }
}
