/*
 * Wraps a source bitmap and records a source and destination ColorContext plus an output pixel
 * format. It builds an IccRenderingTransform from the two contexts' profile bytes and the ICC
 * layout codes of the source and output formats. When a non-empty cacheID is given, the transform
 * is looked up in, or added to, a dictionary shared by all instances. CopyCore carries the
 * contexts and format over to a copy.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Icc;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
	// Converts image color from one to another profiles
	
	public class ColorTranslatedBitmap : ChainedBitmap
	{
		// Properties
		public override PixelFormat Format => this.pixelFormat;

		// Interface
		
		// Return deep copy as its true type
		public new ColorTranslatedBitmap Clone()
		{
			return (ColorTranslatedBitmap)base.Clone();
		}

		// Return deep copy using current values as its true type
		public new ColorTranslatedBitmap CloneCurrentValue()
		{
			return (ColorTranslatedBitmap)base.CloneCurrentValue();
		}
		
		// Copy values needed for optimization and correctness 
		protected override void CopyCore(CustomBitmap sourceBitmap,
			bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

			// The cast throws InvalidCastException for any other bitmap type; base.CopyCore runs
			// first so the chained state is copied before these fields.
			ColorTranslatedBitmap source = (ColorTranslatedBitmap)sourceBitmap;
			sourceContext = source.sourceContext;
			destinationContext = source.destinationContext;
			pixelFormat = source.pixelFormat;
		}
	
		
		// Construction
		
		public ColorTranslatedBitmap(BitmapSource source,
			ColorContext sourceColorContext, ColorContext destinationColorContext,
			PixelFormat format, string? cacheID = null) : base(source)
		{
			this.sourceContext = sourceColorContext;
			this.destinationContext = destinationColorContext;
			this.pixelFormat = format;

			// Null and empty IDs both skip the cache and build a private transform.
			if (!string.IsNullOrEmpty(cacheID))
			{
				// A hit is matched on the ID alone, so a later bitmap passing the same ID gets the
				// transform built for the first one's profiles and formats, even if its own
				// differ.
				if (!transformCache.TryGetValue(cacheID, out this.transform))
				{
					using WICColorContext sourceProfile = new WICColorContext(sourceColorContext.GetProfileBytes());
					using WICColorContext destinationProfile = new WICColorContext(destinationColorContext.GetProfileBytes());
					// The WICColorContext objects are disposed when this block ends, after the
					// transform has been constructed from them.
					this.transform = new IccRenderingTransform(sourceProfile, GetIccFormat(source.Format), destinationProfile, GetIccFormat(format));
					transformCache.Add(cacheID, this.transform);
				}
			}
			else
			{
				using WICColorContext sourceProfile = new WICColorContext(sourceColorContext.GetProfileBytes());
				using WICColorContext destinationProfile = new WICColorContext(destinationColorContext.GetProfileBytes());
				this.transform = new IccRenderingTransform(sourceProfile, GetIccFormat(source.Format), destinationProfile, GetIccFormat(format));
			}
		}

		
		// Members

		PixelFormat pixelFormat;
		ColorContext? sourceContext;
		ColorContext? destinationContext;
		IccRenderingTransform transform;

		// Internal members

		uint GetIccFormat(PixelFormat format)
		{
			// Several formats share one code: Bgr32, Bgra32 and Pbgra32 all give IccFormatBGRA_8.
			// Any unlisted format, such as Indexed8, throws NotImplementedException out of the
			// constructor.
			switch ((PixelFormatExtensions.PixelFormatEnumOld) format.Format()) {
				case PixelFormatExtensions.PixelFormatEnumOld.Bgr24:
					return IccImageFormat.IccFormatBGR_8;
				case PixelFormatExtensions.PixelFormatEnumOld.Bgr32:
				case PixelFormatExtensions.PixelFormatEnumOld.Bgra32:
				case PixelFormatExtensions.PixelFormatEnumOld.Pbgra32:
					return IccImageFormat.IccFormatBGRA_8;
				case PixelFormatExtensions.PixelFormatEnumOld.Cmyk32:
					return IccImageFormat.IccFormatCMYK_8;
				case PixelFormatExtensions.PixelFormatEnumOld.Gray16:
					return IccImageFormat.IccFormatY_16;
				case PixelFormatExtensions.PixelFormatEnumOld.Gray32Float:
					return IccImageFormat.IccFormatY_32F;
				case PixelFormatExtensions.PixelFormatEnumOld.Gray8:
					return IccImageFormat.IccFormatY_8;
				case PixelFormatExtensions.PixelFormatEnumOld.Rgb24:
					return IccImageFormat.IccFormatRGB_8;
				case PixelFormatExtensions.PixelFormatEnumOld.Rgb48:
					return IccImageFormat.IccFormatRGB_16;
				case PixelFormatExtensions.PixelFormatEnumOld.Rgba128Float:
				case PixelFormatExtensions.PixelFormatEnumOld.Prgba128Float:
				case PixelFormatExtensions.PixelFormatEnumOld.Rgb128Float:
					return IccImageFormat.IccFormatRGBA_F32;
				case PixelFormatExtensions.PixelFormatEnumOld.Rgba64:
				case PixelFormatExtensions.PixelFormatEnumOld.Prgba64:
					return IccImageFormat.IccFormatRGBA_16;
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Static, so it is shared by all instances for the life of the process; entries are added
		/// here and never removed.
		/// </summary>
		static Dictionary<string, IccRenderingTransform> transformCache = new Dictionary<string, IccRenderingTransform>();

	}
}
