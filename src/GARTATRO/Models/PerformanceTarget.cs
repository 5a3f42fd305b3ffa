using System;
using System.Collections.Generic;
using GARTATRO.Enums;

namespace GARTATRO.Models
{
    /// <summary>
    /// A performance scanning target (tblPerformanceTargets): the assets of a group, a report or a
    /// chosen list (tblPerformanceTargetAssets), scanned every Interval minutes.
    /// </summary>
    public class PerformanceTarget
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public TargetGroupType TargetGroupType { get; set; } = TargetGroupType.AssetGroup;
        public int Interval { get; set; }
        public int? AssetGroupId { get; set; }
        public string ReportQuery { get; set; }
        public bool Enabled { get; set; }
        public DateTime? Lastscanned { get; set; }
        public string ErrorText { get; set; }
        public List<Asset> Assets { get; set; } = new List<Asset>();
        public AssetGroup AssetGroup { get; set; }
        public Report Report { get; set; }

        public string TargetGroupTypeText => TargetGroupType.GetDescription();

        /// <summary>The group's name, the report's title, or the chosen assets' names.</summary>
        public string TargetGroupText
        {
            get
            {
                switch (TargetGroupType)
                {
                    case TargetGroupType.AssetGroup:
                        return AssetGroup?.Name ?? "";
                    case TargetGroupType.Report:
                        return Report?.ReportTitle ?? "";
                    default:
                        return string.Join(", ", Assets.ConvertAll(a => a.AssetName ?? a.AssetId.ToString()));
                }
            }
        }

        /// <summary>For example "1 h 30 min", "5 min" or "2 h".</summary>
        public string IntervalText
        {
            get
            {
                int hours = Interval / 60, minutes = Interval % 60;
                if (hours == 0)
                    return minutes + " min";
                return minutes == 0 ? hours + " h" : hours + " h " + minutes + " min";
            }
        }
    }
}
