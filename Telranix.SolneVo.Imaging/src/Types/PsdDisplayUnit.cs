namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Units of the PSD ResolutionInfo resource (1 = inches / pixels per inch, 2 = cm / pixels per cm).
    /// </summary>
    public enum PsdDisplayUnit
    {
        Inches = 1,
        Centimeters = 2,
        Points = 3,
        Picas = 4,
        Columns = 5
    }
}
