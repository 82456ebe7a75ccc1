using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// Event raised when the reset button is pressed
/// </summary>
public class MainWindowResetButtonPressedEvent : PubSubEvent
{

}
