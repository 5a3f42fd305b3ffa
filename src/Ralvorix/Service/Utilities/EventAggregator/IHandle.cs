/*
 * Handles one message type, extends the non-generic IHandle, and can subscribe itself.
 */
namespace Ralvorix.Service.Utilities.EventAggregator
{
    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
        void Subscribe(IEventAggregator eventAggregator, object subscriber);
    }
}
