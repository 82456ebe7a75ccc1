using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Event raised to make the main window blackout
/// </summary>
public class MainWindowBlackoutChangedEvent : PubSubEvent<MainWindowBlackoutAction>
{

}
