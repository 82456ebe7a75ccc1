/*
 * Holds one settable directory path, DerectoryPath, which has no default value.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public class FileStorageSettings
    {
        public string DerectoryPath
        {
            get;
            set;
        }
    }
}
