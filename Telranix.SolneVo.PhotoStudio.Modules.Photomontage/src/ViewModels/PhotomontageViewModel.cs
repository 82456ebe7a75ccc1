/*
 * Runs a photomontage editing session. It loads a photo through a rendering engine, places it on
 * the document's single page, and lets the user apply templates, edit text, and export, print or
 * thumbnail the composed page. The constructor sizes the document and starts an asynchronous load.
 * The engine's state-change events then put the main image into the page, render custom-template
 * preview thumbnails in up to three passes and, once ready, apply a default template and clear the
 * undo history. Template switches, exits from text editing and element insertions are recorded as
 * undo units in edit transactions on the document. Disposal unhooks each handler the constructor
 * attached and disposes the engine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Helpers;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Caching;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors;
using ProgressEventArgs = Telranix.SolneVo.Imaging.ProgressEventArgs;
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
public class PhotomontageViewModel : PhotoStudioViewModel, IWeakEventListener
{
	/// <summary>
	/// Owns the loaded photo, its thumbnail and its cutout. It raises the state and progress events
	/// that drive loading, and it is set to null after disposal in OnViewModelClosing.
	/// </summary>
	internal RenderingEngine _renderingEngine;

	/// <summary>
	/// Started when the load begins. It is stopped on every engine state change and restarted only
	/// for states that the switch in HandleRenderingEngineStateChange does not handle.
	/// </summary>
	private Stopwatch _stopWatch;

	private bool _isRenderingTemplateThumbnails;

	/// <summary>
	/// Pixel size of the source photo, fixed in the constructor and passed to
	/// Document.InitializeSize before loading starts.
	/// </summary>
	private readonly int _pixelWidth;

	private readonly int _pixelHeight;

	private TextSelectionSet _textSelectionSet;

	private bool _isLoading;

	/// <summary>
	/// Adorner set for the current 2D selection. OnSelectionChanged replaces it on each selection
	/// change, or sets it to null when nothing is selected.
	/// </summary>
	private AdornerSceneNodeSet _selectionTracker;

	/// <summary>
	/// Holds the rich text elements of the previous selection. OnSelectionChanged fills it, and
	/// OnSelectionChanging uses it to find a text element still in edit mode and commit its edit
	/// before clearing the list.
	/// </summary>
	private readonly List<RichTextElement> _tempSelectionArray;

	internal bool IsRenderingTemplateThumbnails
	{
		get
		{
			return _isRenderingTemplateThumbnails;
		}
		set
		{
			_isRenderingTemplateThumbnails = value;
		}
	}

	public int PixelWidth => _pixelWidth;

	public int PixelHeight => _pixelHeight;

	/// <summary>
	/// The size comes from the given bitmap if there is one, otherwise from the image file's header
	/// through ThumbnailService; if neither works, construction fails. Events are subscribed before
	/// LoadAsync, so no state change or progress report is missed. The root element is watched
	/// through PropertyChangedEventManager so that it holds no strong reference to this view model.
	/// </summary>
	public PhotomontageViewModel(Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PhotomontageDocument document, BitmapSource source, BitmapSource thumb)
		: base(document)
	{
		_isLoading = true;
		_tempSelectionArray = new List<RichTextElement>();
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
			throw new InvalidOperationException(Telranix.SolneVo.PhotoStudio.Core.Properties.StringTable.CannotLoadImageError);
		}
		// Progress is determinate when there is no source bitmap, so the engine loads from the
		// path, or when the source is a ProgressChainedBitmap. A plain in-memory bitmap gives an
		// indeterminate spinner: source != null and not chained gives true.
		LongRunningOperationStartedPayload payload = new LongRunningOperationStartedPayload
		{
			Message = Telranix.SolneVo.PhotoStudio.Core.Properties.StringTable.Loading,
			IsIndeterminate = source != null && !(source is ProgressChainedBitmap)
		};
		_eventAggregator.GetEvent<LongRunningOperationStartedEvent>().Publish(payload);
		Document.InitializeSize(PixelWidth, PixelHeight);
		_renderingEngine = new RenderingEngine();
		_renderingEngine.StateChanged += HandleRenderingEngineStateChange;
		_renderingEngine.LoadProgress += HandleLoadProgress;
		_stopWatch = Stopwatch.StartNew();
		if (source != null)
		{
			_renderingEngine.LoadAsync(source, thumb);
		}
		else
		{
			_renderingEngine.LoadAsync(Document.Path);
		}
		Document.UndoService.UndoStackChanged += Document_UndoStackChanged;
		Document.UndoService.RedoStackChanged += Document_RedoStackChanged;
		TextSelectionSet = new TextSelectionSet(this);
		TextSelectionSet.Changed += TextSelectionSet_Changed;
		PropertyChangedEventManager.AddListener(RootElement, this, "TemplateId");
	}

	/// <summary>
	/// Converts the engine's 0 to 1 progress to a whole percentage. Math.Round rounds halves to
	/// even, so 0.375 gives 37.5 and then 38, and 0.125 gives 12.5 and then 12.
	/// </summary>
	private void HandleLoadProgress(RenderingEngine sender, ProgressEventArgs e)
	{
		_eventAggregator.GetEvent<LongRunningOperationProgressEvent>().Publish(new LongRunningOperationProgressPayload
		{
			ProgressPercentage = (int)Math.Round(e.Progress * 100.0)
		});
	}

	/// <summary>
	/// After disposal every weak event is reported as handled and nothing else is done. Otherwise
	/// only PropertyChanged notifications are passed on, and the return value says whether this
	/// view model handled the property.
	/// </summary>
	public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
	{
		if (base.IsDisposed)
		{
			return true;
		}
		return managerType == typeof(PropertyChangedEventManager) && OnReceivePropertyChanged(sender, ((PropertyChangedEventArgs)e).PropertyName);
	}

	/// <summary>
	/// Relays a TemplateId change on the root element as this view model's own TemplateId change,
	/// so bindings refresh after an undo or redo changes the root directly.
	/// </summary>
	protected virtual bool OnReceivePropertyChanged(object sender, string propertyName)
	{
		if (propertyName == "TemplateId")
		{
			RaisePropertyChanged("TemplateId");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Handlers are detached and the engine is disposed before the base class releases its own
	/// resources.
	/// </summary>
	protected override void DisposeManagedResources()
	{
		OnViewModelClosing();
		base.DisposeManagedResources();
	}

	public RootElement RootElement => (RootElement)GetSceneElement(Document.RootNode);

	/// <summary>
	/// Setting a new id loads the matching template as an undoable step. During undo or redo, the
	/// undo unit has already restored the root's TemplateId, so only the change notification is
	/// raised. First throws if no template item has that UniqueId.
	/// </summary>
	public string TemplateId
	{
		get
		{
			return RootElement.TemplateId;
		}
		set
		{
			if (RootElement.TemplateId != value)
			{
				if (!Document.IsUndoingOrRedoing)
				{
					LoadTemplateWithUndo(DataSource<TemplateDataSource, TemplateDataItem>.Items.First((TemplateDataItem t) => t.UniqueId == value));
				}
				RaisePropertyChanged("TemplateId");
			}
		}
	}

	private void TextSelectionSet_Changed(object sender, EventArgs a)
	{
	}

	public TextSelectionSet TextSelectionSet
	{
		get
		{
			return _textSelectionSet;
		}
		private set
		{
			_textSelectionSet = value;
		}
	}

	/// <summary>
	/// The trial service's flag must be on for any watermark. A watermark the base class already
	/// requires always wins. Otherwise a license whose numeric value is 2 to 5 inclusive hides it,
	/// and any other value shows it.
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
			LicenseFlags license = base.CurrentLicence;
			int num = (int)license;
			if (num >= 2 && num <= 5)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Undo and redo stack changes can alter the selected elements, so the adorner set is rebuilt
	/// and redrawn. Nothing happens when there is no selection.
	/// </summary>
	private void CheckButtonStates()
	{
		if (SelectionTracker != null)
		{
			SelectionTracker?.Invalidate();
			SelectionTracker?.Update();
		}
	}

	private void Document_RedoStackChanged(object sender, UndoStackChangedEventArgs e)
	{
		CheckButtonStates();
	}

	private void Document_UndoStackChanged(object sender, UndoStackChangedEventArgs e)
	{
		CheckButtonStates();
	}

	/// <summary>
	/// True while loading or exporting. The IsLoading setter calls UpdateIsBusy only when the value
	/// actually changes.
	/// </summary>
	public override bool IsBusy => base.IsExporting || IsLoading;

	public bool IsLoading
	{
		get
		{
			return _isLoading;
		}
		set
		{
			if (SetAndRaisePropertyChanged(ref _isLoading, value, "IsLoading"))
			{
				UpdateIsBusy(true);
			}
		}
	}

	/// <summary>
	/// Each engine state has its own step. A loaded thumbnail or full image becomes the page's main
	/// image and triggers thumbnail pass 0 or 1. CuttingOut closes the loading indicator and opens
	/// an AI progress message. Ready, Faulted and Canceled end loading. Only Ready goes on to
	/// choose a default template and run pass 2.
	/// </summary>
	private void HandleRenderingEngineStateChange(object sender, EventArgs a)
	{
		_stopWatch.Stop();
		switch (_renderingEngine.State)
		{
		case RenderingEngineState.ThumbnailLoaded:
			base.Thumbnail = _renderingEngine.Thumbnail;
			SetMainImageWithMemoryImageElement(_renderingEngine.Thumbnail);
			DelayedImageThumbRender(0);
			break;
		case RenderingEngineState.ImageLoaded:
			base.Thumbnail = _renderingEngine.Thumbnail;
			SetMainImageWithMemoryImageElement(_renderingEngine.Image);
			DelayedImageThumbRender(1);
			break;
		case RenderingEngineState.CuttingOut:
			_eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Publish(new LongRunningOperationFinishedPayload(FeatureType.None));
			_eventAggregator.GetEvent<LongRunningOperationStartedEvent>().Publish(new LongRunningOperationStartedPayload
			{
				Message = StringTable.AiLoading,
				IsAiOperation = true
			});
			break;
		case RenderingEngineState.Ready:
		case RenderingEngineState.Faulted:
		case RenderingEngineState.Canceled:
			IsLoading = false;
			_eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Publish(new LongRunningOperationFinishedPayload(FeatureType.LoadingImage));
			break;
		default:
			_stopWatch.Restart();
			break;
		}
		// The default template is the item whose UniqueId is "cover 01.zip"; without one,
		// TemplateId is set to null. Clearing the undo history afterwards keeps this initial
		// template load from being undone.
		if (_renderingEngine.State == RenderingEngineState.Ready)
		{
			TemplateDataItem templateDataItem = DataSource<TemplateDataSource, TemplateDataItem>.Items.FirstOrDefault((TemplateDataItem i) => i.UniqueId == "cover 01.zip");
			TemplateId = templateDataItem?.UniqueId;
			Document.UndoService.Clear();
			DelayedImageThumbRender(2);
		}
	}

	/// <summary>
	/// Renders 180 by 256 preview thumbnails for custom-category templates. Pass 0 uses the engine
	/// thumbnail and pass 1 the full image. Pass 2 runs after the cutout exists. Special items are
	/// skipped in pass 2 because passes 0 and 1 already drew them. Non-special items get a
	/// checkerboard box shaped like the template page in every pass, and the cutout is added only
	/// in pass 2.
	/// </summary>
	private void DelayedImageThumbRender(int state)
	{
		foreach (TemplateDataItem item in DataSource<TemplateDataSource, TemplateDataItem>.Items.Where((TemplateDataItem i) => i.Category == StringTable.Category_Templates_Custom))
		{
			if (!item.IsSpecial || state != 2)
			{
				RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(180, 256, 96.0, 96.0, PixelFormats.Default);
				Canvas canvas = new Canvas
				{
					Width = renderTargetBitmap.PixelWidth,
					Height = renderTargetBitmap.PixelHeight
				};
				// The long-edge limit is 172, which is the canvas width less 8, leaving a margin
				// around the preview inside the 180-pixel-wide bitmap.
				ImageLength imageLength = new ImageLength(ImageLengthType.LongEdge, renderTargetBitmap.PixelWidth - 8, true);
				if (item.IsSpecial)
				{
					IppMemoryBitmap ippMemoryBitmap = null;
					int width;
					int height;
					if (state == 0)
					{
						ippMemoryBitmap = _renderingEngine.Thumbnail;
						imageLength.ComputeSize(ippMemoryBitmap.PixelWidth, ippMemoryBitmap.PixelHeight, out width, out height);
					}
					else
					{
						IppMemoryBitmap image = _renderingEngine.Image;
						imageLength.ComputeSize(image.PixelWidth, image.PixelHeight, out width, out height);
						// Pass 1 scales the full image down to the preview size. Pass 0 uses the
						// engine thumbnail unresized and lets the Image element stretch it.
						ippMemoryBitmap = new IppMemoryBitmap(new ResizedBitmap(image, width, height));
					}
					Image child = new Image
					{
						Source = ippMemoryBitmap,
						Width = width,
						Height = height,
						Stretch = Stretch.Fill
					};
					// Subtraction binds tighter than the shift, so this centres the image: (180 -
					// width) / 2. If ComputeSize gives 172 by 129, the left edge is (180 - 172) >>
					// 1 = 4 and the top edge is (256 - 129) >> 1 = 63.
					Canvas.SetLeft(child, renderTargetBitmap.PixelWidth - width >> 1);
					Canvas.SetTop(child, renderTargetBitmap.PixelHeight - height >> 1);
					canvas.Children.Add(child);
					Rectangle rectangle = new Rectangle
					{
						Width = width,
						Height = height,
						Stroke = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)),
						StrokeThickness = 1.0
					};
					Canvas.SetLeft(rectangle, renderTargetBitmap.PixelWidth - width >> 1);
					Canvas.SetTop(rectangle, renderTargetBitmap.PixelHeight - height >> 1);
					canvas.Children.Add(rectangle);
				}
				else
				{
					IppMemoryBitmap cutoutImage = _renderingEngine.CutoutImage;
					// The box takes the template page's aspect ratio from item.Size, so a portrait
					// template gives a tall box and a landscape one a wide box.
					imageLength.ComputeSize((int)item.Size.Width, (int)item.Size.Height, out var boxWidth, out var boxHeight);
					Rectangle checkerboardBox = new Rectangle
					{
						Width = boxWidth,
						Height = boxHeight,
						Fill = CheckerboardHelper.MakeCheckerboardBrush(12.0, Color.FromRgb(224, 224, 224), Colors.White),
						Stroke = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)),
						StrokeThickness = 1.0
					};
					Canvas.SetLeft(checkerboardBox, renderTargetBitmap.PixelWidth - boxWidth >> 1);
					Canvas.SetTop(checkerboardBox, renderTargetBitmap.PixelHeight - boxHeight >> 1);
					canvas.Children.Add(checkerboardBox);
					if (state == 2)
					{
						// The cutout is fitted inside the checkerboard box. The fit does not allow
						// scaling up, going by the false argument, the same argument that the
						// long-edge length in the pass-1 resize passes as true.
						new ImageLength(ImageLengthType.WidthAndHeight, boxWidth, boxHeight, false).ComputeSize(cutoutImage.PixelWidth, cutoutImage.PixelHeight, out var cutoutWidth, out var cutoutHeight);
						Image cutoutChild = new Image
						{
							Source = new IppMemoryBitmap(new ResizedBitmap(cutoutImage, cutoutWidth, cutoutHeight)),
							Width = cutoutWidth,
							Height = cutoutHeight,
							Stretch = Stretch.Fill
						};
						Canvas.SetLeft(cutoutChild, renderTargetBitmap.PixelWidth - cutoutWidth >> 1);
						// Centred horizontally but bottom-aligned in the box: the box's top plus
						// its height minus the cutout's height. With a box top of 40, a box height
						// of 176 and a cutout height of 150, the top is 40 + 176 - 150 = 66.
						Canvas.SetTop(cutoutChild, (renderTargetBitmap.PixelHeight - boxHeight >> 1) + boxHeight - cutoutHeight);
						canvas.Children.Add(cutoutChild);
					}
				}
				// The canvas is never shown, so it must be measured and arranged by hand before
				// Render, or its children would have no layout. Freezing the bitmap lets it be
				// shared as an image source.
				canvas.Measure(new Size(renderTargetBitmap.PixelWidth, renderTargetBitmap.PixelHeight));
				canvas.Arrange(new Rect(0.0, 0.0, renderTargetBitmap.PixelWidth, renderTargetBitmap.PixelHeight));
				renderTargetBitmap.Render(canvas);
				renderTargetBitmap.Freeze();
				item.SetThumbnail(renderTargetBitmap);
			}
		}
	}

	/// <summary>
	/// The shared MainImage holder keeps only a weak reference, so the bitmap stays alive only
	/// while something else holds it. Only the first non-embedded MemoryImageElement on the page is
	/// told to reload its main image.
	/// </summary>
	private void SetMainImageWithMemoryImageElement(BitmapSource b)
	{
		ImageDocumentNode.MainImage.Release();
		ImageDocumentNode.MainImage.SetTarget(new WeakReference(b));
		foreach (SceneElement descendantsAndSelfIterator in (GetSceneElement(Document.RootNode.Children[0]) as PageElement).GetDescendantsAndSelfIterator())
		{
			if (!(descendantsAndSelfIterator is EmbeddedImageElement) && descendantsAndSelfIterator is MemoryImageElement memoryImageElement)
			{
				memoryImageElement.SetMainImage();
				break;
			}
		}
	}

	/// <summary>
	/// Binds commands by naming convention. For each routed command named X, the type "X" plus
	/// "Command" is looked up in the namespace of PhotomontageCommands and created with this view
	/// model. For example, a command Crop maps to the type named CropCommand in that namespace.
	/// Commands with no matching type, or whose type is not a SceneCommand, are skipped.
	/// </summary>
	protected override void InitializeCommands()
	{
		string commandNamespace = typeof(PhotomontageCommands).FullName;
		commandNamespace = commandNamespace.Substring(0, commandNamespace.LastIndexOf('.'));
		IEnumerable<RoutedUICommand> allCommands = BaseCommands<PhotomontageCommands, Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable>.AllCommands;
		foreach (RoutedUICommand routedUICommand in allCommands)
		{
			// Type.GetType with a name that is not assembly-qualified searches only the calling
			// assembly and the core library, so command classes must live in this module's
			// assembly.
			Type type = Type.GetType(commandNamespace + "." + routedUICommand.Name + "Command");
			if (type != null && Activator.CreateInstance(type, this) is SceneCommand sceneCommand)
			{
				AddCommand(routedUICommand.Name, sceneCommand);
			}
		}
		base.InitializeCommands();
	}

	/// <summary>
	/// Undoes each subscription made in the constructor, then disposes the engine and empties the
	/// image cache. The engine field is set to null, so members that use the engine must not run
	/// after disposal.
	/// </summary>
	private void OnViewModelClosing()
	{
		PropertyChangedEventManager.RemoveListener(GetSceneElement(Document.RootNode) as RootElement, this, "TemplateId");
		TextSelectionSet.Changed -= TextSelectionSet_Changed;
		Document.UndoService.UndoStackChanged -= Document_UndoStackChanged;
		Document.UndoService.RedoStackChanged -= Document_RedoStackChanged;
		_renderingEngine.StateChanged -= HandleRenderingEngineStateChange;
		_renderingEngine.LoadProgress -= HandleLoadProgress;
		_renderingEngine.Dispose();
		ImageCache.Clean(CleanCacheEnum.All);
		_renderingEngine = null;
	}

	public Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PhotomontageDocument Document
	{
		get
		{
			return (Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PhotomontageDocument)base.Document;
		}
	}

	/// <summary>
	/// Null when the active insertion point is not a container element.
	/// </summary>
	public ContainerElement ActiveEditingContainer => base.ActiveSceneInsertionPoint as ContainerElement;

	/// <summary>
	/// The page is always child 0 of the root node. GetCurrentEdits, LoadTemplateWithUndo and the
	/// export paths rely on the same position.
	/// </summary>
	public ContainerElement ViewRoot => GetSceneElement(Document.RootNode.Children[0]) as ContainerElement;

	/// <summary>
	/// Invalidate followed by Update forces the adorners to redraw for the current selection.
	/// </summary>
	public override void RefreshSelection()
	{
		if (SelectionTracker != null)
		{
			SelectionTracker?.Invalidate();
			SelectionTracker?.Update();
		}
	}

	public AdornerSceneNodeSet SelectionTracker
	{
		get
		{
			return _selectionTracker;
		}
		set
		{
			SetAndRaisePropertyChanged(ref _selectionTracker, value, "SelectionTracker");
		}
	}

	/// <summary>
	/// Before the selection changes, a previously selected text element still in edit mode leaves
	/// edit mode as an undo unit merged with the preceding step. A second unit, also merged,
	/// records the text change, but only when the edited XAML differs from the text it started
	/// with. The proxy is detached first so that text selection no longer points at the old
	/// element.
	/// </summary>
	protected override void OnSelectionChanging(SelectionSetChangingEventArgs<SceneElement> args)
	{
		RichTextElement richTextElement = _tempSelectionArray.FirstOrDefault((RichTextElement t) => t.IsInEditMode);
		TextSelectionSet.TextEditProxy = null;
		if (richTextElement != null)
		{
			string initialXaml = richTextElement.InitialXaml;
			string xaml = richTextElement.TextEditProxy.GetXaml(false);
			ISceneEditTransaction sceneEditTransaction = Document.CreateEditTransaction("ExitEditMode", true, true);
			sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this, richTextElement.DocumentNode, "IsInEditMode", richTextElement.IsInEditMode, false));
			sceneEditTransaction.Commit(mergeUndoUnitsWithPreceding: true);
			if (initialXaml != xaml)
			{
				ISceneEditTransaction textEditTransaction = Document.CreateEditTransaction(StringTable.UndoUnit_Text);
				textEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this, richTextElement.DocumentNode, "Xaml", initialXaml, xaml));
				textEditTransaction.Commit(mergeUndoUnitsWithPreceding: true);
			}
		}
		_tempSelectionArray.Clear();
		base.OnSelectionChanging(args);
	}

	/// <summary>
	/// The selected text elements are remembered for the next OnSelectionChanging. Only 2D elements
	/// get adorners; the primary selection is null when it is not a 2D element.
	/// </summary>
	protected override void OnSelectionChanged()
	{
		ElementSelectionSet.Selection.OfType<RichTextElement>().ForEach(AddTempSelection);
		if (ElementSelectionSet.Selection.Count > 0)
		{
			SelectionTracker = new AdornerSceneNodeSet(ElementSelectionSet.Selection.OfType<Base2DElement>().ToList())
			{
				PrimarySelection = ElementSelectionSet.PrimarySelection as Base2DElement
			};
		}
		else
		{
			SelectionTracker = null;
		}
		RefreshSelection();
		base.OnSelectionChanged();
	}

	/// <summary>
	/// An index of -1 appends: for a parent with 3 children the undo unit targets index 3. The new
	/// node is inserted through an undo unit on the document's undo service, and its scene element
	/// is returned.
	/// </summary>
	public SceneElement CreateSceneElement(SceneElement parent, Type documentNodeType, int index = -1)
	{
		DocumentNode instance = DocumentNodeFactory.CreateInstance(documentNodeType);
		Document.UndoService?.Add(new DocumentNodeCollectionChangeUndoUnit(this, parent.DocumentNode, (index == -1) ? parent.Children.Count : index, null, instance));
		return GetSceneElement(instance);
	}

	public SceneElement CreateSceneElement(SceneElement parent, DocumentNode node, int index = -1)
	{
		Document.UndoService?.Add(new DocumentNodeCollectionChangeUndoUnit(this, parent.DocumentNode, (index == -1) ? parent.Children.Count : index, null, node));
		return GetSceneElement(node);
	}

	/// <summary>
	/// Clears both the element selection and the text selection, passing the same undo flag to
	/// each.
	/// </summary>
	public override void ClearSelections(bool createUndo = true)
	{
		base.ClearSelections(createUndo);
		TextSelectionSet.Clear(createUndo);
	}

	/// <summary>
	/// Only flushes the text element being edited, so that pending text edits appear in the bitmap
	/// that callers render next.
	/// </summary>
	private void GeneratePreviewTemplateImages()
	{
		_tempSelectionArray.FirstOrDefault((RichTextElement t) => t.IsInEditMode)?.Flush();
	}

	/// <summary>
	/// Renders the page at a reduced size and records the page's full width and height on the
	/// thumbnail. The watermark scale is the ratio of rendered width to original width, so a
	/// 512-pixel-wide render of a 2048-pixel page gives 0.25 and the watermark shrinks to match.
	/// </summary>
	public override ThumbnailBitmap QueryThumbnail()
	{
		GeneratePreviewTemplateImages();
		Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PageDocumentNode pageDocumentNode = Document.RootNode.Children[0] as Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PageDocumentNode;
		ThumbnailBitmap thumbnailBitmap = new ThumbnailBitmap(Document.GenerateBitmap(new ImageLength(ImageLengthType.LongEdge, 512.0, true), new ImageLength(ImageLengthType.LongEdge, 1024.0, true)), (int)pageDocumentNode.Width, (int)pageDocumentNode.Height, 96.0, 96.0);
		if (IsWatermarkVisible)
		{
			double scale = (double)thumbnailBitmap.PixelWidth / (double)thumbnailBitmap.OriginalPixelWidth;
			thumbnailBitmap = (ThumbnailBitmap)base.ApplyWatermark(thumbnailBitmap, scale);
		}
		thumbnailBitmap.Freeze();
		return thumbnailBitmap;
	}

	/// <summary>
	/// Renders at full page size, so the watermark is applied at scale 1.0.
	/// </summary>
	public override BitmapSource GetImageForPrint()
	{
		BitmapSource bitmapSource = Document.GenerateBitmap(ImageLength.Original, ImageLength.Original);
		if (IsWatermarkVisible)
		{
			bitmapSource = ApplyWatermark(bitmapSource, 1.0);
		}
		return bitmapSource;
	}

	/// <summary>
	/// A transparent page background cannot survive a format without alpha, so the export switches
	/// to PNG: "photo.jpg" becomes "photo.png".
	/// </summary>
	public override ImageExportSettings ExportSettings
	{
		get
		{
			ImageExportSettings exportSettings = base.ExportSettings;
			if (BrushUtil.IsTransparent((Document.RootNode.Children[0] as Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PageDocumentNode).Background))
			{
				exportSettings.Format = ImageExportFormat.PNG;
				exportSettings.FileName = System.IO.Path.ChangeExtension(exportSettings.FileName, ".png");
			}
			return exportSettings;
		}
	}

	/// <summary>
	/// With applyChanges, the whole composed page is rendered at original size. If it has alpha, it
	/// is flattened onto white and converted to Rgb24. The metadata's license is raised to at least
	/// LicensedFull and the photomontage edits are logged. Without applyChanges, the engine applies
	/// its small effects and its own image is returned, with a thumbnail made from it if the engine
	/// has none.
	/// </summary>
	public override BitmapSource GetCompatibleBitmap(bool applyChanges, out ThumbnailBitmap thumbnail, out CompatibleBitmapMetadata metadata)
	{
		GeneratePreviewTemplateImages();
		metadata = Document.CompatibleBitmapMetadata;
		if (applyChanges)
		{
			BitmapSource bitmapSource = Document.GenerateBitmap(ImageLength.Original, ImageLength.Original);
			if (bitmapSource.Format.HasAlpha())
			{
				bitmapSource = new AlphaCompBitmap(new ColoredBitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, Colors.White, bitmapSource.Format), bitmapSource);
				bitmapSource = new IppFormatConvertedBitmap(bitmapSource, PixelFormats.Rgb24);
			}
			bitmapSource.FreezeSelfAndAncestors();
			ImageLength imageSize = ImageLength.Thumbnail;
			imageSize.ComputeSize(bitmapSource.PixelWidth, bitmapSource.PixelHeight, out var width, out var height);
			thumbnail = new ThumbnailBitmap(new ResizedBitmap(bitmapSource, width, height), bitmapSource.PixelWidth, bitmapSource.PixelHeight, 96.0, 96.0);
			thumbnail.Freeze();
			if (metadata.License < LicenseFlags.LicensedFull)
			{
				metadata.License = LicenseFlags.LicensedFull;
			}
			metadata.Modules.Add("Photomontage");
			metadata.Edits.AddRange(GetCurrentEdits());
			return bitmapSource;
		}
		_renderingEngine.ApplySmallEffects(true);
		IppMemoryBitmap image = _renderingEngine.Image;
		thumbnail = _renderingEngine.Thumbnail;
		if (thumbnail == null)
		{
			ImageLength thumbnailSize = ImageLength.Thumbnail;
			thumbnailSize.ComputeSize(image.PixelWidth, image.PixelHeight, out var thumbnailWidth, out var thumbnailHeight);
			thumbnail = new ThumbnailBitmap(new ResizedBitmap(image, thumbnailWidth, thumbnailHeight), image.PixelWidth, image.PixelHeight, 96.0, 96.0);
			thumbnail.Freeze();
		}
		return image;
	}

	public override AnalyticsEditCollection GetCurrentEdits()
	{
		AnalyticsEditCollection analyticsEditCollection = new AnalyticsEditCollection();
		Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PageDocumentNode pageDocumentNode = Document.RootNode.Children[0] as Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PageDocumentNode;
		// Only nodes that have a DataItemId are counted as edits. Each query is deferred, so Count
		// and foreach enumerate the page's children again.
		IEnumerable<RichTextDocumentNode> textNodes = from node in pageDocumentNode.Children.OfType<RichTextDocumentNode>()
			where node.DataItemId != null
			select node;
		IEnumerable<ImageDocumentNode> imageNodes = from node in pageDocumentNode.Children.OfType<ImageDocumentNode>()
			where node.DataItemId != null
			select node;
		IEnumerable<MetafileDocumentNode> metafileNodes = from node in pageDocumentNode.Children.OfType<MetafileDocumentNode>()
			where node.DataItemId != null
			select node;
		IEnumerable<MetafileDocumentNode> shapeNodes = from node in pageDocumentNode.Children.OfType<MetafileDocumentNode>()
			where node.DataItemId != null
			select node;
		// A page name containing a backslash is logged as a template entry. The TemplateId at the
		// end is logged separately when it is set.
		if (pageDocumentNode.Name?.Contains('\\') ?? false)
		{
			analyticsEditCollection.Add("Photomontage", "Template", pageDocumentNode.Name);
		}
		if (textNodes.Count() > 0)
		{
			analyticsEditCollection.Add("Photomontage", "Texts", null, textNodes.Count());
			foreach (RichTextDocumentNode textNode in textNodes)
			{
				analyticsEditCollection.Add("Photomontage", "Text", textNode.IsCustom ? "CreateText" : textNode.DataItemId);
			}
		}
		if (imageNodes.Count() > 0)
		{
			analyticsEditCollection.Add("Photomontage", "Images", null, imageNodes.Count());
			foreach (ImageDocumentNode imageNode in imageNodes)
			{
				analyticsEditCollection.Add("Photomontage", "Image", imageNode.IsCustom ? "Custom" : imageNode.DataItemId);
			}
		}
		if (metafileNodes.Count() > 0)
		{
			analyticsEditCollection.Add("Photomontage", "Metafiles", null, metafileNodes.Count());
			foreach (MetafileDocumentNode metafileNode in metafileNodes)
			{
				analyticsEditCollection.Add("Photomontage", "Metafile", metafileNode.IsCustom ? "Custom" : metafileNode.DataItemId);
			}
		}
		if (shapeNodes.Count() > 0)
		{
			analyticsEditCollection.Add("Photomontage", "Shapes", null, shapeNodes.Count());
			foreach (MetafileDocumentNode shapeNode in shapeNodes)
			{
				analyticsEditCollection.Add("Photomontage", "Shape", shapeNode.DataItemId);
			}
		}
		if (!string.IsNullOrEmpty(Document.RootNode.TemplateId))
		{
			analyticsEditCollection.Add("Photomontage", "Template", Document.RootNode.TemplateId);
		}
		return analyticsEditCollection;
	}

	/// <summary>
	/// Dispatcher.Invoke runs the rendering on the application's dispatcher thread and blocks the
	/// export thread until it finishes. The thumbnail is rendered in the same step, and the
	/// watermark is applied according to IsWatermarkVisible.
	/// </summary>
	protected override void ExportCore(Stream stream, CancellationToken token)
	{
		Application.Current.Dispatcher.Invoke(delegate
		{
			ImageLength width = new ImageLength(ImageLengthType.WidthAndHeight, ExportSettings.ImageSize.Width, ExportSettings.ImageSize.Height, false);
			GeneratePreviewTemplateImages();
			BitmapSource bitmapSource = Document.GenerateBitmapAndThumb(width, ImageLength.Original, ImageLength.Thumbnail, out var thumbnail, IsWatermarkVisible);
			SaveAsJpegOrPngToStream(bitmapSource, thumbnail, stream, token);
		});
	}

	/// <summary>
	/// Replaces the page's content with a template inside one edit transaction, with each change as
	/// an undo unit. A normal template is read from the content.xml part of its package file. Its
	/// page size, background and children are copied, and cutout placeholders are swapped for the
	/// engine's cutout. A special template instead puts the main photo alone on a transparent page
	/// the size of the photo.
	/// </summary>
	public void LoadTemplateWithUndo(TemplateDataItem template)
	{
		// Cached images are dropped except the main image and the cutout, which the new page
		// content may still reference.
		ImageCache.Clean(CleanCacheEnum.AllButMainAndCutOutImage);
		using ISceneEditTransaction sceneEditTransaction = Document.CreateEditTransaction("LoadTemplate '" + template.UniqueId + "'");
		sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this, Document.RootNode, "TemplateId", Document.RootNode.TemplateId, template.UniqueId));
		base.ElementSelectionSet.Clear(createUndo: true);
		Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PageDocumentNode pageDocumentNode = Document.RootNode.Children[0] as Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PageDocumentNode;
		if (!template.IsSpecial)
		{
			string fullPath = template.FullPath;
			using Package package = Package.Open(fullPath, FileMode.Open, FileAccess.Read);
			Uri uri = PackUriHelper.CreatePartUri(new Uri("content.xml", UriKind.Relative));
			using Stream stream = package.GetPart(uri).GetStream();
			Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PageDocumentNode templatePage = (XamlReader.Load(stream) as RootDocumentNode).Children[0] as Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models.PageDocumentNode;
			// Each unit removes child 0. The loop ends only because adding a unit applies the
			// removal, so the child count drops on every pass.
			while (pageDocumentNode.Children.Count > 0)
			{
				sceneEditTransaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(this, pageDocumentNode, 0, pageDocumentNode.Children[0], null));
			}
			sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this, pageDocumentNode, "Width", pageDocumentNode.Width, templatePage.Width));
			sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this, pageDocumentNode, "Height", pageDocumentNode.Height, templatePage.Height));
			// Templates whose path contains "Cover ", "Card " or "Funny " get a white background
			// whatever their own background is.
			if (fullPath.Contains("Cover ") || fullPath.Contains("Card ") || fullPath.Contains("Funny "))
			{
				sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this, pageDocumentNode, "Background", pageDocumentNode.Background, Brushes.White));
			}
			else
			{
				sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this, pageDocumentNode, "Background", pageDocumentNode.Background, templatePage.Background));
			}
			for (int i = 0; i < templatePage.Children.Count; i++)
			{
				if (templatePage.Children[i] is Base2DDocumentNode { IsCutoutPlaceholder: not false } base2DDocumentNode)
				{
					MemoryImageDocumentNode memoryImageDocumentNode = new MemoryImageDocumentNode();
					IppMemoryBitmap cutoutImage = _renderingEngine.CutoutImage;
					ImageDocumentNode.CutOutImage.Release();
					ImageDocumentNode.CutOutImage.SetTarget(new WeakReference(cutoutImage));
					memoryImageDocumentNode.Path = ImageDocumentNode.CutOutImage;
					Rect bounds = new Rect(0.0, 0.0, base2DDocumentNode.Width, base2DDocumentNode.Height);
					// The cutout is scaled uniformly to fit the placeholder's box. It is then
					// shifted by the fitted X offset and dropped to the box's bottom edge. For a
					// 200 by 300 box and a 400 by 400 cutout, the fit is 200 by 200, so Y moves by
					// 300 - 200 = 100.
					Rect stretchedBounds = bounds.GetStretchedBounds(new Rect(0.0, 0.0, cutoutImage.PixelWidth, cutoutImage.PixelHeight), Stretch.Uniform);
					memoryImageDocumentNode.Width = stretchedBounds.Width;
					memoryImageDocumentNode.Height = stretchedBounds.Height;
					memoryImageDocumentNode.RenderTransform = base2DDocumentNode.RenderTransform;
					memoryImageDocumentNode.RenderTransform.TranslationX += stretchedBounds.X;
					memoryImageDocumentNode.RenderTransform.TranslationY += bounds.Bottom - stretchedBounds.Height;
					memoryImageDocumentNode.RenderTransformOrigin = base2DDocumentNode.RenderTransformOrigin;
					memoryImageDocumentNode.Opacity = base2DDocumentNode.Opacity;
					templatePage.Children[i] = memoryImageDocumentNode;
				}
				else if (templatePage.Children[i] is EmbeddedImageDocumentNode embeddedImageDocumentNode)
				{
					// Embedded asset paths start with "package:". That prefix is replaced with the
					// template's file name and a colon, so each path names the package it came
					// from.
					embeddedImageDocumentNode.Path = embeddedImageDocumentNode.Path.Replace("package:", template.FileName + ":");
				}
				else if (templatePage.Children[i] is EmbeddedMetafileDocumentNode embeddedMetafileDocumentNode)
				{
					embeddedMetafileDocumentNode.Path = embeddedMetafileDocumentNode.Path.Replace("package:", template.FileName + ":");
				}
				// Children are inserted at the same index they had in the template page, which
				// keeps their stacking order.
				sceneEditTransaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(this, pageDocumentNode, i, null, templatePage.Children[i]));
			}
		}
		else
		{
			while (pageDocumentNode.Children.Count > 0)
			{
				sceneEditTransaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(this, pageDocumentNode, 0, pageDocumentNode.Children[0], null));
			}
			RenderingEngine renderingEngine = _renderingEngine;
			sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this, pageDocumentNode, "Width", pageDocumentNode.Width, renderingEngine.Image.PixelWidth));
			sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this, pageDocumentNode, "Height", pageDocumentNode.Height, renderingEngine.Image.PixelHeight));
			sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this, pageDocumentNode, "Background", pageDocumentNode.Background, Brushes.Transparent));
			// The page name becomes the special template's UniqueId.
			sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(this, pageDocumentNode, "Name", pageDocumentNode.Name, template.UniqueId));
			MemoryImageDocumentNode mainImageNode = new MemoryImageDocumentNode();
			IppMemoryBitmap image = renderingEngine.Image;
			ImageDocumentNode.MainImage.Release();
			ImageDocumentNode.MainImage.SetTarget(new WeakReference(image));
			mainImageNode.Path = ImageDocumentNode.MainImage;
			mainImageNode.Width = renderingEngine.Image.PixelWidth;
			mainImageNode.Height = renderingEngine.Image.PixelHeight;
			sceneEditTransaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(this, pageDocumentNode, 0, null, mainImageNode));
		}
		// The cleared selection was recorded in this transaction, so the template switch and the
		// cleared selection are undone together, as one step of their own.
		sceneEditTransaction.Commit(mergeUndoUnitsWithPreceding: true);
	}

	public bool CanDeleteSelection => CanDeleteElementSelection;

	protected virtual bool CanDeleteElement(SceneElement element)
	{
		return element.IsWritable;
	}

	/// <summary>
	/// False when nothing is selected. Otherwise true only if CanDeleteElement accepts every
	/// selected element; the first element it refuses makes the whole answer false.
	/// </summary>
	public bool CanDeleteElementSelection
	{
		get
		{
			bool result = false;
			if (!base.ElementSelectionSet.IsEmpty)
			{
				result = true;
				{
					foreach (SceneElement item in base.ElementSelectionSet.Selection)
					{
						if (!CanDeleteElement(item))
						{
							return false;
						}
					}
					return result;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Used as the callback in OnSelectionChanged, which passes only RichTextElement items, so the
	/// cast always succeeds.
	/// </summary>
	private void AddTempSelection(object item)
	{
		_tempSelectionArray.Add((RichTextElement)item);
	}
}
