/*
 * Colour channel names with implicit values, Red at 0 through First at 11.
 */
using System;



namespace System.Windows.Media
{
    public enum Channel
    {
        Red,
        Green,
        Blue,
        Alpha,

        Gray,
        /// <summary>
        /// Index takes Gray's value of 4, so the two compare equal, and Unused continues at 5.
        /// </summary>
        Index = Gray,
        Unused,

        Cyan,
        Magenta,
        Yellow,
        Black,

        Undefined,

        First
    }
}
