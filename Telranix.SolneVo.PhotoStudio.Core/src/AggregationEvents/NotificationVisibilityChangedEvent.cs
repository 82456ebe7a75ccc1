using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using PrismPubSubEvent = Prism.Events.PubSubEvent<Telranix.SolneVo.PhotoStudio.Core.AggregationEvents.NotificationVisibilityChangedPayload>;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Event raised when notification area needs to hide or show
/// </summary>
public class NotificationVisibilityChangedEvent : PrismPubSubEvent
{

}
