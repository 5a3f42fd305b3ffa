/*
 * Entity linking a scan server to an echo group by that group's id, with a sort order.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Echo
{
    [ComVisible(false)]
    public class EchoGroupUrl : EntityBase
    {
        public Guid EchoGroupId { get; set; }

        public int SortOrder { get; set; }

        public AsServer ScanServer { get; set; }

    }
}
