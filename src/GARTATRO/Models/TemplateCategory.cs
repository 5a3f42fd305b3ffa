namespace GARTATRO.Models
{
    /// <summary>A category of ticket templates (htbltemplatecategories), cached under CacheItem.TemplateCategory.</summary>
    public class TemplateCategory
    {
        public int CategoryID { get; set; }
        public string Name { get; set; }
    }
}
