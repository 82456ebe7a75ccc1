namespace Telranix.SolneVo.Core.Undo
{
    /// <summary>
    /// Results returned by IUndoUnit.Merge.
    /// </summary>
    public enum UndoUnitMergeResult
    {
        MergedIntoOneUnit,
        MergedIntoNothing,
        CouldNotMerge,
        // Names used by the modules' undo units for the same three results.
        Merged = MergedIntoOneUnit,
        Mergeable = MergedIntoOneUnit,
        Nop = MergedIntoNothing,
        Void = MergedIntoNothing,
        NotMerged = CouldNotMerge,
        Unmergeable = CouldNotMerge
    }
}
