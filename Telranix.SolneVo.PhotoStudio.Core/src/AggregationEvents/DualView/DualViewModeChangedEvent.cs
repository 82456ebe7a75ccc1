using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents.DualView;

/// <summary>
/// Event raised to indicate if the dual view ui is visible
/// </summary>
public class DualViewModeChangedEvent : PubSubEvent<DualViewChangedPayload>
{
}
