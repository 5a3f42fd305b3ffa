<%@ Page Language="C#" AutoEventWireup="false" EnableViewState="false" EnableSessionState="ReadOnly" ResponseEncoding="utf-8" %>
<%LS.User.Current().CheckRoleRedirect(LS.Enums.Permission.System_configuration);%>
    <h1>
        Configure Custom actions
    </h1>
    <a href="<%=LS.General.PathPrefix()%>ExportFile.aspx?type=trustedSite"><img src="<%=LS.General.PathPrefix()%>img/help.png" width="16" height="16" align="top" /></a>
    <span style="color: red">Add this site as a trusted site in your browser's security settings to enable this feature: <%: System.Web.HttpContext.Current.Request.Url.Host %></span>
    <img src="<%=LS.General.PathPrefix()%>img/configureCustomActions/IEtrustedsites.jpg" />
    <br />
    <img src="<%=LS.General.PathPrefix()%>img/configureCustomActions/IEcustomactions.jpg" />
