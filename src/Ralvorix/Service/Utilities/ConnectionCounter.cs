/*
 * Tracks live database connections for diagnostics when the DB.CounterConnections app setting is
 * exactly "true". RegisterConnection records each connection together with caller details and
 * removes it again when the connection raises Disposed. A timer started in the static constructor
 * logs the live set once a minute. One lock guards the shared dictionary for registration,
 * disposal and the timer.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using System.Timers;
using Ralvorix.Service.Utilities.Logging;

namespace Ralvorix.Service.Utilities
{
    public static class ConnectionCounter
    {
        public class ConnectionInfo
        {
            /// <summary>
            /// Shared source of ids, starting at 1. RegisterConnection builds each ConnectionInfo
            /// inside its lock, so increments made from there do not race.
            /// </summary>
            private static long counter = 1;
            private readonly long idValue;
            private readonly bool isContextConnectionValue;
            private readonly string callerInfoValue;
            /// <summary>
            /// Local time at which the record was created. DurationInSeconds is measured from it
            /// each time it is read.
            /// </summary>
            private readonly DateTime createdOnValue = DateTime.Now;

            public ConnectionInfo(bool isContextConnection, string callerInfo)
            {
                idValue = counter++;
                isContextConnectionValue = isContextConnection;
                callerInfoValue = callerInfo;

                Logging.Logging.Info(string.Format("New connection: {0}", this));
            }

            public long Id
            {
                get { return idValue; }
            }

            public bool IsContextConnection
            {
                get { return isContextConnectionValue; }
            }

            public string CallerInfo
            {
                get { return callerInfoValue; }
            }

            public DateTime CreatedOn
            {
                get { return createdOnValue; }
            }

            public double DurationInSeconds
            {
                get { return DateTime.Now.Subtract(CreatedOn).TotalSeconds; }
            }

            public override String ToString()
            {
                // Durations use the format "##,###", so they are rounded to whole seconds with
                // group separators, and a duration that rounds to zero prints as blanks.
                string result = "Id: " + Id.ToString().PadLeft(5) +
                                "; IsSqlCe: " + (IsContextConnection ? "yes" : "no") + "; now opened for; " +
                                DurationInSeconds.ToString("##,###").PadLeft(5) + " s. Created in; " + CallerInfo;
                return result;
            }
        }

        private static readonly object locker = new object();
        private static readonly Dictionary<DbConnection, ConnectionInfo> dbConn = new Dictionary<DbConnection, ConnectionInfo>();

        private static readonly Timer printTimer;

        static ConnectionCounter()
        {
            string counterValue = ConfigurationManager.AppSettings["DB.CounterConnections"];
            // Only the exact lower-case string "true" enables counting. Values such as "True" or
            // "1" leave it off, and then no timer is created.
            if (!string.IsNullOrWhiteSpace(counterValue) && counterValue == "true")
            {
                IsEnabled = true;
            }

            if (!IsEnabled)
            {
                return;
            }

            // The timer fires every 60000 ms on a timer thread, so the handler takes the same lock
            // that registration and disposal use.
            printTimer = new Timer(60000);
            printTimer.Elapsed += (sender, args) =>
            {
                lock (locker)
                {
                    // Each duration is cut to whole seconds before summing; for example, 1.9 s and
                    // 2.9 s total 3 seconds.
                    double totalDurationInSeconds = dbConn.Values.Sum(p => (long) p.DurationInSeconds);
                    // The same report goes to debug output in debug mode and to info output
                    // otherwise.
                    if (Logging.Logging.IsInDebugMode)
                    {
                        Logging.Logging.DBG("+++ Print Connection dictionary +++");
                        Logging.Logging.DBG(
                            string.Format("Print Total connection ({0}) total duration: {1} second",
                                          dbConn.Count,
                                          totalDurationInSeconds));
                        foreach (ConnectionInfo connInfo in dbConn.Values)
                        {
                            Logging.Logging.DBG(connInfo.ToString());
                        }
                    }
                    else
                    {
                        Logging.Logging.Info("+++ Print Connection dictionary +++");
                        Logging.Logging.Info(
                            string.Format("Print Total connection ({0}) total duration: {1} second",
                                          dbConn.Count,
                                          totalDurationInSeconds));
                        foreach (ConnectionInfo connInfo in dbConn.Values)
                        {
                            Logging.Logging.Info(connInfo.ToString());
                        }
                    }
                }
            };
            printTimer.Start();
        }

        public static bool IsEnabled { get; }

        /// <summary>
        /// Does nothing when counting is off. The caller details in the record are only the values
        /// passed in here.
        /// </summary>
        public static void RegisterConnection(DbConnection cn,
                                              bool isContextConnection,
                                              int sourceLineNumber = 0,
                                              string memberName = "",
                                              string sourceFilePath = "")
        {
            if (!IsEnabled)
            {
                return;
            }

            // The Disposed handler removes the entry under the lock, so a disposed connection
            // drops out of the next report.
            cn.Disposed += (sender, args) =>
            {
                lock (locker)
                {
                    dbConn.Remove(cn);
                }
            };
            lock (locker)
            {
                // Dictionary.Add throws if the same connection object is registered again while it
                // is still tracked.
                dbConn.Add(cn,
                           new ConnectionInfo(
                               isContextConnection,
                               string.Format(
                                   "Member: {0} - Line: {1} - FilePath: {2}",
                                   memberName,
                                   sourceLineNumber,
                                   sourceFilePath)));
            }
        }
    }
}
