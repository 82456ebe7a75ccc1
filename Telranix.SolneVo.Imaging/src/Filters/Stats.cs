/*
 * Finds the smallest and largest byte value across all channels of a bitmap. The pixels are
 * scanned once, on the first read of Minimum or Maximum, and the results are cached.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Filters
{
    public class Stats
    {
        private BitmapSource source;

        /// <summary>
        /// Set after the first scan, so later reads return the cached values even if the bitmap
        /// changes.
        /// </summary>
        private bool inited = false;

        private int channels;

        private int min = int.MaxValue;
        private int max = 0;

        /// <summary>
        /// Per-channel extremes, from which the overall minimum and maximum are taken after the
        /// scan.
        /// </summary>
        private int[] mins;
        private int[] maxs;

        public Stats(BitmapSource source)
        {
            this.source = source;
            channels = source.ChannelCount();
            mins = new int[channels];
            maxs = new int[channels];
        }

        public int Minimum
        {
            get
            {
                Init();
                return min;
            }
        }

        public int Maximum
        {
            get
            {
                Init();
                return max;
            }
        }

        private void Init()
        {
            if (!inited)
            {
                // With no pixels to scan, Minimum stays int.MaxValue and Maximum stays 0.
                min = int.MaxValue;
                max = 0;

                for (int i = 0; i < channels; ++i)
                {
                    mins[i] = int.MaxValue;
                    maxs[i] = 0;
                }

                int width = source.PixelWidth;
                source.ForEachRow((row) =>
                {
                    // Each row buffer is read as bytes with the channels interleaved per pixel, so
                    // this relies on one byte per channel.
                    byte[] pixels = (byte[])row.Pixels;
                    for (int x = 0; x < width; x++)
                    {
                        for (int i = 0; i < channels; i++)
                        {
                            byte v = pixels[x * channels + i];
                            if (v < mins[i])
                            {
                                mins[i] = v;
                            }
                            if (v > maxs[i])
                            {
                                maxs[i] = v;
                            }
                        }
                    }
                }, BitmapRowAccess.Read);

                for (int i = 0; i < channels; ++i)
                {
                    if (mins[i] < min)
                    {
                        min = mins[i];
                    }
                    if (maxs[i] > max)
                    {
                        max = maxs[i];
                    }
                }

                inited = true;
            }
        }
    }
}
