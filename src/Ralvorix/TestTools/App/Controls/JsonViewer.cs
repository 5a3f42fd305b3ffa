/*
 * Read-only monospaced text box that shows JSON pretty-printed. Setting JsonData keeps the raw
 * string for the getter and puts a reindented copy in Text.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ralvorix.TestTools.App.Controls
{
    public class JsonViewer : TextBox
    {
        private string _jsonData;

        public JsonViewer()
        {
            IsReadOnly = true;
            FontFamily = new FontFamily("Consolas");
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        #region properties
        public string JsonData
        {
            get { return _jsonData; }
            set
            {
                _jsonData = value;
                // Null or blank clears the text. Invalid JSON makes JToken.Parse throw after
                // _jsonData is already set, leaving Text unchanged.
                Text = string.IsNullOrWhiteSpace(value) ? string.Empty : JToken.Parse(value).ToString(Formatting.Indented);
            }
        }
        #endregion properties
    }
}
