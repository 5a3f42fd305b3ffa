/*
 * Holds what a page listing OID targets needs: a list of targets, the available target types, a
 * separately supplied target count, and the filter that was applied. OidTargetsViewFilter carries
 * the search, sort and paging values as plain public fields. The view stores exactly what its
 * constructor receives and computes nothing itself.
 */
using System.Collections.Generic;
using System.Web;
using GARTATRO.Extensions;
using GARTATRO.Models;
using OIDTargetType = Ralvorix.Service.Domain.Oid.OidTargetType;

namespace GARTATRO.CF
{
	public class OidTargetsView
	{
        public List<OIDTarget> Targets;
        public List<OIDTargetType> TargetTypes;
        public OidTargetsViewFilter TargetFilter;
        public int TargetsCount;

        public OidTargetsView(List<OIDTargetType> targetTypes, List<OIDTarget> targets, int targetsCount, OidTargetsViewFilter filter)
        {
            TargetTypes = targetTypes;
            Targets = targets;
            TargetFilter = filter;
            TargetsCount = targetsCount;
        }
    }


    public class OidTargetsViewFilter
    {
        public int TargetType;
        public string Target;
        public string Manufacturer;
        public string Model;
        public string OidFilter;
        public int Enabled;
        public string Description;
        public int DeleteOnRescan;
        public int Sort;
        public string Order;
        public int Page;
        public int Top;
        public string Selected;
        public string[] MappingsOpen;
    }
}
