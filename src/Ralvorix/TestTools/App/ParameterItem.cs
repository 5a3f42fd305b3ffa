/*
 * Holds one editable scan setting: its label, type name and current value, plus whether a scan
 * requires it and whether the editor masks it. ScanManager builds and serializes these.
 */
namespace Ralvorix.TestTools.App
{
    public class ParameterItem
    {
        /// <summary>
        /// Items default to required and shown in clear text; secrets pass hideValue true so the
        /// password template is used.
        /// </summary>
        public ParameterItem(string name, string type, string value, bool required = true, bool hideValue = false)
        {
            Name = name;
            Type = type;
            Value = value;
            IsRequired = required;
            HideValue = hideValue;
        }

        #region properties
        public string Name { get; set; }

        public string Type { get; set; }

        public string Value { get; set; }

        public bool IsRequired { get; set; }

        public bool HideValue { get; set; }
        #endregion properties

        #region methods
        /// <summary>
        /// A User item with value admin reads "User: admin".
        /// </summary>
        public override string ToString()
        {
            return Name + ": " + Value;
        }
        #endregion methods
    }
}
