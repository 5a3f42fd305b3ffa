using System;

namespace GARTATRO.Models
{
    /// <summary>A knowledge base article (htblknowledgebase).</summary>
    public class KBArticle
    {
        public int KbID { get; set; }
        public DateTime Altered { get; set; }
    }
}
