<%@ Page Language="C#" AutoEventWireup="false" EnableViewState="false" EnableSessionState="ReadOnly" ResponseEncoding="utf-8" %>
<%GARTATRO.User.Current().CheckRoleRedirect(GARTATRO.Enums.Permission.System_configuration);%>
    <h1>
        Configure Custom actions
    </h1>
    <a href="<%=GARTATRO.General.PathPrefix()%>ExportFile.aspx?type=trustedSite"><img src="<%=GARTATRO.General.PathPrefix()%>img/help.png" width="16" height="16" align="top" /></a>
    <span style="color: red">Add this site as a trusted site in your browser's security settings to enable this feature: <%: System.Web.HttpContext.Current.Request.Url.Host %></span>
    <img src="<%=GARTATRO.General.PathPrefix()%>img/configureCustomActions/IEtrustedsites.jpg" />
    <br />
    <img src="<%=GARTATRO.General.PathPrefix()%>img/configureCustomActions/IEcustomactions.jpg" />
