namespace Telranix.SolneVo.Imaging.Helpers
{
    /// <summary>
    /// Element type of a lookup table made by ToneCurveHelper; Float tables take their sample count
    /// from the caller.
    /// </summary>
    public enum TableType
    {
        Byte,
        UShort,
        Float
    }
}
