namespace GARTATRO.Models
{
    /// <summary>A ticket text template (htbltemplates), as cached under CacheItem.Template keyed by its id.</summary>
    public class Template
    {
        public int TemplateID { get; set; }
        public string Name { get; set; }
        public int CategoryID { get; set; }
    }
}
