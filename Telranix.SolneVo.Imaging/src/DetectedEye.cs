using System.Windows;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Retrieved eye informations
    /// </summary>
    public sealed class DetectedEye
    {
        /// <summary>
        /// Held by value like the face box; changing a copy obtained from EyeBox never alters this
        /// eye.
        /// </summary>
        private Int32Rect eyeBox;

        /// <summary>
        /// Builds a <see cref="DetectedEye"/>
        /// </summary>
        /// <returns>A new <see cref="DetectedEye"/></returns>
        internal DetectedEye(Int32Rect eyeBox)
        {
            EyeBox = eyeBox;
        }

        /// <summary>
        /// Gets the eye's bounding box
        /// </summary>
        public Int32Rect EyeBox
        {
            get
            {
                return eyeBox;
            }
            // Private so the eye box cannot change after construction from outside.
            private set
            {
                eyeBox = value;
            }
        }
    }
}
