// Stand-in for Vereyon's HtmlSanitizer (Vereyon.Web), which no registry serves: the static SanitizeHtml that the
// web console calls on HTML that users enter (news, mail templates, the sign-in page's texts), handed on to the
// NuGet package HtmlSanitizer with its default allowed tags and attributes.
namespace Vereyon.Web
{
    public static class HtmlSanitizer
    {
        private static readonly Ganss.Xss.HtmlSanitizer Sanitizer = new Ganss.Xss.HtmlSanitizer();

        /// <summary>The HTML without scripts, event handlers and other constructs that can run code; null stays null.</summary>
        public static string SanitizeHtml(string html)
        {
            return html == null ? null : Sanitizer.Sanitize(html);
        }
    }
}
