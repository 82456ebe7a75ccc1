namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Glyphs of the Fabric MDL2 Assets font; each value is the glyph's code point.
    /// </summary>
    public enum FabricSymbol
    {
        /// <summary>
        /// Members are not in code-point order; for example, Back at 0xE72B is declared after Share
        /// at 0xE72D. Range checks must use the values, not the declaration order.
        /// </summary>
        GlobalNavButton = 0xE700,
        ChevronDown = 0xE70D,
        ChevronUp = 0xE70E,
        Edit = 0xE70F,
        Add = 0xE710,
        Cancel = 0xE711,
        More = 0xE712,
        Settings = 0xE713,
        Mail = 0xE715,
        Filter = 0xE71C,
        Search = 0xE721,
        Share = 0xE72D,
        Back = 0xE72B,
        Forward = 0xE72A,
        Favicon = 0xE737,
        CheckMark = 0xE73E,
        Delete = 0xE74D,
        Save = 0xE74E,
        Up = 0xE74A,
        Down = 0xE74B,
        Undo = 0xE7A7,
        Redo = 0xE7A6,
        Info = 0xE946,
        Help = 0xE9CE,
        ChevronLeft = 0xE76B,
        ChevronRight = 0xE76C,
        Copy = 0xE8C8,
        Paste = 0xE77F,
        Photo2 = 0xEB9F,
    }
}
