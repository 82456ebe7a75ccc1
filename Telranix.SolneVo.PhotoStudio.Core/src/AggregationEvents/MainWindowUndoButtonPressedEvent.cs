using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Event raised when the undo button is pressed
/// </summary>
public class MainWindowUndoButtonPressedEvent : PubSubEvent
{
}
