/*
 * Holds the base folder that FileService combines with the names of its app subfolders.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public class FileServiceSettings
    {
        public string Path
        {
            get;
            set;
        }
    }
}
