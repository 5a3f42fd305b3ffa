/*
 * Records one trustee's permissions on a named file as set by the scanner, and renders them as XML
 * fileperm elements through IScanResult.ToXml. Read, write and full access are three independent
 * flags, and the class never derives one from another. Deny information is kept as free text
 * rather than as a flag.
 */
using System;
using System.Security.Principal;
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
    /// <summary>
    /// info on file permissions
    /// </summary>
    public class PermissionInfo : IScanResult
    {
        private string _name;
        private string _trustee;
        /// <summary>
        /// Each access flag is stored only as given; setting FullAccess does not change ReadAccess
        /// or WriteAccess.
        /// </summary>
        private bool _readAccess;
        private bool _writeAccess;
        private bool _fullAccess;
        private string _denyAccess;

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Trustee
        /// </summary>
        public string Trustee
        {
            get { return _trustee; }
            set { _trustee = value; }
        }
        /// <summary>
        /// ReadAccess
        /// </summary>
        public bool ReadAccess
        {
            get { return _readAccess; }
            set { _readAccess = value; }
        }
        /// <summary>
        /// WriteAccess
        /// </summary>
        public bool WriteAccess
        {
            get { return _writeAccess; }
            set { _writeAccess = value; }
        }
        /// <summary>
        /// FullAccess
        /// </summary>
        public bool FullAccess
        {
            get { return _fullAccess; }
            set { _fullAccess = value; }
        }

        /// <summary>
        /// DenyAccess
        /// </summary>
        public string DenyAccess
        {
            get { return _denyAccess; }
            set { _denyAccess = value; }
        }

        /// <summary>
        /// Name and trustee are trimmed before encoding. The three flags go through the ToXmlString
        /// extension, so their text form depends on that helper rather than on bool.ToString.
        /// </summary>
        public string ToXml()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<fileperm_name>" + 
                MyStrings.XMLEncode(MyStrings.Trim(this.Name)) + "</fileperm_name>");
            sb.AppendLine("<fileperm_trustee>" + MyStrings.XMLEncode(MyStrings.Trim(Trustee)) + "</fileperm_trustee>");
            sb.AppendLine("<fileperm_readaccess>" + MyStrings.XMLEncode(this.ReadAccess.ToXmlString()) + "</fileperm_readaccess>");
            sb.AppendLine("<fileperm_writeaccess>" + MyStrings.XMLEncode(this.WriteAccess.ToXmlString()) + "</fileperm_writeaccess>");
            sb.AppendLine("<fileperm_fullaccess>" + MyStrings.XMLEncode(this.FullAccess.ToXmlString()) + "</fileperm_fullaccess>");
            // DenyAccess is encoded without trimming, unlike Name and Trustee, so surrounding
            // whitespace reaches the XML.
            sb.AppendLine("<fileperm_denyaccess>" + MyStrings.XMLEncode(DenyAccess) + "</fileperm_denyaccess>");
            return sb.ToString();
        }
    }
}
