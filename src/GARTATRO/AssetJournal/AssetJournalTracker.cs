/*
 * Writes an audit row into tblAssetJournal for each data-adapter row change on any of a fixed list
 * of tables, and one row for each bulk delete by key. RowUpdated handles one row at a time. It
 * looks up the row's DataTable name in the static tablesInScope dictionary, turns the statement
 * type into an action code, finds the key column by name, flattens the row's values into two texts
 * and passes them to SaveJournal. AddBulkDeleteToJournal makes the same dictionary check and
 * writes through the same SaveJournal. Each write gets a new connection from the injected IDB,
 * which SaveJournal opens and the caller disposes once the insert returns. The table list is built
 * once, by a static initializer, and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using log4net;
using Ralvorix.Service.IDL.Infrastructure;
using Ralvorix.Service.Utilities.Data;

namespace GARTATRO.AssetJournal
{

    /// <summary>
    /// Instance state is three readonly fields set in the constructor, and nothing from one row or
    /// call is kept for the next. Every call works only from its arguments, the static table list
    /// and a new connection.
    /// </summary>
    public class AssetJournalTracker : IAssetJournalTracker
    {
        private readonly ILog _logger;
        /// <summary>
        /// Source of every connection, command and parameter used for journal writes. The
        /// constructor does not check it, so a null db fails only at the first in-scope write, when
        /// NewDbConnection is called on it.
        /// </summary>
        private readonly IDB DB;
        private readonly Func<int> _changedBy;

        /// <summary>
        /// changedBy gives the UserID written as ChangedBy; without it ChangedBy stays NULL.
        /// </summary>
        public AssetJournalTracker(IDB db, ILog logger = null, Func<int> changedBy = null)
        {
            DB = db;
            _changedBy = changedBy;
            // Without a logger argument, a log4net logger named after this class is fetched.
            // GetCurrentMethod here returns the constructor, whose DeclaringType is
            // AssetJournalTracker.
            _logger = logger ?? LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        ///     Default table/primary key configuration.
        /// </summary>
        private static readonly IDictionary<string, AssetJournalTableDefinition> tablesInScope = GetTablesInScope();

        public void AddToJournal(IDbCommand cmd)
        {
        }

        /// <summary>
        /// The signature fits the RowUpdated event of a DbDataAdapter, which raises it for each row
        /// after that row's command has run; sender is not read. A row is journaled only when four
        /// things hold: its table is in scope, its status is not ErrorsOccurred, its statement is
        /// an insert, update or delete, and a key column can be found. Every other case returns
        /// before any connection is created.
        /// </summary>
        public void RowUpdated(object sender, RowUpdatedEventArgs e)
        {

            {

                // The lookup uses the DataTable's name, not the table named in the SQL command, so
                // a row is journaled only if its DataTable carries a listed name. Case does not
                // matter: "tblAssets" finds "TBLASSETS" through the dictionary's case-insensitive
                // comparer.
                var tableName = e.Row.Table.TableName;
                int action;
                string primaryKey;

                AssetJournalTableDefinition tableDefinition;
                // TryGetValue also yields the table's definition, whose PrimaryKeyColumnName
                // drives the key column search below.
                var isInScope = tablesInScope.TryGetValue(tableName, out tableDefinition);

                if (!isInScope)
                    return;

                // Rows the database did not accept are not journaled.
                if (e.Status == UpdateStatus.ErrorsOccurred)
                    return;

                // Action codes written to the journal are 1 for insert, 2 for update and -1 for
                // delete. Rows whose status is Continue, SkipCurrentRow or SkipAllRemainingRows
                // all reach this switch, because only ErrorsOccurred was filtered above.
                switch (e.StatementType)
                {
                    case StatementType.Insert:
                        action = 1;
                        break;
                    case StatementType.Update:
                        action = 2;
                        break;
                    case StatementType.Delete:
                        // -1 is also the code AddBulkDeleteToJournal writes, so single-row and
                        // bulk deletes share one action value in the journal.
                        action = -1;
                        break;
                    default:
                        // Select and Batch statement types end here and leave no journal entry.
                        return;
                }


                // The key column is matched by a case-insensitive substring, not by equal names.
                // With key "ASSETID", a column "ASSETID" matches, but so would "PARENTASSETID".
                // When more than one column matches, the shortest name is taken, so an exact
                // match wins over longer names containing the key.
                var dataColumn = e.Row.Table.Columns.Cast<DataColumn>().Where(x => x.ColumnName.ToLower().Contains(tableDefinition.PrimaryKeyColumnName.ToLower())).OrderBy(x => x.ColumnName.Length).FirstOrDefault();

                // A deleted row has no current version, so its original values are read instead.
                var version = e.Row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default;

                // TBLCPLOGONINFO uses the key "ID", which is contained in any column name that
                // includes ID. With columns USERID and ID, ID is taken, with length 2 against 6.
                // OrderBy keeps the table's column order for ties, so among equal-length matches
                // the earliest column wins. When no column name contains the key, dataColumn is
                // null and the row is not journaled.
                if (dataColumn != null)
                {
                    // The key is stored as its ToString text. A DBNull key gives an empty string,
                    // and such a row is still journaled with an empty EntityId.
                    primaryKey = e.Row[dataColumn, version].ToString();
                }
                else
                {
                    return;
                }


                // Columns.Cast is lazy, so the collection is walked twice below, once for content
                // and once for the query text, both times in the table's column order.
                var columns = e.Row.Table.Columns.Cast<DataColumn>();

                // Example: for values 5, "PC1" and DBNull the content is "5, PC1, ". A DBNull
                // becomes an empty field but still keeps its separator.
                string content = string.Join(", ", columns.Select(c => e.Row[c, version].ToString()));


                StringBuilder query = new StringBuilder();

                // The text starts with the table name followed at once by "table modified, new
                // content = ", for example "TBLASSETStable modified, new content = ".
                query.Append(e.Row.Table.TableName + "table modified, new content = ");

                foreach (var a in columns)
                {
                    // Each column gets a block preceded by two line breaks. For column NAME
                    // holding PC1 the block reads "*** NAME ***'PC1'", and a DBNull value gives
                    // two quotes with nothing between them.
                    query.Append(Environment.NewLine + Environment.NewLine);
                    // Values are read with the same row version as the key and content reads above.
                    query.Append("*** " + a.ColumnName + " ***'" + e.Row[a, version] + "'");
                }

                // Each journaled row opens its own connection and runs one INSERT, so an adapter
                // update of n in-scope rows makes n separate journal writes. No exception from
                // SaveJournal is caught here.
                using (var con = DB.NewDbConnection())
                {
                    // The action code, key, table name and both texts pass to the insert
                    // unchanged. The connection is disposed when the insert returns or throws.
                    SaveJournal(action, primaryKey, tableName, content, query.ToString(), con);
                }
            }
        }

        /// <summary>
        /// Inserts one journal row with all values passed as parameters, so table contents are
        /// never joined into the SQL text. ChangedBy comes from changedBy at the moment of the
        /// write.
        /// </summary>
        private void SaveJournal(int action, string primaryKey, string tableName, string content, string query, IDbConnection con)
        {
            // The command is built on the caller's connection before that connection is opened. It
            // is disposed at the end of this block, while the connection stays owned by the
            // caller's using block.
            using (var cmdlog = DB.NewDbCommand(
                "INSERT INTO tblAssetJournal ([Action] ,[EntityId] ,[EntityTable] ,[ChangedBy], [Object], [Query]) VALUES (@Action, @EntityId, @EntityTable, @ChangedBy, @Object, @Query)",
                con,
                DB.NewDBParameter("@Action", action),
                DB.NewDBParameter("@EntityId", primaryKey),
                DB.NewDBParameter("@EntityTable", tableName),
                DB.NewDBParameter("@ChangedBy", _changedBy == null ? (object)DBNull.Value : _changedBy()),
                DB.NewDBParameter("@Object", content),
                DB.NewDBParameter("@Query", query)))
            {
                DB.OpenConn(con);
                // The returned row count is not read. A failing insert throws out of SaveJournal
                // into RowUpdated or AddBulkDeleteToJournal, whichever called it.
                cmdlog.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Writes one delete entry (action -1) for a batch of rows deleted by key from a journaled
        /// table: the keys joined with ", " as EntityId and Object, the delete statement as Query.
        /// </summary>
        public void AddBulkDeleteToJournal(string table, IEnumerable<string> ids, IDbCommand command)
        {
            // The check uses the same case-insensitive dictionary as RowUpdated, so "tblAssets"
            // counts as in scope. A table not in the list writes nothing and opens no connection.
            if (!tablesInScope.ContainsKey(table))
                return;
            // Example: ids "3" and "7" give "3, 7". An empty ids sequence gives an empty string
            // and still writes one entry. ids is enumerated once, here.
            var keys = string.Join(", ", ids);
            using (var con = DB.NewDbConnection())
            {
                // command is only read for its CommandText; this method does not execute it.
                SaveJournal(-1, keys, table, keys, command.CommandText, con);
            }
        }

        /// <summary>
        /// Runs once, from the static field initializer, before any code can read tablesInScope.
        /// </summary>
        private static IDictionary<string, AssetJournalTableDefinition> GetTablesInScope()
        {
            // Each entry gives a table name, the key column name that RowUpdated matches by
            // substring, and a third argument that is true in every entry. Many history tables
            // share TRACKERCODE as their key. TBLCPLOGONINFO and TSYSLABELDOCS use just "ID",
            // which matches any column whose name contains those two letters.
            var tableDefinitions = new List<AssetJournalTableDefinition>
            {
                new AssetJournalTableDefinition("TBLADCOMPUTERS","ADCOMPUTERID",true),
                new AssetJournalTableDefinition("TBLADGROUPS","ADGROUPID",true),
                new AssetJournalTableDefinition("TBLADMEMBERSHIP","CHILDADOBJECTID",true),
                new AssetJournalTableDefinition("TBLADOBJECTS","ADOBJECTID",true),
                new AssetJournalTableDefinition("TBLADUSERS","USERDOMAIN",true),
                new AssetJournalTableDefinition("TBLANTIVIRUS","ANTIVIRUSID",true),
                new AssetJournalTableDefinition("TBLASSETCOMMENTS","COMMENTID",true),
                new AssetJournalTableDefinition("TBLASSETCUSTOM","ASSETID",true),
                new AssetJournalTableDefinition("TBLASSETDOCS","DOCSID",true),
                new AssetJournalTableDefinition("TBLASSETGROUPLINK","ASSETGROUPLINKID",true),
                new AssetJournalTableDefinition("TBLASSETGROUPS","ASSETGROUPID",true),
                new AssetJournalTableDefinition("TBLASSETMACADDRESS","MACID",true),
                new AssetJournalTableDefinition("TBLASSETMERGELINKS","ASSETMERGELINKID",true),
                new AssetJournalTableDefinition("TBLASSETRELATIONS","RELATIONID",true),
                new AssetJournalTableDefinition("TBLASSETS","ASSETID",true),
                new AssetJournalTableDefinition("TBLASSETUSERRELATIONS","RELATIONID",true),
                new AssetJournalTableDefinition("TBLAUTORUN","AUTORUNID",true),
                new AssetJournalTableDefinition("TBLAUTORUNHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLAUTORUNLOC","LOCATIONID",true),
                new AssetJournalTableDefinition("TBLAUTORUNUNI","AUTORUNUNI",true),
                new AssetJournalTableDefinition("TBLBASEBOARD","WIN32_BASEBOARDID",true),
                new AssetJournalTableDefinition("TBLBASEBOARDHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLBATTERY","WIN32_BATTERYID",true),
                new AssetJournalTableDefinition("TBLBATTERYHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLBIOS","WIN32_BIOSID",true),
                new AssetJournalTableDefinition("TBLBIOSHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLBOOTCONFIGURATION","WIN32_BOOTCONFIGURATIONID",true),
                new AssetJournalTableDefinition("TBLBOOTCONFIGURATIONHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLBOOTCONFIGURATIONUNI","BOOTCONFIGURATIONUNIID",true),
                new AssetJournalTableDefinition("TBLBUS","WIN32_BUSID",true),
                new AssetJournalTableDefinition("TBLBUSHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLCDROMDRIVE","WIN32_CDROMDRIVEID",true),
                new AssetJournalTableDefinition("TBLCDROMDRIVEHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLCODECFILE","WIN32_CODECFILEID",true),
                new AssetJournalTableDefinition("TBLCODECFILEHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLCOMAPPLICATION","WIN32_COMAPPLICATIONID",true),
                new AssetJournalTableDefinition("TBLCOMAPPLICATIONHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLCOMPONENTCATEGORY","WIN32_COMPONENTCATEGORYID",true),
                new AssetJournalTableDefinition("TBLCOMPONENTCATEGORYHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLCOMPUTERSYSTEM","COMPUTERSYSTEMID",true),
                new AssetJournalTableDefinition("TBLCOMPUTERSYSTEMHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLCOMPUTERSYSTEMPRODUCT","WIN32_COMPUTERSYSTEMPRODUCTID",true),
                new AssetJournalTableDefinition("TBLCOMPUTERSYSTEMPRODUCTHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLCPLOGONINFO","ID",true),
                new AssetJournalTableDefinition("TBLCUSTDEVPRINTER","DEVPRINTID",true),
                new AssetJournalTableDefinition("TBLDCOMAPPLICATION","WIN32_DCOMAPPLICATIONID",true),
                new AssetJournalTableDefinition("TBLDCOMAPPLICATIONHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLDESKTOP","WIN32_DESKTOPID",true),
                new AssetJournalTableDefinition("TBLDESKTOPMONITOR","WIN32_DESKTOPMONITORID",true),
                new AssetJournalTableDefinition("TBLDESKTOPMONITORHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLDISKDRIVES","DISKID",true),
                new AssetJournalTableDefinition("TBLDISKPARTITION","WIN32_DISKPARTITIONID",true),
                new AssetJournalTableDefinition("TBLDISKPARTITIONHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLDISPLAYCONFIGURATION","WIN32_DISPLAYCONFIGURATIONID",true),
                new AssetJournalTableDefinition("TBLDISPLAYCONFIGURATIONHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLDISPLAYCONTROLLERCONFIGURATION","WIN32_DISPLAYCONTROLLERCONFIGURATIONID",true),
                new AssetJournalTableDefinition("TBLDISPLAYCONTROLLERCONFIGURATIONHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLDOMAINROLES","DOMAINROLE",true),
                new AssetJournalTableDefinition("TBLENCRYPTABLEVOLUME","WIN32_ENCRYPTABLEVOLUMEID",true),
                new AssetJournalTableDefinition("TBLENVIRONMENT","WIN32_ENVIRONMENTID",true),
                new AssetJournalTableDefinition("TBLERRORS","TELLER",true),
                new AssetJournalTableDefinition("TBLFEATURE","FEATUREID",true),
                new AssetJournalTableDefinition("TBLFEATUREUNI","FEATUNIID",true),
                new AssetJournalTableDefinition("TBLFILEVERSIONS","VERSIONID",true),
                new AssetJournalTableDefinition("TBLFLOPPY","FLOPPYID",true),
                new AssetJournalTableDefinition("TBLFLOPPYHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLGROUPS","USERID",true),
                new AssetJournalTableDefinition("TBLGROUPSHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLGROUPUNI","GROUPID",true),
                new AssetJournalTableDefinition("TBLHYPERVGUEST","HYPERVGUESTID",true),
                new AssetJournalTableDefinition("TBLHYPERVGUESTNETWORK","HYPERVGUESTNETWORKID",true),
                new AssetJournalTableDefinition("TBLIDECONTROLLER","WIN32_IDECONTROLLERID",true),
                new AssetJournalTableDefinition("TBLIDECONTROLLERHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLIEACTIVEX","IEACTIVEXID",true),
                new AssetJournalTableDefinition("TBLIEACTIVEXHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLIEBARS","IEBARID",true),
                new AssetJournalTableDefinition("TBLIEBARSHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLIEBHO","IEBHOID",true),
                new AssetJournalTableDefinition("TBLIEBHOHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLIEEXTENSIONS","IEEXTID",true),
                new AssetJournalTableDefinition("TBLIEEXTENSIONSHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLINFRAREDDEVICE","WIN32_INFRAREDDEVICEID",true),
                new AssetJournalTableDefinition("TBLINFRAREDDEVICEHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLKEYBOARD","WIN32_KEYBOARDID",true),
                new AssetJournalTableDefinition("TBLKEYBOARDHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLLANGUAGES","LANGUAGECODE",true),
                new AssetJournalTableDefinition("TBLLICENSES","LICENSEIDID",true),
                new AssetJournalTableDefinition("TBLLINUXBASEBOARD","BASEBOARDID",true),
                new AssetJournalTableDefinition("TBLLINUXBIOS","BIOSID",true),
                new AssetJournalTableDefinition("TBLLINUXENCLOSURE","LINUXENCLOSUREID",true),
                new AssetJournalTableDefinition("TBLLINUXGRAPHICSCARDS","GRAPHICSID",true),
                new AssetJournalTableDefinition("TBLLINUXHARDDISKS","HARDDISKID",true),
                new AssetJournalTableDefinition("TBLLINUXMEMORYCONTROLLER","CONTROLLERID",true),
                new AssetJournalTableDefinition("TBLLINUXMEMORYDEVICES","MEMORYDEVICEID",true),
                new AssetJournalTableDefinition("TBLLINUXMEMORYMODULES","MEMORYMODULEID",true),
                new AssetJournalTableDefinition("TBLLINUXNETWORKDETECTION","NETWORKID",true),
                new AssetJournalTableDefinition("TBLLINUXOPTICALDRIVES","OPTICALDRIVEID",true),
                new AssetJournalTableDefinition("TBLLINUXPCICARDS","PCIID",true),
                new AssetJournalTableDefinition("TBLLINUXPROCESSORS","PROCESSORID",true),
                new AssetJournalTableDefinition("TBLLINUXSOFTWARE","SOFTWAREID",true),
                new AssetJournalTableDefinition("TBLLINUXSOUNDCARDS","SOUNDID",true),
                new AssetJournalTableDefinition("TBLLINUXSYSTEM","SYSTEMID",true),
                new AssetJournalTableDefinition("TBLLINUXVOLUMES","VOLUMEID",true),
                new AssetJournalTableDefinition("TBLLOGINLOG","LOGID",true),
                new AssetJournalTableDefinition("TBLMACAPPLICATIONS","APPLICATIONID",true),
                new AssetJournalTableDefinition("TBLMACDISCBURNING","DISCBURNINGID",true),
                new AssetJournalTableDefinition("TBLMACDISPLAYS","DISPLAYID",true),
                new AssetJournalTableDefinition("TBLMACFIREWIRES","FIREWIREID",true),
                new AssetJournalTableDefinition("TBLMACHWOVERVIEW","HWOVERVIEWID",true),
                new AssetJournalTableDefinition("TBLMACMEMORY","MEMORYID",true),
                new AssetJournalTableDefinition("TBLMACMODEMS","MODEMID",true),
                new AssetJournalTableDefinition("TBLMACNETWORK","NETWORKID",true),
                new AssetJournalTableDefinition("TBLMACNETWORKVOLUMES","NETWORKVOLUMEID",true),
                new AssetJournalTableDefinition("TBLMACOSINFO","MACOSINFOID",true),
                new AssetJournalTableDefinition("TBLMACPARTITIONS","HARDDISKID",true),
                new AssetJournalTableDefinition("TBLMAPPEDDRIVES","DRIVEID",true),
                new AssetJournalTableDefinition("TBLMONITOR","MONITORID",true),
                new AssetJournalTableDefinition("TBLMONITORHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLNETWORK","NETWORKID",true),
                new AssetJournalTableDefinition("TBLNETWORKADAPTER","NETWORKADAPTERID",true),
                new AssetJournalTableDefinition("TBLNETWORKCLIENT","WIN32_NETWORKCLIENTID",true),
                new AssetJournalTableDefinition("TBLNETWORKCLIENTHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLNETWORKHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLNTLOG","EVENTLOGID",true),
                new AssetJournalTableDefinition("TBLNTLOGFILE","LOGFILEID",true),
                new AssetJournalTableDefinition("TBLNTLOGMESSAGE","MESSAGEID",true),
                new AssetJournalTableDefinition("TBLNTLOGSOURCE","SOURCENAMEID",true),
                new AssetJournalTableDefinition("TBLNTLOGUSER","LOGUSERID",true),
                new AssetJournalTableDefinition("TBLONBOARDDEVICE","WIN32_ONBOARDDEVICEID",true),
                new AssetJournalTableDefinition("TBLONBOARDDEVICEHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLOPERATINGSYSTEM","OSID",true),
                new AssetJournalTableDefinition("TBLOPERATINGSYSTEMHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLOSLICENSES","OSLICENSEIDID",true),
                new AssetJournalTableDefinition("TBLOSRECOVERYCONFIGURATION","WIN32_OSRECOVERYCONFIGURATIONID",true),
                new AssetJournalTableDefinition("TBLOSRECOVERYCONFIGURATIONHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLOSSUBLICENSEDOCS","OSLICENSESUBDOCID",true),
                new AssetJournalTableDefinition("TBLOSSUBLICENSES","OSLICENSESUBID",true),
                new AssetJournalTableDefinition("TBLOSSUBLICENSESORDERS","OSLICENSESUBORDERID",true),
                new AssetJournalTableDefinition("TBLPAGEFILE","WIN32_PAGEFILEID",true),
                new AssetJournalTableDefinition("TBLPAGEFILEHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLPARALLELPORT","WIN32_PARALLELPORTID",true),
                new AssetJournalTableDefinition("TBLPARALLELPORTHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLPCMCIACONTROLLER","WIN32_PCMCIACONTROLLERID",true),
                new AssetJournalTableDefinition("TBLPCMCIACONTROLLERHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLPHYSICALMEMORY","WIN32_PHYSICALMEMORYID",true),
                new AssetJournalTableDefinition("TBLPHYSICALMEMORYARRAY","WIN32_PHYSICALMEMORYARRAYID",true),
                new AssetJournalTableDefinition("TBLPHYSICALMEMORYARRAYHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLPHYSICALMEMORYHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLPOINTINGDEVICE","WIN32_POINTINGDEVICEID",true),
                new AssetJournalTableDefinition("TBLPOINTINGDEVICEHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLPORTABLEBATTERY","WIN32_PORTABLEBATTERYID",true),
                new AssetJournalTableDefinition("TBLPORTABLEBATTERYHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLPORTCONNECTOR","WIN32_PORTCONNECTORID",true),
                new AssetJournalTableDefinition("TBLPORTCONNECTORHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLPOTSMODEM","WIN32_POTSMODEMID",true),
                new AssetJournalTableDefinition("TBLPOTSMODEMHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLPRINTERS","PRINTERID",true),
                new AssetJournalTableDefinition("TBLPRINTERSHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLPROCESSES","PROCESSID",true),
                new AssetJournalTableDefinition("TBLPROCESSOR","WIN32_PROCESSORID",true),
                new AssetJournalTableDefinition("TBLPROCESSORHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLPROXY","PROXYID",true),
                new AssetJournalTableDefinition("TBLQUICKFIXENGINEERING","WIN32_QUICKFIXENGINEERINGID",true),
                new AssetJournalTableDefinition("TBLQUICKFIXENGINEERINGHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLQUICKFIXENGINEERINGINSTALLEDBY","INSTALLEDBYID",true),
                new AssetJournalTableDefinition("TBLQUICKFIXENGINEERINGUNI","QFEID",true),
                new AssetJournalTableDefinition("TBLREGISTRY","REGISTRYID",true),
                new AssetJournalTableDefinition("TBLSAFEGUIDS","GUID",true),
                new AssetJournalTableDefinition("TBLSCANHISTORY","SCANHISTORYID",true),
                new AssetJournalTableDefinition("TBLSCSICONTROLLER","WIN32_SCSICONTROLLERID",true),
                new AssetJournalTableDefinition("TBLSCSICONTROLLERHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLSERIALNUMBER","SERIALID",true),
                new AssetJournalTableDefinition("TBLSERIALPORT","WIN32_SERIALPORTID",true),
                new AssetJournalTableDefinition("TBLSERIALPORTHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLSERVICES","SERVICEID",true),
                new AssetJournalTableDefinition("TBLSERVICESTARTMODE","STARTID",true),
                new AssetJournalTableDefinition("TBLSERVICESTATE","STATEID",true),
                new AssetJournalTableDefinition("TBLSERVICESUNI","SERVICEUNIQUEID",true),
                new AssetJournalTableDefinition("TBLSHAREPERMISSIONS","PERMISSIONID",true),
                new AssetJournalTableDefinition("TBLSHARES","SHAREID",true),
                new AssetJournalTableDefinition("TBLSHARESHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLSHARESUNI","SHAREUNIQUEID",true),
                new AssetJournalTableDefinition("TBLSNMPASSETMAC","SNMPMACID",true),
                new AssetJournalTableDefinition("TBLSNMPIFTYPES","IFTYPE",true),
                new AssetJournalTableDefinition("TBLSNMPINFO","SNMPINFOID",true),
                new AssetJournalTableDefinition("TBLSOFTWARE","SOFTWAREID",true),
                new AssetJournalTableDefinition("TBLSOFTWAREHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLSOFTWAREUNI","SOFTID",true),
                new AssetJournalTableDefinition("TBLSOUNDDEVICE","WIN32_SOUNDDEVICEID",true),
                new AssetJournalTableDefinition("TBLSOUNDDEVICEHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLSQLDATABASES","SQLDATABASEID",true),
                new AssetJournalTableDefinition("TBLSQLLICENSEDOCS","DOCID",true),
                new AssetJournalTableDefinition("TBLSQLLICENSES","LICENSEID",true),
                new AssetJournalTableDefinition("TBLSQLLICENSESORDERS","LICENSEORDERID",true),
                new AssetJournalTableDefinition("TBLSQLLICENSESSERVERORDERS","LICENSEORDERID",true),
                new AssetJournalTableDefinition("TBLSQLSERVERS","SQLSERVERID",true),
                new AssetJournalTableDefinition("TBLSQLSUBSERVERS","SUBSERVERID",true),
                new AssetJournalTableDefinition("TBLSTATE","STATE",true),
                new AssetJournalTableDefinition("TBLSUBLICENSEDOCS","LICENSESUBDOCID",true),
                new AssetJournalTableDefinition("TBLSUBLICENSES","LICENSESUBID",true),
                new AssetJournalTableDefinition("TBLSUBLICENSESORDERS","LICENSESUBORDERID",true),
                new AssetJournalTableDefinition("TBLSYSTEMENCLOSURE","WIN32_SYSTEMENCLOSUREID",true),
                new AssetJournalTableDefinition("TBLSYSTEMENCLOSUREHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLTAPEDRIVE","WIN32_TAPEDRIVEID",true),
                new AssetJournalTableDefinition("TBLTAPEDRIVEHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLTPM","WIN32_TPMID",true),
                new AssetJournalTableDefinition("TBLUPS","UPSID",true),
                new AssetJournalTableDefinition("TBLUPTIME","UPTIMEID",true),
                new AssetJournalTableDefinition("TBLUSBCONTROLLER","WIN32_USBCONTROLLERID",true),
                new AssetJournalTableDefinition("TBLUSBCONTROLLERHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLUSBDEVICES","WIN32_USBDEVICEID",true),
                new AssetJournalTableDefinition("TBLUSERS","USERID",true),
                new AssetJournalTableDefinition("TBLUSERSHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLUSERSINGROUP","USERINGROUPID",true),
                new AssetJournalTableDefinition("TBLUSERSINGROUPHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLVIDEOCONTROLLER","WIN32_VIDEOCONTROLLERID",true),
                new AssetJournalTableDefinition("TBLVIDEOCONTROLLERHIST","TRACKERCODE",true),
                new AssetJournalTableDefinition("TBLVMWAREDISK","DISKID",true),
                new AssetJournalTableDefinition("TBLVMWAREGUEST","GUESTID",true),
                new AssetJournalTableDefinition("TBLVMWAREGUESTNETWORK","GUESTNETWORKID",true),
                new AssetJournalTableDefinition("TBLVMWAREINFO","VMWAREID",true),
                new AssetJournalTableDefinition("TBLVMWARENETWORK","NETWORKID",true),
                new AssetJournalTableDefinition("TBLVOLUME","VOLUMEID",true),
                new AssetJournalTableDefinition("TBLVPROAMT","VPROAMDID",true),
                new AssetJournalTableDefinition("TBLWARRANTY","WARRANTYID",true),
                new AssetJournalTableDefinition("TBLWARRANTYDETAILS","WARRANTYDETAILSID",true),
                new AssetJournalTableDefinition("TBLWINSAT","WINSATID",true),
                new AssetJournalTableDefinition("TSYSASDOMAINS","DOMAINNAME",true),
                new AssetJournalTableDefinition("TSYSASSERVERS","SERVERNAME",true),
                new AssetJournalTableDefinition("TSYSASSETERRORTYPES","ERRORTYPE",true),
                new AssetJournalTableDefinition("TSYSASSETGROUPFILTER","FILTERID",true),
                new AssetJournalTableDefinition("TSYSASSETRELATIONTYPES","RELATIONTYPEID",true),
                new AssetJournalTableDefinition("TSYSASSETTYPEEXCLUDE","ASSETTYPEEXCLUSIONID",true),
                new AssetJournalTableDefinition("TSYSASSETTYPES","ASSETTYPE",true),
                new AssetJournalTableDefinition("TSYSASSITES","NETBIOSNAME",true),
                new AssetJournalTableDefinition("TSYSASWORKGROUPS","SERVERNAME",true),
                new AssetJournalTableDefinition("TSYSDOMAINEXCLUDE","DOMAINEXCLUDEID",true),
                new AssetJournalTableDefinition("TSYSERRORS","ERRORID",true),
                new AssetJournalTableDefinition("TSYSIPEXCLUDE","IPADDRESS",true),
                new AssetJournalTableDefinition("TSYSIPLOCATIONS","LOCATIONID",true),
                new AssetJournalTableDefinition("TSYSIPSCANRANGES","IPRANGEID",true),
                new AssetJournalTableDefinition("TSYSLABELDOCS","ID",true),
                new AssetJournalTableDefinition("TSYSLICENSETYPE","LICENSETYPE",true),
                new AssetJournalTableDefinition("TSYSMACBLACKLIST","MACBLACKLISTID",true),
                new AssetJournalTableDefinition("TSYSMACVENDOR","MAC",true),
                new AssetJournalTableDefinition("TSYSREGISTRY","REGID",true),
                new AssetJournalTableDefinition("TSYSREMOTEDATABASES","REMOTEDATABASEID",true),
                new AssetJournalTableDefinition("TSYSSQLLICENSETYPES","LICENSETYPE",true)


            };

            // Keys compare with OrdinalIgnoreCase, which makes every lookup case-insensitive. A
            // repeated name, or two names that differ only in case, makes ToDictionary throw
            // ArgumentException. Thrown from a static initializer, that surfaces as
            // TypeInitializationException on first use of the class.
            return tableDefinitions.ToDictionary(tableDef => tableDef.TableName,
                tableDef => tableDef, StringComparer.OrdinalIgnoreCase);
        }
    }
}
