/*
 * Prism event signalling that a long-running operation has ended. Its payload names the
 * FeatureType involved, which is read-only after construction.
 */
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents
{
    public class LongRunningOperationFinishedEvent : PubSubEvent<LongRunningOperationFinishedPayload>
    {
    }

    public class LongRunningOperationFinishedPayload
    {
        private readonly FeatureType _featureType;

        /// <summary>
        /// The FeatureType.None default lets a publisher report a finish without naming any
        /// feature.
        /// </summary>
        public LongRunningOperationFinishedPayload(FeatureType featureType = FeatureType.None)
        {
            _featureType = featureType;
        }

        public FeatureType FeatureType => _featureType;
    }
}
