using System;
using System.Colorimetry;
using System.Text;
using Xunit;

namespace Program.Tests.Maths
{
    // ICC tags. 'curv': one entry is a u8Fixed8 gamma, more entries a table sampled over 0..1.
    // 'mluc': text records, each at an offset from the start of its tag.
    public class IccCurveTests
    {
        private static byte[] Curve(params ushort[] entries)
        {
            byte[] bytes = new byte[12 + entries.Length * 2];
            "curv"u8.CopyTo(bytes);
            bytes[11] = (byte)entries.Length;
            for (int i = 0; i < entries.Length; i++)
            {
                bytes[12 + i * 2] = (byte)(entries[i] >> 8);
                bytes[13 + i * 2] = (byte)entries[i];
            }
            return bytes;
        }

        [Fact]
        public void SingleEntryIsAGamma()
        {
            IccTagCurve curve = IccTagCurve.Parse(Curve(0x0233), 0, out int read);

            Assert.Equal(14, read);
            Assert.Equal(Math.Pow(0.5, 0x0233 / 256.0), curve.Apply(0.5f), 4);
            Assert.False(curve.IsIdentity());
            Assert.True(IccTagCurve.Parse(Curve(0x0100), 0, out _).IsIdentity());
        }

        [Fact]
        public void SampledTableInterpolates()
        {
            IccTagCurve curve = IccTagCurve.Parse(Curve(0, 0x4000, 0xffff), 0, out int read);

            Assert.Equal(18, read);
            Assert.Equal((0x4000 / 65535f + 1f) / 2f, curve.Apply(0.75f), 4);
            Assert.Equal(1f, curve.Apply(2f));
        }

        [Fact]
        public void CountPastTheDataIsRefused()
        {
            byte[] bytes = Curve(1, 2);
            bytes[11] = 200;

            Assert.Throws<ArgumentOutOfRangeException>(() => IccTagCurve.Parse(bytes, 0, out _));
        }

        [Fact]
        public void DescriptionWithSeveralLanguagesReadsTheFirstRecordsText()
        {
            // A v4 'mluc' tag (the profile name shown for a colour profile) with two language
            // records; each record's offset counts from the start of the tag, here 4 bytes in.
            byte[] en = Encoding.BigEndianUnicode.GetBytes("Display");
            byte[] fr = Encoding.BigEndianUnicode.GetBytes("Affichage");
            byte[] bytes = new byte[4 + 40 + en.Length + fr.Length];
            Encoding.ASCII.GetBytes("mluc").CopyTo(bytes, 4);
            bytes[4 + 11] = 2;
            bytes[4 + 15] = 12;
            Encoding.ASCII.GetBytes("enUS").CopyTo(bytes, 4 + 16);
            bytes[4 + 16 + 7] = (byte)en.Length;
            bytes[4 + 16 + 11] = 40;
            Encoding.ASCII.GetBytes("frFR").CopyTo(bytes, 4 + 28);
            bytes[4 + 28 + 7] = (byte)fr.Length;
            bytes[4 + 28 + 11] = (byte)(40 + en.Length);
            en.CopyTo(bytes, 4 + 40);
            fr.CopyTo(bytes, 4 + 40 + en.Length);

            Assert.Equal("Display", ICCProfile.ToString(bytes, 4, bytes.Length - 4));
        }
    }
}
