/*
 * Naming helper that gives a name and an undo description for an object.
 */
namespace Telranix.SolneVo.DesignSurface.ViewModels
{
    public interface ISelectionSetNamingHelper
    {
        string GetUndoString(object obj);
        string Name { get; }
    }
}
