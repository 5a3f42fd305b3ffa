/*
 * Lists directory properties, hidden from COM, and numbers them from 1 to 24 with no gaps. Zero,
 * the default value, is no member. Each Description holds the attribute name as text, which often
 * differs from the member name in case or wording. For example, Url carries "url" and
 * ExtensionAttribute1 carries "extensionAttribute1". Code that needs the attribute name should
 * therefore read the Description, not the member name.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Enums
{
    [ComVisible(false)]
    public enum AdPropertyType
    {
        [Description("url")]
        Url = 1,
        [Description("otherTelephone")]
        OtherTelephone = 2,
        [Description("otherHomePhone")]
        OtherHomePhone = 3,
        [Description("otherPager")]
        OtherPager = 4,
        [Description("otherMobile")]
        OtherMobile = 5,
        /// <summary>
        /// The text here does not follow the member name: OtherFax maps to
        /// "OtherFacsimileTelephoneNumber", which begins with a capital letter, unlike most of the
        /// others.
        /// </summary>
        [Description("OtherFacsimileTelephoneNumber")]
        OtherFax = 6,
        [Description("otherIpPhone")]
        OtherIpPhone = 7,
        [Description("postalAddress")]
        PostalAddress = 8,
        [Description("extensionAttribute1")]
        ExtensionAttribute1 = 9,
        [Description("extensionAttribute2")]
        ExtensionAttribute2 = 10,
        [Description("extensionAttribute3")]
        ExtensionAttribute3 = 11,
        [Description("extensionAttribute4")]
        ExtensionAttribute4 = 12,
        [Description("extensionAttribute5")]
        ExtensionAttribute5 = 13,
        [Description("extensionAttribute6")]
        ExtensionAttribute6 = 14,
        [Description("extensionAttribute7")]
        ExtensionAttribute7 = 15,
        [Description("extensionAttribute8")]
        ExtensionAttribute8 = 16,
        [Description("extensionAttribute9")]
        ExtensionAttribute9 = 17,
        [Description("extensionAttribute10")]
        ExtensionAttribute10 = 18,
        [Description("extensionAttribute11")]
        ExtensionAttribute11 = 19,
        [Description("extensionAttribute12")]
        ExtensionAttribute12 = 20,
        [Description("extensionAttribute13")]
        ExtensionAttribute13 = 21,
        [Description("extensionAttribute14")]
        ExtensionAttribute14 = 22,
        [Description("extensionAttribute15")]
        ExtensionAttribute15 = 23,
        /// <summary>
        /// The text here starts with a capital letter, like the OtherFax entry, unlike the
        /// lower-case names around it.
        /// </summary>
        [Description("BitlockerRecoveryKey")]
        BitlockerRecoveryKey = 24
    }
}
