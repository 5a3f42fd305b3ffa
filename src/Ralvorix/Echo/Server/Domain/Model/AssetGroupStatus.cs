using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Ralvorix.Echo.Server.Domain.Model
{
    /// <summary>
    /// The status of the asset group
    /// </summary>
    [DataContract]
    public enum AssetGroupStatus
    {
        /// <summary>
        /// Asset group is disabled
        /// </summary>
        [EnumMember]
        Disabled,

        /// <summary>
        /// Asset group is enabled
        /// </summary>
        [EnumMember]
        Enabled,

        /// <summary>
        /// Asset group is deleted
        /// </summary>
        [EnumMember]
        Deleted
    }
}
