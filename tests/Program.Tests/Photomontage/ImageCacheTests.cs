using System;
using System.Runtime.CompilerServices;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Caching;
using Xunit;

namespace Program.Tests.Photomontage
{
    // ImageCache is the process-wide store the montage keeps its loaded bitmaps in (as weak
    // references), under their paths. It is static, so each test removes the keys it added.
    public class ImageCacheTests
    {
        private const int MaxCount = 300;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference DeadReference()
        {
            var reference = new WeakReference(new object());
            return reference;
        }

        [Fact]
        public void StoresByPathAndNeverReplacesAnEntry()
        {
            var first = new WeakReference(new object());
            try
            {
                ImageCache.Add("montage/a.png", first);
                ImageCache.Add("montage/a.png", new WeakReference(new object()));

                Assert.Same(first, ImageCache.Get("montage/a.png"));

                ImageCache.Remove("montage/a.png");
                Assert.Null(ImageCache.Get("montage/a.png"));
            }
            finally
            {
                ImageCache.Remove("montage/a.png");
            }
        }

        [Fact]
        public void FullCacheDropsOnlyDeadReferencesToMakeRoom()
        {
            try
            {
                for (int i = 0; i < MaxCount; i++)
                    ImageCache.Add("full/" + i, new object());

                // Every entry is alive: the new one is not stored.
                ImageCache.Add("full/extra", new object());
                Assert.Null(ImageCache.Get("full/extra"));

                // One entry becomes a collected weak reference: it is dropped and the new one fits.
                ImageCache.Remove("full/0");
                ImageCache.Add("full/0", DeadReference());
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                ImageCache.Add("full/extra", "kept");
                Assert.Equal("kept", ImageCache.Get("full/extra"));
                Assert.Null(ImageCache.Get("full/0"));
                Assert.NotNull(ImageCache.Get("full/1"));
            }
            finally
            {
                for (int i = 0; i < MaxCount; i++)
                    ImageCache.Remove("full/" + i);
                ImageCache.Remove("full/extra");
            }
        }
    }
}
