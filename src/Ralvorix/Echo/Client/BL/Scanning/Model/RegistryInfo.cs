/*
 * Carries one registry value read during a scan, split into root, key path, subkey name and value.
 * It renders them as XML regvalue elements through IScanResult.ToXml.
 */
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;
using Ralvorix.Service.Utilities;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
    public class RegistryInfo : IScanResult
    {
        private string _rootKey;
        private string _key;
        private string _subKey;
        private string _value;

        /// <summary>
        /// The RootKey, usually Hive\UserID is supplied
        /// </summary>
        public string RootKey
        {
            get { return _rootKey; }
            set { _rootKey = value; }
        }
        /// <summary>
        /// The key path
        /// </summary>
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
        /// <summary>
        /// the subkey value
        /// </summary>
        public string SubKey
        {
            get { return _subKey; }
            set { _subKey = value; }
        }
        /// <summary>
        /// The value of the registry field
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public string ToXml()
        {
            StringBuilder sb = new StringBuilder();
            // Root and key are joined with a backslash and not trimmed; "HKLM" and "Software\App"
            // give "HKLM\Software\App".
            sb.AppendLine("<regvalue_key>" + MyStrings.XMLEncode(this.RootKey + "\\" + this.Key) + "</regvalue_key>");
            sb.AppendLine("<regvalue_subkey>" + MyStrings.XMLEncode(SubKey) + "</regvalue_subkey>");
            // Only the value goes through the Trimm extension. The subkey name above is encoded as
            // given.
            sb.AppendLine("<regvalue_value>" + MyStrings.XMLEncode(this.Value.Trimm()) + "</regvalue_value>");
            return sb.ToString();
        }
    }

    
}
