using Prism.Ioc;
using Prism.Modularity;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement;

/// <summary>
/// Nothing is set up when the module initialises; the definition supplies its services.
/// </summary>
public class SkyReplacementModule : IModule
{
	public void OnInitialized(IContainerProvider containerProvider)
	{
	}
}
