/*
 * Keeps the current dual-view mode, starting with IsEnabled set, and publishes each newly assigned
 * payload through the Prism event aggregator.
 */
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents.DualView;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.Services
{
	public class DualViewService
	{
		private readonly IEventAggregator eventAggregator;

		private DualViewChangedPayload _mode = new DualViewChangedPayload
		{
			IsEnabled = true
		};

		public DualViewChangedPayload CurrentMode
		{
			get
			{
				return _mode;
			}
			set
			{
				// The comparison is by reference. Assigning the same instance, even with altered
				// fields, publishes nothing, while a new instance with equal values still
				// publishes.
				if (!ReferenceEquals(_mode, value))
				{
					_mode = value;
					eventAggregator.GetEvent<DualViewModeChangedEvent>().Publish(value);
				}
			}
		}

		public DualViewService(IEventAggregator eventAggregator)
		{
			this.eventAggregator = eventAggregator;
		}
	}
}
