using System.Web.UI.HtmlControls;

/// <summary>The controls of EditTab.aspx (web/EditTab.aspx) that the page's code sets and reads.</summary>
public partial class EditTab
{
    protected HtmlGenericControl globalConfig;
    protected HtmlInputCheckBox isGlobal;
    protected HtmlInputHidden txtTabID;
    protected HtmlInputText txtTabs;
}
