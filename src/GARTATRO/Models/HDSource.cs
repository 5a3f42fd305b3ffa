namespace GARTATRO.Models
{
    /// <summary>A help desk ticket source (htblsource), as cached under CacheItem.HDSource keyed by its id.</summary>
    public class HDSource
    {
        public int SourceID { get; set; }
        public string Name { get; set; }
    }
}
