/*
 * Contract for a displayable data item: identity, title, description and thumbnail, a category and
 * priority that callers can change, menu and add-new capabilities, and a DataItemState.
 */
using Telranix.SolneVo.Core.Enums;
using System.Windows.Media.Imaging;
namespace Telranix.SolneVo.Core.DataModel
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
