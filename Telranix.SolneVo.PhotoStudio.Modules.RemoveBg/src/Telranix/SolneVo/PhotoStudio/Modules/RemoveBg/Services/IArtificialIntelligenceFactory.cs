/*
 * Contract whose GetService call returns an IArtificialIntelligenceService for callers to use.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public interface IArtificialIntelligenceFactory
{
    IArtificialIntelligenceService GetService();
}
