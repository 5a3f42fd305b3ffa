/*
 * Entity for a named group of assets and URLs, optionally tied to a schedule, which starts enabled
 * with its timestamps and empty lists set on construction.
 */
using Ralvorix.Service.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Echo
{
    [ComVisible(false)]
    public class EchoGroup : EntityBase
    {
        public bool Default { get; set; }

        public DateTime Created { get; set; }

        public DateTime LastChanged { get; set; }

        public int? ScheduleId { get; set; }

        public EchoAssetGroupStatus Status { get; set; }

        public string Name { get; set; }

        public List<EchoAsset> EchoAssets { get; set; }

        public List<EchoGroupUrl> EchoGroupUrls { get; set; }

        public virtual SystemSchedule Schedule { get; set; }

        public EchoGroup()
        {
            Status = EchoAssetGroupStatus.Enabled;
            Created = DateTime.Now;
            // Copying Created rather than reading the clock again keeps both timestamps identical
            // at construction, in local time.
            LastChanged = Created;
            // Both lists start empty, not null, so callers can add at once.
            EchoAssets = new List<EchoAsset>();
            EchoGroupUrls = new List<EchoGroupUrl>();
        }
    }
}
