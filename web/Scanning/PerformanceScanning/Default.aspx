<%@ Page Title="" Language="C#" MasterPageFile="~/Scanning/Scanning.master" AutoEventWireup="true" Inherits="Scanning_PerformanceScanning" %>

<asp:Content ID="Content2" ContentPlaceHolderID="HeadContent" runat="server">
    <title>Performance Scanning</title>
    <script type="text/javascript">
        var server = "<%: ScanServer %>";
        $(document).ready(function () {

            //set menu act
            $("#navigationLeft a#PerformanceScanning").addClass("active");

            <% if (!License.HasAccessToFeatures())
      { %>
            $("#echoGroupsConfigurationPanel").addClass("disabledbutton");
            <% } %>


            //handle remove btn click for table
            $("#tblPerformanceScanning .table-action-deletelink").click(function () {
                var self = this;

                $noty.html({
                    message: $.i18n._('msgConfirmDeletePerfScanning'),
                    buttons: [
                        { addClass: 'btn-primary', text: 'Ok', onClick: function ($noty) {
                            $noty.close();
                            $.post('<%=GARTATRO.General.PathPrefix()%>Scanning/PerformanceScanning/PerformanceActions.aspx',
                                   {
                                       action: 'DeletePerformanceTarget',
                                       TargetId: $(self).closest('tr').attr("data-id")
                                   },
                                   function (request) {
                                       nlRemoveRow($(self).closest('tr').get(0), avpmgTable);
                                       $.noty({ text: $.i18n._('msgPerfTargetDeleted') });
                                   });
                        }
                        },
                        { addClass: 'btn-danger', text: 'Cancel', onClick: function ($noty) { $noty.close(); } }
                    ]
                });
            });

            $("#tblPerformanceScanning .nameCell").each(function () {
                $(this).dblclick(function () {

                    var ii = avpmgTable.table.cellIndex(this);
                    nlToggleEditState(this, avpmgTable);
                    if ($(this).find("input").exists()) {
                        $(this).find("input").focus();
                    }

                    if (ii == 2) {
                        var thiss = $(this);
                        var value = thiss.text();
                        if (!thiss.find("input").exists()) {
                            thiss.empty().append($("<input type='text' class='defInput' />").val(value));
                            thiss.find("input").focus();
                            thiss.find("input").bind("blur").blur(function () {
                                if ($(this).val() != value) {
                                    thiss.text($(this).val());
                                    $("#tblPerformanceScanning .loading").show();
                                    $.post("PerformanceActions.aspx", { action: "TblPerformanceTargets", targetId: $(this).closest('tr').attr("data-id"),
                                        Value: $(this).val()
                                    },
                             function (request) {
                                 $("#tblPerformanceScanning .loading").fadeOut(500);
                             });
                                } else {
                                    thiss.text($(this).val());
                                }
                                $("#defContainer").hide();
                            });

                        }
                    }


                });
            });

            //add new performance target
            $("#addPerformanceTargetBtn").click(function () {

                $.post($(this).attr("href"), null, function (data) {
                    var html = $(data);

                    $noty.html({
                        message: html,
                        callback: {onShow: function() {

                            $('#menuPerfTargetType button.btn').click(function() {
                                $(this).addClass('active').siblings('.active').removeClass('active');
                                var rel = $(this).attr('rel');
                                var input = $("#perfTargetForm").find("input[name='targetGroupType'][value='" + $(this).attr('rel') + "']");
                                input.attr('checked', 'checked');

                                $('#reportDrp').toggle(rel == '2');
                                $('#assetGroupDrp').toggle(rel == '1');
                                $('#assetsbox').toggle(rel == '3');
                            });                          

                            //make sure enter doesn't submit
                            $("#perfTargetForm").keypress(function(e) {
                                if (e.keyCode == 13) {
                                    return false;
                                }
                            });

                            //handle ok btn click
                            $("#okBtn AddPerformanceTarget").click(function() {
                                var perfTargetForm = $("#perfTargetForm");
                                if (perfTargetForm.valid()) {
                                    var targetGroupType = $(perfTargetForm).find("#menuPerfTargetType .btn.active").attr("rel");
                                    var assetGroupRel = "";
                                    var reportRel = "";
                                    var assetRel = "";
                                    $('.alert').hide();
                                    if (targetGroupType == 1) { assetGroupRel = "&assetGroup=" + $(perfTargetForm).find("#assetGroupDrp").find("option:selected").val(); };
                                    if (targetGroupType == 2) { reportRel = "&reportQuery=" + $(perfTargetForm).find("#reportDrp").find("option:selected").val(); };
                                    if (targetGroupType == 3) { assetRel = "&assets=" + $(perfTargetForm).find("#assetsbox #selectedAssetIds").val();};
                                    $.post(perfTargetForm.attr("action"),
                                        perfTargetForm.serialize() + assetGroupRel + reportRel + assetRel, function(request) {
                                            var jsReturnObject = eval("(" + request + ")");
                                            nlRemoveRow($("#emptyTableNotificationRow"), avpmgTable);
                                            nlAddRows(jsReturnObject.AddedRows, avpmgTable);
                                            $.each($("#tblPerformanceScanning tbody").find(".nameCell"), function () {
                                                $(this).dblclick(function () {
                                                    var ii = avpmgTable.table.cellIndex(this);
                                                    nlToggleEditState(this, avpmgTable);
                                                    if ($(this).find("input").exists()) {
                                                        $(this).find("input").focus();
                                                    }

                                                    if (ii == 2) {
                                                        var thiss = $(this);
                                                        var value = thiss.text();
                                                        if (!thiss.find("input").exists()) {
                                                            thiss.empty().append($("<input type='text' class='defInput' />").val(value));
                                                            thiss.find("input").focus();
                                                            thiss.find("input").bind("blur").blur(function () {
                                                                if ($(this).val() != value) {
                                                                    thiss.text($(this).val());
                                                                    $("#tblPerformanceScanning .loading").show();
                                                                    $.post("PerformanceActions.aspx", { action: "TblPerformanceTargets", targetId: $(this).closest('tr').attr("data-id"),
                                                                        Value: $(this).val()
                                                                    },
                                                                    function (request) {
                                                                        $("#tblPerformanceScanning .loading").fadeOut(500);
                                                                    });
                                                                } else {
                                                                    thiss.text($(this).val());
                                                                }
                                                                $("#defContainer").hide();
                                                            });

                                                        }
                                                    }
                                                });
                                            });

                                            // handle btn activation toggle.
                                            $("#tblPerformanceScanning :checkbox").each(function () {
                                                $(this).click(function () {
                                                    avpmgTable.loading.show();
                                                    var thiss = $(this);
                                                    $.post("PerformanceActions.aspx",
                                                        { action: "ChkTblPerformanceTargets", targetId: $(this).closest('tr').attr("data-id"),
                                                            Enabled: $(this).attr("checked") ? 1 : 0
                                                        },
                                                        function (data) {
                                                            avpmgTable.loading.fadeOut(500);
                                                        });
                                                });
                                            });


                                            //handle remove btn click for table
                                            $("#tblPerformanceScanning .table-action-deletelink").click(function () {
                                                            var self = this;

                                                            $noty.html({
                                                                message: $.i18n._('msgConfirmDeletePerfScanning'),
                                                                buttons: [
                                                                              {
                                                                                  addClass: 'btn-primary', text: 'Ok', onClick: function($noty) {
                                                                                      $noty.close();
                                                                                      $.post('PerformanceActions.aspx',
                                                                                             {
                                                                                                 action: 'DeletePerformanceTarget',
                                                                                                 TargetId: $(self).closest('tr').attr("data-id")
                                                                                             },
                                                                                             function(request) {
                                                                                                 nlRemoveRow($(self).closest('tr').get(0), avpmgTable);
                                                                                                 $.noty({text: $.i18n._('msgPerfTargetDeleted')});
                                                                                             });
                                                                                  }
                                                                              },
                                                                              {
                                                                                  addClass: 'btn-danger', text: 'Cancel', onClick: function($noty) { $noty.close(); }
                                                                              }
                                                                          ]
                                                            });
                                            });

                                            $("#perfTargetForm").closest(".modal").bind("closeModal");

                                            $noty.close();
                                            //remove dummy
                                            if (jsReturnObject.AddedRows.length > 0) {
                                                nlRemoveRow($("#tblPerformanceScanning .dummy"), avpmgTable);
                                            }
                                        });
                                }

                            });

                            $('#loading').removeClass('in');

                            }},
                        buttons: [
                            { addClass: 'btn-primary', id: "okBtn", text: $.i18n._("Ok"), onClick: function($noty) {
                                $(perfTargetForm).submit();
                            }},
                            { addClass: 'btn-primary', text: 'Ok', onClick: function ($noty) {
                                $noty.close();
                            }}
                        ]
                    });

                });
                return false;
            });

            $("#tblPerformanceScanning :checkbox").each(function () {
                $(this).click(function () {
                    avpmgTable.loading.show();
                    var thiss = $(this);
                    $.post("PerformanceActions.aspx",
                        {
                            action: "ChkTblPerformanceTargets",
                            targetId: $(this).closest('tr').attr("data-id"),
                            Enabled: $(this).attr("checked") ? 1 : 0
                        },
                        function (data) {
                            avpmgTable.loading.fadeOut(500);
                        });
                });
            });

            $(".editTarget").click(function () {
                var thiss = $(this);
                $.post("PerformanceActions.aspx", {
                    action: "EditPerformanceTarget",
                    TargetId: $(this).closest("tr").attr("data-id")
                }, function (data) {
                    var html = $(data);
                    $noty.html({
                        message: html,
                        callback: {onShow: function() {
                             
                            $('#perfTargetForm button.btn').click(function() {
                                $(this).addClass('active').siblings('.active').removeClass('active');
                                var rel = $(this).attr('rel');
                                var input = $("#perfTargetForm").find("input[name='targetGroupType'][value='" + $(this).attr('rel') + "']");
                                input.attr('checked', 'checked');

                                $('#reportDrp').toggle(rel == '2');
                                $('#assetGroupDrp').toggle(rel == '1');
                                $('#assetsbox').toggle(rel == '3');
                            }); 

                            $("#perfTargetForm").keypress(function (e) {
                                if (e.keyCode == 13) {
                                    return false;
                                }
                            });

                            $('#loading').removeClass('in');
                            }},
                        buttons: [
                            { addClass: 'btn-primary', id: "okBtn", text: $.i18n._("Ok"), onClick: function($noty) {
                                $(perfTargetForm).submit();
                            }},
                            { addClass: 'btn-primary', text: 'Ok', onClick: function ($noty) {
                                $noty.close();
                            }}
                        ]
                    });
 
                    $("#okBtn EditPerformanceTarget").click(function () {
                        var perfTargetForm = $("#perfTargetForm");
                        if (perfTargetForm.valid()) {
                            $('.alert').hide();
                            var targetGroupType = $(perfTargetForm).find("#menuPerfTargetType .btn.active").attr("rel");
                            var assetGroupRel = "";
                            var reportRel = "";
                            var assetRel = "";

                            if (targetGroupType == 1) { assetGroupRel = "&assetGroup=" + $(perfTargetForm).find("#assetGroupDrp").find("option:selected").val(); };
                            if (targetGroupType == 2) { reportRel = "&reportQuery=" + $(perfTargetForm).find("#reportDrp").find("option:selected").val(); };
                            if (targetGroupType == 3) { assetRel = "&assets=" + $(perfTargetForm).find("#assetsbox #selectedAssetIds").val();};

                            $.post(perfTargetForm.attr("action"),
                                perfTargetForm.serialize() + assetGroupRel + reportRel + assetRel, function (request) {
                                    var jsReturnObject = eval("(" + request + ")");
                                    var performanceTarget = jsReturnObject.ReturnObject;
                                    var tr = thiss.closest("tr");
                                    
                                    tr.find(".nameCell").text(performanceTarget.Name);
                                    tr.find(".targetGroupTypeCell").html(performanceTarget.TargetGroupTypeText);
                                    tr.find(".targetGroupCell").text(performanceTarget.TargetGroupText);
                                    tr.find(".intervalCell").html(performanceTarget.IntervalText);
                                });
                        }
                        
                    });
                });
                return false;


            });


            avpmgTable = TableLib;
            avpmgTable.init(perfMgTableElements);
        });
    </script>
</asp:Content>

<asp:Content ID="Content3" ContentPlaceHolderID="MainContent" runat="server">
    <div>
        <div class="configbartop">
            Performance Scanning Targets
            <a href="https://www.ralvorix.com/knowledgebase/performanceCounters/" class="onlinehelp" target="_blank">
            <img src="<%=GARTATRO.General.PathPrefix()%>images/linkext.png" width="15" height="10" style="padding-right: 2px;" />Online Help</a>
        </div>

        <% if (!License.HasAccessToFeatures())
           { %>
            <div style="margin-bottom: 10px;">
                <% Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?feature=" + 24); %>
            </div>
        <% } %>
        <div id="echoGroupsConfigurationPanel">
            <a href="<%=GARTATRO.General.PathPrefix()%>Scanning/PerformanceScanning/PerformanceActions.aspx?action=AddPerformanceTarget" title="Add Performance Target" class="btn AddForm" rel="tblPerformanceTargets" id="addPerformanceTargetBtn">
                <img src="<%=GARTATRO.General.PathPrefix()%>images/plus16.png" />
            </a>
        </div>
        <table rel="left" class="Table table-striped table-nohover" id="tblPerformanceScanning">
            <colgroup>
                <col />
                <col />
                <col class="pill" />
                <col />
                <col />
                <col />
                <col />
                <col class="pill" />
                <col class="pill" />
                <col />
            </colgroup>
            <thead class="TableHeader">
                <tr>
                    <th style="min-width: 16px; width: 16px;"></th>
                    <th axis="TargetId" style="min-width: 25px; width: 25px;">Id</th>
                    <th axis="Enabled" style="min-width: 25px; width: 25px;">E</th>
                    <th axis="Name">Name</th>
                    <th axis="TargetGroupType">Group type</th>
                    <th axis="name">Target group</th>
                    <th axis="name">Interval</th>
                    <th style="min-width: 50px; width: 50px;" axis="LastScanned" title="Last Scanned">Last</th>
                    <th style="width: 16px;"></th>
                    <th axis="Errortext" title="Error text">Error</th>
                </tr>
                <tr class="dummyRow">
                    <th style="min-width: 16px; width: 16px;"></th>
                    <th style="min-width: 25px; width: 25px;"></th>
                    <th style="min-width: 25px; width: 25px;"></th>
                    <th></th>
                    <th></th>
                    <th></th>
                    <th></th>
                    <th style="min-width: 50px; width: 50px;"></th>
                    <th style="width: 16px;"></th>
                    <th></th>
                </tr>
            </thead>
            <tbody>
                <% foreach (var performanceTarget in PerformanceTargets)
                   { %>
                    <tr data-id="<%:performanceTarget.Id %>" class="groupRow">
                        <td>
                            <img src="<%=GARTATRO.General.PathPrefix()%>images/performance.png" width="16"/>
                        </td>
                        <td class="dummy" axis="TargetId"><%:performanceTarget.Id %></td>
                        <td class="enbledCell"><input type="checkbox" title="enabled" <% if(performanceTarget.Enabled) { %>checked<%} %>/></td>
                        <td class="nameCell" axis="name"><%:performanceTarget.Name %></td>
                        <td class="targetGroupTypeCell lock"><%:performanceTarget.TargetGroupTypeText %></td>
                        <td class="targetGroupCell lock"><%:performanceTarget.TargetGroupText %></td>
                        <td class="intervalCell lock"><%:performanceTarget.IntervalText %></td>
                        <td class="lock lastscanned"><span class="lastScan" <% if (!String.IsNullOrEmpty(performanceTarget.ErrorText))
                                                                                         { %>style="background-color:#ffffff;color:red;"<%} %>><%if (performanceTarget.Lastscanned != null)
                                                                                                                                               { %><%:performanceTarget.Lastscanned.Value.ToString(GARTATRO.User.Current().DateFormat + " HH:mm") %><%} %></span>
                        </td>
                            <td>
                                <a title="Edit Performance Target" class="editTarget"><img alt="edit" src="../../images/edit.png"  width="16" height="16"/></a><br />
                                <a  rel="DeletePerformanceTarget" title="Delete Performance Target" class="table-action-deletelink">
                                    <img src="<%=GARTATRO.General.PathPrefix()%>images/delete16.png" />
                                </a>
                            </td>
                        <td class="lock errortext" style="color:red;padding: 0;"><%:performanceTarget.ErrorText %></td>
                    </tr>
                <% } %>
                    <tr class="dummy">
                        <td>
                            <img src="<%=GARTATRO.General.PathPrefix()%>images/performance.png" />
                        </td>
                        <td>
                        </td>
                        <td class="enabledCell">
                            <input type="checkbox" title="enabled"/>
                        </td>
                        <td class="nameCell"></td>
                        <td class="targetGroupTypeCell lock">no targets</td>
                        <td class="targetGroupCell"></td>
                        <td class="intervalCell"></td>
                        <td class="lock lastscanned"></td>
                        <td>
                            <a title="Edit Performance Target" class="editTarget"><img alt="edit" src="../../images/edit.png"  width="16" height="16"/></a><br />
                            <a  rel="DeletePerformanceTarget" title="Delete Performance Target" class="table-action-deletelink">
                                <img src="<%=GARTATRO.General.PathPrefix()%>images/delete16.png" />
                            </a>
                        </td>
                        <td class="lock errortext"></td>
                    </tr>

                    <tr id="emptyTableNotificationRow" class="emptyTableNotification">
                        <td Colspan="8"><p class="center">No performance targets have been defined yet</p></td>
                    </tr>
            </tbody>
        </table>
    </div>
</asp:Content>
