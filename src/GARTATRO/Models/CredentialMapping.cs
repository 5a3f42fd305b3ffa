using System.Collections.Generic;
using GARTATRO.Enums;

namespace GARTATRO.Models
{
    /// <summary>The credentials mapped to one scanning target, keyed by their order.</summary>
    public class CredentialMapping
    {
        public CredentialMappingType MappingType { get; set; }
        public string TargetId { get; set; }
        public Dictionary<int, Credential> Credentials { get; set; } = new Dictionary<int, Credential>();
    }
}
