/*
 * Picks the editor template for each parameter row. Items marked HideValue get the password
 * template; everything else, including items that are not parameters, gets the normal one.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvorix.TestTools.App.Scanning;

namespace Ralvorix.TestTools.App.TemplateSelectors
{
    public class ValueTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both templates are looked up once, on first use of the class, from application
        /// resources, so both keys must be defined there before any list renders.
        /// </summary>
        private static readonly DataTemplate NormalValueTemplate = Application.Current.FindResource("normalValueTemplate") as DataTemplate;
        private static readonly DataTemplate PasswordValueTemplate = Application.Current.FindResource("passwordValueTemplate") as DataTemplate;

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container is FrameworkElement && item is ParameterItem parameter)
            {
                if (parameter.HideValue)
                {
                    return PasswordValueTemplate;
                }
            }

            return NormalValueTemplate;
        }
    }
}
