using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.Core.DataModel;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections {
	// <summary>
	//     Describes the tilt-shift settings.
	// </summary>
	public class TiltShiftSettings: CorrectionSettings {

		RelayCommand resetCommand;
		Point center;
		double radius;
		double radiusX;
		double radiusY;
		double angle;
		double feather;
		TiltShiftStyle style;
		Point startPoint;
		Point endPoint;
		double midPoint;
		ObservableCollection<StrokeInfo> strokes;
		double blurRadius;
		double bokehBrightness;

		#region Commands

		// <summary>
		//     Get the command to reset all settings to their default value.
		// </summary>
		[JsonIgnore]
		public RelayCommand ResetCommand {
			get {
				return resetCommand;
			}
			set {
				SetAndRaisePropertyChanged(ref resetCommand, value, "ResetCommand");
			}
		}

		// <summary>
		//     Activate the correction and Raise the IsDefault, IsIdentity and AffectsRender events.
		// </summary>
		void Reset() {
			// Reset changes no setting values; it only activates the correction and notifies
			// listeners so IsDefault, IsIdentity and AffectsRender are read again.
			IsActive = true;
			RaisePropertyChanged("IsDefault");
			RaisePropertyChanged("IsIdentity");
			RaisePropertyChanged("AffectsRender");
		}

		// <summary>
		//     Determines if the reset command is available or not.
		// </summary>
		bool CanReset() {
			// Reset is offered while the correction is inactive or any setting differs from its
			// default.
			return !IsActive || !IsDefault;
		}

		#endregion

		#region Private Methods



		// <summary>
		//     Called when a stroke has been added or removed to <see cref="Strokes" />.
		// </summary>
		void OnStrokesChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Handlers come off removed strokes and go onto added ones, so only strokes still in
			// the list report changes.
			if(e.OldItems!=null) {
				foreach(StrokeInfo info in e.OldItems)
					info.PropertyChanged-=OnStrokePropertyChanged;
			}
			if(e.NewItems!=null) {
				foreach(StrokeInfo info2 in e.NewItems)
					info2.PropertyChanged+=OnStrokePropertyChanged;
			}
			// Any addition or removal of strokes invalidates the settings.
			Invalidate();
		}

		// <summary>
		//     Called when a stroke property changed.
		// </summary>
		void OnStrokePropertyChanged(object sender, PropertyChangedEventArgs e) {
			var info = (StrokeInfo)sender;
			var changedEventArgs = e as DetailedPropertyChangedEventArgs;
			// Only changes that carry old and new values are forwarded; plain property change
			// events from a stroke are dropped.
			if(changedEventArgs!=null) {
				// The forwarded name has the form "Strokes[2].Opacity", with the stroke's current
				// index in the list.
				string propertyName = String.Format("Strokes[{0}].{1}", Strokes.IndexOf(info), e.PropertyName);
				RaisePropertyChanged(changedEventArgs.OldValue, changedEventArgs.NewValue, propertyName);
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// With no style or a zero blur radius nothing is blurred.
		/// </summary>
		public override bool IsIdentity => 
			Style==TiltShiftStyle.None || BlurRadius==0.0;

		#endregion

		#region Public Properties

		// <summary>
		//     Get or set the position of the center of the unnaffected region.
		// </summary>
		public Point Center {
			get {
				return center;
			}
			set {
				SetAndRaisePropertyChanged(ref center, value, "Center");
			}
		}

		// <summary>
		//     Get or set the radius of the unnaffected region.
		// </summary>
		public double Radius {
			get {
				return radius;
			}
			set {
				SetAndRaisePropertyChanged(ref radius, value, "Radius");
			}
		}

		// <summary>
		//     Get or set the horizontal radius of the unnaffected region.
		// </summary>
		public double RadiusX {
			get {
				return radiusX;
			}
			set {
				SetAndRaisePropertyChanged(ref radiusX, value, "RadiusX");
			}
		}

		// <summary>
		//     Get or set the vertical radius of the unnaffected region.
		// </summary>
		public double RadiusY {
			get {
				return radiusY;
			}
			set {
				SetAndRaisePropertyChanged(ref radiusY, value, "RadiusY");
			}
		}

		// <summary>
		//     Get or set the angle.
		// </summary>
		public double Angle {
			get {
				return angle;
			}
			set {
				SetAndRaisePropertyChanged(ref angle, value, "Angle");
			}
		}

		// <summary>
		//     Get or set the feather.
		// </summary>
		public double Feather {
			get {
				return feather;
			}
			set {
				SetAndRaisePropertyChanged(ref feather, value, "Feather");
			}
		}

		// <summary>
		//     Get or set the correction style.
		// </summary>
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public TiltShiftStyle Style {
			get {
				return style;
			}
			set {
				SetAndRaisePropertyChanged(ref style, value, "Style");
			}
		}

		//For linear
		// <summary>
		//     Get or set the line start point.
		// </summary>
		public Point StartPoint {
			get {
				return startPoint;
			}
			set {
				SetAndRaisePropertyChanged(ref startPoint, value, "StartPoint");
			}
		}

		// <summary>
		//     Get or set the line end point.
		// </summary>
		public Point EndPoint {
			get {
				return endPoint;
			}
			set {
				SetAndRaisePropertyChanged(ref endPoint, value, "EndPoint");
			}
		}

		// <summary>
		//     Get or set the unnaffected region middle point.
		// </summary>
		public double MidPoint {
			get {
				return midPoint;
			}
			set {
				SetAndRaisePropertyChanged(ref midPoint, value, "MidPoint");
			}
		}

		// <summary>
		//     Get the list of painted strokes.
		// </summary>
		public ObservableCollection<StrokeInfo> Strokes => strokes;

		// <summary>
		//     Get or set the blur radius.
		// </summary>
		public double BlurRadius {
			get {
				return blurRadius;
			}
			set {
				SetAndRaisePropertyChanged(ref blurRadius, value, "BlurRadius");
			}
		}

		// <summary>
		//     Get or set the bokeh highlights brightness.
		// </summary>
		public double BokehBrightness {
			get {
				return bokehBrightness;
			}
			set {
				SetAndRaisePropertyChanged(ref bokehBrightness, value, "BokehBrightness");
			}
		}

		#endregion

		#region Public Constructors

		// <summary>
		//     Initializes a new instance of the <see cref="TiltShiftSettings" /> class.
		// </summary>
		public TiltShiftSettings() {
			// Positions and radii are fractions of the image size; the defaults centre the region
			// at 0.5, 0.5 with a radius of a quarter.
			center = new Point(0.5, 0.5);
			radius = 0.25;
			radiusX = 0.25;
			radiusY = 0.25;
			feather = 0.5;
			// The default line runs vertically through the middle from 0.75 down to 0.25.
			startPoint = new Point(0.5, 0.75);
			endPoint = new Point(0.5, 0.25);
			midPoint = 0.5;
			blurRadius = 0.5;
			strokes = new ObservableCollection<StrokeInfo>();
			// Subscribed once here so strokes added later are hooked by OnStrokesChanged.
			Strokes.CollectionChanged+=OnStrokesChanged;
			ResetCommand = new RelayCommand(Reset, CanReset);
		}

		#endregion
	}
}
