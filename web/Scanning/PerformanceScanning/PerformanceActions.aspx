<%@ Page Language="C#" AutoEventWireup="true" Inherits="Scanning_PerformanceScanning_PerformanceActions" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="System.Text" %>
<% if (Request["action"].ToLower() == "addperformancetarget" || Request["action"].ToLower() == "editperformancetarget")
   {
       if (!IsPostBack)
       { %>
    <script type="text/javascript">
        var targetType = <%: (int)PerformanceTarget.TargetGroupType %>;
        var rootUrl = "<%: ResolveUrl("~/") %>";
        var imagePath = "<%= GARTATRO.General.PathPrefix() %>images/";

        $(document).ready(function () {
            //show the selector of the checked target group type
            $("#" + $("#perfTargetForm .targetGroupRbtn:checked").attr("ref")).show();

            $("#perfTargetForm .targetGroupRbtn").change(function () {
                $("#perfTargetForm .assetSelector").hide();
                $("#" + $(this).attr("ref")).show();
            });

            $("#perfTargetForm").validate({
                rules: {
                    Name: { required: true },
                    intervalHours: { required: true, min: 0 },
                    intervalMin: { required: true, min: 0 }
                }
            });
        });
    </script>
    <form id="perfTargetForm" runat="server">
        <input type="hidden" name="id" value="<%: Request["TargetId"] %>"/>
        <input type="hidden" name="action" value="<%: Request["action"] %>"/>
        <div class="infoBlock">
            <table><tr><td><img src="<%= GARTATRO.General.PathPrefix() %>images/info.png" width="16" height="16" /></td><td>The performance counters of the assets in the target group are scanned at the chosen interval.</td></tr></table>
        </div>
        <table class="formTable">
            <tr>
                <td>Name</td>
                <td><input type="text" name="Name" class="required" style="width: 300px;" value="<%: PerformanceTarget.Name %>" /></td>
            </tr>
            <tr>
                <td>Target</td>
                <td>
                    <input type="radio" id="assetGroupRbtn" class="targetGroupRbtn" name="targetGroupType" ref="assetGroupDrp" value="1" checked /><label for="assetGroupRbtn" style="margin-right:44px; padding-left: 3px;">Asset group</label>
                    <input type="radio" id="reportRbtn" class="targetGroupRbtn" name="targetGroupType" ref="reportDrp" value="2" <% if (PerformanceTarget.TargetGroupType == GARTATRO.Enums.TargetGroupType.Report) { Response.Write("checked"); } %>/><label for="reportRbtn" style="margin-right:44px; padding-left: 3px;">Report</label>
                    <input type="radio" id="assetsRbtn" class="targetGroupRbtn" name="targetGroupType" ref="assetsbox" value="3" <% if (PerformanceTarget.TargetGroupType == GARTATRO.Enums.TargetGroupType.AssetSelection) { Response.Write("checked"); } %>/><label for="assetsRbtn" style="padding-left: 3px;">Assets</label>
                </td>
            </tr>
            <tr>
                <td></td>
                <td>
                    <select id="assetGroupDrp" name="assetGroup" rel="1" style="width: 300px; display: none; height:24px;margin-bottom:5px;" class="assetSelector stylish">
                        <% foreach (var assetGroup in AssetGroups)
                           { %>      
                            <option value="<%: assetGroup.AssetGroupId %>" <% if (assetGroup.AssetGroupId == PerformanceTarget.AssetGroupId) { Response.Write("selected"); } %>><%: assetGroup.Name %></option>
                        <% } %> 
                    </select>
                    <select id="reportDrp" name="reportQuery" rel="2" style="width: 300px; display: none; height:24px;margin-bottom:5px;" class="assetSelector stylish">
                        <% foreach (var report in Reports)
                           { %>
                            <option value="<%: report.Reportquery %>" <% if (report.Reportquery == PerformanceTarget.ReportQuery) { Response.Write("selected"); } %>><%: report.ReportTitle %></option>
                        <% } %>
                    </select>
                    <div class="assetSelector" rel="3" style="display: none;" id="assetsbox">
                        <input type="hidden" name="assets" id="selectedAssetIds" value="<% if (PerformanceTarget.TargetGroupType == GARTATRO.Enums.TargetGroupType.AssetSelection)
                                                                                 { %><%: string.Join(",", PerformanceTarget.Assets.Select(x => x.AssetId)) %>
                                                                                 <% } %>" />
                        <input type="hidden" id="selectedAssets" <% if (PerformanceTarget.TargetGroupType == GARTATRO.Enums.TargetGroupType.AssetSelection)
                                                                   {
                                                                       var selectedAssets = new StringBuilder();
                                                                       selectedAssets.Append("{");
                                                                       foreach (var asset in PerformanceTarget.Assets)
                                                                       {
                                                                           selectedAssets.Append("\"asset_" + asset.AssetId + "\" : \"" + HttpUtility.HtmlAttributeEncode(asset.AssetName) + "\", ");
                                                                       }
                                                                       if (PerformanceTarget.Assets.Count != 0)
                                                                       {
                                                                           selectedAssets.Length = selectedAssets.Length - 2;
                                                                       }
                                                                       selectedAssets.Append("}");
                                                                       Response.Write("value='" + selectedAssets + "'");
                                                                   } %> />
                        <a class="btn" id="addAssetsBtn" style="margin-bottom: 5px;"><img class="icon" src="<%: ResolveUrl("~/") %>images/add16.png" /> Add assets</a>
                        <table id="selectedAssetsTable" class="table table-striped">
                            <tbody>
                                <% if (PerformanceTarget.TargetGroupType == GARTATRO.Enums.TargetGroupType.AssetSelection)
                                   {
                                       foreach (var asset in PerformanceTarget.Assets)
                                       { %>
                                        <tr <% if (PerformanceTarget.Assets.Any(x => x.AssetId == asset.AssetId)) { Response.Write("class=\"selected\""); } %>>
                                            <td style="display:none"><%: asset.AssetId %></td>
                                            <td style="width: 16px"><img src="<%= GARTATRO.General.PathPrefix() %>images/windows16.png" /></td>
                                            <td><%: asset.AssetName %></td>
                                        </tr>
                                    <% }
                                   } %>
                            </tbody>
                        </table>
                    </div>
                </td>
            </tr>
            <tr>
                <td>Interval</td>
                <td>
                    <input type="number" name="intervalHours" min="0" style="width: 60px;margin: 0 7px" value="<%: PerformanceTarget.Interval / 60 %>"/> Hours
                    <input type="number" name="intervalMin" min="0" style="width: 60px;margin: 0 7px" value="<%: PerformanceTarget.Interval % 60 %>"/>Minutes
                </td>
            </tr>
        </table>
    </form>
<%     }
   } %>
