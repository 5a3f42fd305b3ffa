using System;
using System.Web.UI;

namespace GARTATRO.WS.Configuration
{
    /// <summary>
    /// A configuration page whose handler answers its actions itself: a postback, or a request with
    /// an action, gets only the handler's answer, except the actions named as forms, which show the
    /// page when first asked for; otherwise the page shows its lists and forms.
    /// </summary>
    public abstract class ActionsPage : Page
    {
        private bool _answered;

        protected void Answer(EventHandler handler, object sender, EventArgs e, params string[] formActions)
        {
            handler(sender, e);
            string action = Request["action"];
            _answered = IsPostBack || (!string.IsNullOrEmpty(action) && Array.IndexOf(formActions, action) < 0);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!_answered)
            {
                base.Render(writer);
            }
        }
    }
}
