<%@ Page Language="C#" AutoEventWireup="true" Inherits="Configuration_Credentials_SelectCredential" EnableViewState="false" EnableEventValidation="false" ResponseEncoding="utf-8" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="GARTATRO" %>
<%@ Import Namespace="GARTATRO.Enums" %>
<%@ Import Namespace="GARTATRO.Controllers" %>
<%@ Import Namespace="GARTATRO.Models.AWS" %>
<%@ Import Namespace="GARTATRO.Models.Azure" %>
<%@ Import Namespace="GARTATRO.Models.Intune" %>
<%@ Import Namespace="GARTATRO.Models.Office365" %>
<% if (Request.Headers["X-Requested-With"] == null) { %>
<script src="<%=GARTATRO.General.PathPrefix()%>js/jquery.js"></script>
<script src="<%=GARTATRO.General.PathPrefix()%>js/bootstrap.js"></script>
<script src="<%=GARTATRO.General.PathPrefix()%>js/jquery-ui.js"></script>
<script src="<%=GARTATRO.General.PathPrefix()%>js/site.js"></script>
<script type="text/javascript">
    // Opened on its own, the page shows itself in the site's dialog (#DialogLoader), where its scripts run.
    $(window).load(function () { $("body").empty(); LoadPopup(location.href); });
</script>
<% } %>
<%
    Response.CacheControl = "no-cache";
    Response.AddHeader("Pragma", "no-cache");
    Response.Expires = -1;
    if (!IsPostBack)
    {
%>
  <script type="text/javascript">
      $(".ui-dialog-buttonset").children().first().addClass("ui-state-disabled");
      $(".ui-dialog-buttonset").children().first("button").prop("disabled", true);

    <% if(Request["mtype"] == "windows") {%> 
        $('#DialogLoader').parent().find(".ui-dialog-buttonset").children().first().find(".ui-button-text").html("Change");
    <%} else { %>
        $('#DialogLoader').parent().find(".ui-dialog-buttonset").children().first().find(".ui-button-text").html("Add");
    <%}%>

      <% if(Request["mtype"] != "windows") {%> $('#DialogLoader').parent().find(".ui-dialog-buttonset").children().first().find(".ui-button-text").html("Add (" + selectedrows.length + ")"); <%}%>

 
        
    $(document).ready(function(e) {
        var pathPrefix = '<%=GARTATRO.General.PathPrefix()%>';
        $(".clickable").popover({html:true, trigger:"hover", delay: { show: 100, hide: 500 }});
        $('.ui-dialog-buttonset').children().first().click(function () {
           
            if(document.getElementById('newID')) document.getElementById('newID').value = $.trim(document.getElementById('newID').value);
    
            if($(this).find(".ui-button-text").text() == "Change")
            {
                if($(".selected").length > 0){
                    $.post("<%=GARTATRO.General.PathPrefix()%>Scanning/Credentials/credentialsactions.aspx?action=addcred&to=<%=Server.HtmlEncode(Request["type"])%>&toid=<%=Server.HtmlEncode(Request["id"])%>", { selected: selectedrows }, function(data) {
                       $("#DialogLoader").empty().append(data).dialog("close");
                   });
                }  
                else {
                    ShowError('Please select first a credential.');
                }
            }else{
                LoadPopup(pathPrefix + 'dialogs/activesyncdialogs/adddomdialog.aspx?new=1&type=dom', pathPrefix + 'Scanning/Credentials/credentialsactions.aspx?action=check');
            }
      });
    });

    <%
      if(Request["new"] == "1")
        {
    %>
        $(document).ready(function(e) {
            $('.popupselect li').not('.windowscredential').hide();
        });
    <% }
      if(Request["mtype"] == "windows" || Request["mtype"] == "dom")
        {
    %>
         $(document).ready(function(e) {
             $('.popupselect li').not('.windowscredential').hide();
         });
     <% } else if(Request["mtype"] == "azure"){ %>
         $(document).ready(function(e) {
             $('.popupselect li').not('.azurecredential').hide();
         });
     <% } else if(Request["mtype"] == "aws"){ %>
         $(document).ready(function(e) {
             $('.popupselect li').not('.awscredential').hide();
         });
     <% } %>

    $(document).ready(function() {
          <% 
                if(Request["mtype"] == "windows" || Request["mtype"] == "azure" || Request["mtype"] == "aws")
                {
                    if(!String.IsNullOrEmpty(Request["currentCred"])){ 
          %>
                    $(".popupselect li[id='<%=HttpUtility.JavaScriptStringEncode(Request["currentCred"])%>']").trigger('click');
                  <% } 
                } %>
      });
      
      $('.popupselect li').on("click", function () {

        if ($(this).hasClass("notclickable")) return;

        $('.popupselect li').css("background-color", "#FFFFFF");
        $(this).css("background-color", "#FFF5A9");
        $(this).addClass("selected");
        if (selectedrows.indexOf($(this).attr("id")) == -1) {
            selectedrows.push($(this).attr("id"));
        } else {
            return;
        }

        <% if(Request["mtype"] != "windows") {%> $('#DialogLoader').parent().find(".ui-dialog-buttonset").children().first().find(".ui-button-text").html("Add (" + selectedrows.length + ")"); <%}%>

        var type;
        if($(this).find(".img-drivewindows").length > 0) type = "windows";
        else type = $(this).attr("data-credtype");

        var haserror = $(this).find(".btn-error").length > 0;

        <% if(Request["new"] == "1"){%>
        if(type == "azure" || (!haserror && type != "windows" && type != "iis" && type != "linux" && type != "mac")){
            $('#DialogLoader').parent().find(".ui-dialog-buttonset").children().first().removeClass("ui-state-disabled");
            $('#DialogLoader').parent().find(".ui-dialog-buttonset").children().first("button").prop("disabled", false);
        }
        else
        {
        <% }else if(Request["mtype"] == "windows"){ %>
            if(!haserror && type != "windows" && type != "iis" && type != "linux" && type != "mac"){
                $('#DialogLoader').parent().find(".ui-dialog-buttonset").children().first().removeClass("ui-state-disabled");
                $('#DialogLoader').parent().find(".ui-dialog-buttonset").children().first("button").prop("disabled", false);
            }
            else
            {
        <% } else { %> { <% } %>
            $('#DialogLoader').parent().find(".ui-dialog-buttonset").children().first().addClass("ui-state-disabled");
            $('#DialogLoader').parent().find(".ui-dialog-buttonset").children().first("button").prop("disabled", true);
        }
    });
  </script> 
   <form id="Form1" runat="server">
        <input type="hidden" name="selected" id="selected"/>
        <table>
        <%
            
            if(Request["new"] == "1")
            {
            
        %>
                <% 
                if(Request["type"] == "mapping")
                {
                %>
                <tr>
                    <td colspan="2">
                        <span>Select type *: </span><br/>
                        <select id="type" name="type" class="selectp">
                            <option value="aws" data-content="<img width='16' height='16' align='absbottom' src='<%=GARTATRO.General.PathPrefix()%>images/cloud_aws16.png'>&nbsp;<span>AWS Region</span>">AWS Region</option>
                            <option value="azure" data-content="<img width='16' height='16' align='absbottom' src='<%=GARTATRO.General.PathPrefix()%>images/azure16.png'>&nbsp;<span>Azure</span>">Azure</option>
                            <option value="ip" data-content="<img width='16' height='16' align='absbottom' src='<%=GARTATRO.General.PathPrefix()%>images/network.png'>&nbsp;<span>IP Address</span>">IP Address</option>
                            <option value="ipr" data-content="<img width='16' height='16' align='absbottom' src='<%=GARTATRO.General.PathPrefix()%>images/network.gif'>&nbsp;<span>IP Range</span>">IP Range</option>
                            <option value="windows" data-content="<img width='16' height='16' align='absbottom' src='<%=GARTATRO.General.PathPrefix()%>images/evsuccess.png'>&nbsp;<span>Windows Computer</span>">Windows Computer</option>
                            <option value="dom" data-content="<img width='16' height='16' align='absbottom' src='<%=GARTATRO.General.PathPrefix()%>images/domain.gif'>&nbsp;<span>Workgroup or Domain</span>">Workgroup or Domain</option>
                        </select> 
                    </td>
                </tr>
            <%
                }
            %>
          
          <tr>
              <td>
                  <% if(Request["type"] == "Windows" || Request["type"] == "mapping")
                    { %>
                        <label class="lbln" style="width: 140px;">Domain or Workgroup:</label>
                  <% } else if (Request.QueryString["type"] == "uniquewin") { %>

 
                        <label class="lbln" style="width: 140px;">"Domain\Computername":</label>
                  <% } else { %>
                        <label class="lbln" style="width: 140px;">IP Address:</label>
                  <% } %>
              </td>
              <td>
                <input type="text" id="newID" class="required <% if(Request["type"] == "Windows" || Request["type"] == "mapping")
                    { %>netbios<% } else if (Request.QueryString["type"] == "uniquewin")
                        { %> uniquewindows netbios <% }else{ %>ipv4<% } %>" name="newID"/>
              </td>
              <td class="hide" id="iprangetd">
                <% if(IPranges.Rows.Count > 0){ %>
                      <select id="iprangeselect" name="iprangeselect" class="selectp">
                          <%foreach(DataRow row in IPranges.Rows){ %>
                              <option value="<%:row["IprangeID"]%>"><%:row["Ipstart"] %> - <%:row["Ipend"] %>&nbsp;<%:ScanServers.Rows.Count > 1 ? "(" + row["Servername"]  + ")" : "" %></option>
                          <%}%>
                      </select>
                    <%} else { %>
                        No IP Ranges have been submitted for scanning. <br/>Click <a href='\Scanning/ScanningMethods'>here</a>  to add some to your scanning targets.                    
                    <%} %>    
              </td>
              <td class="hide" id="awsregiontd">
                  <% if(this.AwsScanningRegions.Count > 0){ %>
                      <select id="awsregionselect" name="awsregionselect" class="selectp">
                          <%foreach(AwsScanningRegion scanningRegion in this.AwsScanningRegions){
                              AwsRegion region = this.AwsRegions.Find(x => x.RegionId == scanningRegion.RegionId);
                              string text = region.Name + (ScanServers.Rows.Count > 1 ? " (" + scanningRegion.Servername + ")" : "");
                              %>
                              <option value="<%:scanningRegion.ScanningRegionId%>" data-content="<img width='16' height='16' align='absbottom' src='<%=GARTATRO.General.PathPrefix()%>images/<%:region.Icon%>'>&nbsp;<span><%:text%></span>"><%:text%></option>    
                          <%}%>
                      </select>
                  <%} else { %>
                      No AWS Regions have been submitted for scanning. <br/>Click <a href='\Scanning/ScanningMethods'>here</a>  to add some to your scanning targets.                    
                  <%} %>                                       
              </td>
              <td class="hide" id="office365td">
                  <% if(this.Office365ScanningTargets.Count > 0){ %>
                      <select id="office365select" name="office365select" class="selectp">
                          <%foreach(Office365ScanningTarget target in Office365ScanningTargets){ %>
                              <option value="<%:target.ScanningTargetId%>"><%:target.Servername%></option>    
                          <%}%>
                      </select>
                  <%} else { %>
                      No Office 365's have been submitted for scanning. <br/>Click <a href='\Scanning/ScanningMethods'>here</a>  to add some to your scanning targets.                    
                  <%} %>                  
              <td class="hide" id="azuretd">
                  <% if(this.AzureScanningTargets.Count > 0){ %>
                        <select id="azureselect" name="azureselect" class="selectp">
                          <%foreach(AzureScanningTarget target in AzureScanningTargets){ %>
                              <option value="<%:target.ScanningTargetId%>"><%:target.Name%></option>    
                          <%}%>
                        </select>
                      <%} else { %>
                        No Azure's have been submitted for scanning. <br/>Click <a href='\Scanning/ScanningMethods'>here</a>  to add some to your scanning targets.                    
                      <%} %>
              </td>
              <td class="hide" id="intunetd">
                  <% if(this.IntuneScanningTargets.Count > 0){ %>
                      <select id="intuneselect" name="intuneselect" class="selectp">
                          <%foreach(IntuneScanningTarget target in IntuneScanningTargets){ %>
                              <option value="<%:target.Id%>"><%:target.Servername%></option>    
                          <%}%>
                      </select>
                  <%} else { %>
                      No Intune's have been submitted for scanning. <br/>Click <a href='\Scanning/ScanningMethods'>here</a>  to add some to your scanning targets.                    
                  <%} %>                                  
              </td>
          </tr>
      </table>
      <input type="hidden" id="iprangetext" name="iprangetext"/>
        <br />
      <%
        }
      %>
   </form>

<div style="margin-top:4px;margin-bottom:4px;border-top:1px solid #999;width:100%;"></div>
      <div id="popupcont" >
        <ul class="popupselect">    
          <%
          foreach (DataRow row in Result.Rows)
          {
              License licenseCache = (License)CacheController.GetFromCache(CacheItem.License);
              var credtype = (CredentialType)row["Credtype"];
          %>
                   <li id="<%=row["CredID"]%>" style="padding-bottom:2px;padding-top:2px; height: 100%;" class="
                           <%if (credtype.Equals(CredentialType.Windows))
                           {%> windowscredential <%} else if (!licenseCache.HasAccessToFeatures())
                           {
                               if (credtype.Equals(CredentialType.SNMPv1) ||
                                   credtype.Equals(CredentialType.SNMPv23) ||
                                   credtype.Equals(CredentialType.AWS) ||
                                   credtype.Equals(CredentialType.Office365) ||
                                   credtype.Equals(CredentialType.Azure))
                               { %> notclickable <% } } %><%if (credtype.Equals(CredentialType.AWS)) { %> awscredential <%  if (AwsScanningRegions.Count == 0) { %> notclickable <%}} %><%if (credtype.Equals(CredentialType.Office365)) { %> office365credential <%  if (Office365ScanningTargets.Count == 0) { %> notclickable <%}} %><%if (credtype.Equals(CredentialType.Azure)) { %> azurecredential <%  if (AzureScanningTargets.Count == 0) { %> notclickable <%}} %><%if (credtype.Equals(CredentialType.Intune)) { %> intunecredential <%  if (IntuneScanningTargets.Count == 0) { %> notclickable <%}} %> 
                    ">
                       <img alt="" src="<%= GARTATRO.General.PathPrefix()%>images/<%= CredentialTypeMethods.GetIcon((CredentialType)row["Credtype"]) %>" align="absbottom"/>&nbsp;
                       <span><%:row["Credname"]%></span>
                   
                       <%if(!licenseCache.HasAccessToFeatures()) {if (credtype.Equals(CredentialType.SNMPv1) ||
                                                                      credtype.Equals(CredentialType.SNMPv23) ||
                                                                      credtype.Equals(CredentialType.AWS) ||
                                                                      credtype.Equals(CredentialType.Office365) ||
                                                                      credtype.Equals(CredentialType.Azure))
                       {
                           int feature = 14;
                           if(credtype.Equals(CredentialType.AWS) || 
                              credtype.Equals(CredentialType.Azure))
                           {
                               feature = 21;
                           }
                           else if(credtype.Equals(CredentialType.Office365))
                           {
                               feature = 26;
                           }
                           else if(credtype.Equals(CredentialType.Intune))
                           {
                               feature = 27;
                           }
                        %>
                        
                       <div class="clickable" style="display:inline;">
                           <img alt="" src="<%=General.PathPrefix() %>images/Warning16.png" width="16" height="16"  align="absbottom" />
                           <%Server.Execute(General.PathPrefix() + "FeatureError.aspx?feature=" + feature); %>                         
                        </div>
                       <%}} %>
                   </li>
          <%}%>
        </ul>
        <div id="nocredentialsyet" <%if(Result.Rows.Count != 0) {%>style="display: none;"<%} %>>
            <p>No Credentials available. Please add a new credential.</p>
            <a href="<%=GARTATRO.General.PathPrefix()%>Scanning/Credentials/credentialsactions.aspx?action=addcred&to=<%=Server.HtmlEncode(Request["type"])%>&toid=<%=Server.HtmlEncode(Request["id"])%>&mtype=<%=Server.HtmlEncode(Request["mtype"])%>" class="btn loadnewcred"><img src="<%=GARTATRO.General.PathPrefix() %>images/plus.png" width="10" height="10" style="padding-top:2px"/>&nbsp;Add new credential</a>
        </div>
      </div>
  </div>  
<%}%>
