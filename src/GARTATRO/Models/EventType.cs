namespace GARTATRO.Models
{
    /// <summary>A schedule (event) type (htblscheduletypes), as cached under CacheItem.EventType keyed by its id.</summary>
    public class EventType
    {
        public int TypeID { get; set; }
        public string Name { get; set; }
    }
}
