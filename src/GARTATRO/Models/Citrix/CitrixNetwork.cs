namespace GARTATRO.Models.Citrix
{
    /// <summary>A network of a pool (tblCitrixNetwork).</summary>
    public class CitrixNetwork
    {
        public int NetworkId { get; set; }
        public int PoolId { get; set; }
    }
}
