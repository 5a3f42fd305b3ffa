using System.Collections.Generic;

namespace GARTATRO.Models
{
    /// <summary>An entry of the asset page's menu: its icon, title, link and class ("seltext" for the page shown), with its sub entries.</summary>
    public class AssetMenuItem
    {
        public AssetMenuItem()
        {
        }

        public AssetMenuItem(string icon, string title, string url, string cssClass)
        {
            Icon = icon;
            Title = title;
            Url = url;
            CssClass = cssClass;
        }

        public string Icon { get; set; }
        public string Title { get; set; }
        /// <summary>The link, already HTML-encoded ("&amp;amp;" between its parameters).</summary>
        public string Url { get; set; }
        public string CssClass { get; set; }
        public List<AssetMenuItem> Items { get; } = new List<AssetMenuItem>();
    }
}
