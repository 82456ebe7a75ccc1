namespace Telranix.SolneVo.Imaging.SpacialFiltering;

/// <summary>
/// cut region with mask
/// </summary>
public class CutOperator : OperatorBase
{
}
