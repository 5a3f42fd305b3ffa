namespace GARTATRO.Models
{
    /// <summary>A help desk keyboard shortcut (htblshortcuts), as cached under CacheItem.HDShortcut keyed by its keyid.</summary>
    public class HDShortcut
    {
        public int KeyID { get; set; }
        public int Code { get; set; }
        public string Key { get; set; }
        public string Effect { get; set; }

        public HDShortcut Clone()
        {
            return (HDShortcut)MemberwiseClone();
        }
    }
}
