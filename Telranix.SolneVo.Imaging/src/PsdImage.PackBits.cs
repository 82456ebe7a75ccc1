using System;

namespace Telranix.SolneVo.Imaging
{
    public partial class PsdImage
    {
        /// <summary>
        /// Expands PackBits data (the PSD RLE): a header n of 0..127 copies the next n + 1 bytes, a
        /// header of -127..-1 repeats the next byte 1 - n times, and -128 is skipped. Decoding stops
        /// when the input is used up or the row is full.
        /// </summary>
        private static void PackBitsDecode(byte[] source, int offset, int count, Span<byte> destination)
        {
            int end = offset + count;
            int i = offset;
            int o = 0;
            while (i < end && o < destination.Length)
            {
                int n = (sbyte)source[i++];
                if (n >= 0)
                {
                    int length = System.Math.Min(n + 1, System.Math.Min(end - i, destination.Length - o));
                    source.AsSpan(i, length).CopyTo(destination.Slice(o));
                    i += n + 1;
                    o += length;
                }
                else if (n != -128 && i < end)
                {
                    int length = System.Math.Min(1 - n, destination.Length - o);
                    destination.Slice(o, length).Fill(source[i++]);
                    o += length;
                }
            }
        }
    }
}
