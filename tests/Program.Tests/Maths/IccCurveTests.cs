using System;
using System.Colorimetry;
using Xunit;

namespace Program.Tests.Maths
{
    // ICC 'curv' tags: one entry is a u8Fixed8 gamma, more entries a table sampled over 0..1.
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
    }
}
