namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

/// <summary>
/// The mask service that asks the web API; the factory falls back to it when no local model is
/// installed.
/// </summary>
public interface IWebArtificialIntelligenceService : IArtificialIntelligenceService
{
}
