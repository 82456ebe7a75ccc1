/*
 * Shows the edge Smoothing and Contrast settings as percentages over fractions in the settings:
 * the getter multiplies by 100 and the setter by 0.01, so 35 entered stores 0.35. With no
 * Settings, reads give 0 and writes are dropped.
 */
using Telranix.SolneVo.Documents;

namespace Licensing
{
	internal class EdgeViewModel : SkyReplacementViewModelBase
	{
		public double Smoothing
		{
			get
			{
				return (Settings?.Edge.Smoothing ?? 0.0) * 100.0;
			}
			set
			{
				if (Settings != null)
				{
					Settings.Edge.Smoothing = value * 0.01;
				}
			}
		}

		public double Contrast
		{
			get
			{
				return (Settings?.Edge.Contrast ?? 0.0) * 100.0;
			}
			set
			{
				if (Settings != null)
				{
					Settings.Edge.Contrast = value * 0.01;
				}
			}
		}

		public EdgeViewModel(IViewService viewService)
			: base(viewService)
		{
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// Settings.Edge is read without a null check, so Settings must exist by the time this
			// runs.
			AddPropertyListeners(Settings.Edge, null, "Contrast", "Smoothing");
		}

		protected override void OnUninitialized()
		{
			RemoveAllPropertyListeners();
			base.OnUninitialized();
		}
	}
}
