/*
 * Runs sky replacement editing for one document. The constructor takes the image size from the
 * given source or from the file, builds a palette trimap of that size, and starts a
 * RenderingEngine loading in the background, reporting progress through long-running-operation
 * events. Engine state changes move the UI from loading to AI loading to ready. At ready, the
 * trimap is filled from the engine's sky mask, parameter changes are watched, and render requests
 * are merged so that at most one render starts per WPF frame. Export, print and compatible-bitmap
 * output all build a full-size layer from the first pyramid level, the engine mask and a frozen
 * wrapper of the trimap made on the UI thread. Disposal unhooks the handlers and disposes the
 * engine.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Controls;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models.CustomBitmaps;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models.Corrections;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#nullable enable

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels
{
    public class SkyReplacementViewModel : PhotoStudioViewModel
    {
        /// <summary>
        /// Set to null during disposal by StopListenToModificationEvents. Every other member
        /// dereferences it with the null-forgiving operator.
        /// </summary>
        internal RenderingEngine? Engine;
        /// <summary>
        /// Started just before loading begins, stopped on every engine state change, and restarted
        /// only for states without an explicit case.
        /// </summary>
        private readonly Stopwatch sw;
        /// <summary>
        /// Dirty flag: set by RequestRender and consumed by the per-frame Rendering handler.
        /// </summary>
        private bool renderRequired;
        /// <summary>
        /// Backing field for Trimap, an Indexed8 bitmap the same size as the image.
        /// </summary>
        private WriteableBitmap? mask;
        /// <summary>
        /// Raised at the end of EngineOnStateChanged for every engine state, after any dialog has
        /// closed.
        /// </summary>
        private event EventHandler? stateChanged;
        private readonly int pixelWidth;
        private readonly int pixelHeight;
        /// <summary>
        /// Starts true and becomes false only when the engine reaches Ready, Faulted or Canceled.
        /// </summary>
        private bool isLoading = true;
        private bool isDrawing;
        private bool isProcessing;

        public SkyReplacementViewModel(SkyReplacementDocument document, BitmapSource? source, BitmapSource? thumb)
            : base(document)
        {
            // The size comes from the given source if there is one, otherwise from the stored
            // image size at the document path. If neither is available, construction throws before
            // any event is published or the engine is created.
            if (source is not null)
            {
                this.pixelWidth = source.PixelWidth;
                this.pixelHeight = source.PixelHeight;
            }
            else if (ThumbnailService.TryGetImageSize(Document.Path, out Int32Size size))
            {
                this.pixelWidth = size.Width;
                this.pixelHeight = size.Height;
            }
            else
            {
                throw new InvalidOperationException(PhotoStudio.Core.Properties.StringTable.CannotLoadImageError);
            }
            // Progress is indeterminate only when a source is given and it is not a
            // ProgressChainedBitmap. Loading from a path, or from a progress-chained source, gets
            // determinate progress fed by EngineOnLoadProgress.
            LongRunningOperationStartedPayload e = new LongRunningOperationStartedPayload
            {
                Message = PhotoStudio.Core.Properties.StringTable.Loading,
                IsIndeterminate = source is not null and not ProgressChainedBitmap
            };
            _eventAggregator.GetEvent<LongRunningOperationStartedEvent>().Publish(e);
            // The palette has 256 entries, all transparent except 0 (red), 128 (yellow) and 255
            // (green), so only those three trimap values are drawn visibly.
            List<Color> colors = new(256);
            for (int i = 0; i < 256; i++)
            {
                colors.Add(Colors.Transparent);
            }
            colors[0] = Colors.Red;
            colors[128] = Colors.Yellow;
            colors[255] = Colors.Green;
            this.Trimap = new WriteableBitmap(this.PixelWidth, this.PixelHeight, 96.0, 96.0, PixelFormats.Indexed8, new BitmapPalette(colors));
            this.Engine = new RenderingEngine();
            // Handlers are attached before LoadAsync starts so that events raised during loading
            // reach this view model.
            this.Engine.StateChanged += EngineOnStateChanged;
            this.Engine.LoadProgress += EngineOnLoadProgress;
            this.Engine.ProcessingChanged += EngineOnProcessingChanged;
            this.sw = Stopwatch.StartNew();
            if (source is not null)
            {
                this.Engine.LoadAsync(source, thumb);
            }
            else
            {
                this.Engine.LoadAsync(Document.Path);
            }
            this._eventAggregator.GetEvent<MarketplaceRefreshEvent>().Subscribe(new Action(OnMarketplaceRefresh));
        }
        /// <summary>
        /// Reloads the sky catalog. If no sky is selected yet, it picks the first non-Plus item, or
        /// leaves the id null when there is none.
        /// </summary>
        private void OnMarketplaceRefresh()
        {
            DataSource<SkyDataSource, SkyDataItem>.Reload();
            if (string.IsNullOrEmpty(this.Document.Settings.Sky.SkyId))
            {
                SkyDataItem? sky = DataSource<SkyDataSource, SkyDataItem>.Items.Where(i => !i.IsPlus).FirstOrDefault();
                this.Document.Settings.Sky.SkyId = sky?.UniqueId;
            }
        }

        private void EngineOnLoadProgress(RenderingEngine sender, Telranix.SolneVo.Imaging.ProgressEventArgs e)
        {
            // Scales the progress by 100 and rounds it: a progress of 0.426 is published as 43.
            LongRunningOperationProgressPayload p = new()
            {
                ProgressPercentage = (int)Math.Round(e.Progress * 100)
            };
            this._eventAggregator.GetEvent<LongRunningOperationProgressEvent>().Publish(p);
        }

        public override bool IsWatermarkVisible
        {
            // Checks run in this order: the service can turn the watermark off entirely, then the
            // base class can force it on, and only then do licences from Plus to Plus+2 hide it.
            // Any licence below Plus keeps it visible.
            get
            {
                if (!this._tryAndBuyService.DisplayWatermark)
                {
                    return false;
                }
                // show watermark by default.
                // if a license has been purchased, hide this watermark.
                if (base.IsWatermarkVisible)
                {
                    return true;
                }

                LicenseFlags licences = this.CurrentLicence;
                if (licences >= LicenseFlags.Plus && licences <= LicenseFlags.Plus + 2)
                {
                    return false;
                }
                return true;
            }
        }

        public WriteableBitmap? Trimap
        {
            get => this.mask;
            set => SetAndRaisePropertyChanged(ref this.mask, value);
        }

        private void EngineOnStateChanged(object? sender, EventArgs e)
        {
            this.sw.Stop();
            // At ImageFinalizing, the loading operation is closed and an AI-loading operation is
            // opened. The terminal states close that operation and clear IsLoading.
            switch (this.Engine!.State)
            {
                case RenderingEngineState.ThumbnailLoaded:
                    {
                        this.Thumbnail = this.Engine.Thumbnail;
                        break;
                    }
                case RenderingEngineState.ImageFinalizing:
                    {
                        this._eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Publish(new LongRunningOperationFinishedPayload(FeatureType.None));
                        LongRunningOperationStartedPayload cll_2 = new LongRunningOperationStartedPayload() { Message = StringTable.AiLoading, IsAiOperation = true };
                        this._eventAggregator.GetEvent<LongRunningOperationStartedEvent>().Publish(cll_2);
                        break;
                    }
                case RenderingEngineState.Ready:
                case RenderingEngineState.Faulted:
                case RenderingEngineState.Canceled:
                    this.IsLoading = false;
                    this._eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Publish(new LongRunningOperationFinishedPayload(FeatureType.AutoEnhance));
                    break;
                default:
                    {
                        this.sw.Restart();
                        break;
                    }
            }

            // Ready is handled a second time here, outside the switch. It starts listening, then
            // either signals a new source or shows a warning because no valid sky mask was found.
            // ShowDialog blocks, so StateChanged subscribers are notified only after the dialog is
            // dismissed.
            if (this.Engine!.State == RenderingEngineState.Ready)
            {
                StartListenToModificationEvents();

                if (this.Engine.IsSkyMaskValid)
                {
                    this.Document.SourceChanged();
                }
                else
                {
                    PSContentDialog dialog = new PSContentDialog();
                    dialog.Owner = Application.Current.MainWindow;
                    dialog.Title = StringTable.SkyReplacement_Name;
                    dialog.Header = StringTable.NoSkyDetected;
                    dialog.CloseButtonText = Telranix.SolneVo.Controls.Properties.StringTable.OK;
                    dialog.DefaultButton = ContentDialogButton.Close;
                    dialog.Severity = ContentDialogSeverity.Warning;
                    dialog.ShowDialog();
                }
            }

            this.stateChanged?.Invoke(this, EventArgs.Empty);
        }

        public RenderingEngineState State => this.Engine!.State;

        /// <summary>
        /// Explicit accessors forward to the private stateChanged field, which is raised from
        /// EngineOnStateChanged.
        /// </summary>
        public event EventHandler? StateChanged
        {
            add
            {
                this.stateChanged += value;
            }
            remove
            {
                this.stateChanged -= value;
            }
        }

        public bool IsSkyDetected => this.Engine!.IsSkyMaskValid;

        protected override void InitializeCommands()
        {
            base.InitializeCommands();
        }

        public int PixelWidth => this.pixelWidth;

        public int PixelHeight => this.pixelHeight;

        /// <summary>
        /// The mask is filled before the handlers are attached so the first render sees it.
        /// RequestRender queues that first render for the next frame.
        /// </summary>
        private void StartListenToModificationEvents()
        {
            UpdateMask();
            this.Document.ParametersChanged += this.OnParametersChanged;
            CompositionTarget.Rendering += CompositionTarget_Rendering;
            RequestRender();
        }

        private void UpdateMask()
        {
            if (Engine!.IsSkyMaskValid)
            {
                // The band width is 1.5% of the shorter side, rounded and clamped to the range
                // 3–100. For example: 4000x3000 gives 45, 100x100 gives round(1.5)=2 and is raised
                // to 3, and a shorter side of 10000 gives 150, capped at 100.
                int band = Math.Max(3, Math.Min(100, (int)Math.Round(Math.Min(this.mask!.PixelWidth, this.mask.PixelHeight) * 0.015)));
                AlphaToTrimapBitmap trimap = new AlphaToTrimapBitmap(Engine.Mask, band, default);
                this.mask.WritePixels(trimap.Bounds(), trimap, 0, 0);
            }
            else
            {
                // Without a valid sky mask, the whole trimap is set to 255 directly through the
                // back buffer. The dirty rect makes WPF pick up the change.
                this.mask!.Lock();
                IPP.Set_8u_C1R(255, this.mask.BackBuffer, this.mask.BackBufferStride, this.mask.Bounds());
                this.mask.AddDirtyRect(this.mask.Bounds());
                this.mask.Unlock();
            }
        }

        /// <summary>
        /// Clears the brush stroke outlines drawn over the sky mask once a stroke is committed.
        /// </summary>
        internal void ClearSkyMaskOutlines()
        {
            // Both calls are null-conditional, so nothing happens when there is no view or no
            // adorner.
            this.DefaultView?.GetArtboardTrimapAdorner()?.ClearPoints();
            this.DefaultView?.GetTrimapArtboardAdorner()?.ClearPoints();
        }

        private void EngineOnProcessingChanged(object? sender, bool e)
        {
            this.IsProcessing = e;
        }
        private void StopListenToModificationEvents()
        {
            // The frame and parameter handlers are removed before the engine is disposed, so no
            // render can start on a disposed engine. The engine and trimap are then released.
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            this.Document.ParametersChanged -= this.OnParametersChanged;
            this.Engine!.ProcessingChanged -= EngineOnProcessingChanged;
            this.Engine.StateChanged -= EngineOnStateChanged;
            this.Engine.LoadProgress -= EngineOnLoadProgress;
            this.Engine.Dispose();
            this.Engine = null;
            this.Trimap = null;
        }

        protected override void DisposeManagedResources()
        {
            StopListenToModificationEvents();
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Any one of these four flags makes the view model busy. Each setter below calls
        /// UpdateIsBusy only when its value actually changes.
        /// </summary>
        public override bool IsBusy => IsExporting || IsLoading || IsDrawing || IsProcessing;
        public bool IsLoading
        {
            get => this.isLoading;
            set
            {
                if (SetAndRaisePropertyChanged(ref this.isLoading, value))
                {
                    this.UpdateIsBusy(true);
                }
            }

        }

        public bool IsDrawing
        {
            get => this.isDrawing;
            set
            {
                if (SetAndRaisePropertyChanged(ref this.isDrawing, value))
                {
                    this.UpdateIsBusy(true);
                }
            }
        }

        public bool IsProcessing 
        {
            get => this.isProcessing;
            set
            {
                if (SetAndRaisePropertyChanged(ref this.isProcessing, value))
                {
                    this.UpdateIsBusy(true);
                }
            }
        }

        public override ThumbnailBitmap? QueryThumbnail()
        {
            if (this.IsWatermarkVisible)
            {
                // The ratio scales the watermark to the thumbnail. For example, a 256-pixel-wide
                // thumbnail of a 4096-pixel original gives 0.0625. This assumes Thumbnail has been
                // set.
                double ratio = (double)this.Thumbnail!.PixelWidth / this.Thumbnail.OriginalPixelWidth;

                return (ThumbnailBitmap)this.ApplyWatermark(this.Thumbnail, ratio);
            }
            else
            {
                return this.Thumbnail;
            }
        }

        /// <summary>
        /// Get image to print. It should be called on view ready (and will add watermark if needed).
        /// </summary>
        public override BitmapSource GetImageForPrint()
        {
            // Renders at full size synchronously, cannot be cancelled and reports no progress.
            BitmapSource source = this.RenderExportImage(CancellationToken.None);
            if (this.IsWatermarkVisible)
            {
                source = this.ApplyWatermark(source);
            }
            return source;
        }

        /// <summary>
        /// Calls made before the next frame merge into one render, because the flag is only read
        /// once per frame.
        /// </summary>
        internal void RequestRender()
        {
            this.renderRequired = true;
        }

        private void CompositionTarget_Rendering(object? sender, EventArgs e)
        {
            if (this.renderRequired)
            {
                // The flag is cleared before RenderAsync, so a request that arrives during this
                // render queues another one.
                this.renderRequired = false;
                this.Engine!.RenderAsync(this.Document.Settings, this.Trimap, this.DefaultView.ZoomFactor, this.DefaultView.Artboard.ContentViewportRect, false);
            }
        }

        private void OnParametersChanged(object? sender, EventArgs e)
        {
            this.RequestRender();
        }

        public SkyReplacementDocument Document => (SkyReplacementDocument)base.Document;


        public SkyReplacementView DefaultView => (SkyReplacementView)base.DefaultView;

        public override BitmapSource GetCompatibleBitmap(bool applyChanges, out ThumbnailBitmap? thumbnail, out CompatibleBitmapMetadata? metadata)
        {
            Settings settings = this.Document.Settings;
            metadata = this.Document.CompatibleBitmapMetadata;

            // This is set before either branch reads ImagePyramid[0].
            this.Engine!.KeepPyramidFirstLevel = true;
            if (applyChanges)
            {
                this.Engine.IsMaskShared = !settings.Trimap.ReallyUseTrimap();
                CancellationToken token = default;
                ExternalBufferedBitmap? myMask = null;
                // The trimap belongs to the UI thread, so it is wrapped and frozen there with a
                // blocking Invoke. The frozen wrapper can then be used by the layer from the
                // calling thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    myMask = new (this.Trimap!);
                    myMask.Freeze();
                });
                // Uses a default token, so this layer cannot be cancelled.
                FullSkyReplacementBitmap layer = new (this.Engine.ImagePyramid[0], this.Engine.Mask, myMask!, settings, token);
                layer.Freeze();

                thumbnail = this.Thumbnail;

                // The licence is raised to at least Plus, never lowered. The module name and
                // current edits are then added to the metadata.
                if (metadata.License < LicenseFlags.Plus)
                {
                    metadata.License = LicenseFlags.Plus;
                }
                metadata.Modules.Add("SkyReplacement");
                metadata.Edits.AddRange(GetCurrentEdits());

                return layer;
            }
            else
            {
                // Without changes, this returns the unedited first pyramid level. It uses the
                // engine's thumbnail, or builds one scaled down to the standard thumbnail size
                // with super-sampling.
                BitmapSource result = this.Engine.ImagePyramid[0];
                thumbnail = this.Engine.Thumbnail;
                if (thumbnail is null)
                {
                    int width;
                    int height;
                    Telranix.SolneVo.Controls.ImageLength.Thumbnail.ComputeSize(result.PixelWidth, result.PixelHeight, out width, out height);
                    thumbnail = new ThumbnailBitmap(new ResizedBitmap(result, width, height, IppiInterpolationType.IPPI_INTER_SUPER), result.PixelWidth, result.PixelHeight, 96.0, 96.0);
                }
                return result;
            }

        }

        /// <summary>
        /// Records at most one edit: the selected sky, if it exists in the catalog.
        /// </summary>
        public override AnalyticsEditCollection GetCurrentEdits()
        {
            AnalyticsEditCollection list = new AnalyticsEditCollection();

            // FirstOrDefault returns null when no item matches the current SkyId; no sky edit is
            // recorded in that case.
            SkyDataItem? sky = DataSource<SkyDataSource, SkyDataItem>.Items.FirstOrDefault(i => i.UniqueId == Document.Settings.Sky.SkyId);
            if (sky is not null)
            {
                // just use "Custom" as a value, instead of the id of the user sky
                string value = sky.IsUser ? "Custom" : sky.UniqueId;

                list.Add("SkyReplacement", "Sky", value);
            }

            return list;
        }

        protected override void ExportCore(Stream stream, CancellationToken token)
        {
            // The steps run in order: render with progress, add the watermark, then scale, so the
            // watermark is scaled together with the image. Freezing makes the result usable by the
            // save step from another thread.
            BitmapSource imageToSave = this.RenderExportImage(token, true);
            imageToSave = AddWatermarkIfNeeded(imageToSave);

            imageToSave = ScaleImageIfNeeded(imageToSave);
            imageToSave.Freeze(); // make cross-thread compatible

            SaveAsJpegOrPngToStream(imageToSave, null, stream, token);
        }

        private BitmapSource RenderExportImage(CancellationToken token, bool trackProgess = false)
        {
            // Same UI-thread wrap and freeze of the trimap as in GetCompatibleBitmap.
            ExternalBufferedBitmap? myMask = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                myMask = new(this.Trimap!);
                myMask.Freeze();
            });
            Settings settings = this.Document.Settings;
            FullSkyReplacementBitmap layer = new FullSkyReplacementBitmap(this.Engine!.ImagePyramid[0], this.Engine.Mask, myMask!, settings, token);
            layer.Freeze();
            // The target buffer matches the layer's size and format. The actual rendering happens
            // when CopyPixels pulls the pixels from the layer.
            BitmapSource bitmap = new IppMemoryBitmap(layer.PixelWidth, layer.PixelHeight, layer.Format, 0);

            // The progress handler is attached only for the duration of the copy and only when
            // export progress is wanted.
            if (trackProgess)
            {
                layer.Progress += this.OnBitmapProgress;
            }
            layer.CopyPixels(layer.Bounds(), ((IppMemoryBitmap)bitmap).Buffer, ((IppMemoryBitmap)bitmap).BufferSize, ((IppMemoryBitmap)bitmap).Stride);
            if (trackProgess)
            {
                layer.Progress -= this.OnBitmapProgress;
            }

            return bitmap;
        }

        private void OnBitmapProgress(ProgressChainedBitmap? sender, Telranix.SolneVo.Imaging.ProgressEventArgs e)
        {
            // Progress is rounded without being scaled, unlike EngineOnLoadProgress: a value of
            // 37.6 is reported as 38.
            this.OnExportProgress(new ExportProgressEventArgs((int)Math.Round(e.Progress), null));
        }
    }
}
