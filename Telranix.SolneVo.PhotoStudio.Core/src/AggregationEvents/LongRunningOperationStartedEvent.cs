using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Event raised to notify that a new long running operation has been posted through the event aggregator
/// </summary>
public class LongRunningOperationStartedEvent : PubSubEvent<LongRunningOperationStartedPayload>
{
}
