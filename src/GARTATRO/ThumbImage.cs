using System.Collections;
using System.Drawing;
using System.Linq;
using System.Web;

namespace GARTATRO
{
    /// <summary>Small images that the web console makes itself.</summary>
    public static class ThumbImage
    {
        /// <summary>A width x height image filled with color and bordered with border (both hex codes, '#' optional).</summary>
        public static Bitmap MakeColoredImage(string color, string border, int width, int height)
        {
            var image = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(image))
            using (var fill = new SolidBrush(ColorTranslator.FromHtml("#" + color.TrimStart('#'))))
            using (var pen = new Pen(ColorTranslator.FromHtml("#" + border.TrimStart('#'))))
            {
                graphics.FillRectangle(fill, 0, 0, width, height);
                graphics.DrawRectangle(pen, 0, 0, width - 1, height - 1);
            }
            return image;
        }

        /// <summary>
        /// Drops the user's cached pictures: its Windows picture (Application "userpictures", keys
        /// holding user name and domain) and its help desk picture ("hduserpictures", keys holding
        /// userid.jpg), so the next request reads them again.
        /// </summary>
        public static void ResetUserImage(string domain, string username, int userid)
        {
            var application = HttpContext.Current.Application;
            if (domain != "" && username != "")
            {
                Remove(application, "userpictures", (username + domain).ToLowerInvariant());
            }
            Remove(application, "hduserpictures", userid + ".jpg");
        }

        private static void Remove(HttpApplicationState application, string name, string part)
        {
            var pictures = application[name] as Hashtable;
            object picturesLock = application["lock_" + name];
            if (pictures == null || picturesLock == null)
            {
                return;
            }
            lock (picturesLock)
            {
                foreach (string key in pictures.Keys.Cast<object>().Select(k => k.ToString()).Where(k => k.ToLowerInvariant().Contains(part)).ToList())
                {
                    pictures.Remove(key);
                }
            }
        }
    }
}
