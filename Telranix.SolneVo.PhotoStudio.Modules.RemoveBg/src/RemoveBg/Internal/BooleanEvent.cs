/*
 * A Prism publish/subscribe event whose payload is a single bool.
 */
using Prism.Events;

namespace RemoveBg.Internal;

internal class BooleanEvent : PubSubEvent<bool>
{
}
