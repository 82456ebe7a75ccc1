using System;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections {
	// <summary>
	//     Describes the settings for the vignette correction.
	// </summary>
	public class VignettingSettings: CorrectionSettings {
		// <summary>
		//     Default value for <see cref="Feather" />.
		// </summary>
		public const double DefaultFeather = 1.0;

		// <summary>
		//     Default value for <see cref="MidPoint" />.
		// </summary>
		public const double DefaultMidPoint = 0.5;

		double amount;
		double feather;
		double midPoint;

		#region Overrides

		/// <summary>
		/// Only these three values decide whether the settings are at their defaults.
		/// </summary>
		public override bool IsDefault => 
			Amount==0.0 && Feather==DefaultFeather && MidPoint==DefaultMidPoint;

		/// <summary>
		/// A zero amount leaves the image unchanged whatever the feather and midpoint.
		/// </summary>
		public override bool IsIdentity => 
			Amount.IsZero();

		#endregion

		#region Public Properties

		// <summary>
		//     Get or set the amount.
		// </summary>
		public double Amount {
			get {
				return amount;
			}
			set {
				SetAndRaisePropertyChanged(ref amount, value, "Amount");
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

		#endregion

		#region Public Constructors

		// <summary>
		//     Initializes a new instance of the <see cref="VignettingSettings" /> class.
		// </summary>
		public VignettingSettings() {
			// Amount keeps its zero default, so a new instance is both default and identity.
			feather = DefaultFeather;
			midPoint = DefaultMidPoint;
		}

		#endregion
	}
}
