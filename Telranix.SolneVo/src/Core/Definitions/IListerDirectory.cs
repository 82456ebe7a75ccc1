/*
 * Lister directory contract: an entry with a parent link, subdirectory and file collections, and
 * Refresh.
 */
namespace Telranix.SolneVo.Core.Definitions
{
    public interface IListerDirectory : IListerEntry
    {
        IListerDirectory Parent { get; }
        ListerDirectoryCollection Directories { get; }
        ListerEntryCollection Files { get; }
        void Refresh();
    }
}
