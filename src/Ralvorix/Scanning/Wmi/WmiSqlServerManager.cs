/*
 * Collects SQL Server instance inventory over WMI. ScanSqlServerInfo runs two scans. The first
 * walks the ComputerManagement namespaces under root\Microsoft\SqlServer, reading SqlService and
 * SqlServiceAdvancedProperty. The second, for legacy versions, parses Win32_Service descriptions.
 * Each instance from the namespace scan is enriched with its services, authentication mode from
 * the registry, cluster details from root\MSCluster and database sizes. Most failures are caught
 * and logged at debug level or ignored, so callers receive whatever instances were collected.
 */
using Ralvorix.Service.Domain.SQL_Server;
using Ralvorix.Service.Domain.SQL_Server.Enums;
using Ralvorix.Service.Utilities;
using Ralvorix.Service.Utilities.Logging;
using Ralvorix.Service.Utilities.Sql;
using Ralvorix.Service.Utilities.Strings;
using Ralvorix.Service.Utilities.Wmi;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using ManagementObject = System.Management.ManagementObject;

namespace Ralvorix.Scanning.Wmi
{
	public class WmiSqlServerManager : IWmiSqlServerManager
	{
		/// <summary>
		/// Reads the first MSCluster_Cluster object and pairs its Name with the node list from
		/// GetSqlClusterNodes, which is queried before the null check. Returns null when there is
		/// no cluster object. The node list may itself be null when the node query returns no
		/// collection.
		/// </summary>
		public SqlServerCluster GetSqlCluster(ManagementScope scope, ConnectionOptions connectionOptions)
		{
			ManagementScope clusterScope = WmiUtils.GetScope("\\root\\MSCluster", scope, connectionOptions, true);

			using (ManagementObject sqlClusterManagementObject = WmiUtils.GetObjectCollection("MSCluster_Cluster", clusterScope, false).OfType<ManagementObject>().FirstOrDefault())
			{
				List<SqlServerClusterNode> sqlClusterNodes = GetSqlClusterNodes(scope, connectionOptions);

				if (sqlClusterManagementObject != null)
					return new SqlServerCluster
					{
						Name = sqlClusterManagementObject["Name"].ToString(),
						ClusterNodes = sqlClusterNodes
					};
			}

			return null;
		}

		/// <summary>
		/// Returns null, not an empty list, when the node query returns no collection. It returns
		/// an empty list when the query yields zero nodes, so callers must handle both.
		/// </summary>
		public List<SqlServerClusterNode> GetSqlClusterNodes(ManagementScope scope, ConnectionOptions connectionOptions)
		{
			List<SqlServerClusterNode> sqlServerClusterNodeList = new List<SqlServerClusterNode>();

			ManagementScope clusterScope = WmiUtils.GetScope("\\root\\MSCluster", scope, connectionOptions, true);

			using (ManagementObjectCollection clusterData = WmiUtils.GetObjectCollection("MSCluster_Node", clusterScope, false))
			{
				if (clusterData == null) return null;

				foreach (ManagementObject clusterObject in clusterData)
				{
					sqlServerClusterNodeList.Add(new SqlServerClusterNode
					{
						Name = clusterObject["Name"].ToString()
					});
				}
				return sqlServerClusterNodeList;
			}
		}

		/// <summary>
		/// Checks the native path first and the Wow6432Node path second; the first whose key
		/// listing is non-null becomes the registry base. For an instance X, LoginMode is read
		/// under &lt;base&gt;\X\MSSQLServer. If neither base exists, registryBase stays null and
		/// the path begins with a backslash. An absent LoginMode yields Unknown. A value that is
		/// not a boxed uint throws InvalidCastException, which the catch logs as a warning before
		/// returning Unknown.
		/// </summary>
		public SqlAuthenticationMode GetSqlAuthenticationMode(string instanceId, ManagementScope scope, ConnectionOptions connectionOptions)
		{
			try
			{
				var registryBases = new[] { @"SOFTWARE\Microsoft\Microsoft SQL Server", @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server" };
				string registryBase = null;

				foreach (var reg in registryBases)
				{
					var exists = WmiUtils.GetRegistryKeysWithWmi(reg, scope, connectionOptions) != null;
					if (exists)
					{
						registryBase = reg;
						break;
					}
				}

				var auMode = WmiUtils.GetRegistryValueWithWmi($"{registryBase}\\{instanceId}\\MSSQLServer", "LoginMode", scope, connectionOptions);

				return auMode != null ? (SqlAuthenticationMode)(uint)auMode : SqlAuthenticationMode.Unknown;
			}
			catch (Exception ex)
			{
				Logging.Warn("Error getting SQL Authentication Mode: " + ex.Message);
				return SqlAuthenticationMode.Unknown;
			}
		}

		/// <summary>
		/// Builds a case-insensitive map of one service's advanced properties, so "InstanceID" and
		/// "INSTANCEID" find the same key. A repeated PropertyName overwrites the earlier value.
		/// </summary>
		public Dictionary<string, string> GetAdvancedSqlServiceData(string _namespace, string serviceName, ManagementScope scope, ConnectionOptions connectionOptions)
		{
			var sqlServiceData = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

			ManagementScope advancedScope = WmiUtils.GetScope($@"\\root\Microsoft\SqlServer\{_namespace}", scope, connectionOptions, true);

			// Escapes the name for the WQL string literal and treats null as empty; for example
			// a\b'c becomes a\\b\'c. Backslashes are doubled first so that the backslash added
			// before the quote is not doubled again.
			string escapedServiceName = (serviceName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");

			using (ManagementObjectCollection advancedData = WmiUtils.GetObjectCollection($@"Select PropertyName, PropertyStrValue, PropertyNumValue, PropertyType FROM SqlServiceAdvancedProperty WHERE SQLServiceType = 1 AND ServiceName = '{escapedServiceName}'", advancedScope, false))
			{
				foreach (var advancedObject in advancedData)
				{
					// PropertyType 0 selects the numeric column and any other type the string
					// column; both are stored as text.
					string value = int.Parse(advancedObject["PropertyType"].ToString()) == 0 ? advancedObject["PropertyNumValue"].ToString() : advancedObject["PropertyStrValue"].ToString(); // 0=Numeric, 1=String
					sqlServiceData[advancedObject["PropertyName"].ToString()] = value;
				}
			}

			return sqlServiceData;
		}

		/// <summary>
		/// In each namespace, lists the SqlService objects. Those with advanced data are kept as
		/// services, and the names of those flagged IsSqlService are collected as instance ids. One
		/// SqlServer is then built per instance id. A failure while building an instance drops only
		/// that instance. A failure elsewhere in a namespace drops the rest of that namespace. The
		/// outer catch returns whatever was collected before the failure.
		/// </summary>
		public List<SqlServer> ScanSqlServers(ManagementScope scope, ConnectionOptions connectionOptions)
		{
			var sqlServers = new List<SqlServer>();

			try
			{
				var sqlServerScope = WmiUtils.GetScope("\\root\\Microsoft\\SqlServer", scope, connectionOptions, false);

				using (var namespaceData = WmiUtils.GetObjectCollection(@"Select * FROM __NAMESPACE WHERE Name LIKE 'ComputerManagement%'", sqlServerScope, false))
				{
					if (namespaceData != null)
					{
						foreach (ManagementObject namespaceObject in namespaceData)
						{
							try
							{
								var namespaceObjectScope = WmiUtils.GetScope($@"\\root\Microsoft\SqlServer\{namespaceObject["Name"]}", scope, connectionOptions, true);
								var serviceList = new List<SqlServerService>();
								var instanceIdList = new List<string>();

								using (var sqlServiceData = WmiUtils.GetObjectCollection(@"SELECT * FROM SqlService", namespaceObjectScope, true))
								{
									foreach (ManagementObject sqlServiceObject in sqlServiceData)
									{
										var serviceName = sqlServiceObject["ServiceName"].ToString();
										var serviceAdvancedData = GetAdvancedSqlServiceData(namespaceObject["Name"].ToString(), serviceName, scope, connectionOptions);

										// Services with no advanced properties are skipped. A
										// missing InstanceID key throws KeyNotFoundException,
										// which the namespace-level catch handles by abandoning
										// the rest of that namespace.
										if (serviceAdvancedData.Count > 0)
										{
											var sqlServerService = new SqlServerService
											{
												Name = sqlServiceObject["DisplayName"].ToString(),
												StartupType = (ServiceStartupType)int.Parse(sqlServiceObject["StartMode"].ToString()),
												State = (ServiceState)int.Parse(sqlServiceObject["State"].ToString()),
												InstanceId = serviceAdvancedData["InstanceID"]
											};

											serviceList.Add(sqlServerService);
										}

										// IsSqlService must unbox as uint. The service name, not
										// the InstanceID property, is what later identifies the
										// instance.
										if ((uint)sqlServiceObject["IsSqlService"] == 1u)
										{
											instanceIdList.Add(serviceName);
										}
									}
								}
								Logging.DBG($"{instanceIdList.Count} named instances found.");
								foreach (var instanceId in instanceIdList)
								{
									var sqlServer = new SqlServer();

									// An instance already added from an earlier namespace is
									// skipped, so the first namespace that reports a service name
									// wins.
									if (sqlServers.Any(e => e.ServiceName == instanceId))
									{
										continue;
									}

									try
									{
										sqlServer.ServiceName = instanceId;

										var sqlServerData = GetAdvancedSqlServiceData(namespaceObject["Name"].ToString(), instanceId, scope, connectionOptions);
										sqlServer.Version = sqlServerData.GetValueOrNull("Version");
										sqlServer.DataPath = sqlServerData.GetValueOrNull("DATAPATH");
										// Absent numeric properties stay null. A present value
										// that is not an integer makes int.Parse throw, which
										// drops this instance. IsClustered is true only when the
										// value parses to 1.
										sqlServer.SpLevel = sqlServerData.GetValueOrNull("SPLEVEL") == null ? (int?)null : int.Parse(sqlServerData.GetValueOrNull("SPLEVEL"));
										sqlServer.InstallPath = sqlServerData.GetValueOrNull("INSTALLSQLDIR");
										sqlServer.Language = sqlServerData.GetValueOrNull("LANGUAGE") == null ? (int?)null : int.Parse(sqlServerData.GetValueOrNull("LANGUAGE"));
										sqlServer.FileVersion = sqlServerData.GetValueOrNull("FileVersion");
										sqlServer.SkuName = sqlServerData.GetValueOrNull("SKUNAME");
										sqlServer.IsWow64 = sqlServerData.GetValueOrNull("IS64Bit") == null ? (int?)null : int.Parse(sqlServerData.GetValueOrNull("IS64Bit"));
										sqlServer.IsClustered = sqlServerData.GetValueOrNull("IsClustered") != null && int.Parse(sqlServerData.GetValueOrNull("IsClustered")) == 1;
										sqlServer.InstanceId = sqlServerData.GetValueOrNull("INSTANCEID");
										sqlServer.InstanceName = sqlServerData.GetValueOrNull("InstanceName");
										// Services are matched to the instance by InstanceID,
										// ignoring case, so every service reporting that
										// InstanceID is attached here.
										sqlServer.Services = serviceList.Where(s => s.InstanceId.ToLower() == sqlServer.InstanceId?.ToLower()).ToList();
										sqlServer.SqlAuthenticationMode = GetSqlAuthenticationMode(sqlServer.InstanceId, scope, connectionOptions);
										sqlServer.DisplayVersion = SqlUtils.GetSqlServerVersion(sqlServer.Version) ?? "Can not determine version";

										if (sqlServer.IsClustered)
										{
											SqlServerCluster sqlCluster = GetSqlCluster(scope, connectionOptions);
											sqlServer.Cluster = sqlCluster;
										}

										// A service-pack level of 0 is replaced by the value
										// SqlUtils derives from the version string, but only when
										// it returns non-empty text, which must then parse as an
										// integer.
										if (sqlServer.SpLevel == 0)
										{
											var updateLvl = SqlUtils.GenerateSpLevelForSqlServer2016(sqlServer.Version);
											if (!string.IsNullOrEmpty(updateLvl))
												sqlServer.SpLevel = int.Parse(updateLvl);
										}

										// Builds the object-path suffix for the instance's
										// database statistics class. After "MSSQL$" is removed, a
										// name that still contains "$" has those characters
										// removed, so "X$Y" gives \MS_XY.Name='XY'. Otherwise the
										// name is used as is, and the Name value is the name
										// passed through StringHelpers.ReplaceFirstOccurrence with
										// "MSSQLSERVER" and an empty replacement.
										var instanceIdWthoutService = instanceId.Replace("MSSQL$", string.Empty);
										var instanceNamespace = instanceIdWthoutService.Contains("$") ? @"\MS_" + instanceIdWthoutService.Replace("$", string.Empty) + @".Name='" + instanceIdWthoutService.Replace("$", string.Empty) + @"'" : @"\MS_" + instanceIdWthoutService + @".Name='" + StringHelpers.ReplaceFirstOccurrence(instanceIdWthoutService, "MSSQLSERVER", string.Empty) + @"'";
										var isWow64 = sqlServer.IsWow64 == 1;

										// Each size is unboxed as ulong and cast to int. In the
										// default unchecked context, a value above 2,147,483,647
										// KB wraps to a negative number. The instance is added
										// only after every step above succeeds.
										using (var databaseData = WmiUtils.GetObjectCollection(@"Select Name, DataFilesSizeKb, LogFilesSizeKb, LogFilesUsedSizeKb FROM MS_SQL_DatabaseSta" + instanceNamespace, scope, isWow64))
										{
											foreach (var databaseObject in WmiUtils.ManagementObjectToDictionary(databaseData))
											{
												var database = new SqlServerDatabase
												{
													Name = (string)databaseObject["Name"],
													DataFilesSizeKb = (int)(ulong)databaseObject["DataFilesSizeKb"],
													LogFilesSizeKb = (int)(ulong)databaseObject["LogFilesSizeKb"],
													LogFilesUsedSizeKb = (int)(ulong)databaseObject["LogFilesUsedSizeKb"],
												};
												sqlServer.Databases.Add(database);
											}
										}

										sqlServers.Add(sqlServer);
									}
									catch (Exception exc)
									{
										Logging.DBG("Error while processing namespace items.: " + exc.Message + "\n" + exc.StackTrace);
									}
								}
							}
							catch (Exception exc) { Logging.DBG("Error while processing namespace.: " + exc.Message + "\n" + exc.StackTrace); }
							finally { namespaceObject.Dispose(); }
						}
					}
				}
			}
			catch { }
			return sqlServers;
		}

		/// <summary>
		/// Legacy SQL Server versions have their own set of WMI data
		/// </summary>
		public List<SqlServer> ScanSqlServer2000(ManagementScope scope, ConnectionOptions connectionOptions)
		{
			// Handles services found only through Win32_Service by parsing their Description text.
			// Every failure is swallowed at the level where it occurs.
			var sqlServers = new List<SqlServer>();

			try
			{
				var cimScope = WmiUtils.GetScope(@"\\root\CIMV2", scope, connectionOptions, false);

				using (var sqlServiceData = WmiUtils.GetObjectCollection(@"SELECT * FROM Win32_Service WHERE Name LIKE '%SQL%' AND DisplayName LIKE '%SQL Server (%'", cimScope, false))
				{
					if (sqlServiceData != null)
					{
						foreach (ManagementObject sqlServiceObject in sqlServiceData)
						{
							try
							{
								var sqlServer = new SqlServer();
								sqlServer.ServiceName = sqlServiceObject["Name"].ToString();

								string[] versionLevel = sqlServiceObject["Description"].ToString().Split('\n');
								string[] editionVersion = versionLevel[0].Split('-');
								sqlServer.DisplayVersion = editionVersion[0].Trim();
								sqlServer.Version = editionVersion[1].Contains("(") ? editionVersion[1].Remove(editionVersion[1].IndexOf('(')).Trim() : editionVersion[1].Trim();

								int spLevel;
								try
								{
									string sp = versionLevel[3];
									sp = sp.Substring(sp.IndexOf("Service Pack ") + 12);
									sp = sp.Remove(sp.IndexOf(')')).Trim();
									spLevel = int.Parse(sp);
								}
								catch
								{
									spLevel = 0;
								}

								sqlServer.SpLevel = spLevel;
								sqlServer.SkuName = versionLevel[3].Remove(versionLevel[3].IndexOf('(')).Trim();

								try
								{
									// Database rows are read through the CIMV2 scope, and size is
									// multiplied by 1024. Any failure on a row or in the query is
									// ignored, which leaves the server with fewer databases or
									// none.
									using (var databaseData = WmiUtils.GetObjectCollection(@"Select name, filename, cmptlevel, size FROM Master.dbo.sysdatabases", cimScope, false))
									{
										foreach (ManagementObject databaseObject in databaseData)
										{
											try
											{
												var database = new SqlServerDatabase
												{
													Name = databaseObject["name"].ToString(),
													DataFilesSizeKb = int.Parse(databaseObject["size"].ToString()) * 1024
												};

												sqlServer.Databases.Add(database);
											}
											catch { }
										}
									}
								}
								catch { }
								sqlServers.Add(sqlServer);
							}
							catch { }
						}
					}
				}
			}
			catch { }
			return sqlServers;
		}

		/// <summary>
		/// Runs the namespace scan and then the legacy scan, appending their results in that order
		/// without merging entries that share a service name.
		/// </summary>
		public List<SqlServer> ScanSqlServerInfo(ManagementScope scope, ConnectionOptions connectionOptions)
		{
			var results = new List<SqlServer>();

			try
			{
				results.AddRange(ScanSqlServers(scope, connectionOptions));
				results.AddRange(ScanSqlServer2000(scope, connectionOptions));
			}
			catch (Exception ex)
			{
				Logging.DBG(ex, "Error while scanning for SQL Instances");
			}
			return results;
		}
	}
}
