/*
 * The two states an item can report through IDataItem.State.
 */
namespace Telranix.SolneVo.Controls.Helpers
{
    public enum DataItemState
    {
        Normal = 0,
        InProgress = 1,
    }
}
