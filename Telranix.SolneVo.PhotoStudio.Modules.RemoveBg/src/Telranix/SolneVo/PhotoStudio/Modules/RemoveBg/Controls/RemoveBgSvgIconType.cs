namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Controls
{
    /// <summary>
    /// The module's SVG icon kinds for RemoveBgSvgIcon; no icon of the module is named in code.
    /// </summary>
    public enum RemoveBgSvgIconType
    {
    }
}
