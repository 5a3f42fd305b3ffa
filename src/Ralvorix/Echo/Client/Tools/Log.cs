using System;
using log4net;
using log4net.Core;

// log4net reads its appenders from log4net.config in the install folder.
[assembly: log4net.Config.XmlConfigurator(ConfigFile = "log4net.config")]

namespace Ralvorix.Echo.Client.Tools
{
    /// <summary>
    /// The agent's log: a front over log4net with the levels the agent writes.
    /// </summary>
    public static class Log
    {
        private static readonly ILog Logger = LogManager.GetLogger("SolroZo");

        public static void Verbose(string message)
        {
            Logger.Logger.Log(typeof(Log), Level.Verbose, message, null);
        }

        public static void Info(string message)
        {
            Logger.Info(message);
        }

        public static void Warning(string message)
        {
            Logger.Warn(message);
        }

        public static void Error(string message, Exception exception = null)
        {
            Logger.Error(message, exception);
        }

        public static void Error(Exception exception)
        {
            Logger.Error(exception.Message, exception);
        }
    }
}
