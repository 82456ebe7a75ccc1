/*
 * Chooses which background-removal service callers get: the local model-based service or the
 * web-based one. The check runs on every GetService call, so a model file added or removed at
 * runtime changes the result of the next call without rebuilding the factory.
 */
using System.IO;
using System.Linq;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public class ArtificialIntelligenceFactory : IArtificialIntelligenceFactory
    {
        private readonly IArtificialIntelligenceService _artificialIntelligenceService;
        private readonly IWebArtificialIntelligenceService _webArtificialIntelligenceService;
        private readonly ArtificialIntelligenceSettings _artificialIntelligenceSettings;

        public ArtificialIntelligenceFactory(IArtificialIntelligenceService artificialIntelligenceService,
            IWebArtificialIntelligenceService webArtificialIntelligenceService,
            ArtificialIntelligenceSettings artificialIntelligenceSettings)
        {
            _artificialIntelligenceService = artificialIntelligenceService;
            _webArtificialIntelligenceService = webArtificialIntelligenceService;
            _artificialIntelligenceSettings = artificialIntelligenceSettings;
        }

        public IArtificialIntelligenceService GetService()
        {
            // The web service is returned when the models directory does not exist or has no file
            // named exactly "removebg.model" at its top level, since GetFiles does not search
            // subfolders. A null ModelsDirectoryPath makes the DirectoryInfo constructor throw.
            var directory = new DirectoryInfo(_artificialIntelligenceSettings.ModelsDirectoryPath);
            if (!directory.Exists || !directory.GetFiles().Any(x => x.Name == "removebg.model"))
            {
                return _webArtificialIntelligenceService;
            }

            return _artificialIntelligenceService;
        }
    }
}
