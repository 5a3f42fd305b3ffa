namespace GARTATRO.Enums
{
    /// <summary>The licence features that an asset page names to FeatureError.aspx; AwsAccount is the AWS sections' feature (19).</summary>
    public enum Features
    {
        AwsAccount = 19
    }
}
