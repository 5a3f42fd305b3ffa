namespace GARTATRO.Models.Exchange
{
    /// <summary>An Exchange server scanned on a Windows asset (tblExchangeServer).</summary>
    public class ExchangeServer
    {
        public int ExchangeServerId { get; set; }
        public int AssetId { get; set; }
    }
}
