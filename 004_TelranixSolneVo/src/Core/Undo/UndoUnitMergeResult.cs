namespace Telranix.SolneVo.Core.Undo
{
    /// <summary>
    /// Results returned by IUndoUnit.Merge.
    /// </summary>
    public enum UndoUnitMergeResult
    {
        MergedIntoOneUnit,
        MergedIntoNothing,
        CouldNotMerge
    }
}
