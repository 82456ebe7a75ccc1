using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Event raised when a new photo is being processed
/// </summary>
public class NewPhotoOpenedEvent : PubSubEvent
{
}
