/*
 * Keeps slider values for the Edit panel in step with three settings objects (adjustment, sharpen
 * and denoise) taken from EditSettings. UpdateSettings stores those objects and copies their
 * values into the properties, and each property setter writes a changed value back. Most sliders
 * work in hundredths of the stored value, while Exposure and the two radius properties pass
 * through unscaled. Reset commands reset one settings object and re-read it, and the main window's
 * reset, undo and redo events re-read all three. Each change also raises notifications for the
 * matching reset-button visibility and enabled flags.
 */
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Helpers;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using Prism.Commands;
using Prism.Events;
using System;
using System.Windows;

namespace EditViewModels
{
	/// <summary>
	/// Represents the view model of settings for the Edit UI.
	/// </summary>
	[INotifyPropertyChanged]
	internal partial class EditAdjustmentsViewModel : FeatureSettingsViewModel<EditView, EditSettings>
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="EditAdjustmentsViewModel" /> class.
		/// </summary>
		/// <param name="viewService">The view service.</param>
		/// <param name="eventAggregator">Event aggregator.</param>
		public EditAdjustmentsViewModel(IViewService viewService, IEventAggregator eventAggregator)
			: base(viewService)
		{
			// After each of these main-window actions the displayed values are re-read from the
			// settings objects. If an event fires before UpdateSettings has run, Refresh does
			// nothing because every Refresh method checks its object for null.
			eventAggregator.GetEvent<MainWindowResetButtonPressedEvent>().Subscribe(Refresh);
			eventAggregator.GetEvent<MainWindowUndoButtonPressedEvent>().Subscribe(Refresh);
			eventAggregator.GetEvent<MainWindowRedoButtonPressedEvent>().Subscribe(Refresh);
		}

		/// <summary>
		/// The fields must be assigned before Refresh, because Refresh reads from them. Refresh
		/// then assigns the properties, whose setters write the scaled value back. For example, a
		/// stored Temperature of 0.25 becomes 25, and the setter stores 25 / 100.0 again.
		/// </summary>
		protected override void UpdateSettings(EditSettings settings)
		{
			_adjustment = settings.Adjustment;
			_sharpen = settings.Sharpen;
			_denoise = settings.Denoise;
			Refresh();
		}

		#endregion Construction

		#region Properties

		/// <summary>
		/// Each visibility is computed from the current settings object by a base-class helper. It
		/// is re-evaluated in the view only when a setter raises its change notification.
		/// </summary>
		public Visibility AdjustmentResetButtonVisibility => GetResetButtonVisibility(_adjustment);

		public Visibility SharpnessResetButtonVisibility => GetResetButtonVisibility(_sharpen);

		public Visibility NoiseReductionResetButtonVisibility => GetResetButtonVisibility(_denoise);

		#region Adjustment

		private double _temperature;
		/// <summary>
		/// The UI value is a hundredfold scale of the stored one, so 50 becomes 0.5. Until
		/// UpdateSettings supplies an object, the value is kept only in the backing field.
		/// </summary>
		public double Temperature
		{
			get => _temperature;
			set
			{
				// SetProperty returns false when the value is unchanged, so no write-back or extra
				// notifications happen. When Refresh assigns a value equal to the current one,
				// this also skips the work.
				if (SetProperty(ref _temperature, value))
				{
					if (_adjustment != null)
					{
						_adjustment.Temperature = value / 100.0;
					}

					OnPropertyChanged(nameof(AdjustmentResetButtonVisibility));
				}
			}
		}
		
		private double _exposure;
		public double Exposure
		{
			get => _exposure;
			set
			{
				// Exposure is copied as-is, with no division by 100, unlike the other adjustment
				// values.
				if (SetProperty(ref _exposure, value))
				{
					if (_adjustment != null)
					{
						_adjustment.Exposure = value;
					}

					OnPropertyChanged(nameof(AdjustmentResetButtonVisibility));
				}
			}
		}
		
		private double _shadows;
		public double Shadows
		{
			get => _shadows;
			set
			{
				if (SetProperty(ref _shadows, value))
				{
					if (_adjustment != null)
					{
						_adjustment.Shadows = value / 100.0;
					}

					OnPropertyChanged(nameof(AdjustmentResetButtonVisibility));
				}
			}
		}
		
		private double _blacks;
		public double Blacks
		{
			get => _blacks;
			set
			{
				if (SetProperty(ref _blacks, value))
				{
					if (_adjustment != null)
					{
						_adjustment.Blacks = value / 100.0;
					}

					OnPropertyChanged(nameof(AdjustmentResetButtonVisibility));
				}
			}
		}
		
		private double _whites;
		public double Whites
		{
			get => _whites;
			set
			{
				if (SetProperty(ref _whites, value))
				{
					if (_adjustment != null)
					{
						_adjustment.Whites = value / 100.0;
					}

					OnPropertyChanged(nameof(AdjustmentResetButtonVisibility));
				}
			}
		}
		
		private double _contrast;
		public double Contrast
		{
			get => _contrast;
			set
			{
				if (SetProperty(ref _contrast, value))
				{
					if (_adjustment != null)
					{
						_adjustment.Contrast = value / 100.0;
					}

					OnPropertyChanged(nameof(AdjustmentResetButtonVisibility));
				}
			}
		}
		
		private double _highlights;
		public double Highlights
		{
			get => _highlights;
			set
			{
				if (SetProperty(ref _highlights, value))
				{
					if (_adjustment != null)
					{
						_adjustment.Highlights = value / 100.0;
					}

					OnPropertyChanged(nameof(AdjustmentResetButtonVisibility));
				}
			}
		}
		
		private double _saturation;
		public double Saturation
		{
			get => _saturation;
			set
			{
				if (SetProperty(ref _saturation, value))
				{
					if (_adjustment != null)
					{
						_adjustment.Saturation = value / 100.0;
					}

					OnPropertyChanged(nameof(AdjustmentResetButtonVisibility));
				}
			}
		}

		private double _vibrance;
		public double Vibrance
		{
			get => _vibrance;
			set
			{
				if (SetProperty(ref _vibrance, value))
				{
					if (_adjustment != null)
					{
						_adjustment.Vibrance = value / 100.0;
					}

					OnPropertyChanged(nameof(AdjustmentResetButtonVisibility));
				}
			}
		}
		
		private double _clarity;
		public double Clarity
		{
			get => _clarity;
			set
			{
				if (SetProperty(ref _clarity, value))
				{
					if (_adjustment != null)
					{
						_adjustment.Clarity = value / 100.0;
					}

					OnPropertyChanged(nameof(AdjustmentResetButtonVisibility));
				}
			}
		}
		#endregion Adjustment

		#region Sharpness

		private double _sharpnessAmount;

		public double SharpnessAmount
		{
			get => _sharpnessAmount;
			set
			{
				// Besides the reset button, this setter re-evaluates
				// SharpnessAdditionalSettingsEnabled, which depends on this value.
				if (SetProperty(ref _sharpnessAmount, value))
				{
					if (_sharpen != null)
					{
						_sharpen.Amount = value / 100.0;
					}

					OnPropertyChanged(nameof(SharpnessResetButtonVisibility));
					OnPropertyChanged(nameof(SharpnessAdditionalSettingsEnabled));
				}
			}
		}

		/// <summary>
		/// True only for a strictly positive amount, so at 0 the radius and noise settings are
		/// reported as disabled.
		/// </summary>
		public bool SharpnessAdditionalSettingsEnabled => SharpnessAmount > 0;

		private double _sharpnessRadius;
		public double SharpnessRadius
		{
			get => _sharpnessRadius;
			set
			{
				if (SetProperty(ref _sharpnessRadius, value))
				{
					if (_sharpen != null)
					{
						// The radius is stored unscaled, unlike the amount and the noise values.
						_sharpen.Radius = value;
					}

					OnPropertyChanged(nameof(SharpnessResetButtonVisibility));
				}
			}
		}

		private double _sharpnessReduceNoise;
		public double SharpnessReduceNoise
		{
			get => _sharpnessReduceNoise;
			set
			{
				if (SetProperty(ref _sharpnessReduceNoise, value))
				{
					if (_sharpen != null)
					{
						_sharpen.ReduceNoise = value / 100.0;
					}

					OnPropertyChanged(nameof(SharpnessResetButtonVisibility));
				}
			}
		}

		#endregion Sharpness

		#region NoiseReduction

		private double _noiseReductionReduceNoise;
		public double NoiseReductionReduceNoise
		{
			get => _noiseReductionReduceNoise;
			set
			{
				if (SetProperty(ref _noiseReductionReduceNoise, value))
				{
					if (_denoise != null)
					{
						// The UI value is divided by 100 into Sigma, so 30 becomes 0.3.
						_denoise.Sigma = value / 100.0;
					}

					OnPropertyChanged(nameof(NoiseReductionResetButtonVisibility));
					OnPropertyChanged(nameof(NoiseReductionAdditionalSettingsEnabled));
				}
			}
		}

		private double _noiseReductionReduceColorNoise;
		public double NoiseReductionReduceColorNoise
		{
			get => _noiseReductionReduceColorNoise;
			set
			{
				if (SetProperty(ref _noiseReductionReduceColorNoise, value))
				{
					if (_denoise != null)
					{
						_denoise.SigmaColor = value / 100.0;
					}

					OnPropertyChanged(nameof(NoiseReductionResetButtonVisibility));
					OnPropertyChanged(nameof(NoiseReductionAdditionalSettingsEnabled));
				}
			}
		}

		/// <summary>
		/// Either noise value being above zero enables the further settings. Both setters raise
		/// this property's change because both feed it.
		/// </summary>
		public bool NoiseReductionAdditionalSettingsEnabled => NoiseReductionReduceNoise > 0 || NoiseReductionReduceColorNoise > 0;

		private double _noiseReductionRadius;
		public double NoiseReductionRadius
		{
			get => _noiseReductionRadius;
			set
			{
				if (SetProperty(ref _noiseReductionRadius, value))
				{
					if (_denoise != null)
					{
						// Lambda takes the radius unscaled, matching RefreshDenoiseProperties,
						// which reads it back without multiplying.
						_denoise.Lambda = value;
					}

					OnPropertyChanged(nameof(NoiseReductionResetButtonVisibility));
				}
			}
		}

		#endregion NoiseReduction

		#endregion Properties

		#region Commands

		private DelegateCommand? _resetAdjustmentCommand;
		/// <summary>
		/// The command is created on first access and cached in the field, so later reads return
		/// the same instance. After Reset, the properties are re-read so the sliders show the reset
		/// values.
		/// </summary>
		public DelegateCommand ResetAdjustmentCommand => _resetAdjustmentCommand ?? (_resetAdjustmentCommand = new DelegateCommand(() =>
		{
			_adjustment?.Reset();
			RefreshAdjustmentProperties();
		}));

		private DelegateCommand? _resetSharpnessCommand;
		public DelegateCommand ResetSharpnessCommand => _resetSharpnessCommand ?? (_resetSharpnessCommand = new DelegateCommand(() =>
		{
			_sharpen?.Reset();
			RefreshSharpnessProperties();
		}));

		private DelegateCommand? _resetNoiseReductionCommand;
		public DelegateCommand ResetNoiseReductionCommand => _resetNoiseReductionCommand ?? (_resetNoiseReductionCommand = new DelegateCommand(() =>
		{
			_denoise?.Reset();
			RefreshDenoiseProperties();
		}));

		#endregion Commands

		#region Methods

		/// <summary>
		/// Applies the inverse scaling of the setters, multiplying by 100 except for Exposure. Each
		/// assignment writes back only its own field of _adjustment, so reading the remaining
		/// fields afterwards still gives their stored values.
		/// </summary>
		private void RefreshAdjustmentProperties()
		{
			if (_adjustment != null)
			{
				Temperature = _adjustment.Temperature * 100.0;
				Exposure = _adjustment.Exposure;
				Shadows = _adjustment.Shadows * 100.0;
				Blacks = _adjustment.Blacks * 100.0;
				Whites = _adjustment.Whites * 100.0;
				Contrast = _adjustment.Contrast * 100.0;
				Highlights = _adjustment.Highlights * 100.0;
				Saturation = _adjustment.Saturation * 100.0;
				Vibrance = _adjustment.Vibrance * 100.0;
				Clarity = _adjustment.Clarity * 100.0;
			}
		}

		private void RefreshSharpnessProperties()
		{
			if (_sharpen != null)
			{
				// The amount is assigned first. Its setter re-evaluates
				// SharpnessAdditionalSettingsEnabled before radius and noise are updated.
				SharpnessAmount = _sharpen.Amount * 100;
				SharpnessRadius = _sharpen.Radius;
				SharpnessReduceNoise = _sharpen.ReduceNoise * 100;
			}
		}

		private void RefreshDenoiseProperties()
		{
			if (_denoise != null)
			{
				// Reverses the setters: a Sigma of 0.3 shows as 30, and Lambda is shown unchanged.
				NoiseReductionReduceNoise = _denoise.Sigma * 100;
				NoiseReductionReduceColorNoise = _denoise.SigmaColor * 100;
				NoiseReductionRadius = _denoise.Lambda;
			}
		}
		
		/// <summary>
		/// The three groups are independent, so the call order does not affect the result. Each
		/// group is skipped when its object is null.
		/// </summary>
		private void Refresh()
		{
			RefreshAdjustmentProperties();
			RefreshSharpnessProperties();
			RefreshDenoiseProperties();
		}


		#endregion Methods

		#region Fields

		/// <summary>
		/// These are null until UpdateSettings runs and are replaced on every later call. Setters,
		/// commands and refresh methods all check for null before using them.
		/// </summary>
		private AdjustmentSettings? _adjustment;
		private SharpenSettings? _sharpen;
		private DenoiseSettings? _denoise;

		#endregion Fields
	}
}
