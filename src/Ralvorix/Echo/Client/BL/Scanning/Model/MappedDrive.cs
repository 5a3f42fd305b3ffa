/*
 * Holds one mapped network drive found during a scan and renders it as XML elements through
 * IScanResult.ToXml. The properties store values exactly as set; they are only combined, trimmed
 * and encoded when ToXml runs.
 */
using System;
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
    public class MappedDrive : IScanResult
    {
        private string _driveLetter;
        private string _username;
        private string _userDomain;
        private string _remotePath;

        public string DriveLetter
        {
            get { return _driveLetter; }
            set { _driveLetter = value; }
        }

        public string UserName
        {
            get { return _username; }
            set { _username = value; }
        }

        public string UserDomain
        {
            get { return _userDomain; }
            set { _userDomain = value; }
        }

        public string RemotePath
        {
            get { return _remotePath; }
            set { _remotePath = value; }
        }

        public string ToXml()
        {
            StringBuilder sb = new StringBuilder();
            // The colon is added after trimming, so a drive letter "Z" becomes "Z:".
            sb.AppendLine("<drive_letter>" + MyStrings.XMLEncode(MyStrings.Trim(DriveLetter) + ":") + "</drive_letter>");
            // Domain and user name are joined with a backslash before trimming. A null domain with
            // user "bob" gives "\bob", because C# concatenation treats null as empty.
            sb.AppendLine("<drive_username>" + MyStrings.XMLEncode(MyStrings.Trim(UserDomain + "\\" + UserName)) + "</drive_username>");
            sb.AppendLine("<drive_remote_path>" + MyStrings.XMLEncode(MyStrings.Trim(RemotePath)) + "</drive_remote_path>");
            return sb.ToString();
        }
    }
}
