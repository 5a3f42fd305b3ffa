/*
 * Logs scanning events through overloads that take a section name, an asset, an exception and a
 * message in varying mixes. LogToFile, LogSection and DBG each have several overloads.
 */
using System;
using Ralvorix.Service.Utilities;

namespace Ralvorix.Scanning
{
    /// <summary>
    /// This is an interface for logging information about the scanning process.
    /// </summary>
    public interface IScanLogging
    {
        /// <summary>
        /// The section is optional and defaults to null, so callers can log only the exception.
        /// </summary>
        void LogToFile(Exception exception, string section = null);
        void LogDebug(string section, IAsset asset, string message);
        void LogToFile(IAsset asset, Exception e, string message);
        void LogSection(string section, string message);
        void LogSection(string section, IAsset asset, Exception ex);
        void DBG(IAsset asset, string message);
        void DBG(IAsset asset, Exception ex, string message);
        void LogToFile(IAsset asset, Exception e);
    }
}
