/*
 * Holds nine string values for one browser toolbar or menu entry and renders them as an <install>
 * XML fragment through ToXml. Each value is passed through MyStrings.Trim and then
 * MyStrings.XMLEncode before being wrapped in its own element.
 */
using System;
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
    public class InternetExplorerExtensionInfo : IScanResult
    {
        #region Variables

        /// <summary>
        /// The setters store values exactly as given, with no checks; only ToXml changes them on
        /// output.
        /// </summary>
        string control;
        string buttonText;
        string clsId;
        string defaultVisible;
        string exec;
        string hoticon;
        string icon;
        string menutext;
        string tooltip;

        #endregion

        #region Public

        public string Control { get => control; set => control = value; }
        public string ButtonText { get => buttonText; set => buttonText = value; }
        public string ClsId { get => clsId; set => clsId = value; }
        public string DefaultVisible { get => defaultVisible; set => defaultVisible = value; }
        public string Exec { get => exec; set => exec = value; }
        public string Hoticon { get => hoticon; set => hoticon = value; }
        public string Icon { get => icon; set => icon = value; }

        public string Menutext { get => menutext; set => menutext = value; }

        public string Tooltip { get => tooltip; set => tooltip = value; }

        #endregion

        #region Functions/Methods

        /// <summary>
        /// Builds the fragment line by line with AppendLine, one element per field in a fixed
        /// order. The opening &lt;install&gt; tag shares the first line and the closing tag shares
        /// the last line. Element names are lowercase and do not always match the property names.
        /// </summary>
        public string ToXml()
        {
            var sb = new StringBuilder();
            sb.AppendLine("<install><control>" + MyStrings.XMLEncode(MyStrings.Trim(control)) + "</control>");
            sb.AppendLine("<buttontext>" + MyStrings.XMLEncode(MyStrings.Trim(buttonText)) + "</buttontext>");
            sb.AppendLine("<clsid>" + MyStrings.XMLEncode(MyStrings.Trim(clsId)) + "</clsid>");
            sb.AppendLine("<defaultvisible>" + MyStrings.XMLEncode(MyStrings.Trim(defaultVisible)) + "</defaultvisible>");
            sb.AppendLine("<exec>" + MyStrings.XMLEncode(MyStrings.Trim(exec)) + "</exec>");
            sb.AppendLine("<hoticon>" + MyStrings.XMLEncode(MyStrings.Trim(hoticon)) + "</hoticon>");
            sb.AppendLine("<icon>" + MyStrings.XMLEncode(MyStrings.Trim(icon)) + "</icon>");
            sb.AppendLine("<menutext>" + MyStrings.XMLEncode(MyStrings.Trim(menutext)) + "</menutext>");
            // The </install> close sits on this line, so any new field must be appended before it
            // to stay inside the fragment.
            sb.AppendLine("<tooltip>" + MyStrings.XMLEncode(MyStrings.Trim(tooltip)) + "</tooltip></install>");
            return sb.ToString();
        }

        #endregion
    }
}
