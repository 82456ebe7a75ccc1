/*
 * Declares the XMP properties of the tiff namespace as typed, settable properties and reports that
 * namespace through the IXmpSchema contract, with no other logic.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
	/// <summary>
	/// The namespace here and the one returned by Namespace must stay identical, or the two would
	/// name different prefixes.
	/// </summary>
	[XmpAttribute(Namespace = "tiff")]
	public class TiffQueries : IXmpSchema
	{
		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public TiffQueries() { }

		#endregion

		#region IXmpSchema Members

		/// <summary>
		/// Gets the namespace
		/// </summary>
		public string Namespace
		{
			get { return "tiff"; }
		}

		#endregion

		public XmpInteger ImageWidth { get; set; }

		/// <summary>
		/// Following TIFF naming, ImageLength holds the image height in rows, not a byte length.
		/// </summary>
		public XmpInteger ImageLength { get; set; }

		/// <summary>
		/// Per TIFF, this holds one entry per sample, so its count matches SamplesPerPixel.
		/// </summary>
		public XmpSeq<XmpInteger> BitsPerSample { get; set; }

		public XmpClosedChoiceOfInteger Compression { get; set; }

		public XmpClosedChoiceOfInteger PhotometricInterpretation { get; set; }

		public XmpClosedChoiceOfInteger Orientation { get; set; }

		public XmpInteger SamplesPerPixel { get; set; }

		public XmpClosedChoiceOfInteger PlanarConfiguration { get; set; }

		/// <summary>
		/// Holds two factors, horizontal then vertical, such as 2 and 1.
		/// </summary>
		public XmpClosedChoiceOfSeqInteger YCbCrSubSampling { get; set; }

		public XmpClosedChoiceOfInteger YCbCrPositioning { get; set; }

		/// <summary>
		/// Resolutions are rationals read in the unit chosen by ResolutionUnit.
		/// </summary>
		public XmpRational XResolution { get; set; }

		public XmpRational YResolution { get; set; }

		public XmpClosedChoiceOfInteger ResolutionUnit { get; set; }

		public XmpSeq<XmpInteger> TransferFunction { get; set; }

		public XmpSeq<XmpRational> WhitePoint { get; set; }

		public XmpSeq<XmpRational> PrimaryChromaticities { get; set; }

		public XmpSeq<XmpRational> YCbCrCoefficients { get; set; }

		public XmpSeq<XmpRational> ReferenceBlackWhite { get; set; }

		public XmpDate DateTime { get; set; }

		public XmpLangAlt ImageDescription { get; set; }

		public XmpProperName Make { get; set; }

		public XmpProperName Model { get; set; }

		public XmpAgentName Software { get; set; }

		public XmpProperName Artist { get; set; }

		public XmpLangAlt Copyright { get; set; }

	}
}
