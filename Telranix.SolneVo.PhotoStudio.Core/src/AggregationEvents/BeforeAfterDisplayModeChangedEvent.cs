/*
 * Prism pub/sub event whose payload is the new BeforeAfterDisplayMode value.
 */
using Telranix.SolneVo.Controls;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents
{
    public class BeforeAfterDisplayModeChangedEvent : PubSubEvent<BeforeAfterDisplayMode>
    {
    }
}
