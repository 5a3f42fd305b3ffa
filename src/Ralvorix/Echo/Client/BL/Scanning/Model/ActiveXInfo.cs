/*
 * Holds four strings describing one ActiveX control and renders them as XML elements.
 */
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
    /// <summary>
    /// Represents information about an activeX control installed in machine 
    /// registry, from path HKLM/software/Classes
    /// </summary>
    public class ActiveXInfo : IScanResult
    {
        /// <summary>
        /// These backing fields are null until set, and ToXml reads them through the properties.
        /// </summary>
        private string _control;
        private string _codeBase;
        private string _info;
        private string _osd;

        public string Control
        {
            get { return _control; }
            set { _control = value; }
        }
        public string CodeBase
        {
            get { return _codeBase; }
            set { _codeBase = value; }
        }
        public string Info
        {
            get { return _info; }
            set { _info = value; }
        }
        public string Osd
        {
            get { return _osd; }
            set { _osd = value; }
        }

        /// <summary>
        /// Outputs this object as XML
        /// </summary>
        /// <returns>This object in XML format</returns>
        public string ToXml()
        {
            // Produces four sibling elements, Control, CodeBase, Info and Osd, in that fixed
            // order, each on its own line, with no enclosing root. Each value passes through Trimm
            // and then XMLEncode before it is placed between its tags.
            var toReturn = new StringBuilder();

            toReturn.AppendLine("<Control>" + MyStrings.XMLEncode(Control.Trimm()) + "</Control>");
            toReturn.AppendLine("<CodeBase>" + MyStrings.XMLEncode(CodeBase.Trimm()) + "</CodeBase>");
            toReturn.AppendLine("<Info>" + MyStrings.XMLEncode(Info.Trimm()) + "</Info>");
            toReturn.AppendLine("<Osd>" + MyStrings.XMLEncode(Osd.Trimm()) + "</Osd>");

            return toReturn.ToString();
        }
    }
}
