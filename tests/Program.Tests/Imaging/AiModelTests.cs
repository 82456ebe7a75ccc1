using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.AI;
using Xunit;
using static Program.Tests.Imaging.OnnxModel;

namespace Program.Tests.Imaging
{
    // The AI jobs (remove background, sky, erase, object detection) run real ONNX graphs written
    // by OnnxModel, so the pixel reading, model shapes and mask writing are those of the program.
    public class AiModelTests : IDisposable
    {
        private readonly List<GCHandle> _pins = new List<GCHandle>();
        private readonly DirectoryInfo _dir = Directory.CreateTempSubdirectory("imaging-ai");

        public void Dispose()
        {
            _pins.ForEach(p => p.Free());
            _dir.Delete(true);
        }

        private IntPtr Pin(Array array)
        {
            var handle = GCHandle.Alloc(array, GCHandleType.Pinned);
            _pins.Add(handle);
            return handle.AddrOfPinnedObject();
        }

        private static byte[] Image(int width, int height, int bpp, Func<int, int, byte[]> pixel)
        {
            var image = new byte[width * height * bpp];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    pixel(x, y).CopyTo(image, (y * width + x) * bpp);
            return image;
        }

        private string IdentityModel(string fileName, params int[] dims)
        {
            string path = Path.Combine(_dir.FullName, fileName);
            Write(path, Node("Identity", new[] { "x" }, "y"), Input("x", dims), Output("y", dims));
            return path;
        }

        [Fact]
        public void RemoveBackgroundMaskFollowsTheRedChannelOfAnRgbImage()
        {
            // The model (4x4) hands back its input; the mask is its red plane, stretched to 0..255
            // and resized to the 8x8 image. CutoutHelper passes the photo's Rgb24 pixels: left
            // half red subject, right half blue background.
            IdentityModel(RemoveBgModel.ModelFileName, 1, 3, 4, 4);
            byte[] image = Image(8, 8, 3, (x, y) => x < 4 ? new byte[] { 255, 0, 0 } : new byte[] { 0, 0, 255 });
            var mask = new byte[8 * 8];

            using (var model = new RemoveBgModel(_dir.FullName))
                model.Segment(Pin(image), 8 * 3, Pin(mask), 8, 8, 8);

            for (int y = 0; y < 8; y++)
            {
                Assert.Equal(255, mask[y * 8]);
                Assert.Equal(0, mask[y * 8 + 7]);
            }
        }

        [Fact]
        public void SkyMaskIsTheSecondClassAndRefiningKeepsItsEdge()
        {
            // Two or more class planes: sky is the softmax of plane 1 (green here) over plane 0 (red).
            IdentityModel(SkyReplacement.ModelFileName, 1, 3, 8, 8);
            byte[] image = Image(8, 8, 3, (x, y) => y < 4 ? new byte[] { 0, 255, 0 } : new byte[] { 255, 0, 0 });
            var mask = new byte[8 * 8];

            using (var sky = new SkyReplacement(_dir.FullName))
                sky.Segment(Pin(image), 8 * 3, 8, 8, Pin(mask), 8, SkyReplacement.PostProcessing.Refine);

            // The mask is the foreground's alpha: sky 0, ground 255.
            Assert.All(mask.Take(32), v => Assert.True(v < 25, $"sky {v}"));
            Assert.All(mask.Skip(32), v => Assert.True(v > 230, $"ground {v}"));
        }

        private void InpaintingModel()
        {
            // Output = image (blanked in the hole by the program) + mask: the hole comes back white.
            Write(Path.Combine(_dir.FullName, ImageInpainting.ModelFileName),
                Node("Add", new[] { "image", "mask" }, "out"),
                Input("image", 1, 3, 8, 8), Input("mask", 1, 1, 8, 8), Output("out", 1, 3, 8, 8));
        }

        private byte[] Inpaint(bool blend)
        {
            byte[] image = Image(8, 8, 3, (x, y) => new byte[] { 100, 100, 100 });
            var hole = new byte[8 * 8];
            hole[2 * 8 + 2] = 255;
            hole[5 * 8 + 5] = 128;
            var output = new byte[8 * 8 * 3];
            using (var inpainting = new ImageInpainting(_dir.FullName))
                inpainting.Run(8, 8, Pin(image), 8 * 3, Pin(hole), 8, Pin(output), 8 * 3, blend);
            return output;
        }

        [Fact]
        public void InpaintingFillsTheHoleAndKeepsTheRest()
        {
            InpaintingModel();
            byte[] output = Inpaint(false);

            Assert.Equal(255, output[(2 * 8 + 2) * 3]);
            Assert.Equal(255, output[(5 * 8 + 5) * 3 + 2]);
            Assert.Equal(100, output[0]);
            Assert.Equal(100, output[(7 * 8 + 7) * 3 + 1]);
        }

        [Fact]
        public void InpaintingBlendWeighsTheFillByTheHoleValue()
        {
            InpaintingModel();
            byte[] output = Inpaint(true);

            Assert.Equal(255, output[(2 * 8 + 2) * 3]);
            Assert.Equal(178, output[(5 * 8 + 5) * 3]); // 100 * 127/255 + 255 * 128/255
            Assert.Equal(100, output[(4 * 8 + 4) * 3]);
        }

        [Fact]
        public void InpaintingWithoutAModelFailsOnRunNotOnConstruction()
        {
            // The erase module builds ImageInpainting in a static field, before any model is there.
            var inpainting = new ImageInpainting(_dir.FullName);
            var buffer = new byte[8 * 8 * 3];

            Assert.Throws<FileNotFoundException>(() => inpainting.Run(8, 8, Pin(buffer), 24, Pin(buffer), 8, Pin(buffer), 24, false));
        }

        [Fact]
        public void InpaintingKeepsTheImageOfRowsPaddedTo64Bytes()
        {
            // The erase tool passes IppImage crops, whose rows are padded to 64 bytes: a 44 pixel
            // wide RGB crop (at the image edge) has a stride of 192, not 132. Pixels outside the
            // hole must come through unchanged.
            InpaintingModel();
            byte[] image = Image(64, 8, 3, (x, y) => new byte[] { (byte)x, 100, 200 });
            var hole = new byte[64 * 8];
            hole[3 * 64 + 20] = 255;
            var output = new byte[64 * 8 * 3];

            using (var inpainting = new ImageInpainting(_dir.FullName))
                inpainting.Run(44, 8, Pin(image), 192, Pin(hole), 64, Pin(output), 192, false);

            Assert.Equal(new byte[] { 10, 100, 200 }, output[30..33]);
            Assert.Equal(new byte[] { 43, 100, 200 }, output[129..132]);
        }

        private string ObjectDetectionModel()
        {
            // Masks (2 objects of 2x2) and class logits (2 objects x 3 classes) pass straight through.
            string path = Path.Combine(_dir.FullName, "sem_seg_head_w.pt");
            Write(path, Node("Identity", new[] { "m" }, "om"), Node("Identity", new[] { "c" }, "oc"),
                Input("m", 2, 2, 2), Input("c", 2, 3), Output("om", 2, 2, 2), Output("oc", 2, 3));
            return path;
        }

        [Fact]
        public void ObjectDetectionWritesOneMaskAndOneClassVectorPerObject()
        {
            var detection = new PhaseTwoObjectDetection(ObjectDetectionModel());
            var classes = Enumerable.Range(0, 3).Select(_ => new float[Enum.GetValues<DetectedObjectType>().Length]).ToArray();
            var masks = Enumerable.Range(0, 3).Select(_ => Enumerable.Repeat((byte)7, 4).ToArray()).ToArray();
            float[] predMasks = { 3f, -2f, -1f, 4f, -5f, 2f, 6f, -0.5f }; // logits, positive inside

            detection.Load();
            detection.Execute(2, 2, predMasks, new float[] { 1, 2, 3, 4, 5, 6 }, new float[4], new float[2],
                classes.Select(Pin).ToArray(), masks.Select(Pin).ToArray(), 2, 2, 2);
            detection.Unload();

            Assert.Equal(new byte[] { 255, 0, 0, 255 }, masks[0]);
            Assert.Equal(new byte[] { 0, 255, 255, 0 }, masks[1]);
            Assert.Equal(new byte[4], masks[2]);
            Assert.Equal(new[] { 4f, 5f, 6f, float.MinValue }, classes[1].Take(4));
            Assert.All(classes[2], c => Assert.Equal(float.MinValue, c));
        }

        [Fact]
        public void ObjectDetectionReadsAMaskOfLogitsAsLogitsThroughout()
        {
            // A mask holding logits (values outside 0..1) is inside wherever its logit is positive,
            // also where a logit happens to lie in 0..0.5.
            var detection = new PhaseTwoObjectDetection(ObjectDetectionModel());
            var mask = new byte[4];

            detection.Load();
            detection.Execute(2, 2, new[] { 3f, -2f, 0.3f, -0.3f, 0, 0, 0, 0 }, new float[6], new float[4], new float[2],
                new[] { Pin(new float[134]) }, new[] { Pin(mask) }, 2, 2, 2);

            Assert.Equal(new byte[] { 255, 0, 255, 0 }, mask);
        }

        [Fact]
        public void ObjectDetectionStopsWhenTheProgressCallbackAsks()
        {
            var detection = new PhaseTwoObjectDetection(ObjectDetectionModel());
            var steps = new List<PhaseTwoObjectDetectionProgress>();
            detection.SetProgressCallback((status, step, count) => { steps.Add(status); return status == PhaseTwoObjectDetectionProgress.PhaseTwoExecuted ? 1 : 0; });
            var mask = new byte[] { 7, 7, 7, 7 };

            detection.Load();
            detection.Execute(2, 2, new float[8], new float[6], new float[4], new float[2],
                new[] { Pin(new float[134]) }, new[] { Pin(mask) }, 2, 2, 2);

            Assert.Equal(new[] { PhaseTwoObjectDetectionProgress.PhaseTwoLoaded, PhaseTwoObjectDetectionProgress.PhaseTwoExecuting, PhaseTwoObjectDetectionProgress.PhaseTwoExecuted }, steps);
            Assert.Equal(new byte[] { 7, 7, 7, 7 }, mask);
        }
    }
}
