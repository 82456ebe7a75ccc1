namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    /// <summary>
    /// Raised by a <see cref="SelectionModel"/> when its geometry changes.
    /// </summary>
    public delegate void GeometrySelectionChangedEventHandler(SelectionModel sender, GeometrySelectionChangedEventArgs e);
}
