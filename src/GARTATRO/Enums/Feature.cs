namespace GARTATRO.Enums
{
    /// <summary>The licence features that FeatureError.aspx names by number (its feature parameter).</summary>
    public enum Feature
    {
        Pluton = 19
    }
}
