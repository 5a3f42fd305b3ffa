/*
 * User record with names, contact details, organization group links and five free-form custom
 * attribute slots. Settings such as SecurityType, MessageType and StagingMode are kept as raw
 * integers.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    [ComVisible(false)]
    public class AirWatchUserDto
    {
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Status is a plain bool, so a user with no value set reads as false.
        /// </summary>
        public bool Status { get; set; }
        public string Email { get; set; }
        public int SecurityType { get; set; }
        public string ContactNumber { get; set; }
        public string MobileNumber { get; set; }
        public int MessageType { get; set; }
        public string EmailUserName { get; set; }
        public string Group { get; set; }
        public string LocationGroupId { get; set; }
        public string OrganizationGroupUuid { get; set; }
        public string Role { get; set; }
        /// <summary>
        /// The device count is held as a string and must be parsed before any arithmetic.
        /// </summary>
        public string EnrolledDevicesCount { get; set; }
        //Custom Attributes
        public string CustomAttribute1 { get; set; }
        public string CustomAttribute2 { get; set; }
        public string CustomAttribute3 { get; set; }
        public string CustomAttribute4 { get; set; }
        public string CustomAttribute5 { get; set; }
        public string ExternalId { get; set; }
        public int StagingMode { get; set; }
        public bool DeviceStagingEnabled { get; set; }
        /// <summary>
        /// The integer id is wrapped in AirWatchIdDto; Uuid below is a separate string identifier.
        /// </summary>
        public AirWatchIdDto Id { get; set; }

        public string Uuid { get; set; }
    }
}
