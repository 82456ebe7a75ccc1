/*
 * Collection of command names, indexed by position and searchable by name.
 */
using System.Collections;
namespace Telranix.SolneVo.Documents.Commands
{
    public interface ICommandCollection : ICollection
    {
        bool Contains(string command);
        void CopyTo(string[] array, int index);
        string this[int index] { get; }
    }
}
