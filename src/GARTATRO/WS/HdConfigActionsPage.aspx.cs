/*
 * Builds the language text form as an HTML string. HdConfigActions.Load runs first, handling a
 * post and giving back the item's columns and each language's texts; on a first request with
 * columns the page writes one row per cached language, ordered by id, and one textarea per column.
 * Form holds the result for the markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using GARTATRO.CF;
using GARTATRO.Controllers;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/HdConfig/HdConfigActions.aspx?type=&lt;item type&gt;&amp;id=&lt;id&gt;: an item's texts in
    /// each language as HdConfigActions.Load reads them, in a form whose post (fields lang&lt;n&gt;,
    /// lang&lt;n&gt;x, lang&lt;n&gt;xx for the item's columns) Load saves and answers in JSON.
    /// </summary>
    public class HdConfigActionsPage : Page
    {
        protected string Form = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            Dictionary<int, string[]> langdata = null;
            List<string> cols = null;
            HdConfigActions.Load(sender, e, ref langdata, ref cols);
            // Nothing is built on a postback, or when Load gave no columns.
            if (IsPostBack || cols == null)
            {
                return;
            }
            var form = new StringBuilder("<form method=\"post\" action=\"HdConfigActions.aspx?type=" + HttpUtility.UrlEncode(Request["type"]) + "&amp;id=" + HttpUtility.UrlEncode(Request["id"]) + "\">");
            // The empty __EVENTTARGET field makes ASP.NET treat this hand-written form's post as a
            // postback.
            form.Append("<input type=\"hidden\" name=\"__EVENTTARGET\" value=\"\" /><table id=\"langdata\"><tr><th>Language</th>");
            foreach (string col in cols)
            {
                form.Append("<th>" + HttpUtility.HtmlEncode(col) + "</th>");
            }
            form.Append("</tr>");
            foreach (var language in TranslationController.GetCachedLanguages().Values.OrderBy(l => l.Id))
            {
                string[] texts;
                // A language with no stored texts, or with fewer texts than columns, gets empty
                // textareas for the missing ones.
                if (langdata == null || !langdata.TryGetValue(language.Id, out texts))
                {
                    texts = new string[0];
                }
                form.Append("<tr><td>" + HttpUtility.HtmlEncode(language.Name) + "</td>");
                for (int i = 0; i < cols.Count; i++)
                {
                    // Field names add one x per column index: language 3 gives lang3, lang3x and
                    // lang3xx for three columns.
                    form.Append("<td><textarea name=\"lang" + language.Id + new string('x', i) + "\">" + HttpUtility.HtmlEncode(i < texts.Length ? texts[i] : "") + "</textarea></td>");
                }
                form.Append("</tr>");
            }
            Form = form.Append("</table><button>Save</button></form>").ToString();
        }
    }
}
