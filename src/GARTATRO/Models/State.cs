namespace GARTATRO.Models
{
    /// <summary>A help desk ticket state, as cached under CacheItem.TicketState keyed by its id.</summary>
    public class State
    {
        public int StateID { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>The state shown to users instead of this one (htblticketstates.replacementid); 0 for none.</summary>
        public int ReplacementID { get; set; }

        public State Clone()
        {
            return (State)MemberwiseClone();
        }
    }
}
