namespace GARTATRO.Enums
{
    /// <summary>What a ticket overview is sorted on.</summary>
    public enum TicketSort
    {
        LastContact
    }
}
