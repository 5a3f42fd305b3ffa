using System;
using System.Collections.Generic;
using GARTATRO.Enums;

namespace GARTATRO.Models
{
    /// <summary>A group of DalteLor agents (tblDalteLorGroup) with its scanning servers (tblDalteLorGroupUrl).</summary>
    public class DalteLorGroup
    {
        public Guid DalteLorGroupID { get; set; }
        public string Name { get; set; }
        public DalteLorGroupState Status { get; set; }
        public int? ScheduleID { get; set; }
        public List<DalteLorGroupUrl> Urls { get; set; }
    }
}
