using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Event raised to notify progress of the current long operation
/// </summary>
public class LongRunningOperationProgressEvent : PubSubEvent<LongRunningOperationProgressPayload>
{
}
