/*
 * Builds a whole ICC profile in memory. Each tag is first serialised to its own byte array. The
 * tag bodies are then placed after the 128-byte header and the tag table, each padded to a 4-byte
 * boundary. Header, table and bodies are written in that order. Primaries come from the columns of
 * the colour space's to-PCS matrix, the white point is fixed, and one tone curve serves all three
 * channels. All numbers are written big-endian by the helpers at the end.
 */
using System;
using System.IO;
using System.Text;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Writes an ICC v2 RGB display profile (matrix/TRC form) for a DNG colour space, from its
    /// to-PCS matrix and gamma function.
    /// </summary>
    internal static class dng_icc_profile_writer
    {
        public static byte[] Write(dng_color_space space, string description)
        {
            dng_matrix m = space.MatrixToPCS;

            byte[] desc = DescTag(description);
            byte[] cprt = TextTag("No copyright, use freely");
            // The media white point is fixed at the same values as the header illuminant rather
            // than taken from the colour space.
            byte[] wtpt = XYZTag(0.9642, 1.0, 0.8249);
            // Column j of the to-PCS matrix is the XYZ of primary j, so red takes column 0.
            byte[] rXYZ = XYZTag(m[0][0], m[1][0], m[2][0]);
            byte[] gXYZ = XYZTag(m[0][1], m[1][1], m[2][1]);
            byte[] bXYZ = XYZTag(m[0][2], m[1][2], m[2][2]);
            byte[] trc = CurveTag(space.GammaFunction);

            string[] sigs = { "desc", "cprt", "wtpt", "rXYZ", "gXYZ", "bXYZ", "rTRC", "gTRC", "bTRC" };
            byte[][] data = { desc, cprt, wtpt, rXYZ, gXYZ, bXYZ, trc, trc, trc };

            // Bodies start after the 128-byte header, the 4-byte tag count and 12 bytes per table
            // entry: 128 + 4 + 12 × 9 = 240.
            int offset = 128 + 4 + 12 * sigs.Length;
            int[] offsets = new int[sigs.Length];
            using MemoryStream body = new MemoryStream();
            for (int i = 0; i < sigs.Length; i++)
            {
                // The three TRC tags share one curve.
                if (i > 6)
                {
                    // Tags 7 and 8 reuse the offset of tag 6, so the curve is stored once while
                    // the table still gives its size three times.
                    offsets[i] = offsets[6];
                    continue;
                }
                offsets[i] = offset + (int)body.Length;
                body.Write(data[i], 0, data[i].Length);
                // Padding keeps the next tag 4-byte aligned; the sizes in the table leave it out.
                while (body.Length % 4 != 0)
                    body.WriteByte(0);
            }

            // The total includes padding, so it matches the bytes written below.
            int size = offset + (int)body.Length;
            using MemoryStream ms = new MemoryStream(size);
            using BinaryWriter w = new BinaryWriter(ms);

            // Header
            U32(w, (uint)size);
            U32(w, 0);
            // Profile version 2.1.0 in the ICC version encoding.
            U32(w, 0x02100000);
            Sig(w, "mntr");
            Sig(w, "RGB ");
            Sig(w, "XYZ ");
            // Creation date left as zeros.
            w.Write(new byte[12]);
            Sig(w, "acsp");
            // Platform, flags, device maker, model and attributes are all zero.
            w.Write(new byte[24]);
            // Rendering intent 0.
            U32(w, 0);
            // PCS illuminant, the same D50 values used for wtpt.
            S15(w, 0.9642);
            S15(w, 1.0);
            S15(w, 0.8249);
            // Creator, profile ID and reserved bytes are zero, which ends the header at byte 128.
            w.Write(new byte[48]);

            // Tag table
            U32(w, (uint)sigs.Length);
            for (int i = 0; i < sigs.Length; i++)
            {
                Sig(w, sigs[i]);
                U32(w, (uint)offsets[i]);
                U32(w, (uint)data[i].Length);
            }

            w.Write(body.ToArray());
            w.Flush();
            return ms.ToArray();
        }

        private static byte[] DescTag(string text)
        {
            using MemoryStream ms = new MemoryStream();
            using BinaryWriter w = new BinaryWriter(ms);
            // Characters outside ASCII become '?'; the count written next includes the terminating
            // zero.
            byte[] ascii = Encoding.ASCII.GetBytes(text + "\0");
            Sig(w, "desc");
            U32(w, 0);
            U32(w, (uint)ascii.Length);
            w.Write(ascii);
            // Zero Unicode language and count, then 3 zero bytes for the ScriptCode code and
            // count, and its fixed 67-byte field.
            U32(w, 0);
            U32(w, 0);
            w.Write(new byte[3 + 67]);
            w.Flush();
            return ms.ToArray();
        }

        private static byte[] TextTag(string text)
        {
            using MemoryStream ms = new MemoryStream();
            using BinaryWriter w = new BinaryWriter(ms);
            Sig(w, "text");
            U32(w, 0);
            w.Write(Encoding.ASCII.GetBytes(text + "\0"));
            w.Flush();
            return ms.ToArray();
        }

        private static byte[] XYZTag(double x, double y, double z)
        {
            using MemoryStream ms = new MemoryStream();
            using BinaryWriter w = new BinaryWriter(ms);
            Sig(w, "XYZ ");
            U32(w, 0);
            S15(w, x);
            S15(w, y);
            S15(w, z);
            w.Flush();
            return ms.ToArray();
        }

        private static byte[] CurveTag(dng_1d_function gamma)
        {
            const int count = 1024;
            using MemoryStream ms = new MemoryStream();
            using BinaryWriter w = new BinaryWriter(ms);
            Sig(w, "curv");
            U32(w, 0);
            // An identity gamma writes a zero entry count, which ICC readers treat as a linear
            // curve.
            if (gamma.IsIdentity())
            {
                U32(w, 0);
            }
            else
            {
                // The TRC maps encoded values back to linear light.
                U32(w, count);
                for (int i = 0; i < count; i++)
                {
                    // Samples the inverse at 1024 even steps, i / 1023 from 0 to 1; each result is
                    // clamped to [0, 1] and scaled to 16 bits, so 0.5 becomes 32768.
                    double v = gamma.EvaluateInverse(i / (double)(count - 1));
                    U16(w, (ushort)Math.Round(Math.Max(0.0, Math.Min(1.0, v)) * 65535.0));
                }
            }
            w.Flush();
            return ms.ToArray();
        }

        private static void Sig(BinaryWriter w, string sig) => w.Write(Encoding.ASCII.GetBytes(sig));

        /// <summary>
        /// Big-endian, most significant byte first, as ICC requires.
        /// </summary>
        private static void U32(BinaryWriter w, uint v)
        {
            w.Write((byte)(v >> 24));
            w.Write((byte)(v >> 16));
            w.Write((byte)(v >> 8));
            w.Write((byte)v);
        }

        private static void U16(BinaryWriter w, ushort v)
        {
            w.Write((byte)(v >> 8));
            w.Write((byte)v);
        }

        /// <summary>
        /// s15Fixed16: the value × 65536, rounded and stored as a two's-complement word, so 0.9642
        /// gives 63190 (0xF6D6) and -0.5 gives 0xFFFF8000.
        /// </summary>
        private static void S15(BinaryWriter w, double v) => U32(w, unchecked((uint)(int)Math.Round(v * 65536.0)));
    }
}
