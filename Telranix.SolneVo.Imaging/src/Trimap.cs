/*
 * Holds an image and a matte whose known regions are expanded natively, along with the coordinates
 * and bounding box of the pixels left unknown. The constructor fills an array sized from the
 * expansion's count, one image part after another.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public partial class Trimap
    {
        readonly private IppImage matte;
        readonly private IppImage image;
        readonly private Int32Point[] unkwownPoints;
        private Int32Rect unkownBounds;
        private int unknownBorders;

        /// <summary>
        /// Splits the image into an inner rectangle inset by the offset, then a full-width top
        /// band, a full-width bottom band, and left and right columns level with the inner
        /// rectangle. For a 100x80 image with offset (6,6,10,10), the top band is (0,0,100,6) and
        /// the bottom band is (0,70,100,10).
        /// </summary>
        private Int32Rect[] getImageParts(Int32Size size, Int32Thickness offset)
        {
            var centerRect = new Int32Rect(offset.Left, offset.Top, size.Width - offset.Width, size.Height - offset.Height);
            var topLeft = new Int32Rect(0, 0, size.Width, offset.Top);
            var bottomRight = new Int32Rect(0, size.Height - offset.Bottom, size.Width, offset.Bottom);
            var rectLeft = new Int32Rect(0, offset.Top, offset.Left, centerRect.Height);
            var rectRight = new Int32Rect(size.Width - offset.Right, offset.Top, offset.Right, centerRect.Height);
            return new[] { centerRect, topLeft, bottomRight, rectLeft, rectRight };
        }

        unsafe public Trimap(BitmapSource image, BitmapSource trimap)
        {
            // load matte
            this.image = IppImage.Create(image);
            using (var tempImage = IppImage.Create(trimap))
            {
                matte = tempImage.Clone();
                unkownBounds = Int32Rect.Empty;
                // Writes the expanded trimap into matte, returns the number of unknown pixels and
                // sets unkownBounds.
                int count = IPP.ExpandKnown_8u_C1R((IntPtr)this.image,
                   this.image.Stride, IPP.GetChannelCount(this.image.Format),
                   (IntPtr)tempImage, tempImage.Stride,
                   (IntPtr)matte, matte.Stride,
                   matte.Size, 10, 5, ref unkownBounds);

                unkwownPoints = new Int32Point[count];
                fixed (Int32Point* points = unkwownPoints)
                {
                    var current = points;
                    // The inner part comes first, and unknownBorders keeps its count, so points
                    // from that index onward come from the edge strips; current advances by each
                    // part's count, so the parts fill the array one after another.
                    var parts = getImageParts(matte.Size, new Int32Thickness(6, 6, 10, 10));

                    for (int i = 0; i < parts.Length; i++)
                    {
                        var rect = parts[i];

                        int n = IPP.GetUnknownCoordinates_8u_C1R((IntPtr)matte, matte.Stride, rect.TopLeft(), rect.Size(), current);

                        if (i == 0)
                            unknownBorders = n;

                        current = current + n;

                        count -= n;
                    }
                }
            }
        }

        public Int32Point[] UnknownPoints => unkwownPoints;


        public Int32Rect UnknownBounds => unkownBounds;

        public override string ToString()
        {
            int size = matte.Width * matte.Height;
            // Ratio of unknown points to all pixels, formatted as a whole percentage.
            var percent = (((double)UnknownPoints.Length) / size);
            return $"Trimap #pixels={size} %unknown={percent:P0}";
        }

        private int iRenderType;

        public int RenderType { get => iRenderType; set => iRenderType = value; }

        public event SharedMattingProgressEventHandler? Progress;
    }
}
