/*
 * Prism pub/sub event whose payload is the new zoom factor as a double.
 */
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents
{
    public class ImageNavigatorZoomFactorChangedEvent : PubSubEvent<double>
    {
    }
}
