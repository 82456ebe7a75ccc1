namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Glyphs of the regular Fluent symbol font.
    /// </summary>
    public enum FluentSymbolRegular
    {
        CheckboxCheckedSync20Regular,
    }
}
