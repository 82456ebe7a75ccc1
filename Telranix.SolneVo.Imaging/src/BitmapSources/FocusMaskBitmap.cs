using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	/// <summary>
	/// Carries a CodePath setting alongside its source. Pixels pass through from the source
	/// unchanged.
	/// </summary>
	public class FocusMaskBitmap : ChainedBitmap
	{
		private CodePath codePath;

		protected FocusMaskBitmap() { }

		/// <summary>
		/// Creates a new instance of the <see cref="Telranix.SolneVo.Imaging.BitmapSources.FocusMaskBitmap"/> class.
		/// </summary>
		public FocusMaskBitmap(BitmapSource source) : base(source) { }

		#region Properties

		/// <summary>
		/// Only stored here, and nothing in this class reads it.
		/// </summary>
		public CodePath CodePath
		{
			get { return codePath; }
			set { codePath = value; }
		}

		#endregion

		protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
		{
			base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
		}

		/// <summary>
		/// Creates a modifiable copy (deep copy) of <see cref="Telranix.SolneVo.Imaging.BitmapSources.FocusMaskBitmap"/>
		/// by using its current values. This method does not make a deep copy of any object freezables
		/// it contains references to.
		/// </summary>
		/// <returns>A modifiable clone of the current object. The cloned object's IsFrozen property returns
		/// false even if the source's IsFrozen property returns true.</returns>
		public new FocusMaskBitmap Clone()
		{
			// Hides the base Clone with a typed result. A call through a base-typed reference
			// reaches the base method instead.
			return (FocusMaskBitmap)base.Clone();
		}

		/// <summary>
		/// Creates a modifiable copy of <see cref="Telranix.SolneVo.Imaging.BitmapSources.FocusMaskBitmap"/>
		/// by using the current values.
		/// </summary>
		/// <returns>A modifiable clone of the current object.</returns>
		public new FocusMaskBitmap CloneCurrentValue()
		{
			// Same hiding rule as Clone applies to calls made through a base-typed reference.
			return (FocusMaskBitmap)base.CloneCurrentValue();
		}

		/// <summary>
		/// Makes the instance a clone (deep copy) of the specified CustomBitmap using current values.
		/// </summary>
		/// <param name="sourceBitmap">
		/// The <see cref="Telranix.SolneVo.Imaging.BitmapSources.CustomBitmap"/> to clone.
		/// </param>
		/// <param name="useCurrentValue">Whether to use the System.Windows.Media.Animation.Animatable.CurrentValue property or the base property value.</param>
		/// <param name="willBeFrozen">True if this instance will be subsequently frozen.</param>
		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

			// Throws InvalidCastException unless sourceBitmap is a FocusMaskBitmap.
			FocusMaskBitmap focusMaskBitmap = (FocusMaskBitmap)sourceBitmap;
			codePath = focusMaskBitmap.codePath;
		}
	}
}
