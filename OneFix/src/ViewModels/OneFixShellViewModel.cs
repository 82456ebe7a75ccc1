/*
 * Provides the shell-level view model for an image editor: it derives from ShellViewModel and
 * keeps one backing field for each piece of shell state. That state covers palette and toolbar
 * flags, edit and before/after modes, the current file with its previous and next neighbours, a
 * set of editing tool instances, follow-up actions after load and save, and batch-export progress.
 * The property getters either read those fields or return fixed values. ConvertHistogramData is
 * how histogram channel arrays from the imaging layer reach the HistogramData type exposed by the
 * Histogram property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using SolneVo.Boost.ViewModels;
using SolneVo.Controls;
using SolneVo.Controls.Commands;
using SolneVo.DesignSurface.Views;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Definitions;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.DesignSurface.Views;
using SolneVo.OneFix.Models;
using SolneVo.OneFix.Tools;
using SolneVo.OneFix.ViewModels;
using SolneVo.OneFix.Views;
using OneFix.Models;

namespace OneFix.ViewModels
{
	/// <summary>
	/// Implementing IWeakEventListener lets WPF weak event managers deliver events to this instance
	/// through ReceiveWeakEvent without the event sources holding a strong reference to it.
	/// </summary>
	public class OneFixShellViewModel : ShellViewModel, IWeakEventListener
	{
		/// <summary>
		/// The value stored in _afterLoadAction, with its argument kept separately in
		/// _afterLoadParameter. None is the first member and so equals zero, the default of an
		/// unassigned enum field.
		/// </summary>
		public enum AfterLoadAction
		{
			None,
			ExportNextFile,
			ApplyPreset
		}

		/// <summary>
		/// The value stored in _afterSaveAction, with its argument in _afterSaveParameter. As with
		/// AfterLoadAction, None is zero and is the field's default until something else is
		/// assigned.
		/// </summary>
		public enum AfterSaveAction
		{
			None,
			Open,
			ExportNextFile
		}

		private string _Value;

		private bool _TrustpilotNotificationShown;

		private bool _IsInBatchMode;

		/// <summary>
		/// This is one of four independent PaletteFlags sets (app, section, visible, expanded).
		/// Each is read back through its own property: AppPalettes, SectionPalettes,
		/// VisiblePalettes and ExpandedPalettes.
		/// </summary>
		private PaletteFlags _appPalettes;

		/// <summary>
		/// The "last" before/after mode and edit state are held in fields separate from the current
		/// ones (_BeforeAfterMode and _CurrentEditState), so a previous value can be kept alongside
		/// the active one.
		/// </summary>
		private BeforeAfterMode _lastBeforeAfterMode;

		private EditState _lastEditState;

		/// <summary>
		/// This field is protected rather than private, so derived view models can read or write
		/// the current edit state directly without going through the CurrentEditState property.
		/// </summary>
		protected EditState _CurrentEditState;

		private EventHandler _CurrentEditStateChanged;

		private PaletteFlags _sectionPalettes;

		private PaletteFlags _visiblePalettes;

		/// <summary>
		/// This collection is exposed through a get-only property. Bindings see item additions and
		/// removals through ObservableCollection notifications, but outside code cannot swap the
		/// collection instance itself.
		/// </summary>
		private ObservableCollection<ThumbnailViewModel> _ImagesInTheSameFolder;

		private bool _IsInSoloMode;

		private bool _IsInListSoloMode;

		private PaletteFlags _ExpandedPalettes;

		private bool _IsNavigatorExpanded;

		private bool _IsVignettingExpanded;

		private bool _IsSharpenExpanded;

		private bool _IsDenoiseExpanded;

		private bool _IsLeftPaneExpanded;

		private bool _IsRightPaneExpanded;

		private bool _IsBottomPaneExpanded;

		private ToolBarParts _BottomBarParts;

		private bool _ShowTrustpilotNotification;

		private ToolBarParts _ToolBarParts;

		private RelayCommand<string> _ResolvePathCommand;

		private RelayCommand<string> _SelectFileCommand;

		private bool _doesSupportRaw;

		/// <summary>
		/// The file-dialog filter string and the extension regex are exposed only through get-only
		/// properties (ImageFileFilter, ImageExtensionRegex), so they can be assigned only from
		/// inside this class.
		/// </summary>
		private string _imageFileFilter;

		private Regex _imageExtensionRegex;

		/// <summary>
		/// These three entries track the shown file and its neighbours in the lister. PreviousFile
		/// and NextFile have private setters, while CurrentFile has a public one.
		/// </summary>
		private IListerEntry _PreviousFile;

		private IListerEntry _NextFile;

		private IListerEntry _CurrentFile;

		private string _ExportFileFilter;

		private ListerDirectory _RootImageFolder;

		/// <summary>
		/// Because this is a const, its value is copied into every assembly that references it when
		/// that assembly is built. Changing it therefore requires rebuilding those assemblies as
		/// well.
		/// </summary>
		public const string ProgramName = "FOCUS";

		/// <summary>
		/// Each editing tool has its own field here, exposed through a public property of the same
		/// type name with a getter that returns the field.
		/// </summary>
		private CropTool _CropTool;

		private BeforeAfterMode _BeforeAfterMode;

		private DeblurTool _DeblurTool;

		private DustTool _DustTool;

		private HSLTool _HSLTool;

		private BlackAndWhiteTool _BlackAndWhiteTool;

		private ColorRangeFilterTool _ColorRangeFilterTool;

		private GeometryFilterTool _GeometryFilterTool;

		private MaskTool _MaskTool;

		private LuminosityMaskTool _LuminosityMaskTool;

		private ClusterMaskTool _ClusterMaskTool;

		private RedEyeCorrectionTool _RedEyeCorrectionTool;

		private NoiseEstimationTool _NoiseEstimationTool;

		private DesaturateTool _DesaturateTool;

		private KeystoneTool _KeystoneTool;

		private InfoTool _InfoTool;

		private WhiteBalanceTool _WhiteBalanceTool;

		private PerspectiveTool _PerspectiveTool;

		private OverlayTool _OverlayTool;

		private WatermarkTool _WatermarkTool;

		private GraduatedFilterTool _GraduatedFilterTool;

		private RadialFilterTool _RadialFilterTool;

		private PaintFilterTool _PaintFilterTool;

		private TiltShiftTool _TiltShiftTool;

		private IListerDirectory _CurrentImageFolder;

		private EventHandler _ActiveViewModelChanged;

		private PanAndZoomViewer _Artboard;

		private ProgressIndicator _ProgressIndicator;

		private HistogramData _Histogram;

		private bool _areImageInfoVisible;

		private EventHandler _RefreshLister;

		protected bool _addWatermark;

		private bool _reloading;

		private string _fileName;

		/// <summary>
		/// Set by the static constructor, which the runtime runs once before the type is first
		/// used. Any code that reads it after type initialisation will see true.
		/// </summary>
		private static bool _bCtor;

		private bool _isPropertyChanging;

		/// <summary>
		/// The pending follow-up actions are typed as the nested enums, while their parameters are
		/// typed as object. This lets an action carry whatever argument it needs, at the price of a
		/// cast when the argument is read.
		/// </summary>
		private AfterLoadAction _afterLoadAction;

		private AfterSaveAction _afterSaveAction;

		private object _afterLoadParameter;

		private object _afterSaveParameter;

		/// <summary>
		/// A Queue hands out file paths in the order they were enqueued, so batch files are
		/// processed first-in, first-out.
		/// </summary>
		private Queue<string> _batchFileList;

		private List<string> _extensionList;

		private List<string> _presetList;

		private bool _shouldSave;

		/// <summary>
		/// These fields hold batch progress: the position within the batch, the total number of
		/// files, the current file name, and a cancellation flag. They are read back through
		/// BatchIndex, BatchCount, BatchCurrent and BatchIsCancellationRequested.
		/// </summary>
		private int _batchIndex;

		private int _batchCount;

		private string _batchCurrent;

		private bool _batchIsCancellationRequested;

		private ShareHelper _shareHelper;

		private EventHandler _PhotoExported;

		private bool _isSharing;

		private bool _isStoreBusy;

		/// <summary>
		/// Accessors and methods marked with MethodImplOptions.NoInlining are never inlined by the
		/// JIT, so each call runs as its own frame. The expression-bodied members such as
		/// ImagesInTheSameFolder and MinZoomFactor do not carry the attribute.
		/// </summary>
		public PaletteFlags AppPalettes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _appPalettes;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public BeforeAfterMode LastBeforeAfterMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _lastBeforeAfterMode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public EditState LastEditState
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _lastEditState;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public LicenseInformation LicenseInformation => null;

		public EditState CurrentEditState
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _CurrentEditState;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public event EventHandler CurrentEditStateChanged
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
			}
		}

		/// <summary>
		/// The getter returns the section-level flags held in _sectionPalettes, which is kept apart
		/// from the app-level set in _appPalettes.
		/// </summary>
		public PaletteFlags SectionPalettes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _sectionPalettes;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public virtual PaletteFlags VisiblePalettes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _visiblePalettes;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		/// <summary>
		/// This is an expression-bodied, get-only property, so it always returns the same instance
		/// held in _ImagesInTheSameFolder.
		/// </summary>
		public ObservableCollection<ThumbnailViewModel> ImagesInTheSameFolder => _ImagesInTheSameFolder;

		public bool IsInSoloMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool IsInListSoloMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public PaletteFlags ExpandedPalettes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ExpandedPalettes;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool IsNavigatorExpanded
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool IsVignettingExpanded
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool IsSharpenExpanded
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool IsDenoiseExpanded
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool IsLeftPaneExpanded
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool IsRightPaneExpanded
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool IsBottomPaneExpanded
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public ToolBarParts BottomBarParts
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _BottomBarParts;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool ShowTrustpilotNotification
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public ToolBarParts ToolBarParts
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ToolBarParts;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool IsSampleDocument(string path)
		{
			return true;
		}

		/// <summary>
		/// The command is typed RelayCommand&lt;string&gt;, but its handlers OnResolvePath and
		/// OnResolvePathCanExecute take object parameters.
		/// </summary>
		public RelayCommand<string> ResolvePathCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ResolvePathCommand;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
			}
		}

		/// <summary>
		/// Like ResolvePathCommand, this property has a private setter, so only this class can
		/// replace the command instance. Its handlers are OnSelectFile and OnSelectFileCanExecuted.
		/// </summary>
		public RelayCommand<string> SelectFileCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _SelectFileCommand;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnResolvePath(object obj)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool OnResolvePathCanExecute(object obj)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSelectFile(object obj)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool OnSelectFileCanExecuted(object obj)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetToolBarPartVisibility(ToolBarParts part, bool visible)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetPaletteVisibility(PaletteFlags palette, bool visible)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetPaletteExpansion(PaletteFlags palette, bool expanded)
		{
		}

		public bool DoesSupportRaw
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnLicenceChanged(LicenseInformation licenceInformation)
		{
		}

		public string ImageFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _imageFileFilter;
			}
		}

		public Regex ImageExtensionRegex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _imageExtensionRegex;
			}
		}

		/// <summary>
		/// The getter returns _PreviousFile. Because the setter is private, only this class can
		/// change which entry counts as previous.
		/// </summary>
		public IListerEntry PreviousFile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _PreviousFile;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
			}
		}

		/// <summary>
		/// The getter returns _NextFile. Because the setter is private, only this class can change
		/// which entry counts as next.
		/// </summary>
		public IListerEntry NextFile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _NextFile;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
			}
		}

		/// <summary>
		/// Unlike its neighbours PreviousFile and NextFile, this property has a public setter, so
		/// outside code can assign the current entry.
		/// </summary>
		public IListerEntry CurrentFile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _CurrentFile;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public string ExportFileFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ExportFileFilter;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
			}
		}

		public ListerDirectory RootImageFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _RootImageFolder;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnToolEvent(object sender, ToolEventArgs e)
		{
		}

		public CropTool CropTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _CropTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public DeblurTool DeblurTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _DeblurTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public DustTool DustTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _DustTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public HSLTool HSLTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _HSLTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public BlackAndWhiteTool BlackAndWhiteTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _BlackAndWhiteTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public ColorRangeFilterTool ColorRangeFilterTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ColorRangeFilterTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public GeometryFilterTool GeometryFilterTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _GeometryFilterTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public MaskTool MaskTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _MaskTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public LuminosityMaskTool LuminosityMaskTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _LuminosityMaskTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public ClusterMaskTool ClusterMaskTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ClusterMaskTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public RedEyeCorrectionTool RedEyeCorrectionTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _RedEyeCorrectionTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public NoiseEstimationTool NoiseEstimationTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _NoiseEstimationTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public DesaturateTool DesaturateTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _DesaturateTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public KeystoneTool KeystoneTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _KeystoneTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public InfoTool InfoTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _InfoTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public WhiteBalanceTool WhiteBalanceTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _WhiteBalanceTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public PerspectiveTool PerspectiveTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _PerspectiveTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public OverlayTool OverlayTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _OverlayTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public WatermarkTool WatermarkTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _WatermarkTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public GraduatedFilterTool GraduatedFilterTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _GraduatedFilterTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public RadialFilterTool RadialFilterTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _RadialFilterTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public PaintFilterTool PaintFilterTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _PaintFilterTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public TiltShiftTool TiltShiftTool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _TiltShiftTool;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public IListerDirectory CurrentImageFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _CurrentImageFolder;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		/// <summary>
		/// This overrides AppName from ShellViewModel, so callers going through the base type get
		/// this implementation.
		/// </summary>
		public override string AppName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnActiveViewModelChanged(SceneViewModel oldValue, SceneViewModel newValue)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RaiseActiveViewModelChanged()
		{
		}

		public event EventHandler ActiveViewModelChanged
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnActiveViewChanged(SceneView oldValue, SceneView newValue)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnZoomFactorChanged(object sender, PanAndZoomChangedEventArgs e)
		{
		}

		public bool HasView
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The getter returns the PanAndZoomViewer held in _Artboard. OnArtboardChanged is a
		/// protected virtual hook that receives both the old and the new viewer.
		/// </summary>
		public PanAndZoomViewer Artboard
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _Artboard;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnArtboardChanged(PanAndZoomViewer oldValue, PanAndZoomViewer newValue)
		{
		}

		public ProgressIndicator ProgressIndicator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ProgressIndicator;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public HistogramData Histogram
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _Histogram;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		/// <summary>
		/// Builds a new view-side HistogramData from an imaging-layer histogram. It assigns seven
		/// channel arrays: alpha, red, green and blue, plus the red, green and blue thumb channels
		/// (there is no alpha thumb). Input and each of its channel objects must be non-null, since
		/// all of them are dereferenced without checks. A new result object is created on every
		/// call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HistogramData ConvertHistogramData(SolneVo.Imaging.HistogramData input)
		{
			HistogramData histogramData = new HistogramData();
			// All seven assignments run inside the disposable scope returned by
			// SuspendNotifications. The using statement disposes that scope when the block exits,
			// including when one of the assignments throws.
			using (histogramData.SuspendNotifications())
			{
				// Each line copies the ValuesArray of one input channel onto the matching channel
				// of the new object. Source and target are paired by name, so Red goes to Red and
				// RedThumb goes to RedThumb.
				histogramData.Alpha.ValuesArray = input.Alpha.ValuesArray;
				histogramData.Red.ValuesArray = input.Red.ValuesArray;
				histogramData.Green.ValuesArray = input.Green.ValuesArray;
				histogramData.Blue.ValuesArray = input.Blue.ValuesArray;
				histogramData.RedThumb.ValuesArray = input.RedThumb.ValuesArray;
				histogramData.GreenThumb.ValuesArray = input.GreenThumb.ValuesArray;
				histogramData.BlueThumb.ValuesArray = input.BlueThumb.ValuesArray;
			}
			// The histogram is returned after the suspension scope has been disposed, so the
			// caller receives it with that scope already ended.
			return histogramData;
		}

		/// <summary>
		/// WPF weak event managers call this method for events the listener is registered for. The
		/// managerType argument identifies which manager is delivering the event, and the bool
		/// return reports whether it was handled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnReceivePropertyChanged(object sender, string propertyName)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRefreshListerRequested(object sender, EventArgs e)
		{
		}

		public event EventHandler RefreshLister
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override object GetRecentItemIcon(string path, int index)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsAcceptableImageFile(string fileName)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override FilePicker GetOpenProjectFilePicker()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnLastDirectoryChanged(string oldValue, string newValue)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnRecentDocumentsChanged(StringCollection oldValue, StringCollection newValue)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnRecentItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ShowCannotSaveProjectMessage(Exception e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ShowCannotOpenProjectMessage(Exception e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected FilePicker GetExportFilePicker()
		{
			return null;
		}

		public OneFixDocument ActiveDocument
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return null;
			}
		}

		public OneFixView ActiveView
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return null;
			}
		}

		public OneFixViewModel ActiveViewModel => null;

		public double ZoomFactor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return 0;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public double MinZoomFactor => 0;

		public double MaxZoomFactor => 0;

		public bool IsInBatchMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public int BatchIndex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _batchIndex;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public int BatchCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _batchCount;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public string BatchCurrent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _batchCurrent;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool BatchIsCancellationRequested
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public event EventHandler PhotoExported
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void OnAfterExport()
		{
		}

		public bool IsSharing
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool IsStoreBusy
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		/// <summary>
		/// A static constructor runs at most once per application domain, before the first instance
		/// is created or any static member is accessed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static OneFixShellViewModel()
		{
			_bCtor = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OneFixShellViewModel()
		{
		}

		/// <summary>
		/// The optional label and value parameters default to null and -1. For an override, the
		/// default values come from the static type used at the call site, so a call through the
		/// base type receives the base declaration's defaults.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool TryTrackAppEvent(string screen, string category, string action, string label = null, int value = -1)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool TryTrackEvent(string category, string action, string label = null, int value = -1)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsAcceptableImage(IListerEntry entry)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool OpenHdrProject(string fileName = null)
		{
			return true;
		}

		public bool AreImageInfoVisible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRefreshLister(object sender, EventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRefreshListerViewCommand(object sender, EventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool Reload(string fileName)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsReloadPending()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool SaveAnyChangesThenOpen(string fileName)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool SaveAnyChangesThenClose()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool DoExportNextFile()
		{
			return true;
		}

		/// <summary>
		/// This method is internal and static, so it can be called without a shell instance.
		/// Because formattedValue is an out parameter, C# requires it to be assigned before any
		/// return.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool OnValidateFileName(object value, out string formattedValue)
		{
			formattedValue = null;
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsMsSharingToolbarEntry(string arg)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsOneFixSharingToolbarEntry(string entryString)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HandleLicenseCheckResult(string featureName = null, bool saveProjectOnSuccess = false)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RotateLeft()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RotateRight()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CloseProject()
		{
			return true;
		}

		/// <summary>
		/// All three parameters are optional: fileName defaults to null, and duplicate and
		/// forcereload default to false. As with the other overrides, the defaults that apply are
		/// taken from the static type at the call site.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool OpenProject(string fileName = null, bool duplicate = false, bool forcereload = false)
		{
			return true;
		}

		/// <summary>
		/// This method is internal, so it is callable only from within the same assembly.
		/// targetName defaults to null and silent defaults to false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool SaveProjectAs(string fileName, string targetName = null, bool silent = false)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CanExport()
		{
			return true;
		}

		/// <summary>
		/// isFull defaults to true, so callers that omit it get the full-export variant of the
		/// name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string BuildExportFileName(string fileName, bool isFull = true)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string BuildSharePath(string fileName)
		{
			return null;
		}

		/// <summary>
		/// BatchExport and Export both take isFull with no default value, so callers must always
		/// say which kind of export they want.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool BatchExport(bool isFull)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Export(bool isFull)
		{
			return true;
		}

		public override bool IsProjectDirty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		/// <summary>
		/// This overrides the base save step. restoreFileName defaults to false, and as elsewhere
		/// the default comes from the static type of the call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ReallySaveProject(string fileName, bool restoreFileName = false)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SendTo(string exePath)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OpenWithApplication(string applicationPath, string filePath)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSoftproofRequested(object sender, ImageEditedEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SendToInstaCards()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveAndReturnTo(string callerPath)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ShareOnFacebook()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ShareOnGooglePlus()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ShareOnTwitter()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ShareOnFlickr()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SendMail()
		{
		}

		/// <summary>
		/// The title, message and path are passed as separate strings, each supplied by the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void PostShareMessage(string title, string message, string path)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Print()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ResetEditState()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CheckAndShowAppended(bool silent = false)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OpenStorePage(string page)
		{
		}
	}
}
