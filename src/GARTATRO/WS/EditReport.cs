/*
 * Prepares the query-builder page for editing a report. It works out the title, the last-saved
 * details, the back link and the starting SQL from the request's "det" value, using the
 * tsysreports and tsysDBObjects tables. Each user gets one query-builder instance, kept in
 * QueryBuilderStore under an id derived from their user ID and created on first use. Creation
 * chooses SQL Server or SQL Server CE providers from Application["IsSqlServer"]. It hides some
 * system tables from the metadata and builds a Views/Tables tree. Whatever SQL is set here is what
 * the front end opens with, and DefaultSql fills in when nothing is loaded.
 */
using ActiveQueryBuilder.Core;
using ActiveQueryBuilder.Web.Server;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using System;
using System.Linq;
using System.Web;

namespace GARTATRO.WS
{
    public static class EditReport
    {
        /// <summary>
        /// Sql to use when no query is determt
        /// </summary>
        private const string DefaultSql = @"Select Top 1000000 tblassets.AssetID,tblassets.AssetName,tsysassettypes.AssetTypename,tsysassettypes.AssetTypeIcon10 As icon, tblassets.IPAddress,tblassets.Lastseen, tblassets.Lasttried From tblassets Inner Join tblassetcustom On tblassets.AssetID = tblassetcustom.AssetID Inner Join tsysassettypes On tsysassettypes.AssetType = tblassets.Assettype Where tblassetcustom.State = 1";

        /// <summary>
        /// Sets up the QueryBuilder instance that will be passed to the front-end
        /// </summary>
        public static void Load(object sender, EventArgs e,
            ref string reporttitle, ref string lastsaved, ref string lastsavedby, out string prevlink,
            ref bool showTitle, ref QueryBuilder queryBuilder, ref string defaultSql, ref string qbId)
        {
            // The permission check runs before any state is touched, so a user without EditReports
            // is redirected before the query builder is fetched or changed.
            var context = HttpContext.Current;
            User.Current().CheckRoleRedirect(Permission.EditReports);

            queryBuilder = GetUserQueryBuilder(out qbId);
            // GetUserQueryBuilder has just set the SQL to DefaultSql. Clearing it lets the empty
            // check near the end tell whether a stored query was actually loaded.
            queryBuilder.SQL = "";
            // With no "det" there is nothing to load, so the back link points at the full report
            // list and the builder ends up with DefaultSql.
            if (string.IsNullOrEmpty(context.Request["det"]))
            {
                prevlink = General.PathPrefix() + "Report/report.aspx?det=all";
            }
            else
            {
                if (!General.IsReport(context.Request["det"]))
                {
                    reporttitle = context.Request["title"];
                }
                else
                {
                    string title;
                    // Only the title is used here, and the returned SQL is dropped. The SQL is
                    // loaded further down, only when a tsysreports row exists.
                    DB.GetReportSQL(context.Request["det"], out title);
                    reporttitle = title;
                }
                // The lookup uses the raw "det" value, while the SQL loads below use the
                // URL-decoded one.
                var dt = DB.ExecuteDataset("select * from tsysreports where reportquery=@reportquery", DB.NewDBParameter("@reportquery", context.Request["det"]));
                if (dt.Rows.Count > 0)
                {
                    try
                    {
                        // If LastChanged cannot be cast to DateTime (for example DBNull), the
                        // empty catch leaves lastsaved with the value the caller passed in.
                        lastsaved = ((DateTime)dt.Rows[0]["LastChanged"]).ToString(User.Current().DateFormat + " hh:mm");
                    }
                    catch
                    {
                    }
                    lastsavedby = dt.Rows[0]["ChangedBy"].ToString();
                    if (General.IsReport(context.Server.UrlDecode(context.Request["det"])))
                    {
                        try
                        {
                            string title;
                            queryBuilder.SQL = DB.GetReportSQL(context.Server.UrlDecode(context.Request["det"]), out title);
                            reporttitle = title;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    else
                    {
                        // Names that are not reports keep their query text in the Query column of
                        // tsysDBObjects, read from the first matching row.
                        queryBuilder.SQL = DB.ExecuteDataset("select query from tsysDBObjects where DBobjName=@DBobjName", DB.NewDBParameter("@DBobjName", context.Server.UrlDecode(context.Request["det"]))).Rows[0]["query"].ToString();
                    }
                }
                //keep params behind
                prevlink = General.PathPrefix() + "Report/report.aspx?det=" + context.Request["det"];
                // Query-string keys that start with "@", or its encoded form "%40", are report
                // parameters. They are carried onto the back link with URL-encoded values, so
                // "?det=x&@id=5" returns to "...det=x&@id=5".
                foreach (var c in context.Request.QueryString.Keys)
                {
                    if (Strings.Left(c.ToString(), 1) == "@" | Strings.Left(c.ToString(), 3) == "%40")
                    {
                        prevlink = prevlink + "&" + c + "=" + HttpUtility.UrlEncode(context.Request.QueryString[c.ToString()]);
                    }
                }

                string d = context.Request["det"];
                try
                {
                    // Characters 5 to 7 of "det" are compared with "rep". Generated names such as
                    // "web50rep..." give "rep" and keep the title. If "det" is shorter than 8
                    // characters, Substring throws and showTitle keeps the caller's value.
                    if (d.Substring(5, 3).ToLower() != "rep")
                    {
                        showTitle = false;
                    }
                }
                catch (Exception ex)
                {
                }
            }

            if (string.IsNullOrEmpty(queryBuilder.SQL))
            {
                queryBuilder.SQL = DefaultSql;
            }
            // The default is always handed back as well, so the page has it whatever SQL was
            // loaded.
            defaultSql = DefaultSql;
        }


        /// <summary>
        /// The id is "aqb" followed by the user ID, so user 7 gets "aqb7" and reuses the same
        /// stored instance across requests. Its SQL is reset to DefaultSql on every call.
        /// </summary>
        internal static QueryBuilder GetUserQueryBuilder(out string qbId)
        {
            qbId = string.Concat("aqb", User.Current().UserID);
            var qb = QueryBuilderStore.Get(qbId);
            if (qb == null)
            {
                qb = CreateQueryBuilder(qbId);
            }
            qb.SQL = DefaultSql;
            return qb;
        }


        public static QueryBuilder CreateQueryBuilder(string qbInstanceId)
        {
            // creating new QueryBuilder server instance
            var queryBuilder = QueryBuilderStore.Create(qbInstanceId);
            // Metadata setup errors are logged and not rethrown, so the builder is still returned
            // even when its providers or filters failed to load.
            var logger = new Logger(null);
            try
            {

                // Application["IsSqlServer"] must hold a bool, or the cast throws. True selects
                // the SQL Server providers, and false selects SQL Server CE.
                if ((bool)(HttpContext.Current.Application["IsSqlServer"]))
                {
                    queryBuilder.SyntaxProvider = new MSSQLSyntaxProvider();

                    queryBuilder.MetadataProvider = new MSSQLMetadataProvider
                    {
                        Connection = DB.NewDbConnection(((string)(CacheController.GetFromCache(CacheItem.ConnectionString))))
                    };

                    queryBuilder.MetadataContainer.ItemMetadataLoaded += MetadataContainerOnItemMetadataLoaded;
                }
                else
                {
                    queryBuilder.SyntaxProvider = new MSSQLCESyntaxProvider();

                    queryBuilder.MetadataProvider = new MSSQLCEMetadataProvider
                    {
                        Connection = DB.NewDbConnection(((string)(CacheController.GetFromCache(CacheItem.ConnectionString))))
                    };
                }

                queryBuilder.MetadataLoadingOptions.OfflineMode = false;
            }
            catch (Exception ex)
            {
                logger.Error("Error-MetaDataProvidor: " + ex, null);
            }
            try
            {
                // Parsing now fails on objects absent from the metadata, so SQL naming one of the
                // excluded tables below is rejected by the builder.
                queryBuilder.BehaviorOptions.ParsingErrorOnUnknownObjects = true; 
                // filter out all system object
                var systables = queryBuilder.MetadataLoadingOptions.MetadataFilter.Add();
                systables.Exclude = true;
                systables.CaseSensitive = false;
                systables.Object = "tsys%Credentials";
                var systables2 = queryBuilder.MetadataLoadingOptions.MetadataFilter.Add();
                systables2.Exclude = true;
                systables2.CaseSensitive = false;
                systables2.Object = "tsysconfig";
                var systables3 = queryBuilder.MetadataLoadingOptions.MetadataFilter.Add();
                systables3.Exclude = true;
                systables3.CaseSensitive = false;
                systables3.Object = "tblAssetJournal";
                var systables4 = queryBuilder.MetadataLoadingOptions.MetadataFilter.Add();
                systables4.Exclude = true;
                systables4.CaseSensitive = false;
                systables4.Object = "tblDalteLorRelayConfig";

                // The refresh loads the metadata after the filters are in place, so the excluded
                // objects never appear.
                queryBuilder.MetadataStructure.Refresh();
            }
            catch (Exception ex)
            {
                logger.Error("Error loading metadata from the database..", ex);
            }

            // Child auto items are turned off, so the object tree shows only the folders added
            // below.
            queryBuilder.MetadataStructure.AllowChildAutoItems = false;

            //Add view
            queryBuilder.MetadataStructure.BeginUpdate();
            MetadataStructureItem viewItem = null;
            // The Views folder exists only on SQL Server. On CE the tree has just the Tables
            // folder.
            if ((bool)(HttpContext.Current.Application["IsSqlServer"]))
            {
                viewItem = new MetadataStructureItem();
                viewItem.Caption = "Views";
                var vmoFilter = viewItem.MetadataFilter.Add();
                vmoFilter.ObjectTypes = MetadataType.View;
                queryBuilder.MetadataStructure.Items.Add(viewItem);
            }
            
            // Store table names and structure
            MetadataStructureItem tableItem = null;
            tableItem = new MetadataStructureItem();
            tableItem.Caption = "Tables";
            var tmoFilter = tableItem.MetadataFilter.Add();
            tmoFilter.ObjectTypes = MetadataType.Table;
                queryBuilder.MetadataStructure.Items.Add(tableItem);

            queryBuilder.MetadataStructure.EndUpdate();
            // Refreshing after EndUpdate rebuilds the tree with the folders added inside the
            // update block.
            queryBuilder.MetadataStructure.Refresh();
            return queryBuilder;
        }

        /// <summary>
        /// Runs after each metadata item loads, on SQL Server only. It flags every database and
        /// schema child of the loaded item as Default.
        /// </summary>
        private static void MetadataContainerOnItemMetadataLoaded(object sender, MetadataItem item, MetadataType loadTypes)
        {
            foreach (MetadataItem attr in item.Items)
            {
                if (attr.Type == MetadataType.Database || attr.Type == MetadataType.Schema)
                {
                    attr.Default = true;
                }
            }
        }

    }
}
