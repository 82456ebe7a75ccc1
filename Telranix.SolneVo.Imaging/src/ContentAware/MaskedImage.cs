/*
 * Pairs a colour image with a same-sized boolean mask, both indexed [x, y], and builds new pairs
 * from it: full copies, copies with a cleared mask, blank or cropped images, and a half-size
 * version. Downsample makes each coarser level by averaging only unmasked pixels over a 5×5
 * window, and it marks a new pixel as masked when too little known colour is around it. GotMask
 * tells a caller whether any masked pixel remains. None of these methods change this instance's
 * arrays; each returns a new MaskedImage.
 */
using Telranix.SolneVo.Imaging.Utils;

namespace Telranix.SolneVo.Imaging.ContentAware
{
    public class MaskedImage
    {
        #region Static and constant members

        /// <summary>
        /// Five equal weights, so kernel[i] * kernel[j] is 1 everywhere and Downsample takes a
        /// plain average over the window.
        /// </summary>
        static int[] kernel = new int[] { 1, 1, 1, 1, 1 };
        #endregion

        #region Fields

        /// <summary>
        /// Width of source image
        /// </summary>
        public readonly int Width;

        /// <summary>
        /// Height of source image
        /// </summary>
        public readonly int Height;

        /// <summary>
        /// Source image
        /// </summary>
        public readonly Bgra8[,] Image;

        /// <summary>
        /// Indicator for whether the image is masked in the areas of interest.
        /// </summary>
        public readonly bool[,] Mask;
        #endregion

        #region Constructors
        /// <summary>
        /// Keeps the arrays themselves rather than copies, so later writes through either reference
        /// are seen by both. Width and Height come from the image's first and second dimensions,
        /// and the mask is indexed with the same bounds, so it must have the same shape.
        /// </summary>
        public MaskedImage(Bgra8[,] image, bool[,] mask)
        {
            this.Image = image;
            this.Mask = mask;

            this.Width = image.GetLength(0);
            this.Height = image.GetLength(1);
        }
        #endregion

        #region Public and internal members

        /// <summary>
        /// Scans every pixel and returns true at the first masked one; a mask with no true entry,
        /// or a zero-width or zero-height image, gives false.
        /// </summary>
        internal bool GotMask()
        {
            for (int x = this.Width - 1; x > -1; x--)
                for (int y = this.Height - 1; y > -1; y--)
                    if (this.Mask[x, y])
                        return true;
            return false;
        }

        /// <summary>
        /// Allocates new arrays and copies each element, so edits to the copy's image or mask do
        /// not reach this instance.
        /// </summary>
        internal MaskedImage Copy()
        {
            Bgra8[,] newImage = new Bgra8[this.Width, this.Height];
            bool[,] newMask = new bool[this.Width, this.Height];
            for (int y = this.Height - 1; y > -1; y--)
                for (int x = this.Width - 1; x > -1; x--)
                {
                    newImage[x, y] = this.Image[x, y];
                    newMask[x, y] = this.Mask[x, y];
                }
            return new MaskedImage(newImage, newMask);
        }

        /// <summary>
        /// Copies the pixels but pairs them with a newly allocated mask, which is all false, so
        /// every pixel of the result counts as known.
        /// </summary>
        internal MaskedImage CopyImageNoMask()
        {
            Bgra8[,] newImage = new Bgra8[this.Width, this.Height];
            for (int y = this.Height - 1; y > -1; y--)
                for (int x = this.Width - 1; x > -1; x--)
                    newImage[x, y] = this.Image[x, y];
            return new MaskedImage(newImage, new bool[this.Width, this.Height]);
        }

        /// <summary>
        /// Halves each dimension with a right shift, dropping an odd last row or column: a 7×5
        /// image gives 3×2. Each output pixel (newX, newY) comes from the 5×5 window centred on
        /// source pixel (2·newX, 2·newY), clipped at the borders.
        /// </summary>
        internal MaskedImage Downsample()
        {
            int newWidth = this.Width >> 1;
            int newHeight = this.Height >> 1;
            Bgra8[,] newImage = new Bgra8[newWidth, newHeight];
            bool[,] newMask = new bool[newWidth, newHeight];

            for (int y = 0, newY = 0; y < this.Height - 1; y += 2, newY++)
                for (int x = 0, newX = 0; x < this.Width - 1; x += 2, newX++)
                {
                    int imageX, imageY;
                    int r = 0;
                    int g = 0;
                    int b = 0;
                    int a = 0;
                    int n = 0;
                    int m = 0;
                    int nn = 0;
                    // nn counts the window pixels inside the image, m the masked ones among them,
                    // and n the total weight of the unmasked pixels that add colour.
                    for (int i = 0; i < kernel.Length; i++)
                    {
                        imageY = y + i - 2;
                        if (imageY < 0 || imageY >= this.Height)
                            continue;

                        for (int j = 0; j < kernel.Length; j++)
                        {
                            imageX = x + j - 2;
                            if (imageX < 0 || imageX >= this.Width)
                                continue;

                            nn++;
                            if (this.Mask[imageX, imageY])
                            {
                                m++;
                                continue;
                            }

                            int w = kernel[j] * kernel[i];
                            Bgra8 imageColor = this.Image[imageX, imageY];
                            r += w * imageColor.R;
                            g += w * imageColor.G;
                            b += w * imageColor.B;
                            a += w * imageColor.A;
                            n += w;
                        }
                    }

                    // The output is masked when no unmasked pixel contributed or more than three
                    // quarters of the in-bounds pixels were masked. At the corner (0, 0) only 9
                    // pixels fall inside, so 7 masked ones (7 > 6.75) mask the result; a full
                    // interior window of 25 needs 19.
                    if (n == 0 || m > 0.75 * nn)
                        newMask[newX, newY] = true;
                    else
                    {
                        Bgra8 newColor;
                        // Adding 0.5 before the byte cast rounds to nearest: r = 1005 over n = 8
                        // gives 125.625, stored as 126 rather than 125.
                        newColor.R = (byte)((double)r / n + 0.5);
                        newColor.G = (byte)((double)g / n + 0.5);
                        newColor.B = (byte)((double)b / n + 0.5);
                        newColor.A = (byte)((double)a / n + 0.5);
                        newImage[newX, newY] = newColor;
                    }
                }

            return new MaskedImage(newImage, newMask);
        }

        internal MaskedImage CropToWxH(int w, int h)
        {
            // The result gets a new all-false w×h mask, so any masked area of this instance is
            // dropped.
            return new MaskedImage(this.Image.Crop(w, h), new bool[w, h]);
        }

        /// <summary>
        /// Ignores this instance's contents and returns a default-filled w×h image with an
        /// all-false mask.
        /// </summary>
        internal MaskedImage New(int w, int h)
        {
            return new MaskedImage(new Bgra8[w, h], new bool[w, h]);
        }
        #endregion
    }
}
