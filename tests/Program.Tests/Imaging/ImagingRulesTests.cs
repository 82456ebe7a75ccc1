using System;
using System.IO;
using System.Text;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Crop;
using Telranix.SolneVo.Imaging.Primitives;
using Telranix.SolneVo.Imaging.Xmp;
using Xunit;

namespace Program.Tests.Imaging
{
    // Colour management, LUTs, metadata and crop ratios: the rules of the imaging engine that run
    // on plain values.
    public class ImagingRulesTests
    {
        [Fact]
        public void ProPhotoWhiteStaysWhiteInSrgbAndSrgbGammaRoundTrips()
        {
            // Raw rendering converts ProPhoto to sRGB through the PCS; both spaces are scaled to
            // the D50 white, so white must come out white.
            dng_vector white = dng_matrices.ProPhotoRGBToSRGB * new dng_vector_3(1, 1, 1);
            dng_vector red = dng_matrices.ProPhotoRGBToSRGB * (dng_matrices.SRGBToProPhotoRGB * new dng_vector_3(1, 0, 0));

            Assert.Equal(new[] { 1.0, 1.0, 1.0 }, new[] { white[0], white[1], white[2] }, (a, b) => Math.Abs(a - b) < 1e-6);
            Assert.Equal(new[] { 1.0, 0.0, 0.0 }, new[] { red[0], red[1], red[2] }, (a, b) => Math.Abs(a - b) < 1e-6);
            Assert.Equal(0.7354, dng_space_sRGB.Instance.GammaEncode(0.5), 4);
            Assert.Equal(0.5, dng_space_sRGB.Instance.GammaDecode(dng_space_sRGB.Instance.GammaEncode(0.5)), 9);
        }

        private static Lut3D Cube(string text) => Lut3D.Parse(new MemoryStream(Encoding.ASCII.GetBytes(text)));

        [Fact]
        public void CubeFileGivesTitleSizeAndEntriesInFileOrder()
        {
            Lut3D lut = Cube("# comment\nTITLE \"Warm\"\nDOMAIN_MIN 0 0 0\nLUT_3D_SIZE 2\n\n" +
                             "0 0 0\n1 0 0\n0 1 0\n1 1 0\n0 0 1\n1 0 1\n0 1 1\n0.5 0.25 1e-1\n");

            Assert.Equal("Warm", lut.Title);
            Assert.Equal(2, lut.Size);
            Assert.Equal(new[] { 0.5f, 0.25f, 0.1f }, lut.Data[21..]);
            Assert.False(lut.IsBlackAndWhite);
        }

        [Fact]
        public void CubeFileWithoutA3DSizeIsRefused()
        {
            Assert.Throws<NotSupportedException>(() => Cube("LUT_1D_SIZE 2\n0 0 0\n1 1 1\n"));
            Assert.Throws<InvalidDataException>(() => Cube("TITLE \"x\"\n0 0 0\n"));
        }

        [Fact]
        public void IccClutIsTurnedToRedFastestOrder()
        {
            // An ICC CLUT varies its first (red) input slowest: entry (r=1, g=0, b=0) is the 5th.
            byte[] clut = new byte[8 * 3];
            clut[4 * 3] = 255;
            var lut = new Lut3D();

            lut.InitFromClut(2, clut, false);

            Assert.Equal(1f, lut.Data[1 * 3]);
            Assert.Equal(0f, lut.Data[4 * 3]);
        }

        [Fact]
        public void ExifValuesParseFromTheirStoredForms()
        {
            // EXIF dates put colons in the date, and a broken one gives the minimum date, not an
            // exception; WIC packs a rational as denominator (high word) and numerator (low word).
            Assert.Equal("2020-01-02T03:04:05", new XmpDate("2020:01:02 03:04:05").GetValue());
            Assert.Equal("0001-01-01T00:00:00", new XmpDate("2020:01:xx 03:04:05").GetValue());
            Rational rational = new XmpRational(0x0000000A00000003UL).Value;
            Assert.Equal((3, 10), (rational.Numerator, rational.Denominator));
        }

        [Fact]
        public void MatrixArraysFollowTheirNamedOrder()
        {
            var m = new dng_matrix(2, 3);
            m[0][0] = 1; m[0][1] = 2; m[0][2] = 3;
            m[1][0] = 4; m[1][1] = 5; m[1][2] = 6;

            Assert.Equal(new[] { 1.0, 2, 3, 4, 5, 6 }, m.ToRowMajorArray());
            Assert.Equal(new[] { 1.0, 4, 2, 5, 3, 6 }, m.ToColumnMajorArray());
            Assert.Equal(new[] { 1f, 4, 2, 5, 3, 6 }, m.ToColumnMajorArray32());
        }

        [Fact]
        public void GpsDegreesAndDecimalMinutesGiveDecimalDegrees()
        {
            // 48 degrees 51.40 minutes south is 48 + 51.40/60.
            var gps = new GPS { GPSLatitude = new[] { new Rational(48, 1), new Rational(5140, 100) }, GPSLatitudeRef = "S" };

            Assert.Equal(-48.856667, gps.GetLatitude()!.Value, 5);
        }

        [Fact]
        public void CropRatiosAreNamedFromTheStringTableOrTheirAspect()
        {
            // The edit module's ratio list shows these names; an auto-named ratio follows Swap.
            var ratio = new AppCropRatio(new Rational(16, 9));

            Assert.Equal("Unconstrained", new CropRatio().Name);
            Assert.Equal("16:9", ratio.Name);
            ratio.Swap(true);
            Assert.Equal("9:16", ratio.Name);
        }

        [Fact]
        public unsafe void MattingCostOfEqualSamplesIsTheSquaredDistanceToTheBackground()
        {
            // Matting scores a foreground/background pair by the squared fitting error; when both
            // samples are the same colour the error is the squared distance to that colour.
            byte* image = stackalloc byte[] { 13, 14, 10 };
            byte* sample = stackalloc byte[] { 10, 10, 10 };

            Assert.Equal(25f, AlphaMattingMathHelper.ColorCostSq(image, sample, sample, out float alpha));
            Assert.Equal(0.5f, alpha);
            Assert.Equal(5f, AlphaMattingMathHelper.ColorCost(image, sample, sample, out _));
        }

        [Fact]
        public void LensNameApertureIsReadAfterAnEarlierF()
        {
            // Photo info falls back to the lens model name; the "f" of "AF-S" is no aperture.
            Assert.True(LensInfo.TryParseFromLensName("AF-S Nikkor 24-70mm f/2.8G", out LensInfo info));
            Assert.Equal(2.8, info.MaxAp.ToDouble(), 2);
        }

        [Fact]
        public void MetadataWithoutAValueReadsAsEmptyText()
        {
            Assert.Equal("", new MetadataProperty<string>().ToString());
            Assert.Equal("", new MetadataProperty<double?>().ToString());
        }

        [Fact]
        public void GammaOfOneIsTheIdentityBothWays()
        {
            // A linear ICC profile's tone curve is a single gamma of 1.
            var gamma = new dng_function_GammaEncode(1.0);

            Assert.Equal(0.25, gamma.Evaluate(0.25), 9);
            Assert.Equal(0.25, gamma.EvaluateInverse(0.25), 9);
        }

        [Fact]
        public void BrightPixelsMultiplyAsFractionsOfWhite()
        {
            // 50000 * 50000 is past int.MaxValue; the product is scaled back into 0..65535.
            PixelRgba128i product = new PixelRgba64(50000, 65535, 0) * new PixelRgba64(50000, 30000, 9);

            Assert.Equal((38147, 30000, 0), (product.R, product.G, product.B));
            Assert.Equal(38147, PixelRgba64.Multiply(new PixelRgba64(50000), new PixelRgba64(50000)).R);
        }

        [Fact]
        public void DeletedVertexTakesItsEdgesAlong()
        {
            // Deleting a vertex, alone or in a range, drops the edges into and out of it.
            var graph = new DirectedGraph<int, float>();
            graph.AddVertices(new[] { 1, 2, 3, 4 });
            graph.AddEdge(1, 2, 0.5f);
            graph.AddEdge(2, 3, 0.25f);
            graph.AddEdge(3, 4, 0.75f);

            Assert.True(graph.DeleteVertex(2));
            Assert.Equal(1, graph.EdgeCount());
            Assert.Equal(0, graph.Degrees(1));
            Assert.Empty(graph.AdjacentVertices(1));
            Assert.Throws<ArgumentException>(() => graph.GetWeight(2, 3));

            graph.DeleteVertices(new[] { 4 });
            Assert.Equal(0, graph.EdgeCount());
            Assert.Equal(0, graph.OutDegrees(3));

            // An edge added twice keeps its weight until its last copy is deleted.
            graph.AddEdge(1, 3, 0.5f);
            graph.AddEdge(1, 3, 0.5f);
            graph.DeleteEdge(1, 3);
            Assert.True(graph.AreAdjacent(1, 3));
            Assert.Equal(0.5f, graph.GetWeight(1, 3));
            graph.DeleteEdge(1, 3);
            Assert.Throws<ArgumentException>(() => graph.GetWeight(1, 3));
        }

        [Fact]
        public void ChromaticAdaptationTakesTheSourceWhiteToTheDestinationWhite()
        {
            var d65 = new dng_vector_3(0.95047, 1, 1.08883);
            var d50 = new dng_vector_3(0.96422, 1, 0.82521);
            foreach (var method in new[] { System.Windows.Media.AdaptationMethod.Bradford, System.Windows.Media.AdaptationMethod.VonKries })
            {
                dng_vector white = dng_matrix.CreateChromaticAdaptation(d65, d50, method) * d65;
                for (int i = 0; i < 3; i++)
                    Assert.Equal(d50[i], white[i], 6);
            }

            // SetIdentity clears what the matrix held before.
            var m = new dng_matrix_3by3(1, 2, 3, 4, 5, 6, 7, 8, 9);
            m.SetIdentity(3);
            Assert.True(m.IsIdentity());
        }
    }
}
