/*
 * Contract for one lister entry, file or directory, with full and display names, icon and
 * thumbnail as untyped objects, and a settable date taken.
 */
using System;
namespace Telranix.SolneVo.Core.Definitions
{
    public interface IListerEntry
    {
        string FullName { get; }
        string Name { get; }
        string DisplayName { get; }
        bool IsDirectory { get; }
        object Icon { get; }
        object Thumbnail { get; }
        DateTime DateTaken { get; set; }
    }
}
