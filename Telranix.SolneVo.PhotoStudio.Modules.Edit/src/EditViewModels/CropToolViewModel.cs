/*
 * View model for the crop panel. It copies the state of the active crop behavior (selected aspect
 * ratio, orientation and angle) into bindable properties, and it pushes the user's changes back to
 * that behavior. When the view loads, the model makes the crop tool active and reads its behavior;
 * when the view unloads, it detaches and switches to the pan tool if crop is still active. The
 * ratio toggle properties read and write through SelectedCropRatio, and every change to it
 * refreshes all the toggles. Apply and cancel run the behavior's command and then navigate back,
 * while reset and new-photo events restore the default selection.
 */
#pragma warning disable 1591

namespace EditViewModels
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using CommunityToolkit.Mvvm.ComponentModel;
	using CommunityToolkit.Mvvm.Input;
	using Prism.Commands;
	using Prism.Events;
	using Prism.Regions;
	using Telranix.SolneVo.DesignSurface.Tools;
	using Telranix.SolneVo.Imaging.Crop;
	using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
	using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
	using Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands;
	using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;
	using Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools;
	using Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors;

	/// <summary>
	/// This class control the crop light box
	/// </summary>
	[INotifyPropertyChanged]
	partial class CropToolViewModel : LoadedUnloadedViewModel, INavigationAware
	{
		#region Local Members
		readonly ToolManager _toolManager;
		readonly IEventAggregator _eventAggregator;
		/// <summary>
		/// Set in OnNavigatedTo and null until then; while it is null, GoBack does nothing.
		/// </summary>
		IRegionNavigationService _navigationService;
		/// <summary>
		/// This is the crop behavior of the active tool. It is null while the view is unloaded or
		/// when the active tool is not a CropTool, so every member that forwards to it checks for
		/// null first.
		/// </summary>
		CropBehavior _tool;
		/// <summary>
		/// CreateOrientations is an iterator, so each enumeration of this field runs it again and
		/// yields new OrientationInfo instances.
		/// </summary>
		readonly IEnumerable<OrientationInfo> _orientations;

		// Commands
		DelegateCommand _okCommand;
		DelegateCommand _cancelCommand;
		#endregion // Local Members

		#region Constructor
		public CropToolViewModel(ToolManager toolManager, IEventAggregator eventAggregator)
		{
			_orientations = CreateOrientations();

			_toolManager = toolManager;
			_eventAggregator = eventAggregator;

			// These subscriptions are made in the constructor rather than on load, so resets still
			// reach this model while the view is unloaded. In that case _tool is null, and only
			// the local properties are reset.
			_eventAggregator.GetEvent<MainWindowResetButtonPressedEvent>().Subscribe(OnResetButtonPressed);
			_eventAggregator.GetEvent<NewPhotoOpenedEvent>().Subscribe(OnNewPhotoOpened);
		}

		static IEnumerable<OrientationInfo> CreateOrientations()
		{
			// Landscape comes first at index 0 and Portrait second at index 1, matching the values
			// OrientationSelectorIndex is given in InitializeCropTool.
			yield return new OrientationInfo(OrientationInfo.ScreenOrientation.Landscape, () => StringTable.Landscape);
			yield return new OrientationInfo(OrientationInfo.ScreenOrientation.Portrait, () => StringTable.Portrait);
		}
		#endregion // Constructor

		#region Properties
		public IEnumerable<OrientationInfo> CropOrientations
		{
			get
			{
				return _orientations;
			}
		}

		/// <summary>
		/// The generated command runs the routed image command with a null parameter and a null
		/// target.
		/// </summary>
		[RelayCommand]
		void RotateLeft()
		{
			ImageCommands.RotateLeft.Execute(null, null);
		}

		[RelayCommand]
		void RotateRight()
		{
			ImageCommands.RotateRight.Execute(null, null);
		}

		[RelayCommand]
		void FlipX()
		{
			ImageCommands.FlipX.Execute(null, null);
		}

		[RelayCommand]
		void FlipY()
		{
			ImageCommands.FlipY.Execute(null, null);
		}

		public DelegateCommand ApplyCropCommand
		{
			// The command is created on first access and then cached.
			get { return _okCommand ?? (_okCommand = new DelegateCommand(ApplyCrop)); }
		}

		public DelegateCommand CancelCropCommand
		{
			get { return _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelCrop)); }
		}

		public bool? IsOriginalSelected
		{
			// Returns null when no ratio is selected.
			get { return SelectedCropRatio?.IsOriginal; }
			set
			{
				// The assigned value is ignored: any set, including false, selects the Original
				// ratio on both the behavior and this model.
				if(_tool != null)
				{
					// Go back to first ratio - i.e.: Original
					SelectedCropRatio = _tool.SelectedCropRatio = _tool.AspectRatios.First(r => r.IsOriginal);
				}
			}
		}

		public bool? IsCustomSelected
		{
			get { return SelectedCropRatio?.IsUnconstrained; }
			set
			{
				if(_tool != null)
				{
					// Go back to last ratio - i.e.: Unconstrained
					SelectedCropRatio = _tool.SelectedCropRatio = _tool.AspectRatios.First(r => r.IsUnconstrained);
				}
			}
		}

		/// <summary>
		/// Each Is_NxM pair reads through IsRatioSelected and writes through UpdateRatio, so
		/// assigning false still selects that ratio.
		/// </summary>
		public bool Is_1x1_Selected
		{
			get { return IsRatioSelected(1, 1); }
			set { UpdateRatio(1, 1); }
		}

		public bool Is_16x9_Selected
		{
			get { return IsRatioSelected(16, 9); }
			set { UpdateRatio(16, 9); }
		}

		public bool Is_4x3_Selected
		{
			get { return IsRatioSelected(4, 3); }
			set { UpdateRatio(4, 3); }
		}

		public bool Is_5x4_Selected
		{
			get { return IsRatioSelected(5, 4); }
			set { UpdateRatio(5, 4); }
		}

		public bool Is_7x5_Selected
		{
			get { return IsRatioSelected(7, 5); }
			set { UpdateRatio(7, 5); }
		}

		public bool Is_3x2_Selected
		{
			get { return IsRatioSelected(3, 2); }
			set { UpdateRatio(3, 2); }
		}

		public bool Is_16x10_Selected
		{
			get { return IsRatioSelected(16, 10); }
			set { UpdateRatio(16, 10); }
		}

		public bool Is_9x16_Selected
		{
			get { return IsRatioSelected(9, 16); }
			set { UpdateRatio(9, 16); }
		}

		public bool Is_3x4_Selected
		{
			get { return IsRatioSelected(3, 4); }
			set { UpdateRatio(3, 4); }
		}

		public bool Is_4x5_Selected
		{
			get { return IsRatioSelected(4, 5); }
			set { UpdateRatio(4, 5); }
		}

		public bool Is_5x7_Selected
		{
			get { return IsRatioSelected(5, 7); }
			set { UpdateRatio(5, 7); }
		}

		public bool Is_2x3_Selected
		{
			get { return IsRatioSelected(2, 3); }
			set { UpdateRatio(2, 3); }
		}

		public bool Is_10x16_Selected
		{
			get { return IsRatioSelected(10, 16); }
			set { UpdateRatio(10, 16); }
		}

		/// <summary>
		/// Returns true only when the selected ratio is not Original and its model is an
		/// AppCropRatio whose Aspect equals numerator over denominator.
		/// </summary>
		private bool IsRatioSelected(int numerator, int denominator)
		{
			if(SelectedCropRatio != null && !SelectedCropRatio.IsOriginal)
			{
				var ratio = SelectedCropRatio?.Model as AppCropRatio;
				if(ratio != null)
				{
					return ratio.Aspect == new Rational(numerator, denominator);
				}
			}

			return false;
		}

		double _angle;
		public double Angle
		{
			get { return _angle; }
			set
			{
				// SetProperty returns false for an unchanged value. The behavior is therefore only
				// updated on real changes, which also stops the echo when its angle listener calls
				// back with the same value.
				if(SetProperty(ref _angle, value))
				{
					if(_tool != null)
					{
						_tool.Angle = value;
					}
				}
			}
		}

		/// <summary>
		/// This property is write-only and just forwards the drag state to the behavior.
		/// </summary>
		public bool IsDraggingAngle
		{
			set
			{
				if(_tool != null)
				{
					_tool.IsDraggingAngle = value;
				}
			}
		}

		#endregion // Properties

		#region Event Handling
		protected override void ViewLoaded()
		{
			base.ViewLoaded();

			// The crop tool is activated before initialization so that InitializeCropTool finds it
			// as ActiveTool. The change handler is attached afterwards, which is why
			// initialization is called explicitly here.
			_toolManager.ActiveTool = _toolManager.FindTool(typeof(CropTool));
			_tool = InitializeCropTool();
			_toolManager.ActiveToolChanged += OnActiveToolChanged;
		}

		void OnActiveToolChanged(object sender, ToolEventArgs e)
		{
			// If the newly active tool is not a CropTool, InitializeCropTool returns null and
			// _tool becomes null.
			_tool = InitializeCropTool();
		}

		/// <summary>
		/// Reads the behavior from the DataContext of the active CropTool. The result is null when
		/// the active tool is not a CropTool or its DataContext is not a CropBehavior.
		/// </summary>
		CropBehavior InitializeCropTool()
		{
			//Get Behavior model
			var cropTool = (_toolManager.ActiveTool as CropTool)?.DataContext as CropBehavior;
			if(cropTool != null)
			{
				var crctTool = cropTool.SelectedCropRatio.Model as AppCropRatio;
				if(crctTool != null)
				{
					// For example, an aspect of 2/3 has numerator < denominator and gives index 1
					// (Portrait), while 3/2 or 1/1 gives 0 (Landscape). A ratio model that is not
					// an AppCropRatio falls back to 0.
					OrientationSelectorIndex = (crctTool.Aspect.Numerator < crctTool.Aspect.Denominator) ? 1 : 0;
				}
				else
				{
					OrientationSelectorIndex = 0;
				}

				SelectedCropRatio = cropTool.SelectedCropRatio;
				// Routes angle changes made in the behavior back into Angle, then copies the
				// behavior's current angle.
				cropTool.SetAngleChangedListener(OnAngleChanged);
				Angle = cropTool.Angle;
			}
			return cropTool;
		}

		protected override void ViewUnloaded()
		{
			base.ViewUnloaded();

			// The handler is detached before _tool is cleared, so no later tool switch can
			// repopulate it.
			_toolManager.ActiveToolChanged -= OnActiveToolChanged;
			if(_tool != null)
			{
				_tool.SetAngleChangedListener(null);
				_tool = null;
			}
			// The model only switches to the pan tool when crop is still active, leaving any other
			// tool the user picked in place.
			if(_toolManager.ActiveTool == _toolManager.FindTool(typeof(CropTool)))
			{
				_toolManager.ActiveTool = _toolManager.FindTool(typeof(PanTool));
			}
		}

		/// <summary>
		/// Each change raises PropertyChanged for every ratio toggle, so that radio-style bindings
		/// all refresh together.
		/// </summary>
		[ObservableProperty]
		[NotifyPropertyChangedFor(nameof(IsOriginalSelected), nameof(IsCustomSelected), nameof(Is_1x1_Selected), nameof(Is_16x9_Selected), nameof(Is_4x3_Selected)
			, nameof(Is_5x4_Selected), nameof(Is_7x5_Selected), nameof(Is_3x2_Selected), nameof(Is_16x10_Selected), nameof(Is_9x16_Selected), nameof(Is_3x4_Selected)
			, nameof(Is_4x5_Selected), nameof(Is_5x7_Selected), nameof(Is_2x3_Selected), nameof(Is_10x16_Selected))]
		AspectRatioViewModel selectedCropRatio;

		/// <summary>
		/// 0 is Landscape and 1 is Portrait, following the order of CropOrientations.
		/// </summary>
		[ObservableProperty]
		int orientationSelectorIndex = 0;

		[ObservableProperty]
		bool flipXIsChekced;

		[ObservableProperty]
		bool flipYIsChekced;
		#endregion // Event Handling

		#region INavigationAware Implementation
		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			_navigationService = navigationContext.NavigationService;
		}

		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// Always true, so the region reuses this instance for every navigation to it.
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		#endregion // INavigationAware Implementation

		#region RatioList

		void UpdateRatio(int numerator, int denominator)
		{
			if(_tool != null)
			{
				// Writes both the behavior and the local property so that they stay in step. First
				// throws InvalidOperationException when AspectRatios has no matching ratio.
				SelectedCropRatio = _tool.SelectedCropRatio = _tool.AspectRatios.First(r =>
				{
					if(!r.IsOriginal)
					{
						var ratio = r.Model as AppCropRatio;
						if(ratio != null)
						{
							return ratio.Aspect == new Rational(numerator, denominator);
						}
					}

					return false;
				});
			}
		}

		#endregion // RatioList

		#region Commands Methods

		void ApplyCrop()
		{
			if(_tool != null)
			{
				// The behavior's OK runs before navigating; when there is no tool, navigation
				// still happens.
				_tool.OKCommand.Execute(null);
			}

			GoBack();
		}

		void CancelCrop()
		{
			if(_tool != null)
			{
				_tool.CancelCommand.Execute(null);
			}

			GoBack();
		}

		void GoBack()
		{
			// Navigates, and publishes, only after OnNavigatedTo has run and the journal can go
			// back.
			if(_navigationService?.Journal?.CanGoBack == true)
			{
				_navigationService.Journal.GoBack();
				// After GoBack, CurrentEntry is the entry returned to, and its URI string is
				// published with StringEvent.
				var toolName = _navigationService.Journal.CurrentEntry.Uri.OriginalString;
				_eventAggregator.GetEvent<StringEvent>().Publish(toolName);
			}
		}

		#endregion // Commands Methods

		#region Methods
		void OnAngleChanged(double angle)
		{
			// Assigning through the property raises notification, and the value is forwarded to
			// the behavior only when it changed.
			Angle = angle;
		}

		#endregion // Methods

		#region Event Methods
		void OnResetButtonPressed()
		{
			OnNewImageLoaded();
		}

		void OnNewPhotoOpened()
		{
			OnNewImageLoaded();
		}

		void OnNewImageLoaded()
		{
			// This selects Original on the behavior only when _tool exists, and setting Angle to 0
			// likewise forwards to the behavior.
			IsOriginalSelected = true;
			OrientationSelectorIndex = 0;
			FlipXIsChekced = false;
			FlipYIsChekced = false;
			Angle = 0;
		}

		#endregion // Event Methods
	}
}
