namespace GARTATRO.Models
{
    /// <summary>A news item of the main page (htblnews).</summary>
    public class News
    {
        public int NewsID { get; set; }
        public int Type { get; set; }
        public string Description { get; set; }
        public string Text { get; set; }
        public bool Enabled { get; set; }
        public int Sort { get; set; }
    }
}
