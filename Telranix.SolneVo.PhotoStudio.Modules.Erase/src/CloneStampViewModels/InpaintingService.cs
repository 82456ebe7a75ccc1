/*
 * Runs an AI inpainting model over raw image buffers away from the calling thread. A single
 * ImageInpainting instance, built with the Erase/Models folder under the modules directory, and a
 * single OrderedTaskScheduler are static and shared by every call. InpaintAsync returns nothing;
 * the model writes into the output bitmap.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.AI;
using Telranix.SolneVo.Imaging.BitmapSources;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CloneStampViewModels
{
    internal class InpaintingService
    {
        private static readonly TaskScheduler Scheduler = new OrderedTaskScheduler();
        private static readonly ImageInpainting Inpainting = new ImageInpainting(Path.Combine(DirectoryHelper.ModulesDirectory, "Erase", "Models"));
        public static async Task InpaintAsync(int width, int height, IppImage image, IppImage hole, IppMemoryBitmap output, bool blend, CancellationToken token = default)
        {
            // The continuation passes faults and cancellation from the run on to the caller and
            // resumes on the caller's synchronization context.
            await Task.Factory.StartNew(() => {
                // When the token is already cancelled, the task ends as cancelled before the model
                // runs; once Run has started, the token is not checked again.
                token.ThrowIfCancellationRequested();
                Inpainting.Run(width, height, image.Buffer, image.Stride, hole.Buffer, hole.Stride, output.Buffer, output.Stride, blend);
            }, token, TaskCreationOptions.LongRunning, Scheduler).ContinueWith(t => t.GetAwaiter().GetResult(), TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
