namespace GARTATRO.Models
{
    /// <summary>A scheduled event (htblschedule), as cached under CacheItem.Event keyed by its id.</summary>
    public class Event
    {
        public int EventID { get; set; }
        public int TypeID { get; set; }
        public string Title { get; set; }
        /// <summary>Set when the event's row is gone; readers skip it.</summary>
        public bool Deleted { get; set; }
    }
}
