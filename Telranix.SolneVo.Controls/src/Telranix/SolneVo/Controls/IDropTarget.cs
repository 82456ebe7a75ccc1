/*
 * CanDrop returns a bool for a DragDropOptions value, and OnDropInfo takes the same options type
 * and returns nothing.
 */
namespace Telranix.SolneVo.Controls
{
    public interface IDropTarget
    {
        void OnDropInfo(DragDropOptions options);
        bool CanDrop(DragDropOptions options);
    }

}
