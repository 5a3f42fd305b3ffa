using System.IO;
using System.Web;

namespace GARTATRO.Enums
{
    /// <summary>The paths of the site's upload folders.</summary>
    public static class FolderMethods
    {
        /// <summary>
        /// The folder's full path under the site root, ending in a separator so that callers append a
        /// file name: helpdesk/files, helpdesk/logo and helpdesk/templatefiles (where the help desk
        /// pages save their uploads), DOCS/Licenses (where the licence pages save documents).
        /// </summary>
        public static string GetPath(LSFolder folder)
        {
            string sub;
            switch (folder)
            {
                case LSFolder.HelpdeskFiles: sub = Path.Combine("helpdesk", "files"); break;
                case LSFolder.HelpdeskLogo: sub = Path.Combine("helpdesk", "logo"); break;
                case LSFolder.HelpdeskTemplateFiles: sub = Path.Combine("helpdesk", "templatefiles"); break;
                default: sub = Path.Combine("DOCS", "Licenses"); break;
            }
            return Path.Combine(HttpRuntime.AppDomainAppPath, sub) + Path.DirectorySeparatorChar;
        }
    }
}
