using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Web;
using GARTATRO.Exceptions;

namespace GARTATRO
{
    /// <summary>The web console's general helpers, each as its callers use it.</summary>
    public static partial class General
    {
        /// <summary>The site's root URL path, ending in "/" ("/" at the root, "/sub/" in a sub-application).</summary>
        public static string PathPrefix()
        {
            string root = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            return root.EndsWith("/") ? root : root + "/";
        }

        /// <summary>The web console's version, from its assembly: "major.minor" when shortVersion, else all four parts.</summary>
        public static string GetWebversion(bool shortVersion)
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            return shortVersion ? version.ToString(2) : version.ToString();
        }

        /// <summary>
        /// A deployment step's path, command or parameters with typographic quotes (pasted from a
        /// document) made plain, as the command line needs them: “ ” „ become " and ‘ ’ become '.
        /// </summary>
        public static string TransformQuotes(string value)
        {
            if (value == null)
                return null;
            return value.Replace('\u201C', '"').Replace('\u201D', '"').Replace('\u201E', '"')
                        .Replace('\u2018', '\'').Replace('\u2019', '\'');
        }

        /// <summary>
        /// The extensions, lower case with their dot, of the files users may attach or upload
        /// (template attachments, licence documents): documents, images, archives and mail.
        /// </summary>
        public static readonly string[] AllowedExtensions =
        {
            ".txt", ".csv", ".log", ".xml", ".pdf", ".rtf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".odt", ".ods", ".odp",
            ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff", ".zip", ".7z", ".rar", ".msg", ".eml", ".ics", ".vcf"
        };

        /// <summary>
        /// A report saved in the report editor, named "web50rep" and a GUID (EditReportActions); the
        /// other web50 objects come with the product and are read-only.
        /// </summary>
        public static bool IsReport(string name)
        {
            return name != null && name.StartsWith("web50rep", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Reads the helpdesk setup (htblsetup) into Application["hdsetup"], where the pages read it.</summary>
        public static void UpdateHdSetup()
        {
            HttpContext.Current.Application["hdsetup"] = DB.ExecuteDataset("SELECT * FROM htblsetup");
        }

        /// <summary>
        /// True when the scanning service of this server does not answer on its listening port
        /// (tsysASServers.Listenport, 9524 when the server is not listed) within two seconds; an
        /// empty name is down.
        /// </summary>
        public static bool ServiceDown(string servername)
        {
            if (string.IsNullOrWhiteSpace(servername))
            {
                return true;
            }

            object port = DB.ExecuteScalar("SELECT TOP 1 Listenport FROM tsysASServers WHERE Servername = @servername", DB.NewDBParameter("@servername", servername));
            try
            {
                using (var client = new TcpClient())
                {
                    return !client.ConnectAsync(servername, port == null || port == DBNull.Value ? 9524 : Convert.ToInt32(port)).Wait(2000) || !client.Connected;
                }
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// The database's schema version (tsysconfig.schemaversion, its whole number; -1 when none is
        /// stored) and whether the upgrade is done: a version is stored and no scanning server is
        /// upgrading the database (tsysconfig.ServerCurrentlyUpdating empty).
        /// </summary>
        public static bool SchemaVersionUpToDate(ref int currentSchema)
        {
            object version = DB.ExecuteScalar("SELECT TOP 1 schemaversion FROM tsysconfig");
            decimal schema;
            currentSchema = version != null && version != DBNull.Value && decimal.TryParse(version.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out schema) ? (int)schema : -1;
            return currentSchema >= 0 && string.IsNullOrWhiteSpace(Convert.ToString(DB.ExecuteScalar("SELECT TOP 1 ServerCurrentlyUpdating FROM tsysconfig")));
        }

        /// <summary>True when the scanning service of a listed scanning server answers (see ServiceDown).</summary>
        public static bool ServiceReady()
        {
            foreach (System.Data.DataRow server in DB.ExecuteDataset("SELECT Servername FROM tsysASServers").Rows)
            {
                if (!ServiceDown(Convert.ToString(server["Servername"])))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A DNS domain as an LDAP path: "corp.local" gives "DC=corp,DC=local".</summary>
        public static string ConvertDNSToADSI(string dnsName)
        {
            return string.Join(",", Array.ConvertAll((dnsName ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries), part => "DC=" + part));
        }

        /// <summary>The schedule a new scanning target starts with: every day at noon (the date is 1 January 1900).</summary>
        public static Models.ScanSchedule CreateDefaultScanSchedule()
        {
            var noon = new DateTime(1900, 1, 1, 12, 0, 0);
            return new Models.ScanSchedule
            {
                Day1 = true, Day2 = true, Day3 = true, Day4 = true, Day5 = true, Day6 = true, Day7 = true,
                Day1Time = noon, Day2Time = noon, Day3Time = noon, Day4Time = noon, Day5Time = noon, Day6Time = noon, Day7Time = noon
            };
        }

        /// <summary>The newest .NET Framework 4 installed (the registry's NDP\v4\Full Version); null when it is not there.</summary>
        public static string GetLatestDotNetVersion()
        {
            try
            {
                return Controllers.RegistryController.Read32BitStringFromRegistry(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Version");
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The parts joined into one relative path (Path.Combine), for callers that append it to a site folder.</summary>
        public static string PathCombine(params string[] parts)
        {
            return Path.Combine(parts);
        }

        /// <summary>
        /// The code's checksum of a value, as the asset check before a save returns it: each character's code
        /// written one after another as a decimal number, divided by 15 and written with "R", dots and commas
        /// removed, the first ten characters.
        /// </summary>
        public static string Checksum(string assetUnique)
        {
            int j;
            int charCode;
            string result = "";
            for (j = 0; j < assetUnique.Length; j++)
            {
                charCode = assetUnique[j];
                result += charCode;
            }

            try
            {
                result = ((double.Parse(result)) / 15.0).ToString("R");

            }
            catch { }
            result = result.Replace(".", "").Replace(",", "");
            return result.Length > 10 ? result.Substring(0, 10) : result;
        }

        /// <summary>True when checksum is the code's checksum of the value: the pages send it as chksm with the values a form posts.</summary>
        public static bool ValidChecksum(string checksum, string value)
        {
            return checksum == Checksum(value ?? "");
        }

        /// <summary>True when the value is one e-mail address (user@host), as the mail classes read it.</summary>
        public static bool IsValidEmail(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            try
            {
                return new System.Net.Mail.MailAddress(value.Trim()).Address == value.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>The part of an asset name, AssetUnique, ticket or e-mail value after its last backslash; the whole value when it has none.</summary>
        public static string GetAssetID(string value)
        {
            return value == null ? null : value.Substring(value.LastIndexOf('\\') + 1);
        }

        /// <summary>True when the value is a GUID written as xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx.</summary>
        public static bool IsValidGuid(string value)
        {
            Guid guid;
            return Guid.TryParseExact(value, "D", out guid);
        }

        /// <summary>Refuses the page to a signed-in user who is in none of the Windows groups of tsysConfig.WebsiteAccess.</summary>
        public static void CheckWebsiteAccess()
        {
            User.Current().CheckUserWebsiteAccess();
        }

        /// <summary>
        /// The date a form posts, ready to save: read in the signed-in user's date format (optionally with
        /// a time), else in an invariant form ("yyyy-MM-dd"); DBNull.Value when it is no date. keepTime
        /// false keeps only the day.
        /// </summary>
        public static object GetSaveDate(string value, bool keepTime = true)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return DBNull.Value;
            }

            string format;
            try
            {
                format = User.Current().DateFormat;
            }
            catch (LoggedOutException)
            {
                format = "M/d/yyyy";
            }

            DateTime date;
            string text = value.Trim();
            if (!DateTime.TryParseExact(text, new[] { format, format + " HH:mm", format + " HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                && !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return DBNull.Value;
            }

            return keepTime ? date : date.Date;
        }

        /// <summary>
        /// The rows of an uploaded CSV file, its fields split at commas or semicolons ("..." quotes a field,
        /// "" inside it is a quote); empty lines are skipped, a header row is kept. maxRows -1 reads all.
        /// </summary>
        public static List<string[]> ParseCSV(Stream stream, int maxRows)
        {
            var rows = new List<string[]>();
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            {
                string line;
                while ((maxRows < 0 || rows.Count < maxRows) && (line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }

                    var fields = new List<string>();
                    var field = new StringBuilder();
                    bool quoted = false;
                    for (int i = 0; i < line.Length; i++)
                    {
                        char c = line[i];
                        if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
                        {
                            field.Append('"');
                            i++;
                        }
                        else if (c == '"')
                        {
                            quoted = !quoted;
                        }
                        else if (!quoted && (c == ',' || c == ';'))
                        {
                            fields.Add(field.ToString());
                            field.Clear();
                        }
                        else
                        {
                            field.Append(c);
                        }
                    }

                    fields.Add(field.ToString());
                    rows.Add(fields.ToArray());
                }
            }

            return rows;
        }

        /// <summary>Deletes a folder with everything in it.</summary>
        public static void DeleteDirectory(string path)
        {
            Directory.Delete(path, true);
        }
    }
}
