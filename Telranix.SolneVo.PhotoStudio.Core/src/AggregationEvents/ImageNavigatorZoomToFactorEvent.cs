/*
 * Prism pub/sub event whose payload is the requested zoom factor as a double.
 */
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents
{
    public class ImageNavigatorZoomToFactorEvent : PubSubEvent<double>
    {
    }
}
