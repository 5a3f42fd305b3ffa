namespace GARTATRO.Models
{
    /// <summary>A help desk ticket priority (htblpriorities), as cached under CacheItem.Priority keyed by its id.</summary>
    public class Priority
    {
        public int PriorityID { get; set; }
        public string Name { get; set; }
    }
}
