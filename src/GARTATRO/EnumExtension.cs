/*
 * Extension that gives an enum value's DescriptionAttribute text as display text, falling back to
 * the value's name.
 */
using System;
using System.ComponentModel;

namespace GARTATRO
{
    public static class EnumExtension
    {
        /// <summary>The value's [Description], or its name when it has none.</summary>
        public static string GetDescription(this Enum value)
        {
            // Combined flags or undefined numbers have no field of that name, so field is null and
            // the plain ToString text is returned.
            var field = value.GetType().GetField(value.ToString());
            var attributes = field == null ? null : (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes != null && attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
    }
}
