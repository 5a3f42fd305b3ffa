/*
 * Holds one license SKU subscribed by an organization: its Guid, part number, unit counts and
 * status strings, plus the users holding it and the service plans it contains. The constructor
 * starts both lists empty, so callers can add to them without a null check.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Office365
{
    [ComVisibleAttribute(false)]
    public class Office365License : IEntity
    {
        public Office365License()
        {
            Users = new List<Office365User>();
            ServicePlans = new List<Office365ServicePlan>();
        }

        public int Id { get; set; }
        public int OrganizationId { get; set; }
        public Guid SkuId { get; set; }
        public int ConsumedUnits { get; set; }
        /// <summary>
        /// Prepaid units are kept as three separate counts, for the enabled, suspended and warning
        /// states.
        /// </summary>
        public int PrepaidUnitsEnabled { get; set; }
        public int PrepaidUnitsSuspended { get; set; }
        public int PrepaidUnitsWarning { get; set; }
        public string SkuPartNumber { get; set; }
        public string AppliesTo { get; set; }
        public string CapabilityStatus { get; set; }
        public List<Office365User> Users { get; set; }
        public List<Office365ServicePlan> ServicePlans { get; set; }
    }
}
