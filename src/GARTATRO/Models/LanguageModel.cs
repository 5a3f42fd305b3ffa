namespace GARTATRO.Models
{
    /// <summary>A language of the web console's texts (htbllanguages); Id is the number htblusers.language stores.</summary>
    public class LanguageModel
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool IsDefault { get; set; }
    }
}
