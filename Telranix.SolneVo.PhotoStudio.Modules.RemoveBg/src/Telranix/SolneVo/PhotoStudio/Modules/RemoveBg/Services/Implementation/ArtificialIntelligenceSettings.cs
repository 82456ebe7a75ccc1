namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public class ArtificialIntelligenceSettings
    {
        /// <summary>
        /// This is the directory that the factory searches for "removebg.model".
        /// </summary>
        public string ModelsDirectoryPath
        {
            get;
            set;
        }

        /// <summary>
        /// Base address of the web API that removes backgrounds when no local model is installed.
        /// </summary>
        public string WebApiBaseAddress
        {
            get;
            set;
        } = "http://localhost/";
    }
}
