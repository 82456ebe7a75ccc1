/*
 * Describes one displayable item: its identity, text, thumbnail, menu and add-new flags, and
 * state. Category and Priority are the only settable members.
 */
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls
{
    public interface IDataItem
    {
        string UniqueId { get; }
        string Title { get; }
        string Description { get; }
        BitmapSource Thumbnail { get; }
        string Category { get; set; }
        int Priority { get; set; }
        bool HasMenu { get; }
        bool CanAddNew { get; }
        DataItemState State { get; }
    }
}
