using System.Collections.Generic;
using GARTATRO.Enums;

namespace GARTATRO.Models.Azure
{
    /// <summary>A filter of an Azure scanning target (its subscription or its resource groups; tsysAzureScanningTargetFilter).</summary>
    public class AzureFilter
    {
        public AzureFilterType FilterType { get; set; }
        public List<string> Filters { get; set; }
    }
}
