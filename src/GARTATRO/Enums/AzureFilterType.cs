namespace GARTATRO.Enums
{
    /// <summary>What an Azure scanning target's filter holds; the scanning library's numbers.</summary>
    public enum AzureFilterType
    {
        None = 0,
        Subscription = 1,
        ResourceGroupName = 2
    }
}
