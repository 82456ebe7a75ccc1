using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
	// http://www.adobe.com/devnet/xmp/library/Image_Properties_Schema.html

	[XmpAttribute(Namespace = "photoshop")]
	public class PhotoshopQueries : IXmpSchema
	{
		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public PhotoshopQueries() { }

		#endregion

		#region IXmpSchema Members

		/// <summary>
		/// Gets the namespace
		/// </summary>
		public string Namespace
		{
			// This string has to match the Namespace given in the class attribute; the two are
			// kept separately, so renaming one and not the other would leave the schema with two
			// different prefixes.
			get { return "photoshop"; }
		}

		#endregion

		/// <summary>
		/// Describing the position of the author. Not a[delimited] list.
		/// </summary>
		public XmpText AuthorsPosition { get; set; }

		/// <summary>
		/// Name of the person who wrote or edited the description of the document.
		/// </summary>
		public XmpProperName CaptionWriter { get; set; }

		/// <summary>
		/// Describing the category of the image. Limited to 3 7-bit ASCII characters.
		/// </summary>
		public XmpText Category { get; set; }

		/// <summary>
		/// A description of the city of origin, according to guidelines established by the provider.
		/// </summary>
		public XmpText City { get; set; }

		/// <summary>
		/// The color mode of an image.
		/// </summary>
		[XmpAttribute(Category = XmpCategory.Internal)]
		public XmpClosedChoiceOfInteger ColorMode { get; set; }

		/// <summary>
		/// A description of the country of origin, according to guidelines established by the provider.
		/// </summary>
		public XmpText Country { get; set; }

		/// <summary>
		/// Identifies the provider of the document. Not a[delimited] list.
		/// </summary>
		public XmpText Credit { get; set; }

		/// <summary>
		/// The date the intellectual content of the document was created, rather than the creation date of the physical representation.
		/// </summary>
		public XmpDate DateCreated { get; set; }

		/// <summary>
		/// A list of parent documents embedded within this document.
		/// </summary>
		public XmpBag<XmpAncestor> DocumentAncestors { get; set; }

		/// <summary>
		/// Modeled after IIM. 
		/// </summary>
		public XmpText Headline { get; set; }

		/// <summary>
		/// Modeled after IIM. 
		/// </summary>
		public XmpText History { get; set; }

		/// <summary>
		/// The name of the optional ICC profile embedded in the file.
		/// </summary>
		[XmpAttribute(Category = XmpCategory.Internal)]
		public XmpText ICCProfile { get; set; }

		/// <summary>
		/// The same as Information Interchange Model (IIM) 2#40 Special instructions.
		/// </summary>
		public XmpText Instructions { get; set; }

		/// <summary>
		/// The same as Information Interchange Model (IIM) 2#115 Source.
		/// </summary>
		public XmpText Source { get; set; }

		/// <summary>
		/// A description of the provinces, states or prefecture of origin, according to guidelines established by the provider.
		/// </summary>
		public XmpText State { get; set; }

		/// <summary>
		/// Other concepts the document covers, according to the provider.
		/// </summary>
		public XmpBag<XmpText> SupplementalCategories { get; set; }

		/// <summary>
		/// A list of text layers that are in an image. 
		/// It is modeled after the LayerInfo.LayerRecord structure in the PhotoshopTIFF tag.
		/// </summary>
		public XmpBag<XmpLayer> TextLayers { get; set; }

		/// <summary>
		/// The same as Information Interchange Model (IIM) 3#103 original transmission reference.
		/// </summary>
		public XmpText TransmissionReference { get; set; }

		/// <summary>
		/// User’s urgency-of-use designation for the resource.
		/// </summary>
		public XmpClosedChoiceOfInteger Urgency { get; set; }
	}
}
