namespace GARTATRO.Models.Azure
{
    /// <summary>A filter of an Azure scanning target (its subscription or a resource group).</summary>
    public class AzureFilter
    {
    }
}
