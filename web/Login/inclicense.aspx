<%@ Page Language="C#" EnableViewState="False" AutoEventWireup="false" %>
<%@ Import Namespace="GARTATRO" %>
<%@ Import Namespace="GARTATRO.Extensions" %>
<%
        License license = (License)GARTATRO.Controllers.CacheController.GetFromCache(GARTATRO.Enums.CacheItem.License);
        if ((int)license.Edition != Int32.Parse(Request["req"]))
        {%>
                       <table border="0" cellspacing="0" cellpadding="20" width="100%" style="height: 350px;">
                        <tr>
		                    <td align="center" style="background-repeat: no-repeat; background-position: center bottom;" valign="middle">
			                    <table border="0" cellspacing="0" cellpadding="0">
                                    <tr>
                                        <td style="padding-right: 15px;"><img alt="This feature is NOT available in the Community version of Ralvorix." src="<%=General.PathPrefix() %>images/premiumbig_noshadow.png" width="32" height="32" style="margin-right: 15px;"/></td>
                                        <td valign="middle">
                                            <strong>
                                                This feature is NOT available in the <%: license.Edition.GetDescription() %> version of Ralvorix.
                                                <br/>
                                                <img src="<%=General.PathPrefix() %>images/ckeditor/smiley_sad.png" width="16" height="16" align="middle" style="margin-top: -4px;"/>&nbsp;Upgrade to the Premium edition now!
                                            </strong>
                                        </td>
                                    </tr>
			                    </table>
		                    </td>
	                    </tr>
                    </table>
        <%} %>
