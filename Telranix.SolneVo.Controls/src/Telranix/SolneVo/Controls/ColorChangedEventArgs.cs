/*
 * Event data for a color change, holding the color before and after the change as read-only values
 * fixed when the object is built.
 */
using System;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public sealed class ColorChangedEventArgs : EventArgs
    {
        private readonly Color _newColor;
        private readonly Color _oldColor;

        /// <summary>
        /// Internal, so only code in this assembly can create these arguments.
        /// </summary>
        internal ColorChangedEventArgs(Color oldColor, Color newColor)
        {
            _oldColor = oldColor;
            _newColor = newColor;
        }
        public Color NewColor
        {
            get { return _newColor; }
        }

        public Color OldColor
        {
            get { return _oldColor; }
        }
    }
}
