using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using InstallerCom;
// IInstallerService takes the installer's own mode (Any/Restart/Resume), as InstallerService does.
using UpdateMode = InstallerCom.UpdateMode;

namespace Telranix.SolneVo.PhotoStudio
{
	public interface IDesignerService
	{
		IDocument CreateDocumentWithFileName(string fileName, bool copy);

		IDocument CreateDocumentWithImage(BitmapSource persistingBitmap, BitmapSource persistingThumbnail, string fileName, CompatibleBitmapMetadata metadata);
	}
}
namespace Telranix.SolneVo.PhotoStudio.Core
{
	public enum OpenUrlResult
	{
		Success,
		Win32NoBrowser,
		Win32Other,
		ForceIExplore
	}
	public interface IModuleDefinition
	{
		string Id { get; }

		string Name { get; }

		string Description { get; }

		FeatureType Type { get; }

		ModuleViewNames ModuleViewNames { get; }

		Uri IconUriSource { get; }

		Uri PreviewUriSource { get; }

		Uri VideoUriSource { get; }

		bool NeedsApplyPopup { get; }

		IEnumerable<RoutedUICommand> AllCommands { get; }

		string OpenFilesFilter { get; }

		string SaveFilesFilter { get; }

		bool IsActive { get; }

		IDesignerService DesignerService { get; }

		int Priority { get; }

		string RootPath { get; }

		bool IsInstalled { get; }

		void Activate();

		void Deactivate();

		bool IsAcceptableImageFile(string fileName);
	}
}
namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents
{
	public enum MainWindowBlackoutAction
	{
		Show,
		Hide
	}
}
namespace Telranix.SolneVo.PhotoStudio.Core.AttachedProperties
{
	public enum OwnerType
	{
		MainWindow,
		FirstActiveWindow,
		Main = MainWindow
	}
}
namespace Telranix.SolneVo.PhotoStudio.Core.DataModel
{
	public interface ISampleDataSource
	{
		ReadOnlyObservableCollection<SampleDataItem> Items { get; }
	}
}
namespace Telranix.SolneVo.PhotoStudio.Core.Enums
{
	public enum ContentDialogSeverity
	{
		Informational,
		Success,
		Warning,
		Error,
		Neutral,
		None
	}
	public enum DockSidePanel
	{
		Left,
		Right
	}
	public enum FeatureType
	{
		/// <summary>
		/// None is -1 so that the real features keep the values 0 through 4.
		/// </summary>
		None = -1,
		RemoveBackground,
		RemoveSky,
		Edit,
		Photomontage,
		Erase,
		/// <summary>
		/// The names the modules declare their type under: the same five features.
		/// </summary>
		DSLR = RemoveSky,
		PhotomontageModule = Photomontage,
		Retouch = Erase,
		Undefined = None,
		/// <summary>
		/// Operations named in LongRunningOperationFinishedPayload, after the five features.
		/// </summary>
		Correction = 5,
		AutoEnhance,
		Loading,
		LoadingImage,
		Crop,
		ArtisticEffects,
		BackgroundEditor,
		BackgroundMaterials,
		DesignerFrames
	}
	public enum FetureQuality
	{
		Bad,
		Nice,
		VeryGood
	}
}
namespace Telranix.SolneVo.PhotoStudio.Core.Extensions
{
	public enum SimpleDialogResult
	{
		Yes,
		No
	}
}
namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
	public enum CreatePresetMode
	{
		Standard,
		Complete,
		Partial,
		Default,
		All,
		Minimal
	}
	public enum CryptionType
	{
		None,
		Free,
		Home,
		Premium,
		Unknown,
		/// <summary>
		/// What CryptHelper.TryDecryptString returns when no key and no plain text fits.
		/// </summary>
		Failed = Unknown
	}
	/// <summary>
	/// Composite members are unions of the four side bits; for example, TopLeft 0x3 is Left 0x1 |
	/// Top 0x2, and All 0xF sets every side. Test sides with HasFlag or a mask, not equality,
	/// because a corner value also contains each side it touches.
	/// </summary>
	[Flags]
	public enum HandleFlags
	{
		None = 0x0,
		Left = 0x1,
		Top = 0x2,
		TopLeft = 0x3,
		Right = 0x4,
		/// <summary>
		/// Despite the name, this value is Left | Right (0x1 | 0x4) as one combined value, so
		/// HasFlag(LeftOrRight) is true only when both bits are set.
		/// </summary>
		LeftOrRight = 0x5,
		TopRight = 0x6,
		Bottom = 0x8,
		BottomLeft = 0x9,
		TopOrBottom = 0xA,
		BottomRight = 0xC,
		All = 0xF,
		/// <summary>
		/// Move sits outside the All mask, so it can be combined with side bits without being
		/// mistaken for a side.
		/// </summary>
		Move = 0x10
	}
	public enum ImageExportFormat
	{
		Jpeg,
		Png,
		PNG = Png
	}
	public enum ImageExportQuality
	{
		Low,
		Medium,
		High,
		Max,
		Maximum = Max
	}
	public enum ImageExportResizeMode
	{
		None,
		WidthAndHeight,
		Dimensions,
		LongEdge,
		ShortEdge,
		Width,
		Height
	}
}
namespace Telranix.SolneVo.PhotoStudio.Core.Mvvm
{
	public interface IWindowAware
	{
		event Action Minimize;

		event Action Maximize;

		event Action Close;
	}
}
namespace Telranix.SolneVo.PhotoStudio.Core.Services
{
	public enum ActivateClickOrigin
	{
		TitleBar,
		InfoBar,
		Save,
		Module,
		Print,
		Other
	}
	public interface IFileDialogService
	{
		string FilePath { get; set; }

		bool OpenFileDialog();

		bool SaveFileDialog();

		void ShowMessage(string message);

		void ShowFileInFolder(string filePath);
	}
	public interface IInstallerService
	{
		void UpdateApplication(UpdateMode mode);

		void InstallModules(params string[] moduleNames);
	}
	public interface ILicenseService
	{
		LicenseFlags License { get; }

		event EventHandler<LicenseFlags> LicenseChanged;

		LicenseFlags ResolveLicenseFromModules();
	}
	public interface ITryAndBuyService
	{
		bool IsTryAndBuy { get; set; }

		bool DisplayExitPopup { get; }

		bool DisplayActivateDialogOnModuleChange { get; }

		bool DisplayActivateDialogOnSave { get; }

		bool DisplayWatermark { get; }

		bool DisplayActivateButton { get; }

		bool ShowActivateDialog(ActivateClickOrigin clickOrigin);
	}
	/// <summary>
	/// These values are sequential, not bit flags, and the enum has no Flags attribute, so values
	/// must be compared directly rather than combined. Trial (5) sorts above Ultimate, so an
	/// ordering check such as "&gt;= Standard" also lets Trial through.
	/// </summary>
	public enum LicenseFlags
	{
		None = 0,
		Free = 1,
		Standard = 2,
		Pro = 3,
		Ultimate = 4,
		Trial = 5,
		/// <summary>
		/// The Store variants of an unlicensed copy. They sit below None, so they fall inside no
		/// module's licensed range and every document licence is higher than them.
		/// </summary>
		StoreA = -2,
		StoreB = -1,
		/// <summary>
		/// The general paid tiers under the names Photomontage and Sky Replacement use: their
		/// documents ask for Standard, and Sky Replacement accepts Plus to Plus + 2 (Standard, Pro,
		/// Ultimate).
		/// </summary>
		LicensedFull = Standard,
		Plus = Standard,
		/// <summary>
		/// Module licences, each module's lowest first (the level its documents are raised to), so
		/// a module licence satisfies only its own module's switch and no general tier range.
		/// </summary>
		Basic = 6,
		BasicSubscribe = 7,
		BasicMod = 8,
		Php = 9,
		Full = 10,
		SolnevoSite = 11,
		SolnevoId = 12,
		StandardVersion = 13,
		StandardRegistered = 14,
		ProVersion = 15,
		ProRegistered = 16,
		ProOEMVersion = 17
	}
}
namespace Telranix.SolneVo.PhotoStudio.Core.UserMamagement
{
	public interface IUserManagmentHandler
	{
		/// <summary>
		/// With exactMatch left false, the handler may accept a partial match on the module name.
		/// </summary>
		bool CheckModuleActive(string module, bool exactMatch = false);
	}
}
