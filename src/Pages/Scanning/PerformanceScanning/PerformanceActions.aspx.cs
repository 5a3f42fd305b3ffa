/*
 * These page methods handle adding, editing, deleting, enabling and renaming performance targets,
 * and load the data the add and edit forms need. Each write reads its input from request values,
 * passes it to the performance target controller and returns a JsReturnObject for the client. Add
 * and edit both build the target through FillPerformanceTarget and check it with
 * ValidatePerformanceTarget, so they share the same input rules. The three controllers are created
 * once per page instance in the constructor. The kind of report repository is chosen from a cached
 * flag.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Linq;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Extensions;
using GARTATRO.Models;
using GARTATRO.WS.Exclude;

public partial class Scanning_PerformanceScanning_PerformanceActions : PageBase
{
    public System.Collections.Generic.List<GARTATRO.Models.Report> Reports;
    public System.Collections.Generic.List<GARTATRO.Models.AssetGroup> AssetGroups;
    public PerformanceTarget PerformanceTarget;

    private readonly AssetGroupController _assetGroupController;
    private readonly ReportController _reportController;
    private readonly PerformanceTargetController _performanceTargetController;

    public Scanning_PerformanceScanning_PerformanceActions()
    {
        _assetGroupController = new AssetGroupController(new AssetGroupRepository());
        // The cached ReportSqlCe flag selects the SQL CE repository when true and the default
        // repository otherwise. Unboxing throws if the flag is absent from the cache.
        _reportController = new ReportController((bool)CacheController.GetFromCache(CacheItem.ReportSqlCe) ? (GARTATRO.IDAL.IReportRepository) new ReportRepositorySqlCe() : new ReportRepository());
        _performanceTargetController = new PerformanceTargetController(new PerformanceTargetRepository());
    }

    private void LoadAddPerformanceTarget()
    {
        Reports = _reportController.GetReportsWithAssets();
        AssetGroups = _assetGroupController.GetAssetGroups();
        // An empty target lets the add form render with default values.
        PerformanceTarget = new PerformanceTarget();
    }

    private void LoadEditPerformanceTarget()
    {
        // int.Parse throws if TargetId is missing or not numeric.
        var targetId = int.Parse(Request["TargetId"]);
        PerformanceTarget = _performanceTargetController.GetPerformanceTarget(targetId);
        Reports = _reportController.GetReportsWithAssets();
        AssetGroups = _assetGroupController.GetAssetGroups();
    }

    private JsReturnObject AddPerformanceTarget()
    {
        var performanceTarget = FillPerformanceTarget();
        // Validation runs before anything is persisted, so an invalid target never reaches the
        // controller.
        ValidatePerformanceTarget(performanceTarget);
        _performanceTargetController.AddPerformanceTarget(performanceTarget);

        var result = new JsReturnObject();
        // Cells follow the targets table's column order: id, enabled checkbox, name, group type,
        // group text, interval, an empty cell, edit link, delete link and a final empty cell. Name
        // and group text are HTML-encoded before they go into markup.
        result.AddedRows.Add(new[]
                                 {
                                     performanceTarget.Id.ToString(),
                                     "<input type='checkbox' " + (performanceTarget.Enabled ? "checked" : "") + " />",
                                     HttpUtility.HtmlEncode(performanceTarget.Name),
                                     performanceTarget.TargetGroupType.GetDescription(),
                                     HttpUtility.HtmlEncode(performanceTarget.TargetGroupText),
                                     performanceTarget.IntervalText,
                                     String.Empty,
                                     "<a title='Edit Performance Target' class='editTarget' style='cursor: pointer'><img alt='edit' src='" + GARTATRO.General.PathPrefix() + "images/edit.png' width='16' height='16'/></a>",
                                     "<a class='table-action-deletelink' rel='DeletePerformanceTarget' href='#'><img src='" + GARTATRO.General.PathPrefix() + "images/delete16.png' width='16' height='16'/></a>",
                                     string.Empty
                                 });

        return result;
    }

    private JsReturnObject EditPerformanceTarget()
    {
        var performanceTarget = FillPerformanceTarget();
        ValidatePerformanceTarget(performanceTarget);
        _performanceTargetController.UpdatePerformanceTarget(performanceTarget);

        var result = new JsReturnObject();
        // Edit returns the whole target object rather than a table row.
        result.ReturnObject = performanceTarget;
        return result;
    }

    private JsReturnObject DeletePerformanceTarget()
    {
        var targetId = int.Parse(Request["TargetId"]);
        _performanceTargetController.RemovePerformanceTarget(targetId);

        return new JsReturnObject();
    }

    private JsReturnObject ChkTblPerformanceTargets()
    {
        var targetId = int.Parse(Request["TargetId"]);
        // Only the exact value "1" enables the target. Any other value, including a missing one,
        // disables it.
        bool enabled = (Request["Enabled"] == "1");

        _performanceTargetController.TogglePerformanceTarget(targetId, enabled);

        return new JsReturnObject();
    }

    private JsReturnObject TblPerformanceTargets()
    {
        var targetId = int.Parse(Request["TargetId"]);
        string value = Request["Value"];

        _performanceTargetController.UpdatePerformanceTargetName(targetId, value);

        JsReturnObject result = new JsReturnObject();
        // The encoded value is returned so the client shows the new name without interpreting any
        // markup in it.
        result.AddedRows.Add(new[] { HttpUtility.HtmlEncode(value) });
        return result;
    }

    private void ValidatePerformanceTarget(PerformanceTarget performanceTarget)
    {
        // Interval is in minutes. For example, 0 hours and 4 minutes gives 4 and is rejected,
        // while 1 hour and 0 minutes gives 60 and passes.
        if (performanceTarget.Interval < 5)
        {
            throw new CustomException("The interval must be at least 5 minutes.", "");
        }

        // Only an asset selection requires assets. Other group types pass with an empty asset
        // list.
        if (performanceTarget.TargetGroupType == TargetGroupType.AssetSelection && performanceTarget.Assets.Count == 0)
        {
            throw new CustomException("At least one asset should be selected when using an asset selection.", "");
        }
    }

    private PerformanceTarget FillPerformanceTarget()
    {
        // Interval is IntervalMin plus 60 times IntervalHours, so 2 hours and 15 minutes gives
        // 135. Id is 0 when the request carries no Id, as on add. AssetGroupId stays null when
        // assetGroup is absent. Enabled is set to true on both add and edit.
        var performanceTarget = new PerformanceTarget
                                    {
                                        Id = !string.IsNullOrWhiteSpace(Request["Id"]) ? int.Parse(Request["Id"]) : 0,
                                        Name = Request["Name"],
                                        TargetGroupType = (TargetGroupType) int.Parse(Request["targetGroupType"]),
                                        Interval = int.Parse(Request["IntervalMin"]) + int.Parse(Request["IntervalHours"]) * 60,
                                        AssetGroupId = Request["assetGroup"] != null ? int.Parse(Request["assetGroup"]) : (int?) null,
                                        ReportQuery = Request["reportQuery"],
                                        Enabled = true,
                                    };

        if (!string.IsNullOrWhiteSpace(Request["assets"]))
        {
            // The ids are comma-separated, so "3,7" gives assets 3 and 7. Any empty or non-numeric
            // part makes int.Parse throw.
            var assetIds = Request["assets"].Split(',').Select(int.Parse).ToList();

            foreach (var assetId in assetIds)
            {
                performanceTarget.Assets.Add(new Asset { AssetId = assetId });
            }
        }

        // Only the AssetGroup and Report types load their related object. Other types keep just
        // the asset list.
        switch (performanceTarget.TargetGroupType)
        {
            case TargetGroupType.AssetGroup:
                // A missing asset group id is looked up as 0.
                performanceTarget.AssetGroup = _assetGroupController.GetAssetGroup(performanceTarget.AssetGroupId ?? 0);
                break;
            case TargetGroupType.Report:
                performanceTarget.Report = _reportController.GetReport(performanceTarget.ReportQuery);
                break;
        }

        return performanceTarget;
    }
}
