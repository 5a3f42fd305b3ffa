/*
 * Holds one service plan entry: its Guid, name, provisioning status and AppliesTo string, with
 * integer Id and LicenseId values. Office365License keeps a list of these.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Office365
{
    [ComVisibleAttribute(false)]
    public class Office365ServicePlan : IEntity
    {
        public int Id { get; set; }
        public Guid ServicePlanId { get; set; }
        public int LicenseId { get; set; }
        public string ServicePlanName { get; set; }
        public string ProvisioningStatus { get; set; }
        public string AppliesTo { get; set; }
    }
}
