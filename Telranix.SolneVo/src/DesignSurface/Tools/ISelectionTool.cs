namespace Telranix.SolneVo.DesignSurface.Tools;

/// <summary>
/// Marks a tool whose behavior selects elements.
/// </summary>
public interface ISelectionTool
{
}
