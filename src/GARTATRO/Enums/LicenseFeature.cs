namespace GARTATRO.Enums
{
    /// <summary>The features whose refusal the first-run wizard shows (FeatureError.aspx?feature=).</summary>
    public enum LicenseFeature
    {
        VMwareVirtualization,
        VirtualPlatforms,
        Office365,
        Shodan
    }
}
