using System.Windows;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Retrieved face informations
    /// </summary>
    public sealed class DetectedFace
    {
        /// <summary>
        /// Int32Rect is a value type, so the box is held by value and readers get their own copy.
        /// </summary>
        private Int32Rect faceBox;

        /// <summary>
        /// Builds a <see cref="DetectedFace"/>
        /// </summary>
        /// <returns>A new <see cref="DetectedFace"/></returns>
        internal DetectedFace(Int32Rect faceBox)
        {
            FaceBox = faceBox;
        }

        /// <summary>
        /// Gets the face's bounding box
        /// </summary>
        public Int32Rect FaceBox
        {
            get
            {
                return faceBox;
            }
            // Private setter keeps the face read-only to library users once constructed.
            private set
            {
                faceBox = value;
            }
        }
    }
}
