namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Row alignment, in bytes, of a copied IppImage. AnyAlignment packs the rows with no padding.
/// </summary>
public enum AlignmentEnum
{
    AnyAlignment = 1,
}
