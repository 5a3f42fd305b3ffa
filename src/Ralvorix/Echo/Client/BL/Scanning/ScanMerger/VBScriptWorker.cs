/*
 * Collects file details for each entry in a settings file list. Each name has its environment
 * variables expanded, and files that exist have their version, company, size and timestamps read.
 * Each entry that completes adds one result, even when its file is missing. An entry that throws
 * is logged and skipped, so the result can be shorter than the list.
 */
using System;
using System.Diagnostics;
using System.IO;
using Ralvorix.Echo.Client.BL.Scanning.Model;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain;
using System.Collections.Generic;
using Ralvorix.Echo.Client.Tools.Resources;

namespace Ralvorix.Echo.Client.BL.Scanning.ScanMerger
{
    internal static class VBScriptWorker
    {
        #region Public methods
        /// <summary>
        /// Gets File details of every File in the settings' File list
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>List of FileInfos</returns>
        public static List<ScanFileInfo> GetScanFileInfoList(IConfigSettings settings)
        {
            List<ScanFileInfo> _scanFileInfoList = new List<ScanFileInfo>();

            // If file list count is empty, return empty collection
            if (settings.FileList.Count <= 0)
            {
                // An empty list, never null, is returned, so callers can iterate without a null
                // check.
                return _scanFileInfoList;
            }

            // Get file list all file info
            foreach (Ralvorix.Echo.Server.Domain.Model.ScanFile file in settings.FileList)
            {
                // The try sits inside the loop, so one failing entry stops only itself and the
                // remaining files are still processed.
                try
                {
                    // These empty defaults are what a missing file reports, with IsFound left
                    // false.
                    bool isFileFound = false;
                    string fullPath = string.Empty;
                    string fileVersion = string.Empty;
                    string companyName = string.Empty;
                    string fileSize = string.Empty;
                    string createdDate = string.Empty;
                    string lastAccessed = string.Empty;
                    string lastModified = string.Empty;

                    // Expand fullpath if it has env variables
                    fullPath = Environment.ExpandEnvironmentVariables(file.FileName);

                    // Check if file exists
                    if (System.IO.File.Exists(fullPath))
                    {
                        isFileFound = true;

                        // Get file details
                        FileVersionInfo _versionInfo = FileVersionInfo.GetVersionInfo(fullPath);
                        fileVersion = _versionInfo.FileVersion;
                        companyName = _versionInfo.CompanyName;

                        // Get file size and dates
                        var _fileInfo = new System.IO.FileInfo(fullPath);
                        // The length in bytes is stored as text, like every other detail.
                        fileSize = _fileInfo.Length.ToString();
                        // The creation, access and write times are local times, all formatted with
                        // the same shared pattern.
                        createdDate = _fileInfo.CreationTime.ToString(ResourceNames.DatesTimesFormat);
                        lastAccessed = _fileInfo.LastAccessTime.ToString(ResourceNames.DatesTimesFormat);
                        lastModified = _fileInfo.LastWriteTime.ToString(ResourceNames.DatesTimesFormat);
                    }

                    var _scanFileInfo = new ScanFileInfo()
                    {
                        FullPath = fullPath,
                        IsFound = isFileFound,
                        Version = fileVersion,
                        CompanyName = companyName,
                        Filesize = fileSize,
                        CreationDate = createdDate,
                        LastAccessed = lastAccessed,
                        LastModified = lastModified,
                    };

                    // The result is added only after every read succeeds, so a failure never
                    // leaves a partial entry in the list.
                    _scanFileInfoList.Add(_scanFileInfo);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }

            return _scanFileInfoList;
        }
        #endregion
    }
}
