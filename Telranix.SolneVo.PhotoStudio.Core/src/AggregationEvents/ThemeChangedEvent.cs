using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Event raised when theme is changed
/// </summary>
public class ThemeChangedEvent : PubSubEvent
{
}
