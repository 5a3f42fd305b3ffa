namespace GARTATRO.Models
{
    /// <summary>A help desk ticket type, as cached under CacheItem.TicketType keyed by its id.</summary>
    public class TicketType
    {
        public int TicketTypeID { get; set; }
        public string Name { get; set; }
        /// <summary>The type shown to users instead of this one (htbltickettypes.replacementid); 0 for none.</summary>
        public int ReplacementID { get; set; }
    }
}
