namespace Telranix.SolneVo.PhotoStudio.Modules.Erase
{
    /// <summary>
    /// How a newly drawn shape is combined with the current selection. Add, Intersect and Exclude
    /// keep the values of <see cref="System.Windows.Media.GeometryCombineMode"/> (Union, Intersect,
    /// Exclude), because the selection model casts one into the other; Union and Remove are the
    /// names the cursors and adorners use for Add and Exclude. New marks a plain brush that
    /// selects nothing (clone stamp).
    /// </summary>
    public enum SelectionCombineMode
    {
        Add = 0,
        Union = Add,
        Intersect = 1,
        Exclude = 3,
        Remove = Exclude,
        Replace = 4,
        New = 5
    }
}
