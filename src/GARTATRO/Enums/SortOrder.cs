namespace GARTATRO.Enums
{
    /// <summary>The direction of a sort.</summary>
    public enum SortOrder
    {
        Descending
    }
}
