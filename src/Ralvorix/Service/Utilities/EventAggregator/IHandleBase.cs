namespace Ralvorix.Service.Utilities.EventAggregator
{
    /// <summary>
    /// Marks a message handler of any message type.
    /// </summary>
    public interface IHandle
    {
    }
}
