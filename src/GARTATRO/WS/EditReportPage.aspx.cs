using System;
using System.Web.UI;
using ActiveQueryBuilder.Web.Server;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/Report/EditReport.aspx: the report editor (EditReport.Load): the report's title and
    /// query, the database's tables and views from the user's query builder, and saving through
    /// EditReportActions.aspx.
    /// </summary>
    public class EditReportPage : Page
    {
        protected string ReportTitle = "";
        protected string LastSaved = "";
        protected string LastSavedBy = "";
        protected string PrevLink = "";
        protected bool ShowTitle = true;
        protected QueryBuilder Builder;
        protected string DefaultSql = "";
        protected string QbId = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            EditReport.Load(sender, e, ref ReportTitle, ref LastSaved, ref LastSavedBy, out PrevLink, ref ShowTitle, ref Builder, ref DefaultSql, ref QbId);
        }
    }

    /// <summary>configuration/Report/EditReportActions.aspx: the editor's requests (EditReportActions.Load).</summary>
    public class EditReportActionsPage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            EditReportActions.Load(sender, e);
        }
    }
}
