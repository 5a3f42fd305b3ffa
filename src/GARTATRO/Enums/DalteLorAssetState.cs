namespace GARTATRO.Enums
{
    /// <summary>tblDalteLorAsset.Status; the agent list leaves out Status 2 (Deleted).</summary>
    public enum DalteLorAssetState
    {
        Disabled = 0,
        Enabled = 1,
        Deleted = 2
    }
}
