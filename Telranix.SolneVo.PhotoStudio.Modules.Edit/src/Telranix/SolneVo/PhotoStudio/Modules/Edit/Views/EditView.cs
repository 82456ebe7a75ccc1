/*
 * Shows the photo being edited in a zoomable ScrollView and can add a second "before" ScrollView
 * that shows the source image with only orientation, crop and frame applied. Rendering engine
 * events drive the main preview: state changes put a thumbnail or full-size placeholder behind the
 * image, and render completions push the preview, tiled bitmaps, thumbnail and histogram. Panning
 * or zooming either artboard is mirrored onto the other through a shared ViewChanged handler with
 * a re-entrancy flag. Entering crop mode empties the image grid, sizes it from the crop layout and
 * hides the before view; leaving restores them. Slider thumb drags, caught by process-wide class
 * handlers, hold back filter thumbnail invalidation until the drag ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using RotateFlipType = System.Drawing.RotateFlipType;
using PixelFormat = System.Windows.Media.PixelFormat;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Brushes = System.Windows.Media.Brushes;
using Grid = System.Windows.Controls.Grid;

using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Crop;
using Telranix.SolneVo.Imaging.Filters;
using Telranix.SolneVo.PhotoStudio.Controls;
using Telranix.SolneVo.PhotoStudio.Core.Adorners;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Extensions;
using Telranix.SolneVo.PhotoStudio.Core.Properties;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Telranix.SolneVo.PhotoStudio.Core.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Adorners;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Services;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views
{
	public class EditView : PhotoStudioView
	{
		/// <summary>
		/// Created with a concurrency level of 4 in the constructor and passed with each render's
		/// cancellation token to previewImage.UpdateAsync.
		/// </summary>
		private TaskScheduler UI_TASK_SCHEDULER;

		private bool sliderDragging;

		private Grid gridImage;

		private Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls.MultiScaleImage previewImage;

		private ScrollView beforeArtboard;

		private Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls.MultiScaleImage beforeArtboardImage;

		/// <summary>
		/// Cleared when a thumb drag starts, then invoked once and cleared again when that drag
		/// completes.
		/// </summary>
		private Action scheduledRenderRequested;

		/// <summary>
		/// Set when crop mode ends without cancel; the next render completion that carries a
		/// preview consumes it and zooms the artboard to fit.
		/// </summary>
		private bool needResizeToFit;

		/// <summary>
		/// Guards artboard_ViewChanged against re-entry, because SyncView on the other artboard
		/// raises that artboard's own ViewChanged, which would sync back again.
		/// </summary>
		private bool pauseSyncView;

		/// <summary>
		/// These three flags are reset when a drag starts and set through their setters; at drag
		/// end each flag that is true invalidates the filter thumbnails.
		/// </summary>
		private bool levelsChanged;

		private bool curvesChanged;

		private bool colorChanged;

		private bool isCropAdornerVisible;

		private double artboardZoomOnCropEntering;

		private double artboardHorizontalOffsetOnCropEntering;

		private double artboardVerticalOffsetOnCropEntering;

		/// <summary>
		/// Saved on crop entry and written back to BeforeAfterDisplayMode on crop exit. It is only
		/// updated when the artboard already has a positive width, so otherwise the exit restores
		/// whatever value was stored before.
		/// </summary>
		private BeforeAfterDisplayMode displayModeOnCropEntering;

		private BeforeAfterDisplayMode lastBeforeAfterDisplayMode;

		private double cropLayoutWidth;

		private double cropLayoutHeight;

		/// <summary>
		/// Copied from the cancel argument of ExitFromCropMode and read by the IsCropAdornerVisible
		/// setter when crop mode turns off.
		/// </summary>
		private bool restoreImageAvatarOnCropExit;

		private CropAdorner cropAdorner;

		private TiltShiftAdorner tiltShiftAdorner;

		private bool isTiltShiftAdornerVisible;

		/// <summary>
		/// Together with the next two fields, set on every GetImageAvatar call;
		/// UpdateBeforeArtboardImage compares against them to skip rebuilding an unchanged before
		/// image.
		/// </summary>
		private RotateFlipType lastRotateFlip;

		private System.Windows.Rect lastCropRect;

		private double lastCropAngle;

		private BeforeAfterDisplayMode beforeAfterDisplayMode;

		/// <summary>
		/// Watermark adorner on the before artboard, created once that artboard's adorner layer is
		/// ready.
		/// </summary>
		private WatermarkAdorner _watermarkAdorner2;

		/// <summary>
		/// Weak references, so this static list does not keep closed views alive; dead entries are
		/// pruned on each read and on dispose.
		/// </summary>
		private static readonly List<WeakReference<EditView>> thumbListeners = new List<WeakReference<EditView>>();

		/// <summary>
		/// Once true it is never reset, so the class handlers are registered a single time per
		/// process.
		/// </summary>
		private static bool thumbHandlersRegistered;

		/// <summary>
		/// Drops collected entries and returns strong references in a new list. Callers then loop
		/// over this copy, so a view removing itself from thumbListeners during a callback does not
		/// change the list being enumerated.
		/// </summary>
		private static List<EditView> GetThumbListeners()
		{
			List<EditView> views = new List<EditView>();
			thumbListeners.RemoveAll((WeakReference<EditView> w) => !w.TryGetTarget(out _));
			foreach (WeakReference<EditView> w in thumbListeners)
			{
				if (w.TryGetTarget(out EditView view))
				{
					views.Add(view);
				}
			}
			return views;
		}

		/// <summary>
		/// Runs for every Thumb in the process, including ones outside any EditView, and forwards
		/// to each live view.
		/// </summary>
		private static void OnThumbDragStarted(object sender, RoutedEventArgs e)
		{
			foreach (EditView view in GetThumbListeners())
			{
				view.thumb_DragStarted(sender, e);
			}
		}

		private static void OnThumbDragCompleted(object sender, RoutedEventArgs e)
		{
			foreach (EditView view in GetThumbListeners())
			{
				view.thumb_DragCompleted(sender, e);
			}
		}

		public EditView(EditViewModel viewModel)
			: base(viewModel)
		{
			UI_TASK_SCHEDULER = new LimitedConcurrencyLevelTaskScheduler(4);
			gridImage = new Grid();
			lastBeforeAfterDisplayMode = BeforeAfterDisplayMode.Dual;
			Telranix.SolneVo.Controls.ScrollView artboard = new Telranix.SolneVo.Controls.ScrollView
			{
				ViewportMargin = new Thickness(32.0),
				ZoomMode = ZoomMode.Initial,
				Content = gridImage,
				HandlesMouseScrolling = false,
				HandlesMouseWheelScrolling = false,
				HandlesMouseWheelZooming = false
			};
			base.Artboard = artboard;
			previewImage = new Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls.MultiScaleImage();
			gridImage.Children.Add(previewImage);
			// StateChanged is detached again once the renderer reaches Ready, Faulted or Canceled.
			viewModel.renderer.StateChanged += renderingEngine_StateChanged;
			viewModel.renderer.RenderCompleted += RenderingEngine_RenderCompleted;
			// The grid starts at the view model's pixel size; thumbnails and previews later
			// replace this with their OriginalPixelWidth and OriginalPixelHeight.
			gridImage.Width = viewModel.PixelWidth;
			gridImage.Height = viewModel.PixelHeight;
			gridImage.Background = Brushes.Transparent;
			base.EventRouter = new EventRouter(this);
			// EventRouter is assigned on the line above so the keyboard hook is set up on this
			// view's router.
			EventRouter.InitializeKeyboardHook(base.ViewModel.DesignerContext);
			// Class handlers stay registered for the life of the process, so one static pair is
			// registered and forwards to the live views.
			thumbListeners.Add(new WeakReference<EditView>(this));
			if (!thumbHandlersRegistered)
			{
				thumbHandlersRegistered = true;
				EventManager.RegisterClassHandler(typeof(Thumb), Thumb.DragStartedEvent, new RoutedEventHandler(OnThumbDragStarted));
				EventManager.RegisterClassHandler(typeof(Thumb), Thumb.DragCompletedEvent, new RoutedEventHandler(OnThumbDragCompleted));
			}
			// Removed again in DisposeManagedResources.
			base.Artboard.ViewChanged += artboard_ViewChanged;
		}

		internal bool GetLevelsChanged()
		{
			return levelsChanged;
		}

		internal void SetLevelsChanged(bool value)
		{
			levelsChanged = value;
		}

		internal bool GetCurvesChanged()
		{
			return curvesChanged;
		}

		internal void SetCurvesChanged(bool value)
		{
			curvesChanged = value;
		}

		internal bool GetColorChanged()
		{
			return colorChanged;
		}

		internal void SetColorChanged(bool value)
		{
			colorChanged = value;
		}

		/// <summary>
		/// Clears any pending render and the three change flags, so only changes made during this
		/// drag count at its end.
		/// </summary>
		private void thumb_DragStarted(object sender, RoutedEventArgs e)
		{
			scheduledRenderRequested = null;
			SetColorChanged(false);
			SetCurvesChanged(false);
			SetLevelsChanged(false);
			IsSliderDragging = true;
		}

		/// <summary>
		/// Skipped unless a drag was started and the view is still live. Each true flag triggers
		/// its own invalidation, so with all three set the thumbnails are invalidated three times
		/// before the deferred render runs.
		/// </summary>
		private void thumb_DragCompleted(object sender, RoutedEventArgs e)
		{
			if (IsSliderDragging && !base.IsDisposed && !base.IsDisposing)
			{
				IsSliderDragging = false;
				if (GetLevelsChanged())
				{
					ViewModel?.InvalidateFilterThumbnails(RenderingEngine.RequestedThumbnailSize);
				}
				if (GetCurvesChanged())
				{
					ViewModel?.InvalidateFilterThumbnails(RenderingEngine.RequestedThumbnailSize);
				}
				if (GetColorChanged())
				{
					ViewModel?.InvalidateFilterThumbnails(RenderingEngine.RequestedThumbnailSize);
				}
				scheduledRenderRequested?.Invoke();
				scheduledRenderRequested = null;
			}
		}

		public bool IsSliderDragging
		{
			get
			{
				return sliderDragging;
			}
			set
			{
				SetAndRaisePropertyChanged(ref sliderDragging, value, "IsSliderDragging");
			}
		}

		public override bool SupportsDualView => true;

		/// <summary>
		/// Anything other than the main artboard maps to the main one. The result can be null when
		/// no before artboard exists, which the caller handles with ?.
		/// </summary>
		private ScrollView GetOtherArtboard(ScrollView view)
		{
			if (view == base.Artboard)
			{
				return beforeArtboard;
			}
			return base.Artboard;
		}

		/// <summary>
		/// Shared by both artboards. Events with no horizontal, vertical or zoom change are
		/// ignored. The image inside the sender is told its visible rect and zoom, then the other
		/// artboard is synced to the sender.
		/// </summary>
		private void artboard_ViewChanged(object sender, ScrollViewViewChangedEventArgs e)
		{
			ScrollView scrollView = (ScrollView)sender;
			if (!(e.HorizontalChange == 0.0) || !(e.VerticalChange == 0.0) || !(e.ZoomChange == 0.0))
			{
				Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls.MultiScaleImage multiScaleImage = ((scrollView == beforeArtboard) ? beforeArtboardImage : previewImage);
				// In crop mode previewImage is removed from gridImage, so its Parent is null and
				// it is not updated.
				if (multiScaleImage?.Parent != null)
				{
					multiScaleImage.SetViewRect(scrollView.ContentViewportRect, scrollView.ZoomFactor, false);
				}
				if (!pauseSyncView)
				{
					pauseSyncView = true;
					GetOtherArtboard(scrollView)?.SyncView(scrollView);
					pauseSyncView = false;
				}
			}
		}

		protected override void InitializeCommands()
		{
			// The command classes are this module's own (Commands.ZoomInCommand...); Type.GetType
			// without an assembly name searches only this assembly.
			string fullName = typeof(ZoomInCommand).FullName;
			// Cutting at the last dot leaves the namespace of ZoomInCommand.
			fullName = fullName.Substring(0, fullName.LastIndexOf('.'));
			RoutedUICommand[] allCommands = BaseCommands<ViewCommands, StringTable>.AllCommands.ToArray();
			foreach (RoutedUICommand routedUICommand in allCommands)
			{
				string name = routedUICommand.Name;
				// Each command class is found by name convention: the Edit commands namespace plus
				// the command name plus "Command". Names with no matching SceneCommand type are
				// skipped.
				Type type = Type.GetType(fullName + "." + name + "Command");
				// For a command named "ZoomIn" this looks up "<namespace>.ZoomInCommand" and
				// constructs it with the view model as its only argument; types that are not
				// SceneCommand are skipped.
				if (!(type == null) && Activator.CreateInstance(type, base.ViewModel) is SceneCommand command)
				{
					base.AddCommand(name, command);
				}
			}
			// The module's commands are added before the base registration runs.
			base.InitializeCommands();
		}

		/// <summary>
		/// Both images receive an empty bitmap list and a null preview before their references are
		/// dropped. This view and any dead entries are removed from the static listener list so the
		/// class handlers stop reaching it.
		/// </summary>
		protected override void DisposeManagedResources()
		{
			if (previewImage != null)
			{
				previewImage.UpdateAsync(new List<BitmapSource>(), 0, new ParallelOptions(), true);
				previewImage.UpdatePreview(null, 0, 0);
				previewImage = null;
			}
			if (beforeArtboardImage != null)
			{
				beforeArtboardImage.UpdateAsync(new List<BitmapSource>(), 0, new ParallelOptions(), true);
				beforeArtboardImage.UpdatePreview(null, 0, 0);
				beforeArtboardImage = null;
			}
			base.Artboard.ViewChanged -= artboard_ViewChanged;
			thumbListeners.RemoveAll((WeakReference<EditView> w) => !w.TryGetTarget(out EditView view) || view == this);
			RemoveBeforeArtboard();
			base.DisposeManagedResources();
		}

		/// <summary>
		/// While the crop adorner is shown, the preview is not applied, because the grid is then
		/// sized by the crop layout. The thumbnail falls back to the preview, and a null histogram
		/// keeps the previous one. The tiled bitmaps are loaded under the render's cancellation
		/// token. The view rect is applied only once the viewport has a positive size. The before
		/// image is then refreshed, and it rebuilds only when orientation or crop changed.
		/// </summary>
		private void RenderingEngine_RenderCompleted(object sender, RenderCompletedEventArgs e)
		{
			RenderingEngine renderingEngine = (RenderingEngine)sender;
			if (e.Preview != null && !IsCropAdornerVisible)
			{
				previewImage.UpdatePreview(e.Preview);
				gridImage.Width = e.Preview.OriginalPixelWidth;
				gridImage.Height = e.Preview.OriginalPixelHeight;
				if (needResizeToFit)
				{
					needResizeToFit = false;
					FitArtboardAfterDelay();
				}
			}
			ViewModel.Thumbnail = e.Thumbnail ?? e.Preview;
			if (e.Histogram != null)
			{
				ViewModel.Histogram = e.Histogram;
			}
			ParallelOptions parallelOptions = new ParallelOptions
			{
				TaskScheduler = UI_TASK_SCHEDULER,
				CancellationToken = e.Token
			};
			previewImage.UpdateAsync(e.Bitmap, e.Timestamp, parallelOptions, true);
			Rect contentViewportRect = base.Artboard.ContentViewportRect;
			if (contentViewportRect.Width > 0.0 && contentViewportRect.Height > 0.0)
			{
				previewImage.SetViewRect(contentViewportRect, base.Artboard.ZoomFactor, false);
			}
			if (beforeArtboardImage != null)
			{
				UpdateBeforeArtboardImage(e.Settings);
			}
		}

		/// <summary>
		/// Picks the pan tool only when no tool is active, so a tool already chosen stays selected.
		/// </summary>
		private void SelectMoveTool()
		{
			ToolManager toolManager = ViewModel?.DesignerContext?.ToolManager;
			if (toolManager.ActiveTool == null)
			{
				toolManager.ActiveTool = toolManager.FindTool(typeof(EditViewModels.PanTool));
			}
		}

		/// <summary>
		/// ThumbnailLoaded shows the thumbnail as the grid background, sizes the grid and zooms to
		/// fit. ImageLoaded swaps in pyramid level 0 converted to Rgb24. Ready, Faulted and
		/// Canceled clear the background, show the thumbnail as preview and detach this handler, so
		/// that branch runs once. CanDualView is re-raised at that point because it depends on the
		/// Ready state.
		/// </summary>
		private void renderingEngine_StateChanged(object sender, EventArgs e)
		{
			RenderingEngine renderingEngine = (RenderingEngine)sender;
			switch (renderingEngine.State)
			{
			case RenderingEngineState.ThumbnailLoaded:
				if (renderingEngine.Thumbnail != null)
				{
					gridImage.Background = new ImageBrush(renderingEngine.Thumbnail);
					gridImage.Width = renderingEngine.Thumbnail.OriginalPixelWidth;
					gridImage.Height = renderingEngine.Thumbnail.OriginalPixelHeight;
					base.Artboard.ZoomToFit();
					SelectMoveTool();
				}
				break;
			case RenderingEngineState.ImageLoaded:
				if (renderingEngine.Thumbnail != null)
				{
					gridImage.Background = new ImageBrush(new IppFormatConvertedBitmap(renderingEngine.ImagePyramid[0], System.Windows.Media.PixelFormats.Rgb24));
					SelectMoveTool();
				}
				break;
			case RenderingEngineState.ImageLoading:
			case RenderingEngineState.ImageFinalizing:
			case RenderingEngineState.AutoExposure:
				break;
			case RenderingEngineState.Ready:
			case RenderingEngineState.Faulted:
			case RenderingEngineState.Canceled:
				SelectMoveTool();
				gridImage.Background = null;
				previewImage.UpdatePreview(renderingEngine.Thumbnail);
				renderingEngine.StateChanged -= renderingEngine_StateChanged;
				RaisePropertyChanged("CanDualView");
				break;
			}
		}

		/// <summary>
		/// Sizes the grid to the thumbnail's original pixel size and paints the thumbnail behind
		/// the image.
		/// </summary>
		internal void ApplyThumbnail(ThumbnailBitmap thumbnail)
		{
			gridImage.Width = thumbnail.OriginalPixelWidth;
			gridImage.Height = thumbnail.OriginalPixelHeight;
			gridImage.Background = new ImageBrush(thumbnail);
		}

		public EditViewModel ViewModel => (EditViewModel)base.ViewModel;

		public double CropLayoutWidth
		{
			get
			{
				return cropLayoutWidth;
			}
			set
			{
				SetAndRaisePropertyChanged(ref cropLayoutWidth, value, "CropLayoutWidth");
			}
		}

		public double CropLayoutHeight
		{
			get
			{
				return cropLayoutHeight;
			}
			set
			{
				SetAndRaisePropertyChanged(ref cropLayoutHeight, value, "CropLayoutHeight");
			}
		}

		/// <summary>
		/// The flag must be set before IsCropAdornerVisible changes, because that setter reads it
		/// while leaving crop mode.
		/// </summary>
		public void ExitFromCropMode(bool cancel)
		{
			restoreImageAvatarOnCropExit = cancel;
			IsCropAdornerVisible = false;
			base.IsWatermarkAdornerEnabled = true;
		}

		/// <summary>
		/// Does nothing when the value is unchanged. Entering removes previewImage, binds the grid
		/// size to CropLayoutWidth and CropLayoutHeight, and, if the artboard is laid out, saves
		/// the view and display mode, sets the mode to None (removing the before artboard) and
		/// fits. Leaving clears the bindings, re-adds previewImage and restores the mode. On
		/// cancel, the grid goes back to the view model's pixel size and fits now; otherwise the
		/// image is marked dirty and the fit waits for the next preview.
		/// </summary>
		public bool IsCropAdornerVisible
		{
			get
			{
				return isCropAdornerVisible;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref isCropAdornerVisible, value, "IsCropAdornerVisible"))
				{
					return;
				}
				if (isCropAdornerVisible)
				{
					gridImage.Children.Clear();
					gridImage.Background = Brushes.Transparent;
					gridImage.SetBinding(FrameworkElement.WidthProperty, new Binding("CropLayoutWidth")
					{
						Source = this
					});
					gridImage.SetBinding(FrameworkElement.HeightProperty, new Binding("CropLayoutHeight")
					{
						Source = this
					});
					if (!(base.Artboard.ActualWidth <= 0.0))
					{
						artboardZoomOnCropEntering = base.Artboard.ZoomFactor;
						artboardHorizontalOffsetOnCropEntering = base.Artboard.HorizontalOffset;
						artboardVerticalOffsetOnCropEntering = base.Artboard.VerticalOffset;
						displayModeOnCropEntering = BeforeAfterDisplayMode;
						BeforeAfterDisplayMode = BeforeAfterDisplayMode.None;
						FitArtboardAfterDelay();
					}
				}
				else
				{
					gridImage.ClearValue(FrameworkElement.WidthProperty);
					gridImage.ClearValue(FrameworkElement.HeightProperty);
					gridImage.Background = null;
					gridImage.Children.Add(previewImage);
					BeforeAfterDisplayMode = displayModeOnCropEntering;
					if (restoreImageAvatarOnCropExit)
					{
						gridImage.Width = ViewModel.PixelWidth;
						gridImage.Height = ViewModel.PixelHeight;
						FitArtboardAfterDelay();
					}
					else
					{
						needResizeToFit = true;
						ViewModel.MarkImageDirty();
					}
				}
				RaisePropertyChanged("CanDualView");
			}
		}

		/// <summary>
		/// Queues ZoomToFit on the application dispatcher at the given priority, so it runs after
		/// the current call returns and size or binding changes made just before it can apply
		/// first.
		/// </summary>
		internal void FitArtboardAfterDelay(double delay = 32.0, DispatcherPriority priority = DispatcherPriority.Render)
		{
			System.Windows.Application.Current.Dispatcher.BeginInvoke(priority, (Action)delegate
			{
				base.Artboard.ZoomToFit();
			});
		}

		public CropAdorner CropAdorner
		{
			get
			{
				return cropAdorner;
			}
			set
			{
				cropAdorner = value;
			}
		}

		public TiltShiftAdorner TiltShiftAdorner
		{
			get
			{
				return tiltShiftAdorner;
			}
			set
			{
				tiltShiftAdorner = value;
			}
		}

		public bool IsTiltShiftAdornerVisible
		{
			get
			{
				return isTiltShiftAdornerVisible;
			}
			set
			{
				if (isTiltShiftAdornerVisible != value)
				{
					isTiltShiftAdornerVisible = value;
					RaisePropertyChanged("IsTiltShiftAdornerVisible");
				}
			}
		}

		/// <summary>
		/// Both adorners are attached to the artboard content, the image grid. Their visibility
		/// follows the matching flag through BooleanToVisibilityConverter.
		/// </summary>
		protected override void AddAdorners()
		{
			cropAdorner = new CropAdorner(this, base.Artboard.Content as UIElement);
			cropAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsCropAdornerVisible")
			{
				Source = this,
				Converter = new BooleanToVisibilityConverter()
			});
			base.AdornerLayer.Add(cropAdorner);
			tiltShiftAdorner = new TiltShiftAdorner(this, base.Artboard.Content as UIElement);
			tiltShiftAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsTiltShiftAdornerVisible")
			{
				Source = this,
				Converter = new BooleanToVisibilityConverter()
			});
			base.AdornerLayer.Add(tiltShiftAdorner);
		}

		/// <summary>
		/// The visibility binding is cleared before each adorner is disposed and its reference
		/// dropped.
		/// </summary>
		protected override void RemoveAdorners()
		{
			if (cropAdorner != null)
			{
				base.AdornerLayer.Remove(cropAdorner);
				cropAdorner.ClearValue(UIElement.VisibilityProperty);
				cropAdorner.Dispose();
				cropAdorner = null;
			}
			if (tiltShiftAdorner != null)
			{
				base.AdornerLayer.Remove(tiltShiftAdorner);
				tiltShiftAdorner.ClearValue(UIElement.VisibilityProperty);
				tiltShiftAdorner.Dispose();
				tiltShiftAdorner = null;
			}
		}

		/// <summary>
		/// Moves the Loaded and ViewChanged subscriptions from the old instance to the new one;
		/// setting null only unsubscribes.
		/// </summary>
		public ScrollView BeforeArtboard
		{
			get
			{
				return beforeArtboard;
			}
			set
			{
				ScrollView scrollView = beforeArtboard;
				if (SetAndRaisePropertyChanged(ref beforeArtboard, value, "BeforeArtboard"))
				{
					if (scrollView != null)
					{
						scrollView.Loaded -= BeforeArtboard_Loaded;
						scrollView.ViewChanged -= artboard_ViewChanged;
					}
					if (beforeArtboard != null)
					{
						beforeArtboard.Loaded += BeforeArtboard_Loaded;
						beforeArtboard.ViewChanged += artboard_ViewChanged;
					}
				}
			}
		}

		/// <summary>
		/// Re-applies the before artboard's current offsets and zoom once the control has loaded.
		/// </summary>
		private void BeforeArtboard_Loaded(object sender, RoutedEventArgs e)
		{
			ScrollView scrollView = (ScrollView)sender;
			scrollView.ChangeView(scrollView.HorizontalOffset, scrollView.VerticalOffset, scrollView.ZoomFactor);
		}

		/// <summary>
		/// True only when rendering has reached Ready and crop mode is off; both the renderer state
		/// handler and the crop setter raise a change for it.
		/// </summary>
		public bool CanDualView
		{
			get
			{
				RenderingEngine renderingEngine = ViewModel.renderer;
				if (renderingEngine.State == RenderingEngineState.Ready)
				{
					return !IsCropAdornerVisible;
				}
				return false;
			}
		}

		public BeforeAfterDisplayMode LastBeforeAfterDisplayMode
		{
			get
			{
				return lastBeforeAfterDisplayMode;
			}
			set
			{
				SetAndRaisePropertyChanged(ref lastBeforeAfterDisplayMode, value, "LastBeforeAfterDisplayMode");
			}
		}

		/// <summary>
		/// Removes the watermark from the before artboard, detaches its content, then sets the
		/// property to null so its handlers are unhooked.
		/// </summary>
		private void RemoveBeforeArtboard()
		{
			if (beforeArtboard != null)
			{
				if (_watermarkAdorner2 != null)
				{
					beforeArtboard.AdornerLayer.Remove(_watermarkAdorner2);
					_watermarkAdorner2 = null;
				}
				beforeArtboardImage = null;
				beforeArtboard.Content = null;
				BeforeArtboard = null;
			}
		}

		/// <summary>
		/// Builds frozen bitmaps for the before view from the renderer's pyramid, one per level
		/// from 0 up to the chosen level. Each level is cropped and rotated, framed, rotate-flipped
		/// and converted. It returns null as soon as any level's crop is empty, leaving pyramid
		/// with only the levels built so far.
		/// </summary>
		private BitmapSource GetImageAvatar(ImageLength requestedSize, PixelFormat format, RotateFlipType rotateFlip, System.Windows.Rect crop, double rotation, string frameId, int frameRotation, double frameScale, out List<BitmapSource> pyramid)
		{
			lastRotateFlip = rotateFlip;
			lastCropRect = crop;
			lastCropAngle = rotation;
			BitmapSourcePyramid imagePyramid = ViewModel.renderer.ImagePyramid;
			System.Windows.Rect fullRect = new System.Windows.Rect(0.0, 0.0, 1.0, 1.0);
			pyramid = new List<BitmapSource>();
			BitmapSource bitmapSource = imagePyramid[0];
			// Crop is normalized to 0..1, so the full rect means no crop; with no rotation either,
			// the crop step is skipped.
			if (crop != fullRect || rotation != 0.0)
			{
				System.Windows.Rect r = crop;
				// For example, a crop of (0.25, 0.25, 0.5, 0.5) on a 4000×3000 level scales to
				// (1000, 750, 2000, 1500).
				r.Scale(bitmapSource.PixelWidth, bitmapSource.PixelHeight);
				CropHelper cropHelper = new CropHelper(bitmapSource.PixelWidth, bitmapSource.PixelHeight, rotation, r);
				if (cropHelper.CropRectInTransformedBoundsCoordinates.Width == 0 || cropHelper.CropRectInTransformedBoundsCoordinates.Height == 0)
				{
					return null;
				}
				if (rotation != 0.0)
				{
					bitmapSource = new RotatedBitmap(bitmapSource, rotation, WarpInterpolationType.Linear);
				}
				bitmapSource = new CroppedBitmapEx(bitmapSource, cropHelper.CropRectInTransformedBoundsCoordinates);
			}
			if (frameId != null)
			{
				FrameDataItem frameDataItem = FrameDataSource.Items.FirstOrDefault((FrameDataItem f) => f.UniqueId == frameId);
				if (frameDataItem != null)
				{
					FrameSide[] sides = frameDataItem.GetSides(bitmapSource.Size(), frameRotation, frameScale, out var scale);
					// Each side's opaque width is multiplied by the frame scale and rounded up;
					// for example, 10 × 1.25 = 12.5 becomes 13 pixels.
					Int32Thickness framePadding = new Int32Thickness((int)Math.Ceiling((double)sides[0].OpaqueWidth * scale), (int)Math.Ceiling((double)sides[1].OpaqueWidth * scale), (int)Math.Ceiling((double)sides[2].OpaqueWidth * scale), (int)Math.Ceiling((double)sides[3].OpaqueWidth * scale));
					bitmapSource = new BorderedBitmap2(bitmapSource, framePadding, IppiBorderType.Transparent, Colors.Transparent);
				}
			}
			// Only the bordered bitmap has transparent padding, so other images are converted to
			// Bgr32. Because format is reassigned here, every later level uses the same format.
			if (!(bitmapSource is BorderedBitmap2))
			{
				format = System.Windows.Media.PixelFormats.Bgr32;
			}
			if (rotateFlip != RotateFlipType.RotateNoneFlipNone)
			{
				bitmapSource = new RotateFlipBitmap(bitmapSource, rotateFlip);
			}
			bitmapSource = bitmapSource.EnsureFormat(format);
			bitmapSource.Freeze();
			pyramid.Add(bitmapSource);
			// The level is minus log2 of the fit scale, rounded. For example, a scale of 0.25
			// gives level 2, so three bitmaps are built and pyramid[2] is returned; the result is
			// clamped to the renderer's levels.
			int level = (int)Math.Round(0.0 - Math.Log(requestedSize.ComputeScale(bitmapSource.PixelWidth, bitmapSource.PixelHeight, 1.0), 2.0));
			level = System.IntHelper.Clamp(level, 0, imagePyramid.LevelCount - 1);
			double levelScale = 0.5;
			// The loop builds every level from 1 up to the chosen one, so pyramid ends up holding
			// level + 1 entries and pyramid[level] below always exists.
			for (int i = 1; i <= level; i++)
			{
				bitmapSource = imagePyramid[i];
				if (crop != fullRect || rotation != 0.0)
				{
					System.Windows.Rect r = crop;
					r.Scale(bitmapSource.PixelWidth, bitmapSource.PixelHeight);
					CropHelper cropHelper = new CropHelper(bitmapSource.PixelWidth, bitmapSource.PixelHeight, rotation, r);
					if (cropHelper.CropRectInTransformedBoundsCoordinates.Width == 0 || cropHelper.CropRectInTransformedBoundsCoordinates.Height == 0)
					{
						return null;
					}
					if (rotation != 0.0)
					{
						bitmapSource = new RotatedBitmap(bitmapSource, rotation, WarpInterpolationType.Linear);
					}
					bitmapSource = new CroppedBitmapEx(bitmapSource, cropHelper.CropRectInTransformedBoundsCoordinates);
				}
				if (frameId != null)
				{
					FrameDataItem frameDataItem = FrameDataSource.Items.FirstOrDefault((FrameDataItem f) => f.UniqueId == frameId);
					if (frameDataItem != null)
					{
						FrameSide[] sides = frameDataItem.GetSides(bitmapSource.Size(), frameRotation, frameScale, out var scale);
						Int32Thickness framePadding = new Int32Thickness((int)Math.Ceiling((double)sides[0].OpaqueWidth * scale), (int)Math.Ceiling((double)sides[1].OpaqueWidth * scale), (int)Math.Ceiling((double)sides[2].OpaqueWidth * scale), (int)Math.Ceiling((double)sides[3].OpaqueWidth * scale));
						bitmapSource = new BorderedBitmap2(bitmapSource, framePadding, IppiBorderType.Transparent, Colors.Transparent);
					}
				}
				if (rotateFlip != RotateFlipType.RotateNoneFlipNone)
				{
					bitmapSource = new RotateFlipBitmap(bitmapSource, rotateFlip);
				}
				bitmapSource = bitmapSource.EnsureFormat(format);
				bitmapSource.Freeze();
				pyramid.Add(bitmapSource);
				levelScale *= 0.5;
			}
			return pyramid[level];
		}

		/// <summary>
		/// Does nothing if a before artboard already exists. The new artboard copies the main
		/// artboard's layout settings but handles mouse scrolling and wheel zooming itself. Its
		/// image is built with force set, and it opens at the main artboard's offsets and zoom. The
		/// watermark is added once its adorner layer is ready.
		/// </summary>
		private void CreateBeforeArtboard()
		{
			if (beforeArtboard != null)
			{
				return;
			}
			beforeArtboardImage = new Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls.MultiScaleImage();
			Telranix.SolneVo.Controls.ScrollView artboard = new Telranix.SolneVo.Controls.ScrollView
			{
				IsDpiAware = base.Artboard.IsDpiAware,
				CanScrollOutsideBounds = base.Artboard.CanScrollOutsideBounds,
				ViewportMargin = base.Artboard.ViewportMargin,
				ZoomMode = base.Artboard.ZoomMode,
				Padding = base.Artboard.Padding,
				HorizontalScrollBarVisibility = base.Artboard.HorizontalScrollBarVisibility,
				VerticalScrollBarVisibility = base.Artboard.VerticalScrollBarVisibility,
				Content = beforeArtboardImage,
				HandlesMouseScrolling = true,
				HandlesMouseWheelScrolling = false,
				HandlesMouseWheelZooming = true,
				Cursor = Telranix.SolneVo.Controls.ToolCursors.Grab
			};
			UpdateBeforeArtboardImage(ViewModel.Document.Settings, force: true);
			artboard.ChangeView(base.Artboard.HorizontalOffset, base.Artboard.VerticalOffset, base.Artboard.ZoomFactor);
			BeforeArtboard = artboard;
			artboard.AdornerLayerReady += beforeArtboard_AdornerLayerReady;
		}

		private void beforeArtboard_AdornerLayerReady(object sender, EventArgs e)
		{
			// The handler detaches itself, so the watermark is created only once per before
			// artboard.
			beforeArtboard.AdornerLayerReady -= beforeArtboard_AdornerLayerReady;
			_watermarkAdorner2 = InitWatermarkAdorner(beforeArtboard);
		}

		/// <summary>
		/// Applies only orientation, crop and frame, without the edit filters. Unless force is set,
		/// it returns early when rotate-flip, crop rect and crop angle all equal the values from
		/// the last GetImageAvatar call.
		/// </summary>
		private void UpdateBeforeArtboardImage(Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.EditSettings settings, bool force = false)
		{
			if (beforeArtboardImage == null)
			{
				return;
			}
			RotateFlipType rotateFlip = ((settings.Orientation.AffectsRender ? settings.Orientation.RotateFlip : RotateFlipType.RotateNoneFlipNone));
			System.Windows.Rect cropRect = (settings.Crop.AffectsRender ? settings.Crop.CropRect : new System.Windows.Rect(0.0, 0.0, 1.0, 1.0));
			double cropAngle = (settings.Crop.AffectsRender ? settings.Crop.Angle : 0.0);
			if (!force && rotateFlip == lastRotateFlip && cropRect == lastCropRect && cropAngle == lastCropAngle)
			{
				return;
			}
			List<BitmapSource> pyramid;
			BitmapSource imageAvatar = GetImageAvatar(RenderingEngine.RequestedPreviewSize, System.Windows.Media.PixelFormats.Bgra32, settings.Orientation.AffectsRender ? settings.Orientation.RotateFlip : RotateFlipType.RotateNoneFlipNone, settings.Crop.AffectsRender ? settings.Crop.CropRect : new System.Windows.Rect(0.0, 0.0, 1.0, 1.0), settings.Crop.AffectsRender ? settings.Crop.Angle : 0.0, settings.Frame.AffectsRender ? settings.Frame.FrameId : null, settings.Frame.AffectsRender ? settings.Frame.Angle : 0, settings.Frame.AffectsRender ? settings.Frame.ScaleFactor : 1.0, out pyramid);
			// When the pyramid is empty, the preview gets zero sizes; either way the tiles are
			// loaded with a parallelism of 1.
			if (pyramid.Count > 0)
			{
				beforeArtboardImage.UpdatePreview(imageAvatar, pyramid[0].PixelWidth, pyramid[0].PixelHeight);
				beforeArtboardImage.UpdateAsync(pyramid, 0, new ParallelOptions
				{
					MaxDegreeOfParallelism = 1
				}, true);
			}
			else
			{
				beforeArtboardImage.UpdatePreview(imageAvatar, 0, 0);
				beforeArtboardImage.UpdateAsync(pyramid, 0, new ParallelOptions
				{
					MaxDegreeOfParallelism = 1
				}, true);
			}
		}

		/// <summary>
		/// Does nothing when the value is unchanged. None removes the before artboard; any other
		/// mode is saved in LastBeforeAfterDisplayMode and creates the before artboard if it does
		/// not exist yet.
		/// </summary>
		public override BeforeAfterDisplayMode BeforeAfterDisplayMode
		{
			get
			{
				return beforeAfterDisplayMode;
			}
			set
			{
				if (!SetAndRaisePropertyChanged(ref beforeAfterDisplayMode, value, "BeforeAfterDisplayMode"))
				{
					return;
				}
				if (beforeAfterDisplayMode == BeforeAfterDisplayMode.None)
				{
					RemoveBeforeArtboard();
					return;
				}
				LastBeforeAfterDisplayMode = beforeAfterDisplayMode;
				CreateBeforeArtboard();
			}
		}
	}
}
