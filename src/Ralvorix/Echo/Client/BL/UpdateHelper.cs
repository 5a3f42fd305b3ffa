/*
 * Stores a compressed installer sent by the server next to the application and decides whether the
 * client should update. SaveInstaller unzips the bytes through IFileSystem and writes them to one
 * fixed path. ClientNeedsUpdate reads the product version from that same file and compares it with
 * the client's version string. CompareVersions parses both sides with System.Version.
 */
using System;
using System.IO;
using Ralvorix.Echo.Client.IBL;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Client.Services;
using Ralvorix.Echo.Shared.Tools;
using System.Diagnostics;

namespace Ralvorix.Echo.Client.BL
{
    public class UpdateHelper : IUpdateHelper
    {
        /// <summary>
        /// Built once per instance from the application's base directory, so SaveInstaller writes
        /// the same file that ClientNeedsUpdate later inspects.
        /// </summary>
        private readonly string _installerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ScanServices.InstallerFileName);

        public UpdateHelper()
        {
            
        }

        #region IUpdateHelper

        /// <summary>
        /// Decompresses the whole stream through fileSystem.UnZip and writes the result in one
        /// call, replacing any existing file because of FileMode.Create. An unzip or write error is
        /// logged and reported as false instead of being thrown.
        /// </summary>
        public bool SaveInstaller(MemoryStream compressedInstallerStream, IFileSystem fileSystem)
        {
            try
            {
                Log.Verbose("Creating ls update file.");

                using (FileStream fs = new FileStream(_installerPath, FileMode.Create, FileAccess.Write))
                {
                    byte[] ba = fileSystem.UnZip(compressedInstallerStream.ToArray());
                    fs.Write(ba, 0, ba.Length);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Verbose("Failed to create ls update file: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns false when version is given and dalteLorVersion is not newer than it. Otherwise
        /// it returns true when there is no installer file or the file has no product version, and
        /// else true only when the file's version is lower than dalteLorVersion. Example:
        /// dalteLorVersion "2.1" and version "2.0" pass the first test; an installer version
        /// "2,0,0" becomes 2.0.0 &lt; 2.1, so the result is true.
        /// </summary>
        public bool ClientNeedsUpdate(string dalteLorVersion, string version)
        {
            Log.Verbose("Checking client update status.");

            if(!string.IsNullOrEmpty(version) && CompareVersions(dalteLorVersion, version) <= 0)
            {
                return false;
            }

            //No available update by server
            if (!File.Exists(_installerPath))
            {
                Log.Verbose("Server update file not found.");
                return true;
            }

            //Check if client version is higher then available update
            string fileVersion = FileVersionInfo.GetVersionInfo(_installerPath).ProductVersion;
            
            if(fileVersion == null)
            {                
                return true;
            }

            return CompareVersions(fileVersion, dalteLorVersion) < 0;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Replaces commas with dots so strings such as "1,2,3,4" parse, then compares them with
        /// System.Version. Returns 0 when either side is null or empty, so a missing value counts
        /// as equal. A string that Version cannot parse throws out of this method and out of its
        /// caller.
        /// </summary>
        private int CompareVersions(string a, string b)
        {
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
            {
                return 0;
            }

            Version v1 = new Version(a.Replace(',', '.'));
            Version v2 = new Version(b.Replace(',', '.'));
            return v1.CompareTo(v2);
        }

        #endregion
    }
}
