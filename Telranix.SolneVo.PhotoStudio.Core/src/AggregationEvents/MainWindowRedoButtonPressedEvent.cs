using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Event raised when the redo button is pressed
/// </summary>
public class MainWindowRedoButtonPressedEvent : PubSubEvent
{

}
