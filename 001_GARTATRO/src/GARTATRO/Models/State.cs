namespace GARTATRO.Models
{
    /// <summary>A help desk ticket state, as cached under CacheItem.TicketState keyed by its id.</summary>
    public class State
    {
        public int StateID { get; set; }
        public string Name { get; set; }
    }
}
