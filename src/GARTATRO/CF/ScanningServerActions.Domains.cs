/*
 * These methods serve the scanning-target actions for Active Directory domains, workgroups and
 * domain exclusions. Each one reads form fields from the current HttpContext request and writes
 * them to the tsysAS* and tsysDomainExclude tables through DB. After a change it calls
 * UpdateController.Update with the affected items. Results go back in a JsReturnObject, whose rows
 * hold HTML-encoded cells or the original value plus an error message. Some methods return that
 * object, some write its JSON to the response themselves, and the delete methods return nothing.
 * LoadSchedule picks a schedule row by the request's "type" for a page that is loading for the
 * first time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Azure;
using GARTATRO.Controllers.Intune;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.WS.Exclude;
using System.Data;
using System.Web.UI;
using System.IO;

namespace GARTATRO.CF
{
    public static partial class ScanningServerActions
    {
        #region Private methodes

        #region Add

        #region Add scanning target

        #region Active Directory Domain

        /// <summary>
        /// Adds an Active Directory Domain
        /// </summary>
        /// <returns>
        /// A <see cref="JsReturnObject"/> that contains the necessary information to recreate the row that was just added
        /// </returns>
        private static JsReturnObject ActiveScanningConfig()
        {
            // Reads the domain form and writes its OU filters and site filters. When the checksum
            // matches, it also writes the domain row and returns one 14-cell row that rebuilds the
            // new target in the table. Any failure is reported through Error and Emsg instead of
            // being thrown.
            JsReturnObject jsReturnObj = new JsReturnObject();
            System.Web.HttpContext context = HttpContext.Current;

            try
            {
                // Only Servername is URL-decoded. DomDNS, DomNetbios and Description are used
                // exactly as the request delivers them.
                string strServername = HttpUtility.UrlDecode(context.Request["Servername"]);
                string domainname = context.Request["DomDNS"];
                string domainnetbios = context.Request["DomNetbios"];
                string domaindescription = context.Request["Description"];
                // A description of more than 1000 characters throws a CustomException. The general
                // catch below turns it into the message shown to the user, and it is not written
                // to the error log file.
                if (!string.IsNullOrWhiteSpace(domaindescription) && domaindescription.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");

                // The checkbox sends "on" only when it is ticked, so an absent or other value
                // stores 0 (disabled).
                int domainenabled = context.Request["enabledcheck"] == "on" ? 1 : 0;

                // OUs and sites arrive as '$'-joined lists. If the "ous" or "sites" field is
                // missing, Split is called on null and the general catch reports the exception.
                string[] ous = context.Request["ous"].Split('$');
                string[] strDomainParts = domainname.Split('.');

                // Builds the lower-case distinguished-name suffix with a leading comma, so
                // "Corp.Example.com" becomes ",dc=corp,dc=example,dc=com".
                string domainsuffix = "";
                foreach (string strDomainPart in strDomainParts)
                {
                    domainsuffix += ",";
                    domainsuffix += "dc=" + strDomainPart;
                }
                domainsuffix = domainsuffix.Trim().ToLower();

                foreach (string ou in ous)
                {
                    // Skips entries that become empty once the suffix and commas are removed.
                    // These are empty pieces from the '$' split, or an entry that is nothing but
                    // the domain suffix itself.
                    if (ou.ToLower().Replace(domainsuffix, "").Replace(",", "").Trim() == "")
                    {
                        continue;
                    }
                    // The OU is normalised by Utils.SplitTrimAndJoin with these separators and
                    // prefixes. If the result does not contain the domain suffix, the suffix is
                    // appended, so every stored OU is tied to this domain.
                    string newOu = Utils.SplitTrimAndJoin(ou, new List<string> { ",", "dc=", "ou=", "cn=" });
                    if (!newOu.ToLower().Contains(domainsuffix))
                        newOu += domainsuffix;
                    // One row per OU, keyed by server name. A duplicate rejected by the database
                    // surfaces as a SQL exception and is reported by the catch blocks below.
                    DB.ExecuteNonQuery("INSERT INTO tsysASOU(OU, Servername) VALUES(@newou,@servername)",
                        DB.NewDBParameter("@newou", newOu),
                        DB.NewDBParameter("@servername", strServername));
                }
                // OU changes are published before the site inserts start, so they take effect even
                // if a later step fails.
                UpdateController.Update(UpdateItem.AsOU);
                foreach (string site in context.Request["sites"].Split('$'))
                {
                    if (site == "")
                        continue;
                    // Sites are stored with the NetBIOS name. EditActiveScanning and DeleteDomain
                    // later find and remove them by that name.
                    DB.ExecuteNonQuery("INSERT INTO tsysASSites(Servername, Sitename, NetbiosName) VALUES(@Servername," +
                                       "@Sitename,@NetbiosName)", DB.NewDBParameter("@Servername", strServername),
                                       DB.NewDBParameter("@Sitename", site),
                                       DB.NewDBParameter("@NetbiosName", domainnetbios));
                }
                UpdateController.Update(UpdateItem.ASSites);

                // The checksum is checked over the DNS name followed by the NetBIOS name. Only a
                // match inserts the domain row and returns a row. The OU and site rows above are
                // already written by this point either way.
                if (General.ValidChecksum(context.Request["chksm"], domainname + domainnetbios))
                {
                    DB.ExecuteNonQuery("INSERT INTO tsysASDomains(Servername, Domainname, Netbiosname, Description, Enabled) VALUES("
                        + "@Servername,@Domainname,@Netbiosname,@Description,@Enabled)",
                        DB.NewDBParameter("@Servername", strServername),
                        DB.NewDBParameter("@Domainname", domainname),
                        DB.NewDBParameter("@Netbiosname", domainnetbios),
                        DB.NewDBParameter("@Description", domaindescription),
                        DB.NewDBParameter("@Enabled", domainenabled));
                    // Publishes both the domain list and the domain user scanning item, because a
                    // new domain affects both.
                    UpdateController.Update(UpdateItem.AsDomains, UpdateItem.DomainUserScanning);

                    // The cell order fixes where each value lands in the returned row. The
                    // scan-now link gets disabled='disabled' when the target is disabled. The
                    // third cell uses the "domain|||netbios" form that DeleteDomain later splits
                    // on "|||".
                    string[] added = new[]{
                        ("<a href='ScanningServerActions.aspx?action=scantargetnow&amp;type=1&amp;UniqueInfo="
                             +HttpUtility.UrlEncode(domainname)+"&amp;Servername="+HttpUtility.UrlEncode(strServername)+"' "
                             + ((domainenabled==0) ? "disabled='disabled'" : "")+
                             " class='btn scannow scanbtn'><img alt='' src='" + General.PathPrefix() +
                         "images/scannow.png' align='absbottom' width='10' height='10' style='padding-top: 2px;'>" +
                         "&nbsp;Scan now</a>"
                        )
                        ,HttpUtility.HtmlEncode(strServername)
                        ,HttpUtility.HtmlEncode(domainname+"|||"+domainnetbios)
                        ,("<input type='checkbox' class='checkenabled activescanningenabled' name='chkEnabled' "+ConvertChecked(domainenabled)+" title='Enabled'/>")
                        ,"<img src='" + General.PathPrefix() + "images/domain.gif' width='16' height='16'>"
                        ,"Active Directory Domain"
                        ,HttpUtility.HtmlEncode(domainname + "(" + domainnetbios.ToUpper() + ")")
                        ,HttpUtility.HtmlEncode(domaindescription)
                        ,"Active scanning"
                        ,("<span class='lock'><a href='ShowOptions.aspx?type=ActiveScanning&amp;at=1&amp;Domain="
                             + HttpUtility.UrlEncode(domainname)+"|||"+HttpUtility.UrlEncode(domainnetbios)+"&amp;Servername="
                             +HttpUtility.UrlEncode(strServername)+
                             "' class='ShowAssetGroupOptions showdetails'><img width='9' height='9' src='" + General.PathPrefix() + "images/expand.gif' style='padding-top:1px'/>" +
                         "&nbsp;Show options</a></span>"
                         )
                         ,""
                        ,("<a href='ScanningServerActions.aspx?action=actEditScanTarget&amp;type=1&UniqueInfo="+HttpUtility.UrlEncode(domainname)+"|||"+HttpUtility.UrlEncode(domainnetbios)+"&amp;Servername="
                             +HttpUtility.UrlEncode(strServername)+
                             "' class='actEditScanTarget' class='table-action-editlink AddForm'><img src='" + General.PathPrefix() + "images/edit.png'/></a>"
                         )
                        ,("<a class='actDelScanTarget' href='#' rel='actDelScanTarget'><img src='" + General.PathPrefix() + "images/delete16.png'></a>"
                         )
                        ,""};
                    // Exactly one row is added here, and only on the checksum-valid path.
                    jsReturnObj.AddedRows.Add(added);

                    // The log entry records the DNS name only, not the NetBIOS name or the server.
                    LoggingController.InsertLogItem(2, "Added Scanning target of type 'Active directory domain' with name '" + domainname + "'. " +
                                                                        "(Scanning targets)", User.Current());
                }
            }
            #region catches
            catch (System.Data.SqlClient.SqlException e)
            {
                jsReturnObj.Error = true;

                // Numbers 2601 and 2627 are SQL Server's duplicate-key errors for unique indexes
                // and unique constraints. They get a readable message, and any other SQL error is
                // shown with its code.
                if (e.Errors[0].Number == 2601 || e.Errors[0].Number == 2627)
                    jsReturnObj.Emsg = "This DNS name already exists! \n Please enter a unique DNS name.";
                else
                    jsReturnObj.Emsg = e.ErrorCode + ": " + e.Message;
            }
            catch (System.Data.SqlServerCe.SqlCeException e)
            {
                jsReturnObj.Error = true;

                // Native error 25016 is SQL Server Compact's duplicate value in a unique index, so
                // both database engines show the same message.
                if (e.Errors[0].NativeError == 25016)
                    jsReturnObj.Emsg = "This DNS name already exists! \n Please enter a unique DNS name.";
                else
                    jsReturnObj.Emsg = e.ErrorCode + ": " + e.Message;
            }
            catch (System.Exception e)
            {
                // The check compares the exact type, so only a plain CustomException skips the log
                // file. Any subclass would still be logged.
                if (e.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(e, "");
                }
                jsReturnObj.Error = true;
                jsReturnObj.Emsg = e.Message;
                // Sends back the original cell value, HTML-encoded, so the client can restore it
                // when the action fails.
                jsReturnObj.AddedRows.Add(new string[] { HttpUtility.HtmlEncode((context.Request["originalvalue"])) });
            }
            #endregion

            return jsReturnObj;
        }
        /// <summary>
        /// Deletes a workgroup with the workgroup name received in the GUI.
        /// </summary>
        private static void DelWorkgroup(HttpContext context)
        {
            // The workgroup name is used as received, while the server name is URL-decoded. The
            // DELETE matches both together, so a workgroup is removed only for that scanning
            // server.
            string workgroup = context.Request["UniqueInfo"];
            string servername = HttpUtility.UrlDecode(context.Request["Servername"]);

            DB.ExecuteNonQuery("DELETE FROM tsysASWorkgroups WHERE Servername=@Servername AND Workgroup=@Workgroup", DB.NewDBParameter("@Servername", servername), DB.NewDBParameter("@Workgroup", workgroup));
            // Publishes the domain item as well as the workgroup item after every workgroup
            // delete.
            UpdateController.Update(UpdateItem.AsDomains, UpdateItem.AsWorkgroups);
        }

        #endregion

        #region Workgroup

        /// <summary>
        /// Edit a workgroup with workgroup name received in the GUI .
        /// </summary>
        private static JsReturnObject EditWorkgroup()
        {
            // Renames or updates a workgroup for one server. It returns a 5-cell row on success,
            // or the original value with an error.
            JsReturnObject jsReturnObj = new JsReturnObject();

            HttpContext context = HttpContext.Current;

            try
            {
                string workgroup = context.Request["workgroup"];
                string servername = HttpUtility.UrlDecode(context.Request["Servername"]);
                string originalValue = context.Request["UniqueInformation"];
                string description = context.Request["Description"];
                if (!string.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");
                int enabled = (context.Request["enabled"] == "on") ? 1 : 0;
                // Rows are found by server and by the original name taken from UniqueInformation.
                // Setting Servername to its own value leaves the server unchanged. A rename onto
                // an existing workgroup hits the duplicate-key handling below.
                DB.ExecuteNonQuery("UPDATE tsysASWorkgroups SET Servername=@Servername, Workgroup=@Workgroup, Description=@Description, enabled=@enabled WHERE Servername=@Servername AND Workgroup=@orWorkgroup",
                    DB.NewDBParameter("@Servername", servername),
                    DB.NewDBParameter("@Workgroup", workgroup),
                    DB.NewDBParameter("@orWorkgroup", originalValue),
                    DB.NewDBParameter("@Description", description),
                    DB.NewDBParameter("@enabled", enabled));
                UpdateController.Update(UpdateItem.AsDomains, UpdateItem.AsWorkgroups);

                // The cells are the new name, the description, the name again, the edit link, and
                // the enabled flag as "0" or "1".
                string[] edited = new[]{
                    (HttpUtility.HtmlEncode(workgroup)),
                    (HttpUtility.HtmlEncode(description)),
                    (HttpUtility.HtmlEncode(workgroup)),
                    ("<a href='ScanningServerActions.aspx?action=actEditScanTarget&amp;type=2&UniqueInfo="+HttpUtility.UrlEncode(workgroup)+"&amp;Servername="
                        +HttpUtility.UrlEncode(servername)+
                        "' class='actEditScanTarget' class='table-action-editlink AddForm'><img src='" + General.PathPrefix() + "images/edit.png'/></a>"),
                    (enabled.ToString())
                };
                jsReturnObj.AddedRows.Add(edited);
            }
            #region catch
            catch (System.Data.SqlClient.SqlException e)
            {
                jsReturnObj.Error = true;

                if (e.Errors[0].Number == 2601 || e.Errors[0].Number == 2627)
                    jsReturnObj.Emsg = "This workgroup already exists! \n Please enter a unique workgroup.";
                else
                    jsReturnObj.Emsg = e.ErrorCode + ": " + e.Message;
            }
            catch (System.Data.SqlServerCe.SqlCeException e)
            {
                jsReturnObj.Error = true;

                if (e.Errors[0].NativeError == 25016)
                    jsReturnObj.Emsg = "This workgroup already exists! \n Please enter a unique workgroup.";
                else
                    jsReturnObj.Emsg = e.ErrorCode + ": " + e.Message;
            }
            catch (System.Exception e)
            {
                if (e.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(e, "");
                }
                jsReturnObj.Error = true;
                jsReturnObj.Emsg = e.Message;
                // On failure the client gets back the UniqueInformation value, that is, the
                // workgroup name before the edit.
                jsReturnObj.AddedRows.Add((new string[] { HttpUtility.HtmlEncode(context.Request["UniqueInformation"]) }));
            }
            #endregion

            return jsReturnObj;
        }

        #endregion

        #region Edit active scanning

        /// <summary>
        /// Edit an Active Scanning target
        /// </summary>
        private static JsReturnObject EditActiveScanning()
        {
            // Replaces a domain target's OU filters, site filters and domain row for one server.
            // The old entries are found from UniqueInformation and the new ones are built from the
            // form.
            HttpContext context = HttpContext.Current;
            JsReturnObject jsReturnObj = new JsReturnObject();
            // filterName is moved forward as each stage starts ("OU Filter", then "Site Filter",
            // then "DNS name"). A duplicate-key error therefore names the stage whose insert
            // failed.
            string originalid, filterName = "OU Filter", domainsuffix;

            try
            {
                string servername = HttpUtility.UrlDecode(context.Request["Servername"]);
                string domainname = context.Request["DomDNS"];
                string netbiosdomain = context.Request["Netbiosdomain"];
                string description = context.Request["Description"];
                if (!string.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");

                int enabled = (context.Request["enabled"] == "on") ? 1 : 0;
                string[] ous = context.Request["ous"].Split('$');

                // New OUs are collected before anything is deleted. A parsing error then leaves
                // the stored OUs untouched.
                var ousNew = new List<string>();

                string[] strDomainParts = domainname.Split('.');

                domainsuffix = "";
                foreach (string strDomainPart in strDomainParts)
                {
                    domainsuffix += ",";
                    domainsuffix += "dc=" + strDomainPart;
                }
                domainsuffix = domainsuffix.Trim().ToLower();

                foreach (string ou in ous)
                {
                    if (ou.ToLower().Replace(domainsuffix, "").Replace(",", "").Trim() == "")
                    {
                        continue;
                    }

                    string newOu = Utils.SplitTrimAndJoin(ou, new List<string> { ",", "dc=", "ou=", "cn=" });
                    if (!newOu.ToLower().Contains(domainsuffix))
                        newOu += domainsuffix;
                    ousNew.Add(newOu);
                }

                // UniqueInformation has the form "domain(NETBIOS)", so "corp.example.com(CORP)"
                // yields "corp.example.com" and "CORP". A value without '(' throws
                // IndexOutOfRangeException, which the general catch reports.
                originalid = context.Request["UniqueInformation"].Split('(')[0];
                var originalNetbiosName = context.Request["UniqueInformation"].Split('(')[1].Split(')')[0];

                // Every label of the original domain goes into the pattern, so
                // "corp.example.com" gives "%,dc=corp,dc=example,dc=com" and every OU of this
                // server ending in those components is removed, except those of a child domain
                // such as "eu.corp.example.com", which have another dc= component before them.
                string originalsuffix = ",dc=" + string.Join(",dc=", originalid.Split('.'));
                DB.ExecuteNonQuery("DELETE FROM tsysASOU WHERE OU like @OU AND OU NOT LIKE @ChildOU AND Servername=@Servername",
                    DB.NewDBParameter("@OU", ("%" + originalsuffix)),
                    DB.NewDBParameter("@ChildOU", ("%dc=%" + originalsuffix)),
                    DB.NewDBParameter("@Servername", servername));

                // The new OUs are inserted after the old ones are removed, so OUs kept across the
                // edit are written back rather than duplicated.
                foreach (string ou in ousNew)
                {
                    DB.ExecuteNonQuery("INSERT INTO tsysASOU(OU, Servername) VALUES(@OU,@Servername)",
                        DB.NewDBParameter("@OU", ou),
                        DB.NewDBParameter("@Servername", servername));
                }
                filterName = "Site Filter";
                // Old sites are removed by the original NetBIOS name and re-added under the
                // possibly new NetBIOS name from the form.
                DB.ExecuteNonQuery("DELETE FROM tsysASSites WHERE NetbiosName=@NetbiosName AND Servername=@Servername",
                    DB.NewDBParameter("@NetbiosName", originalNetbiosName),
                    DB.NewDBParameter("@Servername", servername));
                foreach (string site in context.Request["sites"].Split('$'))
                {
                    if (site == "")
                        continue;
                    DB.ExecuteNonQuery("INSERT INTO tsysASSites(Servername, Sitename, NetbiosName) VALUES(@Servername," +
                                       "@Sitename,@NetbiosName)",
                                       DB.NewDBParameter("@Servername", servername),
                                       DB.NewDBParameter("@Sitename", site),
                                       DB.NewDBParameter("@NetbiosName", netbiosdomain));
                }
                // From here on a duplicate key is reported as a DNS name conflict.
                filterName = "DNS name";
                // Only a matching checksum over the new DNS and NetBIOS names replaces the domain
                // row and returns an edited row. The OU and site changes above are already stored
                // either way.
                if (General.ValidChecksum(context.Request["chksm"], domainname + netbiosdomain))
                {
                    // The domain row is replaced by a delete of the original name followed by an
                    // insert of the new one. This is how a change of DNS name is applied.
                    DB.ExecuteNonQuery("DELETE FROM tsysASDomains WHERE Domainname=@Domainname AND Servername=@Servername",
                        DB.NewDBParameter("@Domainname", originalid),
                        DB.NewDBParameter("@Servername", servername));
                    DB.ExecuteNonQuery("INSERT INTO tsysASDomains(Servername, Domainname, Netbiosname, Description, Enabled) VALUES(@Servername,@Domainname,"
                                       + "@Netbiosname,@Description,@Enabled)",
                                       DB.NewDBParameter("@Servername", servername),
                                       DB.NewDBParameter("@Domainname", domainname),
                                       DB.NewDBParameter("@Netbiosname", netbiosdomain),
                                       DB.NewDBParameter("@Description", description),
                                       DB.NewDBParameter("@Enabled", enabled));
                    UpdateController.Update(UpdateItem.AsDomains, UpdateItem.DomainUserScanning);

                    // The first cell is the "domain(NETBIOS)" form that becomes the next
                    // UniqueInformation. The third is the "domain|||netbios" key used by
                    // DeleteDomain, and the last is the enabled flag.
                    string[] edited = new[]{
                HttpUtility.HtmlEncode(domainname + "(" + netbiosdomain.ToUpper() + ")"),
                HttpUtility.HtmlEncode(description),
                (HttpUtility.HtmlEncode(domainname+"|||"+netbiosdomain)),
                ("<a href='ScanningServerActions.aspx?action=actEditScanTarget&amp;type=1&UniqueInfo="+HttpUtility.UrlEncode(domainname)+"|||"+HttpUtility.UrlEncode(netbiosdomain)+"&amp;Servername="
                 +HttpUtility.UrlEncode(servername)+
                 "' class='actEditScanTarget' class='table-action-editlink AddForm'><img src='../../images/edit.png'/></a>"),
                (enabled).ToString()
            };

                    jsReturnObj.AddedRows.Add(edited);
                }

                // Runs whether or not the checksum matched, so the OU and site changes are always
                // published.
                UpdateController.Update(UpdateItem.AsOU, UpdateItem.ASSites, UpdateItem.AsDomains);
            }
            #region catches
            catch (System.Data.SqlClient.SqlException e)
            {
                jsReturnObj.Error = true;

                // The message uses filterName, so it names whichever stage was running when the
                // duplicate occurred.
                if (e.Errors[0].Number == 2601 || e.Errors[0].Number == 2627)
                    jsReturnObj.Emsg = "This " + filterName + " already exists! \n Please enter a unique DNS name.";
                else
                    jsReturnObj.Emsg = e.ErrorCode + ": " + e.Message;
            }
            catch (System.Data.SqlServerCe.SqlCeException e)
            {
                jsReturnObj.Error = true;

                if (e.Errors[0].NativeError == 25016)
                    jsReturnObj.Emsg = "This " + filterName + " already exists! \n Please enter a unique DNS name.";
                else
                    jsReturnObj.Emsg = e.ErrorCode + ": " + e.Message;
            }
            catch (System.Exception e)
            {
                if (e.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(e, "");
                }
                jsReturnObj.Error = true;
                jsReturnObj.Emsg = e.Message;
                // The client gets back its "originalvalue" field, HTML-encoded, to restore the
                // row.
                jsReturnObj.AddedRows.Add(new string[] { HttpUtility.HtmlEncode((context.Request["originalvalue"])) });
            }

            #endregion

            return jsReturnObj;
        }
        #endregion

        #endregion

        #region Excluded scanning targets

        #region Excluded scanning targets

        #region Add

        /// <summary>
        /// Adds an excluded domain
        /// </summary>
        private static void AddDomainExclude()
        {
            // Excludes a domain for one scanning server, or for every server in tsysASServers when
            // isGlobal is "true". It writes the JSON result to the response itself instead of
            // returning it.
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            var jsReturnObj = new JsReturnObject();

            try
            {
                var servername = HttpUtility.UrlDecode(context.Request["Servername"]);
                var domain = context.Request["domainToExclude"];
                var isGlobal = context.Request["isGlobal"] == "true";
                var errorString = "";

                // On a checksum mismatch nothing is written and nothing is added to jsReturnObj
                // before it is sent.
                if (General.ValidChecksum(context.Request["chksm"], domain))
                {
                    // exists refers only to the requesting server. It decides both the
                    // single-server insert and whether a row is returned to that server's table.
                    var exists = DB.ExecuteScalar("SELECT DomainName FROM tsysDomainExclude WHERE Servername = @ServerName AND DomainName = @DomainName",
                                                   DB.NewDBParameter("@ServerName", servername), DB.NewDBParameter("@DomainName", domain)) != null;

                    if (isGlobal)
                    {
                        // For a global exclusion each server is checked on its own. Servers that
                        // lack the exclusion get it, and ssExistCount counts the ones that already
                        // had it.
                        var serverNames = DB.ExecuteDataset("SELECT ServerName FROM tsysASServers");
                        var ssExistCount = 0;

                        foreach (DataRow serverRow in serverNames.Rows)
                        {
                            if (DB.ExecuteScalar("SELECT DomainName FROM tsysDomainExclude WHERE Servername = @ServerName AND DomainName = @DomainName",
                                                  DB.NewDBParameter("@ServerName", serverRow["ServerName"].ToString()), DB.NewDBParameter("@DomainName", domain)) == null)
                            {
                                DB.ExecuteNonQuery("INSERT INTO tsysDomainExclude(ServerName, DomainName) VALUES(@ServerName, @DomainName)",
                                                    DB.NewDBParameter("@ServerName", serverRow["ServerName"]), DB.NewDBParameter("@DomainName", domain));
                            }
                            else
                            {
                                ssExistCount++;
                            }
                        }

                        // An error is raised only when every server already had the exclusion.
                        // With 3 servers and 1 already excluded, the other 2 are inserted and no
                        // error is set. With 3 of 3 excluded, "already exluded in all scanservers"
                        // is returned.
                        if (ssExistCount > 0)
                        {
                            if (serverNames.Rows.Count == 1)
                            {
                                errorString = "This domain is already excluded.";
                            }
                            else if (serverNames.Rows.Count > 1 && serverNames.Rows.Count == ssExistCount)
                            {
                                errorString = "This domain is already exluded in all scanservers.";
                            }
                        }
                    }
                    else
                    {
                        // A single-server exclusion is inserted only if it is absent, so a repeat
                        // request gives an error instead of a second row.
                        if (!exists)
                        {
                            DB.ExecuteNonQuery("INSERT INTO tsysDomainExclude(ServerName, DomainName) VALUES(@ServerName, @DomainName)",
                                DB.NewDBParameter("@ServerName", servername),
                                DB.NewDBParameter("@DomainName", domain)
                                );
                        }
                        else
                        {
                            errorString = "This domain is already excluded.";
                        }
                    }

                    if (string.IsNullOrEmpty(errorString))
                    {
                        UpdateController.Update(UpdateItem.DomainExclusions);
                        // No row is returned when the requesting server already had the exclusion.
                        // This holds even if a global request added it to other servers.
                        if (!exists)
                        {
                            var added = new[] { HttpUtility.HtmlEncode(domain) };
                            jsReturnObj.AddedRows.Add(added);
                        }
                    }
                    else
                    {
                        jsReturnObj.Error = true;
                        jsReturnObj.Emsg = errorString;
                    }
                }
            }
            #region catch
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(e, "");
                }
                jsReturnObj.Error = true;
                jsReturnObj.Emsg = e.Message;
                jsReturnObj.AddedRows.Add(new[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
            }
            #endregion  
            // The same JSON write runs after success, error or checksum mismatch.
            page.Response.Write(jsReturnObj.GetJson());
        }
        #endregion

        /// <summary>
        /// Deletes an excluded domain
        /// </summary>
        internal static void DelExcludedDomain()
        {
            // Removes one server's exclusion. The domain is matched as received and the server
            // name is URL-decoded.
            HttpContext context = HttpContext.Current;
            var servername = HttpUtility.UrlDecode((context.Request["Servername"]));
            var domain = context.Request["Domain"];

            // A request that matches no row deletes nothing and still publishes the
            // DomainExclusions update below.
            DB.ExecuteNonQuery("DELETE FROM tsysDomainExclude WHERE DomainName = @DomainName and ServerName = @ServerName", DB.NewDBParameter("@DomainName", domain),
               DB.NewDBParameter("@ServerName", servername));
            UpdateController.Update(UpdateItem.DomainExclusions);
        }

        #region Edit

        /// <summary>
        /// Edits an excluded domain
        /// </summary>
        internal static void EditExcludedDomain()
        {
            // Renames an excluded domain for one server and writes the JSON result to the
            // response.
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            var jsReturnObj = new JsReturnObject();

            try
            {
                var servername = HttpUtility.UrlDecode(context.Request["Servername"]);
                var value = context.Request["value"];
                var originalvalue = context.Request["originalvalue"];
                // Only the row whose current name equals originalvalue on that server is changed.
                // If none matches, the update changes nothing and the new value is still returned.
                DB.ExecuteNonQuery("UPDATE tsysDomainExclude SET DomainName = @newDomainName WHERE DomainName = @domainName and ServerName = @ServerName", DB.NewDBParameter("@newDomainName", value),
                DB.NewDBParameter("@domainName", originalvalue),
                DB.NewDBParameter("@ServerName", servername));
                UpdateController.Update(UpdateItem.DomainExclusions);
                // Returns the new name, HTML-encoded, as the cell's display value.
                jsReturnObj.AddedRows.Add(new[] { HttpUtility.HtmlEncode(context.Request["value"]) });
            }
            #region catch
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(e, "");
                }
                jsReturnObj.Error = true;
                jsReturnObj.Emsg = e.Message;
                jsReturnObj.AddedRows.Add(new[] { HttpUtility.HtmlEncode((context.Request["originalvalue"])) });
            }
            #endregion

            page.Response.Write(jsReturnObj.GetJson());
        }
        #endregion

        #endregion

        #endregion

        #endregion

        #region Delete

        /// <summary>
        /// Deletes a scanning target of type domain (UniqueInfo holds the domain name and the NetBIOS name)
        /// </summary>
        private static void DeleteDomain(HttpContext context)
        {
            // UniqueInfo is split on "|||" into a URL-encoded DNS name and NetBIOS name. A value
            // without "|||" makes uniqueInfo[1] throw, and this method has no catch.
            string[] uniqueInfo = context.Request["UniqueInfo"].Split(new string[] { "|||" }, System.StringSplitOptions.None);
            string domainname = HttpUtility.UrlDecode(uniqueInfo[0]);
            string netbiosname = HttpUtility.UrlDecode(uniqueInfo[1]);
            string servername = HttpUtility.UrlDecode(context.Request["servername"]);
            // This suffix has no leading comma, so "corp.example.com" becomes
            // "dc=corp,dc=example,dc=com".
            string[] domainParts = domainname.Split(new char[] { '.' });
            string domainsuffix = "";
            foreach (string domainPart in domainParts)
            {
                if (domainsuffix != "")
                    domainsuffix += ",";

                domainsuffix = domainsuffix + "dc=" + domainPart;

            }
            // Sites are removed by NetBIOS name, matching how ActiveScanningConfig and
            // EditActiveScanning store them.
            DB.ExecuteNonQuery("DELETE FROM tsysASSites WHERE NetbiosName=@NetbiosName AND Servername=@Servername", DB.NewDBParameter("@NetbiosName", netbiosname), DB.NewDBParameter("@Servername", servername));
            // The pattern "%dc=corp,dc=example,dc=com%" matches any OU of this server that
            // contains that sequence anywhere, child-domain OUs included.
            DB.ExecuteNonQuery("DELETE FROM tsysASOU WHERE OU like @OU AND Servername=@Servername", DB.NewDBParameter("@OU", ("%" + domainsuffix + "%"))
                , DB.NewDBParameter("@Servername", servername));
            DB.ExecuteNonQuery("DELETE FROM tsysASDomains WHERE Domainname=@Domainname AND Servername=@Servername", DB.NewDBParameter("@Domainname", domainname), DB.NewDBParameter("@Servername", servername));
            // A single update publishes all three items once the sites, OUs and domain row are
            // gone.
            UpdateController.Update(UpdateItem.ASSites, UpdateItem.AsOU, UpdateItem.AsDomains);
        }

        #endregion

        public static void LoadSchedule(object sender, System.EventArgs e, ref DataRow LoadInformation)
        {
            // page and page1 hold the same handler. sender and e are not used.
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            Page page1 = (Page)HttpContext.Current.Handler;
            context = HttpContext.Current;
            // Only on the first load is LoadInformation replaced. On postbacks the caller's row is
            // left as it was.
            if (!page1.IsPostBack)
            {
                // An unmatched or missing type leaves LoadInformation unchanged.
                switch (context.Request["type"])
                {
                    case "IPrange":
                        {
                            // int.Parse throws on a missing or non-numeric id, and Rows[0] throws
                            // when no row matches. The other numeric cases below behave the same
                            // way.
                            int iprangeId = int.Parse(context.Request["IprangeID"]);
                            LoadInformation =
                                DB.ExecuteDataset("SELECT * FROM tsysIPScanRanges WHERE IprangeID = @iprangeId",
                                    DB.NewDBParameter("@iprangeId", iprangeId)).Rows[0];
                            break;
                        }
                    case "Adsischedule":
                        {
                            int scheduleid = int.Parse(context.Request["ScheduleID"]);
                            LoadInformation =
                                DB.ExecuteDataset("SELECT * FROM tsysAdsischedule WHERE ScheduleID = @scheduleId",
                                    DB.NewDBParameter("@scheduleId", scheduleid)).Rows[0];
                            break;
                        }
                    case "userschedule":
                        {
                            int scheduleid = int.Parse(context.Request["ScheduleID"]);
                            LoadInformation =
                                DB.ExecuteDataset("SELECT * FROM tsysUserSchedule WHERE ScheduleID = @scheduleId",
                                    DB.NewDBParameter("@scheduleId", scheduleid)).Rows[0];
                            break;
                        }
                    // The asset group scan id is passed as a string, without parsing.
                    case "AssetGroup":
                        {
                            string assetgroupscanId = context.Request["AssetGroupScanID"];
                            LoadInformation =
                                DB.ExecuteDataset("SELECT * FROM tsysAssetGroupScan WHERE AssetGroupScanID = @assetGroupScanId",
                                    DB.NewDBParameter("@assetGroupScanId", assetgroupscanId)).Rows[0];
                            break;
                        }
                    case "EventlogScan":
                        {
                            int scheduleid = int.Parse(context.Request["ScheduleID"]);
                            LoadInformation =
                                DB.ExecuteDataset("SELECT * FROM tsysLogSchedule WHERE ScheduleID = @scheduleId",
                                    DB.NewDBParameter("@scheduleId", scheduleid)).Rows[0];
                            break;
                        }
                    // For AWS regions and Office 365 targets, the schedule row comes from
                    // tsysScanSchedule joined on the target's ScheduleId.
                    case "awsregion":
                        {
                            int scanningregionid = int.Parse(context.Request["scanningregionid"]);
                            LoadInformation =
                                DB.ExecuteDataset(@"SELECT tsysScanSchedule.* FROM tsysScanSchedule INNER JOIN tsysAWSScanningRegion ON tsysAWSScanningRegion.ScheduleId = tsysScanSchedule.ScheduleId 
                                                    WHERE ScanningRegionId = @scanningregionid", DB.NewDBParameter("@scanningregionid", scanningregionid)).Rows[0];
                            break;
                        }
                    case "office365":
                        {
                            int scanningtargetid = int.Parse(context.Request["scanningtargetid"]);
                            LoadInformation =
                                DB.ExecuteDataset(@"SELECT tsysScanSchedule.* FROM tsysScanSchedule INNER JOIN tsysO365ScanningTarget ON tsysO365ScanningTarget.ScheduleId = tsysScanSchedule.ScheduleId
                                                    WHERE ScanningTargetId = @scanningtargetid", DB.NewDBParameter("@scanningtargetid", scanningtargetid)).Rows[0];
                            break;
                        }
                    // For Azure and Intune, the row lookup is left to their config controllers.
                    case "azure":
                        {
                            int targetId = int.Parse(context.Request["targetId"]);
                            LoadInformation = AzureConfigController.GetScheduleForAzureScanningTarget(targetId);
                            break;
                        }
                    case "intune":
                        {
                            int targetId = int.Parse(context.Request["targetId"]);
                            LoadInformation = IntuneConfigController.GetScheduleForScanningTarget(targetId); ;
                            break;
                        }
                }
            }
        }

        #endregion
    }
}
