/*
 * CanDrag returns a bool for a DragDropOptions value, and OnDragInfo takes the same options type
 * and returns nothing.
 */
namespace Telranix.SolneVo.Controls
{
    public interface IDragSource
    {
        void OnDragInfo(DragDropOptions options);
        bool CanDrag(DragDropOptions options);
    }

}
