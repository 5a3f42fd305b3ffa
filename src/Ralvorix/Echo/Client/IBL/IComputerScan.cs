namespace Ralvorix.Echo.Client.IBL
{
    /// <summary>
    /// The basic scan of the local computer that a computer scan reader returns.
    /// </summary>
    public interface IComputerScan
    {
    }
}
