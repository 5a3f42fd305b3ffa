namespace GARTATRO.Models
{
    /// <summary>A help desk ticket type, as cached under CacheItem.TicketType keyed by its id.</summary>
    public class TicketType
    {
        public int TicketTypeID { get; set; }
        public string Name { get; set; }
    }
}
