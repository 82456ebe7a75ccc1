using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;

/// <summary>
/// This event indicates that marketplace needs to be refreshed.
/// </summary>
public class MarketplaceRefreshEvent : Prism.Events.PubSubEvent
{

}
