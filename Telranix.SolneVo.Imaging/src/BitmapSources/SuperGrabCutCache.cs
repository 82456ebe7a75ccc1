/*
 * Refines a single-channel 8-bit mask region by region with GrabCut over an image pyramid.
 * AnalyseAndExtract warps the whole mask to a pyramid level's size and writes the requested region
 * into the caller's buffer. At levels below the mask's own level it stops there. Otherwise it
 * skips extraction when the region is already binary or almost all on one half of the value range.
 * When it does extract, it turns 0..255 values into GrabCut labels, runs GrabCut on a 3-channel
 * copy of the source region, and maps the labels back to 0/255. A static constructor builds the
 * lookup tables once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public partial class SuperGrabCutCache
    {
        /// <summary>
        /// Label values used in the mask during GrabCut: sure background, sure foreground, probable
        /// background and probable foreground.
        /// </summary>
        public const byte GC_BGD = 0x0;
        public const byte GC_FGD = 0x1;
        public const byte GC_PR_BGD = 0x2;
        public const byte GC_PR_FGD = 0x3;

        private static byte[] GC_BGD_TO_PRFGD_TABLE;
        private static byte[] GC_FGD_TO_PRBGD_TABLE;
        private static byte[] GC_PRFGD_TO_GCFGD_TABLE;
        private static byte[] GC_PRBGD_TO_GCBGD_TABLE;

        List<IppMemoryBitmap> sourceBitmapPyr;
        private IppImage m_Mask;
        /// <summary>
        /// The pyramid index whose size equals the mask's, or -1 when none does. With -1 no level
        /// is below it, so extraction is never skipped by level.
        /// </summary>
        private int m_MinLevelForExtraction;

        private TileManager tileManagerMain;
        private static int s_InstanceCount;

        private int m_InstanceId;
        private Cache m_ImgCache;

        public System.Version Version { get; private set; }

        public IppImage Mask { get { return m_Mask; } }

        static SuperGrabCutCache()
        {
            GC_BGD_TO_PRFGD_TABLE = new byte[256];
            GC_FGD_TO_PRBGD_TABLE = new byte[256];
            GC_PRFGD_TO_GCFGD_TABLE = new byte[256];
            GC_PRBGD_TO_GCBGD_TABLE = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                // Odd labels (sure and probable foreground) map to 255 and even labels map to 0.
                GC_BGD_TO_PRFGD_TABLE[i] = (byte)(((i & 1) != 0) ? 255 : 0);
                // Traced: 0 maps to 0 (sure background), 1..127 to 2, 128..254 to 3, and 255 to 1
                // (sure foreground).
                GC_FGD_TO_PRBGD_TABLE[i] = (byte)((i >= 128) ? ((i == 255) ? 1 : 3) : ((i == 0) ? 0 : 2));
                // Values 0..3 are kept unchanged, and every other value becomes the given label.
                GC_PRBGD_TO_GCBGD_TABLE[i] = (byte)((i < 4) ? i : GC_PR_BGD);
                GC_PRFGD_TO_GCFGD_TABLE[i] = (byte)((i < 4) ? i : GC_PR_FGD);
            }
        }

        public SuperGrabCutCache(IEnumerable<BitmapSource> imagePyr, IppImage mask, Version version)
        {
            m_ImgCache = new Cache(300);
            Version = version;
            // Each instance takes the next value of a static counter that starts at 0.
            m_InstanceId = s_InstanceCount++;

            // Only IppMemoryBitmap entries are kept, while the tile manager counts every entry.
            // Level indices therefore agree only when every entry is of that type.
            sourceBitmapPyr = imagePyr.OfType<IppMemoryBitmap>().ToList();

            m_Mask = mask;
            m_MinLevelForExtraction = FindLevel(m_Mask.Size);

            tileManagerMain = new TileManager(imagePyr.Select(bs => new Int32Size(bs.PixelWidth, bs.PixelHeight)).ToList(), 256, 0, 0, 0);

            // This check runs after all fields are assigned. A mask in another format throws
            // ArgumentOutOfRangeException.
            if (mask.Format != IppFormat.ippFormat_8u_C1)
                throw new ArgumentOutOfRangeException("mask", "mask format must be ippFormat_8u_C1");
        }

        /// <summary>
        /// A linear search that returns the first level whose size matches exactly, or -1 if none
        /// does. For example, levels 2000x1000 and 1000x500 with size 1000x500 return 1.
        /// </summary>
        public int FindLevel(Int32Size size)
        {
            int level = 0;
            while (level < sourceBitmapPyr.Count)
            {
                if (size.Width == sourceBitmapPyr[level].PixelWidth &&
                     size.Height == sourceBitmapPyr[level].PixelHeight)
                    break;
                ++level;
            }

            return (level == sourceBitmapPyr.Count) ? -1 : level;
        }

        private bool AnalyseAndExtract(int levelAtLocationMask, Int32Rect locationMask, IntPtr maskBuffer, int maskStride, int iterCount)
        {
            Int32Size mainTileLevelSize = tileManagerMain.ImageSizeAtLevel(levelAtLocationMask);

            // Scales the mask to the level's size. For example, a 500x250 mask at level 2000x1000
            // gives factors 4 and 4.
            double[,] transMat = new double[2, 3] {
                { (double)mainTileLevelSize.Width/m_Mask.Width,0,0 },
                { 0,(double)mainTileLevelSize.Height/m_Mask.Height,0 }
            };
            Int32Size locationMaskSize = locationMask.Size();
            Int32Rect rectDst = new Int32Rect(0, 0, locationMaskSize.Width, locationMaskSize.Height);
            // Only the locationMask area is written into maskBuffer, offset by its top-left
            // corner. Border pixels are replicated.
            IPP.WarpAffineLinear_8u_C1R((IntPtr)m_Mask, m_Mask.Size, m_Mask.Stride, maskBuffer, mainTileLevelSize, maskStride, locationMask.TopLeft(), locationMaskSize, transMat,
                IppiWarpDirection.ippWarpForward, IppiBorderType.ippBorderRepl, new double[1], false);

            // Levels with an index below the mask's own level receive only the warped mask, with
            // no extraction.
            if (levelAtLocationMask < m_MinLevelForExtraction)
                return true;

            int[] histo = ComputeMaskHistogram(maskBuffer, maskStride, locationMaskSize, 256);

            // no extraction when the mask is already binary or almost entirely on one side
            int surface = locationMaskSize.Width * locationMaskSize.Height;
            bool extractionIsRequired = true;
            if (histo[0] + histo[255] == surface)
            {
                extractionIsRequired = false;
            }
            else
            {
                int probablyPixels = 0;
                int definitivePixel = 0;
                // The lower half counts values 0..127 and the upper half counts 128..255.
                for (int i = 0; i < 128; ++i)
                {
                    probablyPixels += histo[i];
                    definitivePixel += histo[128 + i];
                }
                if (Math.Max(definitivePixel, probablyPixels) >= surface - 5)
                {
                    extractionIsRequired = false;
                }
            }

            if (extractionIsRequired)
            {
                // convert the 0..255 mask to grabcut labels
                ComputeMaskLastStep(maskBuffer, maskStride, locationMaskSize, GC_FGD_TO_PRBGD_TABLE);
                // If this returns false, the buffer already holds labels 0..3 rather than 0/255.
                if (sourceBitmapPyr[levelAtLocationMask].IsDisposed)
                    return false;
                try
                {
                    IppImage clone;
                    // The region is copied to 8-bit three-channel for GrabCut and released by the
                    // using block. rectDst spans the whole buffer from (0,0).
                    using (clone = new IppImage(sourceBitmapPyr[levelAtLocationMask], locationMask, 0, IppFormat.ippFormat_8u_C3, true))
                    {
                        CV.GrabCut_8u_C3C1R(clone, clone.Stride, maskBuffer, maskStride, rectDst, iterCount);
                    }

                    // convert grabcut labels back to a 0/255 mask
                    ComputeMaskLastStep(maskBuffer, maskStride, locationMaskSize, GC_BGD_TO_PRFGD_TABLE);
                }
                catch (Exception)
                {
                    // Any exception yields false, and the buffer may still hold labels.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Pins the array so the native call can write counts straight into it, then frees the pin.
        /// binCount+1 levels spanning 0..binCount give one bin per value when binCount is 256.
        /// </summary>
        private int[] ComputeMaskHistogram(IntPtr buffer, int stride, Int32Size bufferSize, int binCount)
        {
            int[] histo = new int[binCount];
            GCHandle histoHandle = GCHandle.Alloc(histo, GCHandleType.Pinned);
            IPP.Histogram_8u_C1R(buffer, stride, new Int32Rect(0, 0, bufferSize.Width, bufferSize.Height), histoHandle.AddrOfPinnedObject(), IntPtr.Zero, binCount + 1, 0, binCount, true);
            histoHandle.Free();
            return histo;
        }
    }
}
