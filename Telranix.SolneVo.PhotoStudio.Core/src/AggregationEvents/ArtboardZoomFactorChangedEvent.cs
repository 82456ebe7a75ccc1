/*
 * Prism event whose payload carries an artboard zoom factor together with a flag saying whether
 * zoom-to-fit is available.
 */
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents
{
    public class ArtboardZoomFactorChangedEvent : PubSubEvent<ArtboardZoomFactorPayload>
    {
    }

    public class ArtboardZoomFactorPayload
    {
        public double ZoomFactor { get; set; }

        public bool CanZoomToFit { get; set; }
    }
}
