/*
 * Organization group record in which Users, Admins and Devices are kept as strings and CreatedOn
 * as text, so callers must parse them before counting or comparing dates. The numeric id sits
 * inside Id, with the string Uuid beside it.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    [ComVisible(false)]
    public class AirWatchOrganizationGroupDto
    {
        public string Name { get; set; }
        public string GroupId { get; set; }
        public string LocationGroupType { get; set; }
        public string Country { get; set; }
        public string Locale { get; set; }
        public string CreatedOn { get; set; }
        public int LgLevel { get; set; }
        public string Users { get; set; }
        public string Admins { get; set; }
        public string Devices { get; set; }
        public AirWatchIdDto Id { get; set; }

        public string Uuid { get; set; }
    }
}
