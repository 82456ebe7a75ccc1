/*
 * Opens an image for background removal. A document is returned at once while a worker task loads
 * the picture, clears the previous session, stores an Rgb24 copy and asks the AI service for the
 * background mask. A started event, published on the calling thread, is paired with a finished
 * event sent either at the end of SetMask or from the task's catch block. The single ArtBoardImage
 * in the artboard storage is the shared state: ResetService disposes and clears it, SetImage
 * stores the new one, and SetMask reads it back, adds the mask and stores it again. Listeners get
 * the source first, then the mask/source pair.
 */
using System;
using System.Runtime;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.Extensions;
using Telranix.SolneVo.Core.Services;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Controls;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents.DualView;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core.Utilities;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg;
using Prism.Events;
using RemoveBgViewModels;
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg;
public class DesignerService : DesignerServiceBase
{
	private readonly IArtBoardImageStorage _artBoardImageStorage;

	private readonly IFileService _fileService;

	private readonly IImageProcessor _imageProcessor;

	private readonly IEventAggregator _eventAggregator;

	private readonly IImageSettingsService _imageSettingsService;

	private readonly RemoveBgUndoService _undoService;

	private readonly IHistoryService<ImageHistoryItem> _historyService;

	private readonly IArtificialIntelligenceFactory _artificialIntelligenceFactory;

	private readonly DualViewService _dualViewService;

	/// <summary>
	/// Keeps the services handed on by the module definition; the same instances are shared by
	/// every designer that definition creates.
	/// </summary>
	public DesignerService(IServiceProvider serviceProvider, IArtBoardImageStorage artBoardImageStorage, IFileService fileService, IImageProcessor imageProcessor, IEventAggregator eventAggregator, IImageSettingsService imageSettingsService, RemoveBgUndoService undoService, IHistoryService<ImageHistoryItem> historyService, IArtificialIntelligenceFactory artificialIntelligenceFactory, DualViewService dualViewService)
		: base(serviceProvider)
	{
		_artBoardImageStorage = artBoardImageStorage;
		_fileService = fileService;
		_imageProcessor = imageProcessor;
		_eventAggregator = eventAggregator;
		_imageSettingsService = imageSettingsService;
		_undoService = undoService;
		_historyService = historyService;
		_artificialIntelligenceFactory = artificialIntelligenceFactory;
		_dualViewService = dualViewService;
	}

	/// <summary>
	/// Returns before the image is read. The document gets an empty metadata object, and that same
	/// instance is passed to SetImage; no thumbnail is supplied.
	/// </summary>
	public override IDocument CreateDocumentWithFileName(string fileName, bool copy)
	{
		_eventAggregator.GetEvent<LongRunningOperationStartedEvent>().Publish(new LongRunningOperationStartedPayload
		{
			Message = StringTable.AiLoading,
			IsAiOperation = true
		});
		CompatibleBitmapMetadata metadata = new CompatibleBitmapMetadata();
		Task.Run(delegate
		{
			try
			{
				BitmapSource source = _fileService.ReadImage(fileName);
				BitmapSource thumbnail = null;
				SetImage(source, thumbnail, fileName, metadata);
			}
			catch (Exception)
			{
				// Any exception, whether from reading the file or from the mask service, is
				// swallowed here after the finished event is published, so the caller never sees
				// it.
				_eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Publish(new LongRunningOperationFinishedPayload());
			}
		});
		return new RemoveBackgroundDocument(base.DesignerContext, _artBoardImageStorage, _eventAggregator, _undoService, _imageSettingsService, fileName)
		{
			Path = fileName,
			CompatibleBitmapMetadata = metadata
		};
	}

	/// <summary>
	/// Same flow as CreateDocumentWithFileName, but with an already decoded image and a thumbnail
	/// and metadata supplied by the caller.
	/// </summary>
	public override IDocument CreateDocumentWithImage(BitmapSource source, BitmapSource thumb, string fileName, CompatibleBitmapMetadata metadata)
	{
		_eventAggregator.GetEvent<LongRunningOperationStartedEvent>().Publish(new LongRunningOperationStartedPayload
		{
			Message = StringTable.AiLoading,
			IsAiOperation = true
		});
		Task.Run(delegate
		{
			try
			{
				SetImage(source, thumb, fileName, metadata);
			}
			catch (Exception)
			{
				_eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Publish(new LongRunningOperationFinishedPayload());
			}
		});
		return new RemoveBackgroundDocument(base.DesignerContext, _artBoardImageStorage, _eventAggregator, _undoService, _imageSettingsService, fileName)
		{
			Path = fileName,
			CompatibleBitmapMetadata = metadata
		};
	}

	private void SetImage(BitmapSource bitmap, BitmapSource thumb, string fileName, CompatibleBitmapMetadata metadata)
	{
		// Runs on the worker thread and disposes the previous images before the new one is stored.
		ResetService();
		if (bitmap.Format != PixelFormats.Rgb24)
		{
			// Other formats are converted so the stored source and the mask service see Rgb24.
			// Freezing lets the converted bitmap be read from other threads, such as the UI
			// thread.
			bitmap = new IppFormatConvertedBitmap(bitmap, PixelFormats.Rgb24);
			bitmap.Freeze();
		}
		// The stored source is a copy made by the image processor, not the bitmap that was passed
		// in.
		BitmapSource source = _imageProcessor.Copy(bitmap);
		_artBoardImageStorage.Store(new ArtBoardImage
		{
			Source = source,
			Thumbnail = thumb,
			FileName = fileName,
			Metadata = metadata
		});
		SetMask();
	}

	private void SetMask()
	{
		ArtBoardImage artBoardImage = _artBoardImageStorage.Get();
		if (artBoardImage == null)
		{
			return;
		}
		BitmapEvent bitmapEvent = _eventAggregator.GetEvent<BitmapEvent>();
		BitmapPayload bitmapPayload = new BitmapPayload();
		// Publishes the plain source first so views can show it while the mask is being computed.
		bitmapPayload.SetBitmap(artBoardImage.Source);
		bitmapEvent.Publish(bitmapPayload);
		// A blocking service call on the worker thread; if it throws, the finished event below is
		// skipped and the caller's catch publishes it instead.
		artBoardImage.Mask = _artificialIntelligenceFactory.GetService().GetBackgroundImageMask(artBoardImage.Source);
		_artBoardImageStorage.Store(artBoardImage);
		BitmapPairEvent bitmapPairEvent = _eventAggregator.GetEvent<BitmapPairEvent>();
		BitmapPairPayload bitmapPairPayload = new BitmapPairPayload();
		bitmapPairPayload.SetPrimary(artBoardImage.Mask);
		bitmapPairPayload.SetSecondary(artBoardImage.Source);
		bitmapPairEvent.Publish(bitmapPairPayload);
		_eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Publish(new LongRunningOperationFinishedPayload());
		// Asks WPF to re-evaluate command CanExecute states now that an image and mask are stored.
		CommandManager.InvalidateRequerySuggested();
	}

	/// <summary>
	/// Puts the dual view into Before mode and empties the session. Each image is disposed only if
	/// it implements IDisposable, and storage is cleared only after disposal because the references
	/// are read from it.
	/// </summary>
	private void ResetService()
	{
		_dualViewService.CurrentMode = new DualViewChangedPayload
		{
			IsEnabled = true,
			Mode = BeforeAfterDisplayMode.Before
		};
		ArtBoardImage artBoardImage = _artBoardImageStorage.Get();
		((artBoardImage?.Mask as IDisposable) ?? null)?.Dispose();
		((artBoardImage?.Source as IDisposable) ?? null)?.Dispose();
		((artBoardImage?.Thumbnail as IDisposable) ?? null)?.Dispose();
		BitmapSource bitmapSource;
		if (artBoardImage == null)
		{
			bitmapSource = null;
		}
		else
		{
			bitmapSource = artBoardImage.ModifiedImage;
		}
		((IDisposable)((bitmapSource is IDisposable) ? bitmapSource : null))?.Dispose();
		_artBoardImageStorage.Store(null);
		// Settings, history and undo go back to their defaults so nothing from the previous image
		// carries over.
		_imageSettingsService.SetDefault();
		_historyService.Reset();
		_undoService.ResetToDefault();
	}
}
