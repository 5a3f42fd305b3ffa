/*
 * Serves two requests chosen by the "action" query value: a missing value or "schema" reads the
 * stored schema version into the public fields for the page to render, and "checkready" writes a
 * comma-separated status line straight to the response. During the schema read, failures carrying
 * one of the listed connection or configuration error codes are always rethrown. Any other failure
 * is rethrown when no setup is in progress. During setup it is swallowed, which leaves an empty
 * table and so sets CurrentSchema to -1.
 */
using System;
using System.Linq;
using System.Web.SessionState;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using GARTATRO;
using GARTATRO.CF;
using GARTATRO.Controllers;
using System.Data.SqlClient;
using System.Data.SqlServerCe;

public partial class UpgradeInProgress : NoViewStatePage
{
    /// <summary>
    /// Set through the ref argument of General.SchemaVersionUpToDate, or set to -1 when tsysconfig
    /// yields no schema row.
    /// </summary>
    public int CurrentSchema;
    /// <summary>
    /// Stays empty unless CurrentSchema is above 133, because the column is only queried in that
    /// case.
    /// </summary>
    public string ServerCurrentlyUpdating = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        #region schema version
        if (String.IsNullOrEmpty(Request["action"]) || Request["action"].ToLower() == "schema")
        {
            DataTable dtschema = new DataTable();
            string inSetup = "";
            try
            {
                inSetup = (string)CacheController.GetFromCache(GARTATRO.Enums.CacheItem.InSetup);
                dtschema = DB.ExecuteDataset("select schemaversion from tsysconfig");
            }
            catch (Exception ex)
            {
                int errorCode = 0;
                try
                {
                    // If the application flag is unset, unboxing it throws, the empty catch below
                    // absorbs that, and errorCode stays 0.
                    if ((bool)Context.Application["IsSqlServer"])
                    {
                        SqlException sqlEx = ex as SqlException;
                        if (sqlEx != null)
                        {
                            errorCode = sqlEx.Number;
                        }
                    }
                    else
                    {
                        SqlCeException sqlCeEx = ex as SqlCeException;
                        if (sqlCeEx != null)
                        {
                            errorCode = sqlCeEx.NativeError;
                        }
                    }
                }
                catch { }
                // These codes are rethrown whether or not setup is running.
                if (errorCode == 18456 ||        // Login Failed
                    errorCode == -1 ||           // Hostname not valid
                    errorCode == 25104 ||        // Extensions are not allowed
                    errorCode == 25017 ||        // Invalid syntax near the keyword ‘ENCRYPTION’.
                    errorCode == 25046 ||        // Setting the Encrypt option to “false”
                    errorCode == 4060 ||         // Cannot open database
                    errorCode == 25009 ||        // Connection String Validation Error
                    errorCode == 25118)          // Certificate chain issued by an authority that is not trusted
                    throw;

                // Outside setup, a failed query that the SQL Server Compact provider reported
                // switches the application to the SQL Server Compact path before rethrowing, so the
                // next request uses that branch.
                if (String.IsNullOrEmpty(inSetup))
                {
                    if (ex is SqlCeException)
                        Context.Application["IsSqlServer"] = false;
                    throw;
                }
            }
            // An empty result, including the one left when an error was swallowed during setup,
            // takes the else branch.
            if (dtschema.Rows.Count > 0 && dtschema.Columns.Contains("schemaversion") && dtschema.Rows[0]["schemaversion"] != null)
            {
                // The returned bool is ignored here; only the version written to CurrentSchema is
                // used.
                General.SchemaVersionUpToDate(ref CurrentSchema);
                if (CurrentSchema > 133)
                {
                    ServerCurrentlyUpdating = DB.ExecuteScalar("SELECT TOP 1 ServerCurrentlyUpdating FROM tsysconfig").ToString();
                }
            }
            else
            {
                CurrentSchema = -1;
            }
        }
        #endregion

        #region checks if schema has been upgraded and all services are started
        else if (Request["action"].ToLower() == "checkready")
        {
            bool schemaUpToDate = General.SchemaVersionUpToDate(ref CurrentSchema);
            // Short-circuit evaluation means General.ServiceReady is never called while the schema
            // is outdated.
            bool everythingReady = schemaUpToDate && General.ServiceReady();
            if (everythingReady)
            {
                // A new CredentialEncryption replaces the application-wide instance on every ready
                // check that succeeds.
                Application["CredentialEncryption"] = new CredentialEncryption();
            }
            if (CurrentSchema > 133)
            {
                ServerCurrentlyUpdating = DB.ExecuteScalar("SELECT TOP 1 ServerCurrentlyUpdating FROM tsysconfig").ToString();
            }
            // For example, a schema at version 120 that is not yet current writes
            // "False,False,120," because ServerCurrentlyUpdating was never read; the server name
            // is HTML-encoded before it is written.
            Response.Write(schemaUpToDate + "," + everythingReady + "," + CurrentSchema + "," + System.Web.HttpUtility.HtmlEncode(ServerCurrentlyUpdating));
        }
        #endregion
    }
}
