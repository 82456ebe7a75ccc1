using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using StringTable = Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties.StringTable;

namespace EditViewModels
{
    internal class EffectsSettingsViewModel : FeatureSettingsViewModel<EditView, EditSettings>, INotifyPropertyChanged
    {
        private readonly IRegionManager _regionManager;

        private readonly ToolManager _toolManager;

        private readonly IEventAggregator _eventAggregator;

        private bool _isTiltShiftTool;

        private VignettingSettings _vignetting;

        private GrainSettings _grain;

        private TiltShiftSettings _tiltShift;

        private double _vignettingAmount;

        private double _vignettingMidpoint;

        private double _vignettingFeather;

        private double _filmGrainAmount;

        private string _blurSelectionLabel;

        private Visibility _blurToolsVisibility;

        private bool _blurSelectionNoneChecked;

        private bool _blurSelectionCustomChecked;

        private bool _blurSelectionLinearChecked;

        private bool _blurSelectionRadialChecked;

        private DelegateCommand _resetVignettingCommand;

        private DelegateCommand _resetFilmGrainCommand;

        private DelegateCommand _resetGraduatedBlurCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="EffectsSettingsViewModel"/> class. 
        /// </summary>
        public EffectsSettingsViewModel(
            IViewService viewService,
            IRegionManager regionManager,
            ToolManager toolManager,
            IEventAggregator eventAggregator)
            : base(viewService)
        {
            // The startup state matches TiltShiftStyle.None, so the first UpdateBlurSelection with
            // a None style changes nothing and does not navigate.
            _blurSelectionLabel = StringTable.None;
            _blurToolsVisibility = Visibility.Collapsed;
            _blurSelectionNoneChecked = true;

            _regionManager = regionManager;
            _toolManager = toolManager;
            _eventAggregator = eventAggregator;

            // Reset, undo and redo change the settings objects outside this view model, so the
            // bound values are read again from them. The subscriptions use the default options and
            // are never removed here.
            eventAggregator.GetEvent<MainWindowResetButtonPressedEvent>()
                .Subscribe(UpdateAllValues);

            eventAggregator.GetEvent<MainWindowUndoButtonPressedEvent>()
                .Subscribe(UpdateAllValues);

            eventAggregator.GetEvent<MainWindowRedoButtonPressedEvent>()
                .Subscribe(UpdateAllValues);
        }

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets a value indicating whether the Tilt-shift tool is active.
        /// </summary>
        public bool IsTiltShiftTool
        {
            get => _isTiltShiftTool;
            set
            {
                _isTiltShiftTool = value;
                // Switching the canvas tool happens in the setter on every assignment, even when
                // the value is unchanged. Nothing raises PropertyChanged for this property.
                _toolManager.ActiveTool = _toolManager.FindTool(value
                    ? typeof(TiltShiftTool)
                    : typeof(PanTool));
            }
        }

        /// <summary>
        /// Gets the visibility of the reset button for the vignetting correction.
        /// </summary>
        public Visibility VignettingResetButtonVisibility
        {
            get => GetResetButtonVisibility(_vignetting);
        }

        /// <summary>
        /// Gets the visibility of the reset button for the film grain correction.
        /// </summary>
        public Visibility FilmGrainResetButtonVisibility
        {
            get => GetResetButtonVisibility(_grain);
        }

        /// <summary>
        /// Gets the visibility of the reset button for the graduated blur.
        /// </summary>
        public Visibility GraduatedBlurResetButtonVisibility
        {
            get => GetResetButtonVisibility(_tiltShift);
        }

        /// <summary>
        /// Gets or sets the amount of the vignetting shape, in percent.
        /// </summary>
        public double VignettingAmount
        {
            get => _vignettingAmount;
            set
            {
                // The bound value is in percent and the correction stores a fraction, so 50 on the
                // slider becomes 0.5 on _vignetting.Amount. SetField returns false for an equal
                // value, so re-entrant writes from UpdateVignettingValues do not echo back into
                // the model.
                if (SetField(ref _vignettingAmount, value))
                {
                    if (_vignetting != null)
                        _vignetting.Amount = value / 100;
                    // The reset button's visibility is derived from the correction object, not
                    // from a field here, so it has to be raised by hand after every write to the
                    // model.
                    RaisePropertyChanged(nameof(VignettingResetButtonVisibility));
                    RaisePropertyChanged(nameof(VignettingAdditionalSettingsEnabled));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="VignettingAmount"/> is not 0.
        /// </summary>
        public bool VignettingAdditionalSettingsEnabled
        {
            // Midpoint and feather only have a visible effect while the amount is non-zero, so the
            // view disables them at exactly 0. Any negative or positive amount enables them.
            get => _vignettingAmount != 0;
        }

        /// <summary>
        /// Gets or sets the midpoint of the vignetting shape, in percent.
        /// </summary>
        public double VignettingMidpoint
        {
            get => _vignettingMidpoint;
            set
            {
                if (SetField(ref _vignettingMidpoint, value))
                {
                    if (_vignetting != null)
                        _vignetting.MidPoint = value / 100;
                    RaisePropertyChanged(nameof(VignettingResetButtonVisibility));
                }
            }
        }

        /// <summary>
        /// Gets or sets the feather amount of the vignetting shape, in percent.
        /// </summary>
        public double VignettingFeather
        {
            get => _vignettingFeather;
            set
            {
                if (SetField(ref _vignettingFeather, value))
                {
                    if (_vignetting != null)
                        _vignetting.Feather = value / 100;
                    RaisePropertyChanged(nameof(VignettingResetButtonVisibility));
                }
            }
        }

        /// <summary>
        /// Gets or sets the amount of the film grain correction effect, in percent.
        /// </summary>
        public double FilmGrainAmount
        {
            get => _filmGrainAmount;
            set
            {
                if (SetField(ref _filmGrainAmount, value))
                {
                    if (_grain != null)
                        _grain.Amount = value / 100;
                    RaisePropertyChanged(nameof(FilmGrainResetButtonVisibility));
                }
            }
        }

        /// <summary>
        /// Gets or sets the blur selection label.
        /// </summary>
        public string BlurSelectionLabel
        {
            get => _blurSelectionLabel;
            set => SetField(ref _blurSelectionLabel, value);
        }

        /// <summary>
        /// Gets or sets the visibility of the tools for the blur selection.
        /// </summary>
        public Visibility BlurToolsVisibility
        {
            get => _blurToolsVisibility;
            set => SetField(ref _blurToolsVisibility, value);
        }

        /// <summary>
        /// Gets or sets a value indicating if the blur selection will change to none.
        /// </summary>
        public bool BlurSelectionNoneChecked
        {
            get => _blurSelectionNoneChecked;
            set
            {
                if (SetField(ref _blurSelectionNoneChecked, value))
                {
                    // Only the None flag toggles the tool area. Turning None off shows the tools
                    // but sets no style; the style comes from whichever of Linear, Radial or
                    // Custom is turned on.
                    if (value)
                    {
                        BlurSelectionLabel = StringTable.None;
                        BlurToolsVisibility = Visibility.Collapsed;
                        if (_tiltShift != null)
                            _tiltShift.Style = TiltShiftStyle.None;
                    }
                    else
                    {
                        BlurToolsVisibility = Visibility.Visible;
                    }
                    RaisePropertyChanged(nameof(GraduatedBlurResetButtonVisibility));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the blur selection will change to linear.
        /// </summary>
        public bool BlurSelectionLinearChecked
        {
            get => _blurSelectionLinearChecked;
            set
            {
                if (SetField(ref _blurSelectionLinearChecked, value))
                {
                    // Turning this flag off does nothing beyond notifying, so the style stays as
                    // set by the newly checked option. Navigation replaces the content of the
                    // graduated blur region with the matching view.
                    if (value)
                    {
                        BlurSelectionLabel = StringTable.LinearBlur;
                        _regionManager.RequestNavigate("Edit_ToolsEffectGraduatedBlurContent", "Edit_LinearBlurView");
                        if (_tiltShift != null)
                            _tiltShift.Style = TiltShiftStyle.Linear;
                    }
                    RaisePropertyChanged(nameof(GraduatedBlurResetButtonVisibility));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the blur selection will change to radial.
        /// </summary>
        public bool BlurSelectionRadialChecked
        {
            get => _blurSelectionRadialChecked;
            set
            {
                if (SetField(ref _blurSelectionRadialChecked, value))
                {
                    if (value)
                    {
                        BlurSelectionLabel = StringTable.RadialBlur;
                        _regionManager.RequestNavigate("Edit_ToolsEffectGraduatedBlurContent", "Edit_RadialBlurView");
                        if (_tiltShift != null)
                            _tiltShift.Style = TiltShiftStyle.Radial;
                    }
                    RaisePropertyChanged(nameof(GraduatedBlurResetButtonVisibility));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the blur selection will change to custom.
        /// </summary>
        public bool BlurSelectionCustomChecked
        {
            get => _blurSelectionCustomChecked;
            set
            {
                if (SetField(ref _blurSelectionCustomChecked, value))
                {
                    if (value)
                    {
                        BlurSelectionLabel = StringTable.Custom;
                        _regionManager.RequestNavigate("Edit_ToolsEffectGraduatedBlurContent", "Edit_CustomBlurView");
                        if (_tiltShift != null)
                            _tiltShift.Style = TiltShiftStyle.Custom;
                    }
                    RaisePropertyChanged(nameof(GraduatedBlurResetButtonVisibility));
                }
            }
        }

        /// <summary>
        /// Gets the a command which will reset all vignetting corrections.
        /// </summary>
        public DelegateCommand ResetVignettingCommand => _resetVignettingCommand ?? (_resetVignettingCommand = new DelegateCommand(ResetVignetting));

        /// <summary>
        /// Gets the a command which will reset all film grain corrections.
        /// </summary>
        public DelegateCommand ResetFilmGrainCommand => _resetFilmGrainCommand ?? (_resetFilmGrainCommand = new DelegateCommand(ResetFilmGrain));

        /// <summary>
        /// Gets the a command which will reset the graduated blur tool.
        /// </summary>
        public DelegateCommand ResetGraduatedBlurCommand => _resetGraduatedBlurCommand ?? (_resetGraduatedBlurCommand = new DelegateCommand(ResetGraduatedBlur));

        /// <inheritdoc/>
        protected override void ViewLoaded()
        {
            base.ViewLoaded();

            // The tilt-shift tool is active only while the panel is shown, and unloading hands the
            // canvas back to the default tool.
            IsTiltShiftTool = true;
        }

        /// <inheritdoc/>
        protected override void ViewUnloaded()
        {
            base.ViewUnloaded();

            IsTiltShiftTool = false;
        }

        /// <inheritdoc/>
        protected override void UpdateSettings(EditSettings settings)
        {
            // New settings can arrive while the panel is open, so the tool matching the current
            // panel state is selected again before the references are swapped.
            _toolManager.ActiveTool = _toolManager.FindTool(_isTiltShiftTool
                ? typeof(TiltShiftTool)
                : typeof(PanTool));
            // These references are shared with the settings object. The setters above mutate them
            // directly, and every write is guarded against null until this method has run.
            _vignetting = settings.Vignetting;
            _grain = settings.Grain;
            _tiltShift = settings.TiltShift;
            // Pushes the new settings into the bound properties. Because the fields already point
            // at the new objects, the setters' write-back lands on the same values.
            UpdateAllValues();
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event for the given property.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the new value in the field and raises <see cref="PropertyChanged"/> if it differs from the old one.
        /// </summary>
        protected bool SetField<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            // Uses the default equality for T. For doubles this is exact comparison, so values
            // that differ only by rounding still count as a change.
            if (EqualityComparer<T>.Default.Equals(field, newValue))
                return false;

            field = newValue;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Updates the bound vignetting settings to reflect the correction.
        /// </summary>
        private void UpdateVignettingValues()
        {
            if (_vignetting != null)
            {
                // Converts stored fractions to the percent scale used by the bindings, for example
                // 0.25 becomes 25. Because the setters write value / 100 back, a round trip such
                // as 0.25 → 25 → 0.25 leaves the correction as it was.
                VignettingAmount = _vignetting.Amount * 100;
                VignettingMidpoint = _vignetting.MidPoint * 100;
                VignettingFeather = _vignetting.Feather * 100;
            }
        }

        /// <summary>
        /// Updates the bound film grain settings to reflect the correction.
        /// </summary>
        private void UpdateFilmGrainValues()
        {
            if (_grain != null)
            {
                FilmGrainAmount = _grain.Amount * 100;
            }
        }

        /// <summary>
        /// Sets the bound property for the effect selection based on the chosen effect.
        /// </summary>
        private void UpdateBlurSelection()
        {
            // Each setter below compares against its cached flag, so only flags that actually
            // change raise notifications or navigate. The style is read again on each line because
            // a setter that turns a flag on writes a new style back to _tiltShift; checking None
            // first keeps the unchecked flags from overwriting the stored style before they are
            // compared.
            if (_tiltShift != null)
            {
                BlurSelectionNoneChecked = _tiltShift.Style == TiltShiftStyle.None;
                BlurSelectionLinearChecked = _tiltShift.Style == TiltShiftStyle.Linear;
                BlurSelectionRadialChecked = _tiltShift.Style == TiltShiftStyle.Radial;
                BlurSelectionCustomChecked = _tiltShift.Style == TiltShiftStyle.Custom;
            }
        }

        /// <summary>
        /// Resets all vignetting corrections to their default values.
        /// </summary>
        private void ResetVignetting()
        {
            // With no settings loaded the reset does nothing, and the update that follows is
            // skipped by its null check.
            _vignetting?.Reset();

            UpdateVignettingValues();
        }

        /// <summary>
        /// Resets the film grain correction to its default values.
        /// </summary>
        private void ResetFilmGrain()
        {
            _grain?.Reset();

            UpdateFilmGrainValues();
        }

        /// <summary>
        /// Resets the blur parameters of the tool.
        /// </summary>
        private void ResetGraduatedBlur()
        {
            _tiltShift?.Reset();

            UpdateBlurSelection();

            // Tells other listeners that the tilt-shift parameters changed, since the reset alters
            // more than the style shown in this panel.
            _eventAggregator.GetEvent<SimpleEvent>().Publish();
        }

        /// <summary>
        /// Gets called when the "Reset", "Undo" or "Redo" button was pressed and updates the vignetting, film grain and graduated
        /// blur parameters.
        /// </summary>
        private void UpdateAllValues()
        {
            UpdateVignettingValues();
            UpdateFilmGrainValues();
            UpdateBlurSelection();
        }
    }
}
