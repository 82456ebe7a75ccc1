/*
 * Shows a photo on a main artboard and a second trimap artboard, keeps their scroll and zoom in
 * step, and layers a viewport-sized rendered bitmap from the rendering engine over a full-size
 * preview image. Engine state events set the preview and trimap base images, and the view stops
 * listening once the engine reaches Ready, Faulted or Canceled. Moving the view clears the
 * rendered bitmap. A new render is requested at once, when panning or scrolling ends, or 100 ms
 * after the last change made during an interaction. Disposal unhooks the constructor's event
 * handlers and removes the adorners this view added.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Adorners;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Properties;
using Telranix.SolneVo.PhotoStudio.Core.Views;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Adorners;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using SolneVo.Mathematics;
#pragma warning disable CS0414
#pragma warning disable CS8600
#pragma warning disable CS0649
#pragma warning disable CA1416
namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;

public class SkyReplacementView : PhotoStudioView
{
	/// <summary>
	/// The adorner that shows the brush strokes while painting: the one over the main artboard.
	/// </summary>
	internal TrimapAdorner GetBrushOutlineAdorner()
	{
		return _artboardTrimapAdorner;
	}

	internal TrimapAdorner GetArtboardTrimapAdorner()
	{
		return _artboardTrimapAdorner;
	}

	internal void SetArtboardTrimapAdorner(TrimapAdorner adorner)
	{
		_artboardTrimapAdorner = adorner;
	}

	internal TrimapAdorner GetTrimapArtboardAdorner()
	{
		return _trimapArtboardAdorner;
	}

	internal void SetTrimapArtboardAdorner(TrimapAdorner adorner)
	{
		_trimapArtboardAdorner = adorner;
	}

	/// <summary>
	/// Content of the main artboard, sized to the image's pixel size; it holds the preview image
	/// and then the rendered image, so the rendered one draws on top.
	/// </summary>
	private readonly Canvas _artboardCanvas;

	private readonly Canvas _trimapCanvas;

	private readonly Image _previewImage;

	/// <summary>
	/// Bound to the artboard's ContentViewportRect, so a bitmap that covers only the visible area
	/// is placed and sized over exactly that area.
	/// </summary>
	private readonly Image _renderedImage;

	private readonly Image _trimapBaseImage;

	private readonly Image _trimapOverlayImage;

	private readonly ScrollView _trimapArtboard;

	/// <summary>
	/// Re-entrancy guard so that syncing one artboard from the other does not sync back again.
	/// </summary>
	private bool _isSyncingView;

	private WatermarkAdorner _watermarkAdorner;

	private BeforeAfterDisplayMode _lastBeforeAfterDisplayMode;

	private BeforeAfterDisplayMode _beforeAfterDisplayMode;

	private bool _isTrimapAdornerVisible;

	private TrimapAdorner _artboardTrimapAdorner;

	private TrimapAdorner _trimapArtboardAdorner;

	/// <summary>
	/// Created on demand and set back to null whenever it is stopped through StopTimer.
	/// </summary>
	private DispatcherTimer _renderTimer;

	public ScrollView TrimapArtboard => _trimapArtboard;

	public SkyReplacementView(SkyReplacementViewModel viewModel)
		: base(viewModel)
	{
		_artboardCanvas = new Canvas();
		_trimapCanvas = new Canvas();
		_previewImage = new Image();
		_renderedImage = new Image();
		_trimapBaseImage = new Image();
		_trimapOverlayImage = new Image();
		_lastBeforeAfterDisplayMode = BeforeAfterDisplayMode.Before;
		base.Artboard = new ScrollView
		{
			ViewportMargin = new Thickness(32.0),
			ZoomMode = ZoomMode.FitInScrollViewport,
			Content = _artboardCanvas,
			HandlesMouseScrolling = false,
			HandlesMouseWheelScrolling = false,
			HandlesMouseWheelZooming = false
		};
		// Copies the main artboard's display settings, so both artboards fit and lay out the same
		// image alike.
		_trimapArtboard = new ScrollView
		{
			IsDpiAware = base.Artboard.IsDpiAware,
			CanScrollOutsideBounds = base.Artboard.CanScrollOutsideBounds,
			ViewportMargin = base.Artboard.ViewportMargin,
			ZoomMode = base.Artboard.ZoomMode,
			Padding = base.Artboard.Padding,
			HorizontalScrollBarVisibility = base.Artboard.HorizontalScrollBarVisibility,
			VerticalScrollBarVisibility = base.Artboard.VerticalScrollBarVisibility,
			Content = _trimapCanvas,
			HandlesMouseScrolling = false,
			HandlesMouseWheelScrolling = false,
			HandlesMouseWheelZooming = false
		};
		// The trimap adorner can only be added once this artboard's adorner layer exists.
		TrimapArtboard.AdornerLayerReady += OnTrimapArtboardAdornerLayerReady;
		viewModel.Engine.StateChanged += OnEngineStateChanged;
		viewModel.Engine.RenderCompleted += OnRenderCompleted;
		_artboardCanvas.Width = viewModel.PixelWidth;
		_artboardCanvas.Height = viewModel.PixelHeight;
		_trimapCanvas.Width = viewModel.PixelWidth;
		_trimapCanvas.Height = viewModel.PixelHeight;
		_artboardCanvas.Children.Add(_previewImage);
		_artboardCanvas.Children.Add(_renderedImage);
		_trimapCanvas.Children.Add(_trimapBaseImage);
		_trimapCanvas.Children.Add(_trimapOverlayImage);
		_previewImage.Stretch = Stretch.Fill;
		_previewImage.Width = ViewModel.PixelWidth;
		_previewImage.Height = ViewModel.PixelHeight;
		_renderedImage.Stretch = Stretch.Fill;
		_trimapBaseImage.Stretch = Stretch.Fill;
		_trimapBaseImage.Width = ViewModel.PixelWidth;
		_trimapBaseImage.Height = ViewModel.PixelHeight;
		_trimapOverlayImage.Stretch = Stretch.Fill;
		// The overlay is drawn at 40% opacity and ignores hit testing, so input reaches the trimap
		// view beneath it.
		_trimapOverlayImage.Opacity = 0.4;
		_trimapOverlayImage.SetBinding(UIElement.VisibilityProperty, new Binding("IsTrimapAdornerVisible")
		{
			Source = this,
			Converter = new BooleanToVisibilityConverter()
		});
		_trimapOverlayImage.IsHitTestVisible = false;
		_renderedImage.SetBinding(FrameworkElement.WidthProperty, new Binding("ContentViewportRect.Width")
		{
			Source = base.Artboard
		});
		_renderedImage.SetBinding(FrameworkElement.HeightProperty, new Binding("ContentViewportRect.Height")
		{
			Source = base.Artboard
		});
		_renderedImage.SetBinding(Canvas.LeftProperty, new Binding("ContentViewportRect.X")
		{
			Source = base.Artboard
		});
		_renderedImage.SetBinding(Canvas.TopProperty, new Binding("ContentViewportRect.Y")
		{
			Source = base.Artboard
		});
		// With the next binding, exactly one image is visible: the rendered image while it has a
		// Source, otherwise the preview.
		_renderedImage.SetBinding(UIElement.VisibilityProperty, new Binding("Source")
		{
			RelativeSource = new RelativeSource(RelativeSourceMode.Self),
			Converter = new Telranix.SolneVo.Controls.Converters.NonNullToVisibilityConverter()
		});
		_previewImage.SetBinding(UIElement.VisibilityProperty, new Binding("Source")
		{
			Source = _renderedImage,
			Converter = new Telranix.SolneVo.Controls.Converters.NonNullToVisibilityConverter(),
			ConverterParameter = "Not"
		});
		// Both artboards are handed to the event router, and both are wired to the same view
		// handlers below.
		base.EventRouter = new EventRouter(this, new FrameworkElement[2] { base.Artboard, TrimapArtboard });
		EventRouter.InitializeKeyboardHook(base.ViewModel.DesignerContext);
		base.Artboard.ViewChanged += OnViewChanged;
		base.Artboard.ViewChanging += OnViewChanging;
		base.Artboard.IsPanningChanged += OnInteractionStateChanged;
		base.Artboard.IsInScrollChanged += OnInteractionStateChanged;
		TrimapArtboard.ViewChanged += OnViewChanged;
		TrimapArtboard.ViewChanging += OnViewChanging;
		TrimapArtboard.IsInScrollChanged += OnInteractionStateChanged;
		TrimapArtboard.IsPanningChanged += OnInteractionStateChanged;
		// A tool change can flip SupportsDualView, so its change is raised here.
		base.ViewModel.DesignerContext.ToolManager.ActiveToolChanged += OnActiveToolChanged;
	}

	private void OnActiveToolChanged(object sender, ToolEventArgs args)
	{
		RaisePropertyChanged("SupportsDualView");
	}

	/// <summary>
	/// Runs once: it detaches itself after adding the trimap artboard's adorner, then puts a
	/// watermark adorner on that artboard.
	/// </summary>
	private void OnTrimapArtboardAdornerLayerReady(object sender, EventArgs e)
	{
		SetTrimapArtboardAdorner(new TrimapAdorner(this, _trimapCanvas, 2));
		GetTrimapArtboardAdorner().SetBinding(UIElement.VisibilityProperty, new Binding("IsTrimapAdornerVisible")
		{
			Source = this,
			Converter = new BooleanToVisibilityConverter()
		});
		TrimapArtboard.AdornerLayer.Add(GetTrimapArtboardAdorner());
		TrimapArtboard.AdornerLayerReady -= OnTrimapArtboardAdornerLayerReady;
		SetWatermarkAdorner(InitWatermarkAdorner(TrimapArtboard));
	}

	/// <summary>
	/// Dual view is turned off while the trimap tool is the active tool.
	/// </summary>
	public override bool SupportsDualView => !(base.ViewModel.DesignerContext.ToolManager.ActiveTool is TrimapTool);

	/// <summary>
	/// The main artboard maps to the trimap artboard; any other artboard maps to the main one.
	/// </summary>
	private ScrollView GetOtherArtboard(ScrollView artboard)
	{
		if (artboard != base.Artboard)
		{
			return base.Artboard;
		}
		return TrimapArtboard;
	}

	/// <summary>
	/// True only once the engine is Ready; OnEngineStateChanged raises its change notification.
	/// </summary>
	public bool CanDualView => ViewModel.Engine.State == RenderingEngineState.Ready;

	private WatermarkAdorner GetWatermarkAdorner()
	{
		return _watermarkAdorner;
	}

	private void SetWatermarkAdorner(WatermarkAdorner adorner)
	{
		_watermarkAdorner = adorner;
	}

	public BeforeAfterDisplayMode LastBeforeAfterDisplayMode
	{
		get
		{
			return _lastBeforeAfterDisplayMode;
		}
		set
		{
			SetAndRaisePropertyChanged(ref _lastBeforeAfterDisplayMode, value, "LastBeforeAfterDisplayMode");
		}
	}

	public override BeforeAfterDisplayMode BeforeAfterDisplayMode
	{
		get
		{
			return _beforeAfterDisplayMode;
		}
		set
		{
			// Only a change to a non-default mode is copied into LastBeforeAfterDisplayMode, so
			// that property keeps the last non-default mode.
			if (SetAndRaisePropertyChanged(ref _beforeAfterDisplayMode, value, "BeforeAfterDisplayMode") && _beforeAfterDisplayMode != default(BeforeAfterDisplayMode))
			{
				LastBeforeAfterDisplayMode = _beforeAfterDisplayMode;
			}
		}
	}

	public bool IsTrimapAdornerVisible
	{
		get
		{
			return _isTrimapAdornerVisible;
		}
		set
		{
			SetAndRaisePropertyChanged(ref _isTrimapAdornerVisible, value, "IsTrimapAdornerVisible");
		}
	}

	protected override void AddAdorners()
	{
		// This adorner sits over the main artboard's content canvas, with visibility bound like
		// the trimap overlay.
		SetArtboardTrimapAdorner(new TrimapAdorner(this, (UIElement)base.Artboard.Content, 1));
		GetArtboardTrimapAdorner().SetBinding(UIElement.VisibilityProperty, new Binding("IsTrimapAdornerVisible")
		{
			Source = this,
			Converter = new BooleanToVisibilityConverter()
		});
		base.AdornerLayer.Add(GetArtboardTrimapAdorner());
	}

	protected override void RemoveAdorners()
	{
		// Undoes AddAdorners step by step; the null check makes a repeated call do nothing.
		if (GetArtboardTrimapAdorner() != null)
		{
			base.AdornerLayer.Remove(GetArtboardTrimapAdorner());
			GetArtboardTrimapAdorner().ClearValue(UIElement.VisibilityProperty);
			GetArtboardTrimapAdorner().Dispose();
			SetArtboardTrimapAdorner(null);
		}
	}

	protected override void DisposeManagedResources()
	{
		ViewModel.Engine.StateChanged -= OnEngineStateChanged;
		ViewModel.Engine.RenderCompleted -= OnRenderCompleted;
		base.Artboard.ViewChanged -= OnViewChanged;
		base.Artboard.ViewChanging -= OnViewChanging;
		base.Artboard.IsPanningChanged -= OnInteractionStateChanged;
		base.Artboard.IsInScrollChanged -= OnInteractionStateChanged;
		TrimapArtboard.ViewChanged -= OnViewChanged;
		TrimapArtboard.ViewChanging -= OnViewChanging;
		TrimapArtboard.IsPanningChanged -= OnInteractionStateChanged;
		TrimapArtboard.IsInScrollChanged -= OnInteractionStateChanged;
		// The tool manager is looked up null-safely here before unhooking.
		ToolManager toolManager = ViewModel?.DesignerContext?.ToolManager;
		if (toolManager != null)
		{
			toolManager.ActiveToolChanged -= OnActiveToolChanged;
		}
		// Stopping the timer first keeps a pending tick from requesting a render after disposal.
		StopTimer(ref _renderTimer);
		if (GetWatermarkAdorner() != null)
		{
			TrimapArtboard.AdornerLayer.Remove(GetWatermarkAdorner());
			SetWatermarkAdorner(null);
		}
		if (GetTrimapArtboardAdorner() != null)
		{
			TrimapArtboard.AdornerLayer.Remove(GetTrimapArtboardAdorner());
			GetTrimapArtboardAdorner().ClearValue(UIElement.VisibilityProperty);
			GetTrimapArtboardAdorner().Dispose();
			SetTrimapArtboardAdorner(null);
		}
		if (TrimapArtboard != null)
		{
			TrimapArtboard.AdornerLayerReady -= OnTrimapArtboardAdornerLayerReady;
			TrimapArtboard.Content = null;
			_trimapOverlayImage.ClearValue(UIElement.VisibilityProperty);
		}
		base.DisposeManagedResources();
	}

	private void ClearRenderedImage()
	{
		// Only a disposable bitmap that is not one of the engine's image pyramid levels is
		// disposed, because the pyramid keeps using its own levels.
		if (_renderedImage.Source is IDisposable disposable && !ViewModel.Engine.ImagePyramid.Contains(_renderedImage.Source))
		{
			disposable.Dispose();
		}
		_renderedImage.Source = null;
		_renderedImage.Tag = null;
	}

	/// <summary>
	/// Each view command is matched by name to a type called &lt;Name&gt;Command in the namespace
	/// of SkyReplacementCommand. Commands with no such type, or whose type is not a SceneCommand, are
	/// skipped.
	/// </summary>
	protected override void InitializeCommands()
	{
		// Cutting the type's full name at its last dot leaves its namespace: for a command named
		// "Foo", the lookup is for FooCommand in that namespace.
		string commandNamespace = typeof(SkyReplacementCommand).FullName;
		commandNamespace = commandNamespace.Substring(0, commandNamespace.LastIndexOf('.'));
		RoutedUICommand[] allCommands = BaseCommands<ViewCommands, StringTable>.AllCommands.ToArray();
		foreach (RoutedUICommand routedUICommand in allCommands)
		{
			Type type = Type.GetType(commandNamespace + "." + routedUICommand.Name + "Command");
			if (type != null)
			{
				// The view model is passed as the constructor argument.
				SceneCommand sceneCommand = Activator.CreateInstance(type, ViewModel) as SceneCommand;
				if (sceneCommand != null)
				{
					AddCommand(routedUICommand.Name, sceneCommand);
				}
			}
		}
		// Commands found by name are added before the base class sets up its own.
		base.InitializeCommands();
	}

	/// <summary>
	/// When no tool is active, the pan tool is picked, as the selection tab's UpdateActiveTool
	/// picks outside selection editing; that tab sets the trimap tool itself while editing.
	/// </summary>
	private void EnsureActiveTool()
	{
		ToolManager toolManager = ViewModel?.DesignerContext?.ToolManager;
		if (toolManager.ActiveTool == null)
		{
			toolManager.ActiveTool = toolManager.FindTool(typeof(global::Licensing.PanTool));
		}
	}

	private void OnEngineStateChanged(object sender, EventArgs args)
	{
		// ThumbnailLoaded shows the thumbnail, ImageLoaded replaces it with pyramid level 0, and
		// each terminal state detaches this handler, so later state changes are not seen here.
		RenderingEngine renderingEngine = (RenderingEngine)sender;
		switch (renderingEngine.State)
		{
		case RenderingEngineState.ThumbnailLoaded:
			if (renderingEngine.Thumbnail != null)
			{
				_previewImage.Source = renderingEngine.Thumbnail;
				_trimapBaseImage.Source = renderingEngine.Thumbnail;
			}
			EnsureActiveTool();
			break;
		case RenderingEngineState.ImageLoaded:
			// An empty pyramid leaves the thumbnail in place.
			if (renderingEngine.ImagePyramid.LevelCount > 0)
			{
				_previewImage.Source = renderingEngine.ImagePyramid[0];
				_trimapBaseImage.Source = renderingEngine.ImagePyramid[0];
			}
			EnsureActiveTool();
			break;
		case RenderingEngineState.Ready:
		case RenderingEngineState.Faulted:
		case RenderingEngineState.Canceled:
			EnsureActiveTool();
			renderingEngine.StateChanged -= OnEngineStateChanged;
			RaisePropertyChanged("CanDualView");
			break;
		}
		if (renderingEngine.State == RenderingEngineState.Ready)
		{
			// The trimap overlay gets the view model's trimap only once the engine is Ready.
			_trimapOverlayImage.Source = ViewModel.Trimap;
		}
	}

	private void OnRenderCompleted(object sender, RenderCompletedEventArgs args)
	{
		_ = (RenderingEngine)sender;
		Rect contentViewportRect = base.Artboard.ContentViewportRect;
		// A bitmap is shown only when one exists and its token was not canceled; a thumbnail
		// updates the preview and the view model independently of that.
		if (args.RenderedBitmap != null && !args.Token.IsCancellationRequested)
		{
			if (contentViewportRect == args.VisibleArea)
			{
				_renderedImage.Source = args.RenderedBitmap;
			}
			else if (!args.Token.IsCancellationRequested)
			{
				_renderedImage.Source = args.RenderedBitmap;
			}
		}
		if (args.Thumbnail != null)
		{
			_previewImage.Source = args.Thumbnail;
			ViewModel.Thumbnail = args.Thumbnail;
		}
	}

	/// <summary>
	/// Clears the bitmap before the view moves, so a bitmap rendered for the old viewport is not
	/// stretched into the new ContentViewportRect.
	/// </summary>
	private void OnViewChanging(object sender, EventArgs e)
	{
		ClearRenderedImage();
	}

	private void OnInteractionStateChanged(object sender, RoutedPropertyChangedEventArgs<bool> args)
	{
		// Only the end of panning or scrolling (new value false) triggers a render.
		if (!args.NewValue)
		{
			ViewModel.RequestRender();
		}
	}

	private void StartTimer(DispatcherTimer timer)
	{
		timer.Interval = TimeSpan.FromMilliseconds(100.0);
		timer.Start();
	}

	/// <summary>
	/// Taken by ref so the field itself becomes null, which makes RestartRenderTimer build a new
	/// timer next time.
	/// </summary>
	private void StopTimer(ref DispatcherTimer timer)
	{
		if (timer != null)
		{
			timer.Stop();
			timer = null;
		}
	}

	/// <summary>
	/// Debounce: each call stops and restarts the same timer, so during steady panning the tick
	/// fires only 100 ms after the last view change.
	/// </summary>
	private void RestartRenderTimer()
	{
		if (_renderTimer == null)
		{
			_renderTimer = new DispatcherTimer(DispatcherPriority.Normal);
			_renderTimer.Tick += OnRenderTimerTick;
		}
		else
		{
			_renderTimer.Stop();
		}
		StartTimer(_renderTimer);
	}

	private void OnViewChanged(object sender, ScrollViewViewChangedEventArgs args)
	{
		ScrollView scrollView = (ScrollView)sender;
		// For example, a ViewChanged event with all three changes at 0 still affects rendering but
		// is not mirrored to the other artboard.
		bool hasViewChanged = args.HorizontalChange != 0.0 || args.VerticalChange != 0.0 || args.ZoomChange != 0.0;
		// While either artboard is being panned or scrolled, rendering is deferred through the
		// timer; otherwise a render is requested immediately.
		if (base.Artboard.IsPanning || base.Artboard.IsInScroll || TrimapArtboard.IsPanning || TrimapArtboard.IsInScroll)
		{
			ClearRenderedImage();
			RestartRenderTimer();
		}
		else
		{
			ViewModel.RequestRender();
		}
		if (!_isSyncingView & hasViewChanged)
		{
			_isSyncingView = true;
			// SyncView can raise ViewChanged on the other artboard; the guard stops that event
			// from syncing back to this one.
			GetOtherArtboard(scrollView)?.SyncView(scrollView);
			_isSyncingView = false;
		}
	}

	public new SkyReplacementViewModel ViewModel => (SkyReplacementViewModel)base.ViewModel;

	/// <summary>
	/// Requests a single render, then discards the timer until the next interaction.
	/// </summary>
	private void OnRenderTimerTick(object sender, EventArgs args)
	{
		ViewModel?.RequestRender();
		StopTimer(ref _renderTimer);
	}
}
