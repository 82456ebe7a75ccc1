/*
 * Prism pub/sub event with no payload; publishing it is the signal.
 */
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents
{
    public class ImageNavigatorZoomOutEvent : PubSubEvent
    {
    }
}
