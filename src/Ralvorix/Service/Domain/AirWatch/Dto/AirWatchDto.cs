/*
 * Bundles the organization groups, applications, devices and users gathered as one result set. The
 * constructor starts all four lists empty, so consumers can enumerate or add to them without null
 * checks unless a setter later replaces one.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    [ComVisible(false)]
    public class AirWatchDto
    {
        public AirWatchDto()
        {
            OrganizationGroups = new List<AirWatchOrganizationGroupDto>();
            AirWatchApplications = new List<AirWatchApplicationDto>();
            AirWatchDevices = new List<AirWatchDeviceDto>();
            AirWatchUsers = new List<AirWatchUserDto>();
        }

        public List<AirWatchOrganizationGroupDto> OrganizationGroups { get; set; }
        public List<AirWatchApplicationDto> AirWatchApplications { get; set; }
        public List<AirWatchDeviceDto> AirWatchDevices { get; set; }
        public List<AirWatchUserDto> AirWatchUsers { get; set; }
    }
}
