<%@ Page Language="C#" AutoEventWireup="true" Inherits="Wizard" EnableViewState="false" ValidateRequest="false" ResponseEncoding="utf-8" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="GARTATRO" %>
<%@ Import Namespace="GARTATRO.Models" %>
<%@ Import Namespace="GARTATRO.Extensions" %>
    <%
            Response.CacheControl = "no-cache";
            Response.AddHeader("Pragma", "no-cache");
            Response.Expires = -1;
            General.CheckWebsiteAccess();
        %>

<script src="<%=General.PathPrefix() %>js/jquery.js"></script>
<script src="<%=General.PathPrefix() %>js/jquery-ui.js"></script>
<script type="text/javascript">
    // The wizard's steps, one at a time: the scanning settings (all before the first credential), each
    // credential, the regional settings, the finish; Next shows the following step.
    $(function () {
        var pages = $("#frmwizard .shuvdiv[data-divid]").slice(1), steps = [pages.first().prevAll()], step = 0;
        pages.each(function () { steps.push($(this)); });
        pages.first().prev().add(pages).not(":has(.previousnextbutton)").append('<a href="#" class="previousnextbutton">Next</a>');
        pages.hide();
        $("#frmwizard .previousnextbutton").not(".modal").click(function () {
            steps[step].hide();
            steps[++step].show();
            return false;
        });
        // Review & Finish: WarningLicense.aspx in a dialog, whose confirmation posts this form.
        $("#frmwizard a.modal").click(function () {
            $("<div/>").load(this.href).dialog({ modal: true, title: $(this).text(), width: 500 });
            return false;
        });
    });
</script>
<link href="<%=General.PathPrefix() %>css/bootstrap-select.css?<%: General.GetWebversion(false) %>" rel="stylesheet" type="text/css"/> 
<script src="<%=General.PathPrefix() %>js/bootstrap-select.js.aspx?<%: General.GetWebversion(false) %>"></script>
<script src="<%=General.PathPrefix() %>js/jquery.jeditable.js?<%: General.GetWebversion(false) %>"></script>

<div>
<p style="font-size:16px; margin:0 0 30px 0; width: 680px;">Here you can quickly set up additional credentials for scanning. When you're finished, we recommend the scanning of one of the auto-detected ranges to check if you can see results, then to proceed to the full range-scanning page to scan all relevant network ranges. When you're finished scanning you'll have a complete overview of all assets in your network.</p>

        <form id="frmwizard" runat="server" style="height: 350px; font-family:'Segoe UI', Tahoma, Geneva, Verdana, sans-serif;">
            <%var license = (License)GARTATRO.Controllers.CacheController.GetFromCache(GARTATRO.Enums.CacheItem.License);%>
            <h2 class="blue">1. Scanning settings</h2>
            <div class="shuvdiv" data-divid="1">
                <table style="border-spacing: 0;">
                    <tr>
                        <td style="padding: 5px 10px 5px 0; border-bottom: 1px solid #e5e5e5;"><img src="<%=General.PathPrefix() %>images/iprange16.png" width="16" height="16" hspace="4" /></td>
                        <td style="padding: 5px 10px 5px 0; border-bottom: 1px solid #e5e5e5;">
							    <input type="checkbox" name="cbScanIP" id="cbScanIP" style="-webkit-appearance: none; -moz-appearance: none; -ms-appearance: none; -o-appearance: none; appearance: none;" <%if (TsysInitialNetworkInterfaces.Rows.Count > 0) {%>
									checked="checked"
								<%} else {%>
									disabled
                                  <%} %> />
                    </td>
                    <td>
                        <label for="cbScanIP">Enable IP range scanning (recommended)</label>
                    </td>
                </tr>
            </table>
        </div>      
	    <%if (TsysInitialNetworkInterfaces.Rows.Count > 0) {%>
				<div class="shuvdiv">
                    <table class="iprangetable" style="border-spacing: 0;">
						<thead>
							<tr>
								<th style="padding: 0 0 5px 0;">&nbsp;</th>
								<th style="padding: 0 0 5px 10px;">Start IP address</th>
								<th style="padding: 0 0 5px 10px;">End IP address</th>
							</tr>
						</thead>
						<tbody>
					<%var ipList = new List<Tuple<string, string>>();
                    foreach (DataRow row in TsysInitialNetworkInterfaces.Rows) {
                        if (!ipList.Any(x => x.Item1 == row["Ipstart"].ToString() && x.Item2 == row["Ipend"].ToString())) {%>
			    		<tr>
				    		<td style="width: 50px;" class="locked checkboxTd"><input name="cbIPRange<%=row["InterfaceID"].ToString() %>" class="cbIPRangeChecked" title="enabled" type="checkbox" checked="checked" /></td>
				    		<td class="required inputTd" style="text-align: center; width: 182px;"><input name="txtIPStart<%=row["InterfaceID"].ToString() %>" style="margin: 0 10px;width:115px" class="startipwizard stylish"  value="<%: row["Ipstart"].ToString() %>" /></td>
				    		<td class="required inputTd" style="text-align: center; width: 190px;"><input name="txtIPEnd<%=row["InterfaceID"].ToString() %>" style="margin: 0 10px;width:115px" class="endipwizard stylish" value="<%: row["Ipend"].ToString() %>" /></td>
			    		</tr>
					<%ipList.Add(new Tuple<string, string>(row["Ipstart"].ToString(), row["Ipend"].ToString()));
                        }
                    }%>
					</tbody>
				</table>
			</div>
	    <%} else {%>
                <div class="shuvdiv">
                    <table class="iprangetable" style="border-spacing: 0;">
						<thead>
							<tr>
								<th style="padding: 0 0 5px 0;">&nbsp;</th>
								<th style="padding: 0 0 5px 10px;">Start IP address</th>
								<th style="padding: 0 0 5px 10px;">End IP address</th>
							</tr>
						</thead>
			    		<tr>
				    		<td style="width: 50px;"><input name="cbIPRange1" class="cbIPRangeChecked" title="enabled" type="checkbox" checked="checked" /></td>
				    		<td class="required inputTd" style="width: 200px;"><input name="txtIPStart1" style="margin: 0 10px;width:115px" class="startipwizard stylish"  value="" /></td>
				    		<td class="required inputTd" style="width: 190px;"><input name="txtIPEnd1" style="margin: 0 10px;width:115px" class="endipwizard stylish" value="" /></td>
			    		</tr>
			    		</table>
			            <p>No network interface found yet, please add your network settings manually now under <b>Configuration</b> > <b>General</b> > <b>Scanning</b> > <b>IP ranges</b>.</p>
			    	</div>
			    <%} %>
	    <div style="margin-top: 4px;padding: 4px;" class="ui-state-highlight ui-corner-all bottominfo">
            <table border="0" cellspacing="0" cellpadding="0">
                <tr>
                    <td valign="middle"><img src="<%=General.PathPrefix() %>images/info16.png" width="16" height="16" hspace="4" /></td>
                    <td>You can add other network IP ranges to be scanned under <b>Configuration</b> > <b>General</b> > <b>Scanning</b> > <b>IP ranges</b>.</td>
                </tr>
            </table>
        </div>
        <div>
            <table border="0" cellspacing="0" cellpadding="0">
                <tr>
                    <td valign="middle"><img src="<%=General.PathPrefix() %>images/domain16.png" width="16" height="16" hspace="4" /></td>
                    <td>
                        <asp:CheckBox ID="ScanDom" Checked="true" runat="server"></asp:CheckBox>
                    </td>
                    <td>
                        &nbsp;<asp:Label ID="lblDomain" runat="server" AssociatedControlID="ScanDom" Text="Enable active scanning for domain #DOMAINNAME#"></asp:Label>
                        (7 credintials)
                    </td>
                </tr>
            </table>
        </div>
        <div style="margin-top: 4px;padding: 4px;" class="ui-state-highlight ui-corner-all bottominfo">
            <table border="0" cellspacing="0" cellpadding="0">
                <tr>
                    <td valign="middle"><img src="<%=General.PathPrefix() %>images/info16.png" width="16" height="16" hspace="4" /></td>
                    <td>You can add and change <strong>Active Directory credentials</strong> after completing this wizard!</td>
                </tr>
            </table>
        </div>
        
        <%foreach (FirstrunCredential credential in Credentials)
        {%>
        <div class="shuvdiv" data-divid="<%: credential.Page %>">
            <table style="border-spacing: 0;">
                <tr>
                    <td valign="top">
                        <table style="border-spacing: 0;">
                            <tr>
                                <td valign="top" style="width: 32px;"><img src="<%=General.PathPrefix() %>images/key.png" width="16" height="16" hspace="2" align="absbottom" /></td>
                                <td valign="top"><%=credential.Header%>
                                    <table border="0" cellspacing="0" cellpadding="0">
                                        <tr>
                                            <td><img src="<%=General.PathPrefix() %>images/<%=credential.Titles[0].Icon %>" width="16" height="16" hspace="2" align="absbottom" style="margin-top: -3px;"/></td>
                                            <td><strong><%=credential.Titles[0].Name %></strong></td>
                                            <%for (var c = 1; c < credential.Titles.Count; c++)
                                            {%>
                                                <td><strong>&amp;</strong></td>
                                                <td><img src="<%=General.PathPrefix() %>images/<%=credential.Titles[c].Icon %>" width="16" height="16" align="absbottom" style="margin-top: -3px;"/></td>
                                                <td><strong><%=credential.Titles[c].Name %></strong></td>
                                            <%} %>
                                        </tr>
                                    </table>
                                </td>
                                <%if (!is64bit && credential.Type == GARTATRO.Enums.CredentialType.Office365)
                                { %>
                                    <td style="border-bottom: solid 1px #ccc; width: 416px;">&nbsp;</td>
                                <%} %>
                            </tr>
                            <tr><td></td><td></td></tr>
                            <%if (is64bit || credential.Type != GARTATRO.Enums.CredentialType.Office365)
                            { %>
                                <%foreach (var field in credential.Fields)
                                  { %>
                                    <tr>
                                        <td></td>
                                        <td>
                                            <label for="<%: field.Name %>"><strong><%: field.Label %></strong></label>
                                            <br />
                                            <%if (field.IsPassword)
                                            { %><%=field.PasswordControl %>
                                            <%}
                                            else
                                            { %>
                                                <input id="<%: field.Name %>" name="<%: field.Name %>" class="stylish<%: field.Classname %>"  type="text" value="<%: field.Value %>" placeholder="<%: field.Placeholder %>"/>
                                            <%} %>
                                        </td>
                                    </tr>
                                <%} %>
                            <%} %>
                            <%if (credential.Type == GARTATRO.Enums.CredentialType.SNMP)
                            { %>
                                <tr>
                                    <td></td>
                                    <td><input type="checkbox" name="snmpExtended" class="stylish1" id="snmpExtended" style="margin-top: 5px;" />
                                        <label for="snmpExtended">Extended OID scanning</label>
                                    </td>
                                </tr>
                            <%} %>
                            <%if (credential.Type == GARTATRO.Enums.CredentialType.AWS)
                            { %>
                                <%var regions = GARTATRO.Controllers.Aws.AwsConfigController.GetAllRegions(ServerName);
                                if (regions.Count > 0)
                                { %>
                                    <tr>
                                        <td></td>
                                        <td>
                                            <label for="awsRegionId"><strong>Default region:</strong></label>
                                            <br />
                                            <select id="awsRegionId" name="firstrunAwsRegion" class="stylish" style="border-top-width: 1px; width: 350px;">
                                                <%foreach (var region in regions)
                                                  { %>
                                                    <option value="<%: region.RegionId %>" data-content="<img width='16' height='16' align='absbottom' src='<%=General.PathPrefix() %>images/<%: region.Icon %>'>&nbsp;<span><%: region.Name %></span>"><%: region.Name %></option>
                                                <%} %>
                                            </select>
                                        </td>
                                    </tr>
                                <%} %>
                            <%} %>
                        </table>
                    </td>
                    <%if (is64bit || credential.Type != GARTATRO.Enums.CredentialType.Office365)
                    { %>
                    <td valign="bottom">
                        <span class="buttons padding7">
                            <a href="#" class="fg-button ui-state-default ui-corner-all" param="<%: credential.Page %>">
                                <span class="left"><img src="images/connectivity16.png" width="16" height="16" /></span>
                                <span  class="right">Test Connection</span>
                            </a>
                        </span>
                        <br />
                        <br />
                    </td>
                    <%} %>
                </tr>
            </table>

            <%if (!license.HasAccessToFeatures())  
              { %>
                        <%if (credential.Type == GARTATRO.Enums.CredentialType.VMware || credential.Type == GARTATRO.Enums.CredentialType.VCenter) { %>
                        <%Server.Execute(General.PathPrefix() + "FeatureError.aspx?feature=" + ((int)GARTATRO.Enums.LicenseFeature.VMwareVirtualization).ToString());%>
                        <%} %>
               <%} %>
            <%if (!license.HasAccessToFeatures())  
              { %>
                        <%if (credential.Type == GARTATRO.Enums.CredentialType.AWS || credential.Type == GARTATRO.Enums.CredentialType.Citrix) { %>
                        <%Server.Execute(General.PathPrefix() + "FeatureError.aspx?feature=" + ((int)GARTATRO.Enums.LicenseFeature.VirtualPlatforms).ToString());%>
                        <%} %>
               <%} %>
                <%if (!license.HasAccessToFeatures() && credential.Type == GARTATRO.Enums.CredentialType.Office365) { %>
                        <%Server.Execute(General.PathPrefix() + "FeatureError.aspx?feature=" + ((int)GARTATRO.Enums.LicenseFeature.Office365).ToString());%>
                <%} %>
                <%if (!license.HasAccessToFeatures() && credential.Type == GARTATRO.Enums.CredentialType.Shodan) { %>
                        <%Server.Execute(General.PathPrefix() + "FeatureError.aspx?feature=" + ((int)GARTATRO.Enums.LicenseFeature.Shodan).ToString());%>
                <%} %>
            <%if (credential.Type == GARTATRO.Enums.CredentialType.Office365 && !is64bit)
                                                { %>
                <table>
                    <tr class="office365error">
                        <td>
                            <img src="<%=General.PathPrefix() %>images/warning16.png" width="16" height="16" align="bottom" hspace="10"/><span style="color: red;">Office 365 can only be scanned on the <a href="firstrun.aspx">64 bit operator interface</a></span>
                        </td>
                    </tr>
                </table>
            <%} %>

            <div style="padding: 4px;" class="ui-state-highlight ui-corner-all bottominfo">
                <table border="0" cellspacing="0" cellpadding="0">
                    <tr>
                        <td><img src="<%=General.PathPrefix() %>images/unknown16.png" width="16" height="16" hspace="4" align="absbottom" /></td>
                        <td>You can add and change <strong><%: credential.Type == GARTATRO.Enums.CredentialType.SNMPv3 ? "SNMP (v1/v2/v3)" : credential.Type.GetDescription().Replace("VMware", "VMware ESXi").Replace("VCenter", "VMware vCenter").Replace("Citrix", "Citrix XenServer") %> credentials</strong> after completing this wizard!</td>
                    </tr>
                </table>
            </div>
        </div>
    <%} %>

    <div class="shuvdiv" data-divid="<%: 3 + Credentials.Count %>">
                            <h2 class="blue"><img src="<%=General.PathPrefix() %>images/regional16.png" width="16" height="16" align="absbottom" /> 5. Regional settings</h2>
                            <br />
                            <div style="padding: 4px;" class="ui-state-highlight ui-corner-all bottominfo">
                                <table border="0" cellspacing="0" cellpadding="0">
                                    <tr>
                                        <td><img src="<%=General.PathPrefix() %>images/info16.png" width="16" height="16" hspace="4" align="absbottom" /></td>
                                        <td>Select the date format used in the web console.</td>
                                    </tr>
                                </table>
                            </div>
                            <input type="hidden" id="CurrentTime" name="CurrentTime" value="" />
                            <input type="hidden" id="TimeZoneOffset" name="TimeZoneOffset" value="" />
                            <input type="hidden" id="DomainMember" value="<%: IsDomain ? "1" : "0" %>"/>
                                            <input type="hidden" id="netbiosname" value="<%: NetbiosName %>"/>
                            <div style="background: #D7E6FF; padding: 10px; border-radius: 5px; position: relative;">
                                <strong>
                                    Date format:</strong>
                                <example>*e.g. 21/01/2014 &amp; 02/30/2014</example>
                                <%var nativeDateFormat = System.Web.HttpContext.Current.Application["nativeDateFormat"].ToString().ToLower()[0];%>
                                <table>
                                    <tr>
                                        <td><input type="radio" name="dateformat" value="1" id="dateformat1" <%if(nativeDateFormat != 'm' && nativeDateFormat != 'y'){ %>checked="checked"<%} %>/>
                                            <label for="dateformat1">
                                                dd/mm/yyyy</label></td> 
                                        <td width="10">&nbsp;</td>
                                        <td><input type="radio" name="dateformat" value="2" id="dateformat2" <%if(nativeDateFormat == 'm'){ %>checked="checked"<%} %>/>
                                            <label for="dateformat2">
                                                mm/dd/yyyy</label></td>
                                        <td width="10">&nbsp;</td>
                                        <td><input type="radio" name="dateformat" value="3" id="dateformat3" <%if(nativeDateFormat == 'y'){ %>checked="checked"<%} %>/>
                                            <label for="dateformat3">
                                                yyyy-mm-dd</label></td>
                                         <td align="right" width="85%"><a href="#" title="Next" class="floatright fg-button ui-state-default ui-corner-all previousnextbutton">
                            <span class="left"><img src="<%=General.PathPrefix() %>images/next16.png" width="16" height="16" /></span>
                            <span class="right"><strong>Next</strong></span>
                        </a>
                        <br /><br /></td>
                                    </tr>
                                </table>
                                </div>
        </div>

    <div class="shuvdiv" data-divid="<%: 4 + Credentials.Count %>">
                        <a href="<%=General.PathPrefix() %>WarningLicense.aspx" title="Next" class="floatright modal fg-button ui-state-default ui-corner-all previousnextbutton">
                            <span class="right"><strong>Review &amp; Finish</strong></span>
                        </a>
                        <br /><br />
    </div>
        </form>
 </div>
