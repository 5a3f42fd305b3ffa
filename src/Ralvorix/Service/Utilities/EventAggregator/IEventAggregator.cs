/*
 * A publish-subscribe hub. Subscribers register and unregister, and messages are published,
 * optionally through an Action<Action> marshaller that is given the work to run.
 */
using System;

namespace Ralvorix.Service.Utilities.EventAggregator
{
    public interface IEventAggregator
    {
        Action<Action> PublicationThreadMarshaller { get; set; }
        bool HandlerExistsFor(Type messageType);
        void Subscribe(object subscriber);
        void Unsubscribe(object subscriber);
        void Publish(object message);
        void Publish(object message, Action<Action> marshal);
    }
}
