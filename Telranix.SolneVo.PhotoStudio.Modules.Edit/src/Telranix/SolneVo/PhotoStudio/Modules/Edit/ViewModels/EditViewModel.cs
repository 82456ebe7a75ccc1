/*
 * Drives the image editing view for one document. The constructor reads the pixel size from the
 * supplied bitmap or from the file, announces a long-running load and starts the rendering engine.
 * When the engine reports Ready, it subscribes to document parameter changes and to the per-frame
 * rendering callback. Each edit marks the image dirty, and the next composition frame re-renders a
 * snapshot of the settings. Auto correction is estimated asynchronously and cached per
 * exposure-fusion mode. A tri-state property, guarded by a reentrancy flag, keeps it in step with
 * the adjustment values. The class also builds export, print and compatible bitmaps, analytics
 * data, coordinate matrices and list thumbnails.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Crop;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;
using SolneVo.Mathematics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;
using CoreStringTable = Telranix.SolneVo.PhotoStudio.Core.Properties.StringTable;
using RenderOptions = Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.RenderOptions;
using ProgressEventArgs = Telranix.SolneVo.Imaging.ProgressEventArgs;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels
{
    /// <summary>
    /// Owns the rendering engine for its lifetime. Members that read the renderer must not run
    /// after DisposeManagedResources, which sets it to null.
    /// </summary>
    public class EditViewModel : PhotoStudioViewModel
    {
        /// <summary>
        /// Dirty flag set by MarkImageDirty and consumed by FrameUpdate, so any number of parameter
        /// changes between two frames collapse into one render.
        /// </summary>
        private bool _invalidateImage;
        /// <summary>
        /// Created in the constructor and disposed and nulled in UnHookAll; GetImageBounds is the
        /// only member here that checks it for null.
        /// </summary>
        internal RenderingEngine renderer;
        /// <summary>
        /// Stopped on every engine state change and restarted for intermediate states only.
        /// </summary>
        private Stopwatch _stopwatch;
        /// <summary>
        /// Token source for auto-correction estimation; it is cancelled and replaced before each
        /// new estimate, cancelled when a progress subscriber asks to cancel, and cancelled on
        /// teardown.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Reentrancy guard. It is set while the IsAutoCorrection setter applies settings and while
        /// UpdateAutoCorrectionState derives the state, so assigning the property from either path
        /// does not start the other.
        /// </summary>
        private bool _ignoreAutoCorrectionChange;
        /// <summary>
        /// True when the six adjustment values match the cached estimate, false when all six are
        /// zero, null for any other combination.
        /// </summary>
        private bool? _isAutoCorrection;
        /// <summary>
        /// Two cached estimates: slot 1 is for exposure fusion on and slot 0 for off. A null slot
        /// means no estimate exists yet for that mode.
        /// </summary>
        private readonly RenderingEngine.AutoExposure[] _autoExposures;
        private bool _isEstimatingAutoCorrection;
        /// <summary>
        /// Starts true; cleared when the engine reaches Ready, Faulted or Canceled.
        /// </summary>
        private bool _isLoading;

        /// <summary>
        /// Needs either a non-null source or a document path whose image size can be read.
        /// Otherwise it throws before any event is published or any renderer is created.
        /// </summary>
        public EditViewModel(EditDocument document, BitmapSource source, BitmapSource thumb)
            : base(document)
        {
            _cts = new CancellationTokenSource();
            _isAutoCorrection = false;
            _autoExposures = new RenderingEngine.AutoExposure[2];
            _useExposureFusion = true;
            _isLoading = true;
            // Stays zero-sized unless TryGetImageSize fills it through the ref parameter.
            Int32Size size = default;
            if (source != null)
            {
                _pixelWidth = source.PixelWidth;
                _pixelHeight = source.PixelHeight;
            }
            else if (ThumbnailService.TryGetImageSize(document.Path, ref size))
            {
                _pixelWidth = size.Width;
                _pixelHeight = size.Height;
            }
            else
            {
                throw new InvalidOperationException(CoreStringTable.CannotLoadImageError);
            }
            // The bar is indeterminate only for a fully available bitmap. A ProgressChainedBitmap
            // or a path load gets a determinate bar that LoadProgress events can advance through
            // RenderingEngine_Progress.
            var payload = new LongRunningOperationStartedPayload
            {
                Message = CoreStringTable.Loading,
                IsIndeterminate = (source != null && !(source is ProgressChainedBitmap)),
            };
            _eventAggregator.GetEvent<LongRunningOperationStartedEvent>().Publish(payload);
            renderer = new RenderingEngine();
            // Handlers are attached before LoadAsync so that no state change or progress report of
            // the load is missed.
            renderer.StateChanged += RenderingEngine_StateChanged;
            renderer.LoadProgress += RenderingEngine_Progress;
            _stopwatch = Stopwatch.StartNew();
            // The thumbnail argument is used only when a bitmap was supplied; the path load gets
            // no preset thumbnail.
            if (source != null)
            {
                renderer.LoadAsync(source, thumb);
            }
            else
            {
                renderer.LoadAsync(Document.Path);
            }
        }
        #region Auto Correction

        /// <summary>
        /// Setting true applies the cached estimate for the current fusion mode, or starts an
        /// estimate when that slot is empty. Setting false zeroes the six adjustment values.
        /// Setting null leaves the settings untouched.
        /// </summary>
        public bool? IsAutoCorrection
        {
            get
            {
                return _isAutoCorrection;
            }
            set
            {
                // Nothing happens unless the stored value actually changes, so assigning the same
                // value twice does no work.
                if (SetAndRaisePropertyChanged(ref _isAutoCorrection, value))
                {
                    // When the guard is already set, the value is only being recorded from
                    // UpdateAutoCorrectionState, so the settings are left alone.
                    if (!_ignoreAutoCorrectionChange)
                    {
                        _ignoreAutoCorrectionChange = true;
                        try
                        {
                            if (_isAutoCorrection == true)
                            {
                                // For example, fusion on with slot 1 still null starts an
                                // estimate; its result is applied later in EstimationCompleted,
                                // not here.
                                if (_autoExposures[UseExposureFusion ? 1 : 0] == null)
                                {
                                    CalculateAutoCorrection();
                                }
                                else
                                {
                                    TurnOnAutoCorrection(true);
                                }
                            }
                            else if (_isAutoCorrection == false)
                            {
                                TurnOnAutoCorrection(false);
                            }
                        }
                        finally
                        {
                            // Resetting the guard in finally keeps later changes working even if
                            // applying the settings throws.
                            _ignoreAutoCorrectionChange = false;
                        }
                    }
                    // The watermark for Standard licenses depends on this value, so notification
                    // is raised on every change, including derived ones.
                    RaisePropertyChanged(nameof(IsWatermarkVisible));
                }
            }
        }

        /// <summary>
        /// Writes the six values the estimate controls inside a single Begin/End batch. Applying
        /// also activates the adjustment. Clearing leaves IsActive as it is and never touches
        /// Temperature or Clarity.
        /// </summary>
        private void TurnOnAutoCorrection(bool applyAutoExposure)
        {
            var adjust = Document.Settings.Adjustment;
            Document.BeginSettingsChanges(nameof(TurnOnAutoCorrection));
            if (applyAutoExposure)
            {
                // Precondition: this slot is non-null. Both callers either checked it or have just
                // filled it.
                var exposure = _autoExposures[UseExposureFusion ? 1 : 0];
                adjust.IsActive = true;
                adjust.Exposure = exposure.Exposure;
                adjust.Shadows = exposure.Shadows;
                adjust.Highlights = exposure.Highlights;
                adjust.Contrast = exposure.Contrast;
                adjust.Saturation = exposure.Saturation;
                adjust.Vibrance = exposure.Vibrance;
            }
            else
            {
                adjust.Exposure = 0.0;
                adjust.Shadows = 0.0;
                adjust.Contrast = 0.0;
                adjust.Highlights = 0.0;
                adjust.Saturation = 0.0;
                adjust.Vibrance = 0.0;
            }
            Document.EndSettingsChanges(true, true);
        }

        /// <summary>
        /// Derives the tri-state from the current adjustment values. A match against the estimate
        /// is tested first, so an all-zero estimate on an active adjustment yields true, not false.
        /// The zero test does not look at IsActive.
        /// </summary>
        private void UpdateAutoCorrectionState()
        {
            if (!_ignoreAutoCorrectionChange)
            {
                _ignoreAutoCorrectionChange = true;
                try
                {
                    var adjust = Document.Settings.Adjustment;
                    var exposure = _autoExposures[UseExposureFusion ? 1 : 0];
                    // Each value is compared with IsClose, so small floating differences still
                    // count as a match, for example a stored Exposure that differs from the
                    // estimate only in the last digits.
                    if (exposure != null && adjust.IsActive
                        && adjust.Exposure.IsClose(exposure.Exposure)
                        && adjust.Shadows.IsClose(exposure.Shadows)
                        && adjust.Highlights.IsClose(exposure.Highlights)
                        && adjust.Contrast.IsClose(exposure.Contrast)
                        && adjust.Saturation.IsClose(exposure.Saturation)
                        && adjust.Vibrance.IsClose(exposure.Vibrance))
                    {
                        IsAutoCorrection = true;
                    }
                    else if (adjust.Exposure.IsZero()
                        && adjust.Shadows.IsZero()
                        && adjust.Highlights.IsZero()
                        && adjust.Contrast.IsZero()
                        && adjust.Saturation.IsZero()
                        && adjust.Vibrance.IsZero())
                    {
                        IsAutoCorrection = false;
                    }
                    else
                    {
                        // Null marks values edited by hand away from both the estimate and zero.
                        IsAutoCorrection = null;
                    }
                }
                finally
                {
                    _ignoreAutoCorrectionChange = false;
                }
            }
        }

        /// <summary>
        /// Starts one asynchronous estimate on the full-resolution level 0 of the image pyramid. It
        /// returns early while an estimate is already running, so repeated toggles never run two
        /// estimates at once.
        /// </summary>
        private void CalculateAutoCorrection()
        {
            if (IsEstimatingAutoCorrection)
            {
                // Currently estimating
                return;
            }
            // Debug logging is opt-in. It is turned on by the presence of a fixed folder on the
            // Desktop, and each image gets a subfolder named after its file name without
            // extension.
            var debugLogDirectory = (string)null;
            var debugDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "AutoCorrection1234");
            if (Directory.Exists(debugDirectory))
            {
                // Logging turned on: create the log directory
                debugDirectory = Path.Combine(debugDirectory, System.IO.Path.GetFileNameWithoutExtension(Document.Path));
                Directory.CreateDirectory(debugDirectory);
                debugLogDirectory = debugDirectory;
            }
            // Set before publishing, so IsBusy already reports true when subscribers react to the
            // started event.
            IsEstimatingAutoCorrection = true;
            var payload = new LongRunningOperationStartedPayload
            {
                Message = StringTable.AiLoading,
                IsAiOperation = true,
                IsIndeterminate = true,
                Cancellable = false,
            };
            _eventAggregator.GetEvent<LongRunningOperationStartedEvent>().Publish(payload);
            // The previous token is cancelled before it is replaced, so anything still running
            // under it stops; the new token goes only to this estimate.
            _cts.Cancel();
            _cts = new CancellationTokenSource();
            var estimate = new AutoCorrectionHelper(debugLogDirectory);
            estimate.Progress += Estimate_Progress;
            estimate.Completed += EstimationCompleted;
            // The helper receives this view model and the new token, and it reports back through
            // Estimate_Progress and EstimationCompleted.
            estimate.EstimateAsync(renderer.ImagePyramid[0], UseExposureFusion, this, _cts.Token);
        }

        /// <summary>
        /// Set true in the constructor, so estimates use exposure fusion unless the property is
        /// changed.
        /// </summary>
        private bool _useExposureFusion;

        /// <summary>
        /// Selects which of the two cached estimates is used.
        /// </summary>
        public bool UseExposureFusion
        {
            get
            {
                return _useExposureFusion;
            }
            set
            {
                if (SetAndRaisePropertyChanged(ref _useExposureFusion, value, nameof(EditViewModel.UseExposureFusion)))
                {
                    // While auto correction is on, cycling false then true first zeroes the values
                    // and then applies the new mode's estimate. It computes a new estimate only if
                    // that mode's slot is empty.
                    if (IsAutoCorrection == true)
                    {
                        IsAutoCorrection = false;
                        IsAutoCorrection = true;
                    }
                }
            }
        }

        /// <summary>
        /// Detaches from the helper, ends the progress display and clears the busy flag on every
        /// outcome. Only success stores and applies the result.
        /// </summary>
        private void EstimationCompleted(AutoCorrectionHelper sender, EstimateExposureCompletedEventArgs e)
        {
            sender.Progress -= Estimate_Progress;
            sender.Completed -= EstimationCompleted;
            _eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Publish(new LongRunningOperationFinishedPayload(FeatureType.Correction));
            IsEstimatingAutoCorrection = false;
            if (e.Error == null && !e.Cancelled)
            {
                // The slot index is read at completion time, so the result is cached under
                // whatever fusion mode is current when the estimate finishes.
                _autoExposures[UseExposureFusion ? 1 : 0] = e.Result;
                TurnOnAutoCorrection(true);
                return;
            }
            // Failures are shown only in dev mode; otherwise they are silent.
            if (InDevMode)
            {
                if (e.Error != null)
                {
                    DesignerContext.BugReportService.ShowError(e.Error.Message, e.Error, BugReportServiceSeverity.Critical);
                }
                else if (e.Cancelled)
                {
                    MessageBox.Show("Cancelled");
                }
            }
            // No settings were applied, so the property that was set true before the estimate
            // falls back to the state derived from the actual values.
            UpdateAutoCorrectionState();
        }

        /// <summary>
        /// Converts the fraction to a percentage, for example 0.374 to 37. A subscriber can set
        /// payload.Cancel while the event is published; that cancels both the helper's event args
        /// and the shared token.
        /// </summary>
        private void Estimate_Progress(AutoCorrectionHelper sender, ProgressEventArgs e)
        {
            var payload = new LongRunningOperationProgressPayload
            {
                IsIndeterminate = false,
                ProgressPercentage = (int)System.Math.Round(e.Progress * 100.0),
            };
            _eventAggregator.GetEvent<LongRunningOperationProgressEvent>().Publish(payload);
            if (payload.Cancel)
            {
                e.Cancel = true;
                _cts.Cancel();
            }
        }

        /// <summary>
        /// Same percentage conversion for the image load, but this path has no cancellation.
        /// </summary>
        private void RenderingEngine_Progress(RenderingEngine sender, ProgressEventArgs e)
        {
            var payload = new LongRunningOperationProgressPayload
            {
                ProgressPercentage = (int)System.Math.Round(e.Progress * 100.0),
            };
            _eventAggregator.GetEvent<LongRunningOperationProgressEvent>().Publish(payload);
        }
        #endregion

        #region IsWatermarkVisible
        /// <summary>
        /// The checks are ordered. If the service says no watermark, it is hidden. If the base
        /// class says visible, it is shown. Pro licenses hide it. Standard licenses show it when
        /// Pro features are used, otherwise only when auto correction is fully on. No license, or
        /// an unlisted value, shows it.
        /// </summary>
        public override bool IsWatermarkVisible
        {
            get
            {
                if (!_tryAndBuyService.DisplayWatermark)
                {
                    return false;
                }
                if (base.IsWatermarkVisible)
                {
                    return true;
                }
                switch (CurrentLicence)
                {
                    case LicenseFlags.ProVersion:
                    case LicenseFlags.ProRegistered:
                    case LicenseFlags.ProOEMVersion:
                        return false;
                    case LicenseFlags.StandardVersion:
                    case LicenseFlags.StandardRegistered:
                        if (!Document.Settings.HasProFeatures())
                        {
                            // Without Pro features, only Auto Correction brings the watermark
                            return IsAutoCorrection == true;
                        }
                        return true;
                    case LicenseFlags.None:
                    default:
                        return true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Ready, Faulted and Canceled all end the loading phase and publish the finished event.
        /// Only Ready hooks the image events, so a failed or canceled load never starts frame
        /// rendering.
        /// </summary>
        private void RenderingEngine_StateChanged(object sender, EventArgs e)
        {
            _stopwatch.Stop();
            switch (renderer.State)
            {
                case RenderingEngineState.ThumbnailLoaded:
                    Thumbnail = renderer.Thumbnail;
                    break;
                case RenderingEngineState.Ready:
                case RenderingEngineState.Faulted:
                case RenderingEngineState.Canceled:
                    IsLoading = false;
                    _eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Publish(new LongRunningOperationFinishedPayload(FeatureType.None));
                    break;
                case RenderingEngineState.ImageFinalizing:
                    break;
                default:
                    // States not listed above restart timing for the next phase; ThumbnailLoaded
                    // and ImageFinalizing leave the stopwatch stopped.
                    _stopwatch.Restart();
                    break;
            }
            if (renderer.State == RenderingEngineState.Ready)
            {
                HookImageEvents();
            }
        }

        /// <summary>
        /// Creates command objects by reflection. Each RoutedUICommand maps to a type in the
        /// namespace of ImageCommands whose name is the command name plus "Command"; for example, a
        /// command named X maps to the type XCommand in that namespace. Type.GetType with no
        /// assembly name searches only the calling assembly and the core library. Commands with no
        /// such type, or whose type is not a SceneCommand, are skipped. Each matching type needs a
        /// constructor that takes this view model.
        /// </summary>
        protected override void InitializeCommands()
        {
            const string nameSuffix = "Command";
            string namespaceString = typeof(ImageCommands).FullName;
            namespaceString = namespaceString.Substring(0, namespaceString.LastIndexOf('.'));
            foreach (RoutedUICommand command in ImageCommands.AllCommands)
            {
                string typeName = namespaceString + "." + command.Name + nameSuffix;
                Type commandType = Type.GetType(typeName);
                if (commandType != null)
                {
                    if (Activator.CreateInstance(commandType, this) is SceneCommand sceneCommand)
                    {
                        AddCommand(command.Name, sceneCommand);
                    }
                }
            }
            base.InitializeCommands();
        }

        /// <summary>
        /// The watermark is scaled by the ratio of thumbnail width to original width, for example
        /// 256 / 4096 = 0.0625, so it keeps its proportion on the small image. The cast relies on
        /// ApplyWatermark returning a ThumbnailBitmap for a ThumbnailBitmap input.
        /// </summary>
        public override ThumbnailBitmap QueryThumbnail()
        {
            if (IsWatermarkVisible)
            {
                var scale = Thumbnail.PixelWidth / (double)Thumbnail.OriginalPixelWidth;
                return (ThumbnailBitmap)ApplyWatermark(Thumbnail, scale);
            }
            return Thumbnail;
        }

        /// <summary>
        /// Prints the full-resolution export rendering, using a watermark scale of 1.0 because the
        /// image is not reduced.
        /// </summary>
        public override BitmapSource GetImageForPrint()
        {
            var image = GetExportImage();
            if (IsWatermarkVisible)
            {
                image = ApplyWatermark(image, 1.0);
            }
            return image;
        }

        #region PixelWidth, PixelHeight
        /// <summary>
        /// Size taken in the constructor from the source bitmap or from the file; it is separate
        /// from the renderer's pyramid size used by OriginalPixelWidth.
        /// </summary>
        private int _pixelWidth;

        public int PixelWidth
        {
            get
            {
                return _pixelWidth;
            }
            set
            {
                SetAndRaisePropertyChanged(ref _pixelWidth, value);
            }
        }

        private int _pixelHeight;

        public int PixelHeight
        {
            get
            {
                return _pixelHeight;
            }
            set
            {
                SetAndRaisePropertyChanged(ref _pixelHeight, value);
            }
        }
        #endregion

        /// <summary>
        /// Called only once the engine is Ready. Marking the image dirty makes the very next frame
        /// render the initial image.
        /// </summary>
        private void HookImageEvents()
        {
            Document.ParametersChanged += Document_ParametersChanged;
            CompositionTarget.Rendering += FrameUpdate;
            MarkImageDirty();
        }


        /// <summary>
        /// Cancels the estimate and the thumbnail generation, then detaches the frame and document
        /// handlers, and only then disposes the renderer. That order keeps callbacks from reaching
        /// a disposed or null renderer.
        /// </summary>
        private void UnHookAll()
        {
            _cts.Cancel();
            CancelFilterThumbnails();
            CancelTextureThumbnails();
            CompositionTarget.Rendering -= FrameUpdate;
            Document.ParametersChanged -= Document_ParametersChanged;
            renderer.LoadProgress -= RenderingEngine_Progress;
            renderer.StateChanged -= RenderingEngine_StateChanged;
            renderer.Dispose();
            renderer = null;
        }

        protected override void DisposeManagedResources()
        {
            UnHookAll();
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Busy while exporting, loading or estimating; the setters of the last two call
        /// UpdateIsBusy so listeners see the change.
        /// </summary>
        public override bool IsBusy
        {
            get
            {
                return IsExporting || IsLoading || IsEstimatingAutoCorrection;
            }
        }

        #region IsEstimatingAutoCorrection
        public bool IsEstimatingAutoCorrection
        {
            get
            {
                return _isEstimatingAutoCorrection;
            }
            set
            {
                if (SetAndRaisePropertyChanged(ref _isEstimatingAutoCorrection, value))
                {
                    UpdateIsBusy(true);
                }
            }
        }
        #endregion

        #region IsLoading
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                if (SetAndRaisePropertyChanged(ref _isLoading, value))
                {
                    UpdateIsBusy(true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Cheap and callable many times per frame; rendering happens once, on the next frame.
        /// </summary>
        internal void MarkImageDirty()
        {
            _invalidateImage = true;
        }

        /// <summary>
        /// Runs on every WPF composition frame. The flag is cleared before rendering, so a change
        /// made during the render schedules one more render on a later frame.
        /// </summary>
        private void FrameUpdate(object sender, EventArgs e)
        {
            if (_invalidateImage)
            {
                _invalidateImage = false;
                UpdateImageAsync();
            }
        }

        /// <summary>
        /// Clones the settings so the renderer works on a snapshot that later edits cannot change
        /// while the render is in flight.
        /// </summary>
        public void UpdateImageAsync(bool thumbnailOnly = false)
        {
            var settings = Document.Settings.Clone();
            renderer.RenderAsync(settings, false, false, -1, -1, -1);
        }

        /// <summary>
        /// Re-derives auto-correction state first, because the watermark visibility raised next
        /// depends on it, and then schedules a redraw.
        /// </summary>
        private void Document_ParametersChanged(object sender, EventArgs e)
        {
            UpdateAutoCorrectionState();
            RaisePropertyChanged(nameof(IsWatermarkVisible));
            MarkImageDirty();
        }

        public EditDocument Document => (EditDocument)base.Document;

        /// <summary>
        /// True only when orientation is both active and turned; callers use it to swap width and
        /// height.
        /// </summary>
        public bool IsTurned => Document.Settings.Orientation.IsActive && Document.Settings.Orientation.IsTurned;

        /// <summary>
        /// Zero while no pyramid exists, for example before loading finishes.
        /// </summary>
        public int OriginalPixelWidth => renderer.ImagePyramid?.Width ?? 0;

        public int OriginalPixelHeight => renderer.ImagePyramid?.Height ?? 0;

        /// <summary>
        /// For a 4000×3000 image that is turned, this reports 3000 and the height reports 4000.
        /// </summary>
        public int OriginalPixelWidthWithOrientation => IsTurned ? OriginalPixelHeight : OriginalPixelWidth;

        public int OriginalPixelHeightWithOrientation => IsTurned ? OriginalPixelWidth : OriginalPixelHeight;


        #region Histogram

        private HistogramData _histogram;

        public HistogramData Histogram
        {
            get
            {
                return _histogram;
            }
            internal set
            {
                SetAndRaisePropertyChanged(ref _histogram, value);
            }
        }

        #endregion

        /// <summary>
        /// Produces an Rgb24 bitmap plus thumbnail and metadata for use elsewhere. Before level 0
        /// is read, the renderer is told to keep only the first pyramid level. Edits are rendered
        /// only when applyChanges is true and the settings report CanReset; otherwise the unedited
        /// level 0 is converted.
        /// </summary>
        public override BitmapSource GetCompatibleBitmap(bool applyChanges, out ThumbnailBitmap thumbnail, out CompatibleBitmapMetadata metadata)
        {
            metadata = Document.CompatibleBitmapMetadata;
            renderer.SetKeepFirstLevelOnly(true);
            var fullImage = renderer.ImagePyramid[0];
            if (applyChanges && Document.Settings.CanReset())
            {
                var renderOptions = new RenderOptions(fullImage.PixelWidth, fullImage.PixelHeight)
                {
                    RenderIntent = RenderIntent.Export,
                    DestinationFormat = PixelFormats.Rgb24,
                };
                BitmapSource result = RenderingEngine.BuildRenderChain(fullImage, 1.0, Document.Settings, renderOptions);
                result.FreezeSelfAndAncestors();
                // The thumbnail reuses the current Thumbnail but records the rendered dimensions,
                // because crop, frame and orientation can change the size.
                thumbnail = new ThumbnailBitmap(Thumbnail, result.PixelWidth, result.PixelHeight, 96.0, 96.0);
                // License
                if (Document.Settings.HasProFeatures())
                {
                    // The license is only raised, never lowered: it is set only when the existing
                    // value is lower in the enum ordering.
                    if (metadata.License < LicenseFlags.ProVersion)
                    {
                        metadata.License = LicenseFlags.ProVersion;
                    }
                }
                else
                {
                    // Standard effects only
                    if (metadata.License < LicenseFlags.StandardVersion)
                    {
                        metadata.License = LicenseFlags.StandardVersion;
                    }
                }
                metadata.Modules.Add("Edit");
                // Metadata records the module name and the same edit list that analytics receive.
                metadata.Edits.AddRange(GetCurrentEdits());
                return result;
            }
            else
            {
                // The unedited path converts level 0 to Rgb24 and freezes it.
                var newBitmap = new IppFormatConvertedBitmap(renderer.ImagePyramid[0], PixelFormats.Rgb24);
                newBitmap.Freeze();
                thumbnail = renderer.Thumbnail;
                // When the renderer has no thumbnail, one is made by resizing the converted bitmap
                // to the standard thumbnail size with Super interpolation.
                if (thumbnail == null)
                {
                    ImageLength.Thumbnail.ComputeSize(newBitmap.PixelWidth, newBitmap.PixelHeight, out int thumbWidth, out int thumbHeight);
                    thumbnail = new ThumbnailBitmap(new ResizedBitmap(newBitmap, thumbWidth, thumbHeight, IppiInterpolationType.Super), newBitmap.PixelWidth, newBitmap.PixelHeight, 96.0, 96.0);
                }
                return newBitmap;
            }
        }

        /// <summary>
        /// Builds the analytics record of active edits. Numeric values are multiplied by 100 and
        /// rounded; for example, Exposure 0.234 becomes 23.
        /// </summary>
        public override AnalyticsEditCollection GetCurrentEdits()
        {
            var editInfo = new AnalyticsEditCollection();
            var settings = Document.Settings;
            // Reports the tri-state as "On", "Off" or "Indeterminate".
            editInfo.Add("Edit", "Auto", IsAutoCorrection == true ? "On" : (IsAutoCorrection == false ? "Off" : "Indeterminate"));
            if (settings.Adjustment.AffectsRender)
            {
                editInfo.Add("Edit", "Adjustments");
                if (settings.Adjustment.HasExposure)
                {
                    editInfo.Add("Edit", "Sub-Adjustments", "Exposure", (int)System.Math.Round(settings.Adjustment.Exposure * 100.0));
                }
                if (!settings.Adjustment.Temperature.IsZero())
                {
                    editInfo.Add("Edit", "Sub-Adjustments", "Temperature", (int)System.Math.Round(settings.Adjustment.Temperature * 100.0));
                }
                if (!settings.Adjustment.Shadows.IsZero())
                {
                    editInfo.Add("Edit", "Sub-Adjustments", "Shadows", (int)System.Math.Round(settings.Adjustment.Shadows * 100.0));
                }
                if (!settings.Adjustment.Highlights.IsZero())
                {
                    editInfo.Add("Edit", "Sub-Adjustments", "Highlights", (int)System.Math.Round(settings.Adjustment.Highlights * 100.0));
                }
                if (!settings.Adjustment.Contrast.IsZero())
                {
                    editInfo.Add("Edit", "Sub-Adjustments", "Contrast", (int)System.Math.Round(settings.Adjustment.Contrast * 100.0));
                }
                if (!settings.Adjustment.Clarity.IsZero())
                {
                    editInfo.Add("Edit", "Sub-Adjustments", "Clarity", (int)System.Math.Round(settings.Adjustment.Clarity * 100.0));
                }
                if (!settings.Adjustment.Saturation.IsZero())
                {
                    editInfo.Add("Edit", "Sub-Adjustments", "Saturation", (int)System.Math.Round(settings.Adjustment.Saturation * 100.0));
                }
                if (!settings.Adjustment.Vibrance.IsZero())
                {
                    editInfo.Add("Edit", "Sub-Adjustments", "Vibrance", (int)System.Math.Round(settings.Adjustment.Vibrance * 100.0));
                }
            }
            // Each remaining feature is reported only when it affects the render, with its
            // identifier or style where one exists.
            if (settings.Sharpen.AffectsRender)
            {
                editInfo.Add("Edit", "Sharpen", null, (int)System.Math.Round(settings.Sharpen.Amount * 100.0));
            }
            if (settings.Denoise.AffectsRender)
            {
                editInfo.Add("Edit", "Denoise", null, (int)System.Math.Round(settings.Denoise.Sigma * 100.0));
            }
            if (settings.TiltShift.AffectsRender)
            {
                editInfo.Add("Edit", "CreativeBlur", settings.TiltShift.Style.ToString(), (int)System.Math.Round(settings.TiltShift.BlurRadius * 100.0));
            }
            if (settings.Vignetting.AffectsRender)
            {
                editInfo.Add("Edit", "Vignetting", null, (int)System.Math.Round(settings.Vignetting.Amount * 100.0));
            }
            if (settings.Frame.AffectsRender)
            {
                editInfo.Add("Edit", "Frame", settings.Frame.FrameId, (int)System.Math.Round(settings.Frame.ScaleFactor * 100.0));
            }
            if (settings.Texture.AffectsRender)
            {
                editInfo.Add("Edit", "Texture", settings.Texture.TextureId, (int)System.Math.Round(settings.Texture.Intensity * 100.0));
            }
            if (settings.Lut.AffectsRender)
            {
                editInfo.Add("Edit", "Lut", settings.Lut.Id, (int)System.Math.Round(settings.Lut.Amount * 100.0));
            }
            if (settings.Filter.AffectsRender)
            {
                editInfo.Add("Edit", "Filter", settings.Filter.LutId, (int)System.Math.Round(settings.Filter.LutAmount * 100.0));
            }
            if (settings.Grain.AffectsRender)
            {
                editInfo.Add("Edit", "Grain", null, (int)System.Math.Round(settings.Grain.Amount * 100.0));
            }
            if (settings.Orientation.AffectsRender)
            {
                editInfo.Add("Edit", "Orientation");
            }
            if (settings.Crop.AffectsRender)
            {
                editInfo.Add("Edit", "Crop");
            }
            return editInfo;
        }

        /// <summary>
        /// Exports in horizontal stripes of 512 rows using at most four threads. For example, 8
        /// cores give 4 threads, and a 6000-pixel-wide image gives a column width of (6000 + 3) / 4
        /// = 1500 by ceiling division. One core disables multithreading.
        /// </summary>
        protected override void ExportCore(Stream stream, CancellationToken token)
        {
            int numThreads = System.Math.Min(Environment.ProcessorCount, 4);
            var multiThreads = numThreads > 1;
            BitmapSource image = GetExportImage();
            ImageLength.Thumbnail.ComputeSize(image.PixelWidth, image.PixelHeight, out int thumbWidth, out int thumbHeight);
            const int stripeHeight = 512;
            // The embedded thumbnail is resized from the current Thumbnail to the standard
            // thumbnail size computed for the full export image.
            IppMemoryBitmap thumbnailBmp = new IppMemoryBitmap(new ResizedBitmap(Thumbnail, thumbWidth, thumbHeight, IppiInterpolationType.Super));
            var stripeBmp = new TopDownCachedBitmap(image, stripeHeight, multiThreads, (image.PixelWidth + numThreads - 1) / numThreads);
            image = stripeBmp;
            // Stripe read progress is forwarded as export progress; the handler is removed in
            // finally even if saving fails or is cancelled.
            stripeBmp.ProgressPercentageChanged += StripeBmp_StripeRead;
            image = ScaleImageIfNeeded(image);
            if (multiThreads)
            {
                // The whole chain is frozen only when several threads read it, since WPF
                // freezables must be frozen to be used across threads.
                image.FreezeSelfAndAncestors();
            }
            try
            {
                SaveAsJpegOrPngToStream(image, thumbnailBmp, stream, token);
            }
            finally
            {
                stripeBmp.ProgressPercentageChanged -= StripeBmp_StripeRead;
            }
        }

        /// <summary>
        /// Full-resolution Bgr24 rendering of level 0 with the current settings. The watermark is
        /// drawn inside the render chain whenever it is visible.
        /// </summary>
        private BitmapSource GetExportImage()
        {
            var fullImage = renderer.ImagePyramid[0];
            var renderOptions = new RenderOptions(fullImage.PixelWidth, fullImage.PixelHeight)
            {
                RenderIntent = RenderIntent.Export,
                DestinationFormat = PixelFormats.Bgr24,
                DrawWatermark = IsWatermarkVisible,
            };
            return RenderingEngine.BuildRenderChain(fullImage, 1.0, Document.Settings, renderOptions);
        }

        private void StripeBmp_StripeRead(TopDownCachedBitmap sender, TopDownCachedBitmapProgressEventArgs e)
        {
            OnExportProgress(new ExportProgressEventArgs(e.Progress, null));
        }

        /// <summary>
        /// Maps normalized coordinates to output pixels. It starts from a scaling by the original
        /// size, or from identity when absolute is true, then composes the crop, frame and
        /// orientation transforms. Each GetTransform updates w and h by ref to the size after its
        /// stage, so the order matters. With no edits on a 4000×3000 image, (0.5, 0.5) maps to
        /// (2000, 1500).
        /// </summary>
        public HomographyMatrix UnnormalizeMatrix(bool absolute = false)
        {
            int w = OriginalPixelWidth;
            int h = OriginalPixelHeight;
            EditSettings settings = Document.Settings;
            var m = absolute ? HomographyMatrix.Identity : HomographyMatrix.CreateScaling(w, h);

            if (settings.Crop.IsActive && !settings.Crop.IsIdentity)
            {
                m *= new HomographyMatrix(settings.Crop.GetTransform(ref w, ref h));
            }

            // Frame may be null here, in which case the frame stage is skipped.
            if (settings.Frame?.AffectsRender ?? false)
            {
                m *= new HomographyMatrix(settings.Frame.GetTransform(ref w, ref h));
            }

            if (settings.Orientation.AffectsRender)
            {
                m *= new HomographyMatrix(settings.Orientation.GetTransform(ref w, ref h));
            }
            return m;
        }

        /// <summary>
        /// The inverse of UnnormalizeMatrix, mapping an output pixel back to normalized image
        /// coordinates.
        /// </summary>
        public HomographyMatrix NormalizeMatrix()
        {
            var m = UnnormalizeMatrix();
            m.Invert();
            return m;
        }

        public Point NormalizedPointToPoint(Point p)
        {
            var m = UnnormalizeMatrix();
            return m.Transform(p);
        }

        /// <summary>
        /// Rounds to 6 decimals to remove floating noise from the inversion; for example,
        /// 0.49999999997 becomes 0.5.
        /// </summary>
        public Point PointToNormalizedPoint(Point p)
        {
            var m = NormalizeMatrix();
            p = m.Transform(p);
            return new Point(System.Math.Round(p.X, 6), System.Math.Round(p.Y, 6));
        }

        /// <summary>
        /// Matrix to transform a point in image coordinates (center of first pixel at (0.0, 0.0), 
        /// center of last pixel at (imageWidth - 1.0, imageHeight - 1.0))
        /// </summary>
        public HomographyMatrix ImageToScreen()
        {
            // Skips the initial scaling, so only the crop, frame and orientation stages apply.
            var m = UnnormalizeMatrix(absolute: true);
            return m;
        }

        /// <summary>
        /// Predicts the output size from the document's pixel size without rendering. Returns
        /// Int32Rect.Empty when the renderer is null, which is the case after disposal.
        /// </summary>
        public Int32Rect GetImageBounds()
        {
            if (renderer != null)
            {
                int w = PixelWidth;
                int h = PixelHeight;
                if (Document.Settings.Crop.AffectsRender)
                {
                    var cropRect = Document.Settings.Crop.CropRect;
                    // The crop rectangle is stored normalized; scaling it gives pixels, and
                    // CropHelper then accounts for the crop angle.
                    cropRect.Scale(w, h);
                    var cropHelper = new CropHelper(w, h, Document.Settings.Crop.Angle, cropRect, false);
                    w = cropHelper.CropRectInTransformedBoundsCoordinates.Width;
                    h = cropHelper.CropRectInTransformedBoundsCoordinates.Height;
                }
                if (Document.Settings.Frame?.AffectsRender ?? false)
                {
                    // A frame id with no matching item is skipped and leaves the size unchanged.
                    var frameItem = Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel.FrameDataSource.Items.FirstOrDefault(item => item.UniqueId == Document.Settings.Frame.FrameId);
                    if (frameItem != null)
                    {
                        var frameSides = frameItem.GetSides(new Int32Size(w, h), Document.Settings.Frame.Angle, Document.Settings.Frame.ScaleFactor, out var imageRatio);
                        // Sides 0 and 2 add to the width and sides 1 and 3 add to the height. Each
                        // side is rounded up separately, so a side of 30.2 pixels adds 31.
                        w = w + (int)System.Math.Ceiling(frameSides[0].OpaqueWidth * imageRatio) + (int)System.Math.Ceiling(frameSides[2].OpaqueWidth * imageRatio);
                        h = h + (int)System.Math.Ceiling(frameSides[1].OpaqueWidth * imageRatio) + (int)System.Math.Ceiling(frameSides[3].OpaqueWidth * imageRatio);
                    }
                }
                // A turned orientation swaps width and height; other orientations keep the size.
                if (Document.Settings.Orientation.AffectsRender && Document.Settings.Orientation.IsTurned)
                {
                    var swap = w;
                    w = h;
                    h = swap;
                }
                return new Int32Rect(0, 0, w, h);
            }
            return Int32Rect.Empty;
        }

        public void CancelFilterThumbnails()
        {
            CancelLutThumbnails();
        }

        /// <summary>
        /// One data source holds both filters and LUTs, so this single cancel covers both lists.
        /// </summary>
        public void CancelLutThumbnails()
        {
            // All filters & luts are in the same data source, so this cancel render also applies for filters
            LutDataItem.CancelGenerateThumbnail();
        }

        public void CancelTextureThumbnails()
        {
            TextureDataItem.CancelGenerateThumbnail();
        }

        /// <summary>
        /// Cancels pending generation first. While a slider is being dragged, it only flags the
        /// view to defer the work. Otherwise it renders one preview with the first filter at full
        /// strength and hands that same bitmap to every filter item.
        /// </summary>
        public void InvalidateFilterThumbnails(ImageLength requestedSize)
        {
            CancelFilterThumbnails();
            if (DefaultView is EditView editView && editView.IsSliderDragging)
            {
                editView.SetLevelsChanged(true);
            }
            else
            {
                var items = LutDataSource.Filters;
                if (items.Count > 0)
                {
                    var sw = Stopwatch.StartNew();
                    try
                    {
                        var settings = Document.Settings.Clone();
                        settings.Filter.IsActive = true;
                        settings.Filter.LutId = items[0].UniqueId;
                        settings.Filter.LutAmount = 1.0;
                        var image = renderer.ImagePyramid[0];
                        var renderOptions = new RenderOptions(image.PixelWidth, image.PixelHeight)
                        {
                            RenderIntent = RenderIntent.Thumbnail,
                        };
                        // This full-size render is used only to measure the output size after crop
                        // and frame, which then picks the pyramid level.
                        var bigThumbnail = RenderingEngine.BuildRenderChain(image, 1.0, settings, renderOptions);
                        if (bigThumbnail == null)
                        {
                            return;
                        }
                        var scale = requestedSize.ComputeScale(bigThumbnail.PixelWidth, bigThumbnail.PixelHeight, 1.0);
                        // Picks the pyramid level nearest the needed scale, where each level
                        // halves the size. For example, scale 0.1 gives −log2 = 3.32, which rounds
                        // to level 3, and the scale becomes 0.5³ = 0.125. The level is clamped to
                        // the levels that exist.
                        var imageLevel = (int)System.Math.Round(-System.Math.Log(scale, 2.0));
                        imageLevel = IntHelper.Clamp(imageLevel, 0, renderer.ImagePyramid.LevelCount - 1);
                        scale = System.Math.Pow(0.5, imageLevel);
                        var thumbnail = RenderingEngine.BuildRenderChain(renderer.ImagePyramid[imageLevel], scale, settings, renderOptions);
                        if (thumbnail == null)
                        {
                            return;
                        }
                        // Frozen so the one bitmap can be shared by all items, including on other
                        // threads.
                        thumbnail.Freeze();
                        foreach (var item in items)
                        {
                            item.BeginRegenerateThumbnail(thumbnail);
                        }
                    }
                    finally
                    {
                        sw.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as the filter thumbnails, but for the LUT list. It does nothing unless the
        /// engine is Ready and flags curves changes while dragging.
        /// </summary>
        public void InvalidateLutThumbnails(ImageLength requestedSize)
        {
            if (renderer.State != RenderingEngineState.Ready)
            {
                return;
            }
            CancelFilterThumbnails();
            if (DefaultView is EditView editView && editView.IsSliderDragging)
            {
                editView.SetCurvesChanged(true);
            }
            else
            {
                var items = LutDataSource.Items;
                if (items.Count > 0)
                {
                    var sw = Stopwatch.StartNew();
                    try
                    {
                        var settings = Document.Settings.Clone();
                        settings.Lut.IsActive = true;
                        settings.Lut.Id = items[0].UniqueId;
                        settings.Lut.Amount = 1.0;
                        var image = renderer.ImagePyramid[0];
                        var renderOptions = new RenderOptions(image.PixelWidth, image.PixelHeight)
                        {
                            RenderIntent = RenderIntent.Thumbnail,
                        };
                        var bigThumbnail = RenderingEngine.BuildRenderChain(image, 1.0, settings, renderOptions);
                        if (bigThumbnail == null)
                        {
                            return;
                        }
                        var scale = requestedSize.ComputeScale(bigThumbnail.PixelWidth, bigThumbnail.PixelHeight, 1.0);
                        var imageLevel = (int)System.Math.Round(-System.Math.Log(scale, 2.0));
                        imageLevel = IntHelper.Clamp(imageLevel, 0, renderer.ImagePyramid.LevelCount - 1);
                        scale = System.Math.Pow(0.5, imageLevel);
                        var thumbnail = RenderingEngine.BuildRenderChain(renderer.ImagePyramid[imageLevel], scale, settings, renderOptions);
                        if (thumbnail == null)
                        {
                            return;
                        }
                        thumbnail.Freeze();
                        foreach (var item in items)
                        {
                            item.BeginRegenerateThumbnail(thumbnail);
                        }
                    }
                    finally
                    {
                        sw.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Same steps again for textures: it requires a Ready engine, cancels only texture
        /// generation and flags color changes while dragging.
        /// </summary>
        public void InvalidateTextureThumbnails(ImageLength requestedSize)
        {
            if (renderer.State != RenderingEngineState.Ready)
            {
                return;
            }
            CancelTextureThumbnails();
            if (DefaultView is EditView editView && editView.IsSliderDragging)
            {
                editView.SetColorChanged(true);
            }
            else
            {
                var items = TextureDataSource.Items;
                if (items.Count > 0)
                {
                    var sw = Stopwatch.StartNew();
                    try
                    {
                        var settings = Document.Settings.Clone();
                        settings.Texture.IsActive = true;
                        settings.Texture.TextureId = items[0].UniqueId;
                        settings.Texture.Intensity = 1.0;
                        var image = renderer.ImagePyramid[0];
                        var renderOptions = new RenderOptions(image.PixelWidth, image.PixelHeight)
                        {
                            RenderIntent = RenderIntent.Thumbnail,
                        };
                        var bigThumbnail = RenderingEngine.BuildRenderChain(image, 1.0, settings, renderOptions);
                        if (bigThumbnail == null)
                        {
                            return;
                        }
                        var scale = requestedSize.ComputeScale(bigThumbnail.PixelWidth, bigThumbnail.PixelHeight, 1.0);
                        var imageLevel = (int)System.Math.Round(-System.Math.Log(scale, 2.0));
                        imageLevel = IntHelper.Clamp(imageLevel, 0, renderer.ImagePyramid.LevelCount - 1);
                        scale = System.Math.Pow(0.5, imageLevel);
                        var thumbnail = RenderingEngine.BuildRenderChain(renderer.ImagePyramid[imageLevel], scale, settings, renderOptions);
                        if (thumbnail == null)
                        {
                            return;
                        }
                        thumbnail.Freeze();
                        foreach (var item in items)
                        {
                            item.BeginRegenerateThumbnail(thumbnail);
                        }
                    }
                    finally
                    {
                        sw.Stop();
                    }
                }
            }
        }
    }
}
