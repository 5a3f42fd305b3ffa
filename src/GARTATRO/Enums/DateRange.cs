namespace GARTATRO.Enums
{
    /// <summary>The period a ticket overview covers.</summary>
    public enum DateRange
    {
        Week
    }
}
