namespace GARTATRO.Enums
{
    /// <summary>tblDalteLorGroup.Status; the numbers are the library's EchoAssetGroupStatus.</summary>
    public enum DalteLorGroupState
    {
        Disabled = 0,
        Enabled = 1,
        Deleted = 2
    }
}
