using System.Linq;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;
using System;
using Telranix.SolneVo.Core.DataModel;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections {
	// <summary>
	//     Describes the settings for the texture correction.
	// </summary>
	public class TextureSettings: CorrectionSettings {

		// <summary>
		//     Default value for <see cref="TextureSettings.OffsetX" />.
		// </summary>
		public const double OffsetX = 0.5;

		// <summary>
		//     Default value for <see cref="TextureSettings.OffsetY" />.
		// </summary>
		public const double OffsetY = 0.5;

		// <summary>
		//     Default value for <see cref="TextureSettings.Linear" />.
		// </summary>
		public const bool Linear = false;

		string textureId;
		double intensity;
		bool fill;
		TextureBlendMode blendMode;

		// <summary>
		//     Get or set the unique identifier of the input texture.
		// </summary>
		public string TextureId {
			get {
				return textureId;
			}
			set {
				// The change is pushed before the assignment and popped after it, so the BlendMode
				// update below falls inside the same TextureId change.
				PushChange("TextureId");
				if (SetAndRaisePropertyChanged(ref textureId, value, "TextureId")) {
					// Picking a texture takes the blend mode listed for it in the texture data
					// source; an id not found there keeps the current blend mode.
					TextureDataItem textureDataItem = Enumerable.FirstOrDefault<TextureDataItem>(Telranix.SolneVo.Core.DataModel.DataSource<TextureDataSource, TextureDataItem>.Items, (TextureDataItem b)=> b.UniqueId == textureId);
					if(textureDataItem!=null)
						BlendMode = textureDataItem.BlendMode;
				}
				Pop("TextureId");
			}
		}

		// <summary>
		//     Get or set the texture intensity.
		// </summary>
		public double Intensity {
			get {
				return intensity;
			}
			set {
				SetAndRaisePropertyChanged(ref intensity, value, "Intensity");
			}
		}

		// <summary>
		//     Determines if the texture should be filled to cover the whole image.
		// </summary>
		public bool Fill {
			get {
				return fill;
			}
			set {
				SetAndRaisePropertyChanged(ref fill, value, "Fill");
			}
		}

		// <summary>
		//     Get the image blend mode.
		// </summary>
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public TextureBlendMode BlendMode {
			get {
				return blendMode;
			}
			private set {
				SetAndRaisePropertyChanged(ref blendMode, value, "BlendMode");
			}
		}

		#region Overrides

		/// <summary>
		/// With no texture or zero intensity the correction leaves the image unchanged.
		/// </summary>
		public override bool IsIdentity => 
			String.IsNullOrEmpty(textureId) || Intensity.IsZero();

		#endregion

		// <summary>
		//     Initializes a new instance of the <see cref="TextureSettings" /> class.
		// </summary>
		public TextureSettings() {
			// Fields are set directly so construction raises no change notifications; a new
			// texture starts at full intensity.
			intensity = 1.0;
			blendMode = TextureBlendMode.LinearDodge;
		}
	}
}
