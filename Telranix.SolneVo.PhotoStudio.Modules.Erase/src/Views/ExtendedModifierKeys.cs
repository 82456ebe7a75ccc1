using System;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Views
{
    /// <summary>
    /// Values are single bits so keys combine with bitwise OR. Apple shares the Windows bit, so the
    /// two cannot be told apart and either name matches the same flag.
    /// </summary>
    [Flags]
    public enum ExtendedModifierKeys
    {
        /// <summary>
        /// No modifier keys.
        /// </summary>
        None = 0,
        /// <summary>
        /// The ALT key.
        /// </summary>
        Alt = 1,
        /// <summary>
        /// The CTRL key.
        /// </summary>
        Control = 2,
        /// <summary>
        /// The SHIFT key.
        /// </summary>
        Shift = 4,
        /// <summary>
        /// The windows key.
        /// </summary>
        Windows = 8,
        /// <summary>
        /// The Apple key.
        /// </summary>
        Apple = Windows,
        /// <summary>
        /// The SPACE key.
        /// </summary>
        Space = 16,
    }
}
