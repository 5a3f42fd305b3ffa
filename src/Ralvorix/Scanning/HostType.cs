namespace Ralvorix.Scanning
{
    /// <summary>
    /// Where an asset is hosted; 0 is none.
    /// </summary>
    public enum HostType
    {
        None = 0,
        AWS = 1,
        Azure = 2
    }
}
