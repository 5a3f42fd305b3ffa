using System.Collections.Generic;
using System.Web;
using GARTATRO.Enums;

namespace GARTATRO.Models
{
    /// <summary>One credential step of the first-run wizard: its page number, type, header text, titles and fields.</summary>
    public class FirstrunCredential
    {
        public FirstrunCredential(int page, CredentialType type, string header, List<FirstrunCredentialTitle> titles, List<FirstrunCredentialField> fields)
        {
            Page = page;
            Type = type;
            Header = header;
            Titles = titles;
            Fields = fields;
        }

        public int Page { get; }
        public CredentialType Type { get; }
        /// <summary>HTML, written as it is.</summary>
        public string Header { get; }
        public List<FirstrunCredentialTitle> Titles { get; }
        public List<FirstrunCredentialField> Fields { get; }
    }

    /// <summary>A title of a wizard credential step: its name and its icon's file under images/.</summary>
    public class FirstrunCredentialTitle
    {
        public FirstrunCredentialTitle(string name, string icon)
        {
            Name = name;
            Icon = icon;
        }

        public string Name { get; }
        public string Icon { get; }
    }

    /// <summary>A field of a wizard credential step, posted under Name.</summary>
    public class FirstrunCredentialField
    {
        public FirstrunCredentialField(string label, string name, string placeholder, bool isPassword, string value, string classname)
        {
            Label = label;
            Name = name;
            Placeholder = placeholder;
            IsPassword = isPassword;
            Value = value;
            Classname = classname;
        }

        public string Label { get; }
        public string Name { get; }
        public string Placeholder { get; }
        public bool IsPassword { get; }
        public string Value { get; }
        /// <summary>Further CSS classes, each after a space.</summary>
        public string Classname { get; }

        /// <summary>The password input of a password field, empty (a password is never shown again).</summary>
        public string PasswordControl
        {
            get
            {
                string name = HttpUtility.HtmlAttributeEncode(Name);
                return "<input id=\"" + name + "\" name=\"" + name + "\" class=\"stylish" + HttpUtility.HtmlAttributeEncode(Classname) +
                       "\" type=\"password\" value=\"\" placeholder=\"" + HttpUtility.HtmlAttributeEncode(Placeholder) + "\" autocomplete=\"off\"/>";
            }
        }
    }
}
