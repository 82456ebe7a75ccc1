/*
 * Declares two Prism pub-sub event types: one with no payload and one that carries a string.
 */
using Prism.Events;

namespace EditViewModels
{
    internal class SimpleEvent : PubSubEvent
    {
    }

    internal class StringEvent : PubSubEvent<string>
    {
    }
}
