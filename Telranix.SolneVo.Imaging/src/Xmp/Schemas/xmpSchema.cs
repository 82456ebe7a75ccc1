using System.ComponentModel;
using System.Linq.Expressions;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
	/// <summary>
	/// The lower-case class name stands as written; the prefix comes from the attribute and the
	/// Namespace property, not from the type name.
	/// </summary>
	[XmpAttribute(Namespace = "xmp")]
	public class xmpSchema : IXmpSchema
	{

		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public xmpSchema() { }

		#endregion

		#region IXmpSchema Members

		/// <summary>
		/// Gets the namespace
		/// </summary>
		public string Namespace
		{
			// This must match the attribute's Namespace value, because the two are declared
			// separately.
			get { return "xmp"; }
		}

		#endregion

		/// <summary>
		/// An absolute or relative URI.
		/// </summary>
		[XmpAttribute(Category = XmpCategory.Internal)]
		public XmpUrl BaseURL { get; set; }

		/// <summary>
		/// The date and time when the resource was created.
		/// </summary>
		public XmpDate CreateDate { get; set; }

		/// <summary>
		/// The name of the first known tool used to create the resource.
		/// </summary>
		[XmpAttribute(Category = XmpCategory.Internal)]
		public XmpAgentName CreatorTool { get; set; }

		/// <summary>
		/// An unordered array of text strings that unambiguously identify the resource within a given context.
		/// </summary>
		public XmpBag<XmpText> Identifier { get; set; }

		/// <summary>
		/// A word or short phrase that identifies a document as a member of a user-defined collection.
		/// </summary>
		public XmpText Label { get; set; }

		/// <summary>
		/// The date and time the metadata of the resource was last changed.
		/// </summary>
		[XmpAttribute(Category = XmpCategory.Internal)]
		public XmpDate MetadataDate { get; set; }

		/// <summary>
		/// The date and time the resource was last modified.
		/// </summary>
		[XmpAttribute(Category = XmpCategory.Internal)]
		public XmpDate ModifyDate { get; set; }

		/// <summary>
		/// A short informal name for the resource.
		/// </summary>
		public XmpText Nickname { get; set; }

		/// <summary>
		/// A user-assigned rating for this file. The value shall be -1 or in the range[0..5], where -1 indicates “rejected” and 0 indicates “unrated”.
		/// </summary>
		public XmpClosedChoiceOfReal Rating { get; set; }

		/// <summary>
		/// An ordered array of thumbnail images.
		/// </summary>
		[XmpAttribute(Category = XmpCategory.Internal)]
		public XmpAlt<XmpThumbnail> Thumbnails { get; set; }

	}
}
