/*
 * Contract for a named, addressable data entry whose content is read as a stream from Open.
 */
using System.IO;
namespace Telranix.SolneVo.Core.DataModel
{
    public interface IDataEntry
    {
        string UniqueId { get; }
        string Name { get; }
        string Path { get; }
        Stream Open();
    }
}
