namespace Telranix.SolneVo.Imaging.SpacialFiltering;

/// <summary>
/// Sets all alpha values to full opaque.
/// </summary>
public class ResetAlphaOperator : OperatorBase
{
}
