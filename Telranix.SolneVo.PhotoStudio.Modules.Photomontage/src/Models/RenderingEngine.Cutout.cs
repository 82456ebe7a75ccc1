/*
 * Builds CutoutImage from the bitmap that a load stage has just published as Image. The cutout
 * runs as a long-running task on the engine's shared scheduler and cancellation token. Its
 * continuation on the synchronization context then sets CutoutImage and Ready, or LastError and
 * Faulted, or Canceled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
    public partial class RenderingEngine
    {
        private void CutOutBitmap(IppMemoryBitmap image)
        {
            // Check if the source image has opaque areas, if not, don't cut out.
            if (CutoutHelper.IsTransparent(image))
            {
                // Here CutoutImage becomes the very same object as Image, so HasOpaqueImage reads
                // false and no task is queued.
                CutoutImage = image;
                State = RenderingEngineState.Ready;

                return;
            }

            CancellationToken token = _cancellationTokenSource.Token;

            State = RenderingEngineState.CuttingOut;

            Task.Factory.StartNew(() =>
                {
                    IppMemoryBitmap result = CutoutHelper.CutoutImage(image, true, true, true, false, true, token);
                    // Freezing lets the continuation use the bitmap that was made on the worker
                    // thread.
                    result.Freeze();

                    return result;
                },
                token, TaskCreationOptions.LongRunning, _taskScheduler).ContinueWith(
                antecedant =>
                {
                    if (antecedant.IsFaulted)
                    {
                        LastError = antecedant.Exception;
                        State = RenderingEngineState.Faulted;
                    }
                    else if (antecedant.IsCanceled)
                    {
                        State = RenderingEngineState.Canceled;
                    }
                    else
                    {
                        CutoutImage = antecedant.Result;
                        State = RenderingEngineState.Ready;
                    }
                },
                TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
