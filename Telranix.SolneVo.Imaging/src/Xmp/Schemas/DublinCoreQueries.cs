// ReSharper disable InconsistentNaming

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
	using System;

	/// <summary>
	/// Each property below carries an XmpAttribute with its Dublin Core property id and the
	/// category External. The id is the property name with a lower-case first letter, for example
	/// Creator maps to "creator". The Namespace property at the end repeats the "dc" prefix given
	/// here, and nothing keeps the two in step.
	/// </summary>
	[XmpAttribute(Namespace = "dc")]
	public class DublinCoreQueries : IXmpSchema
	{
        /// <summary>
        /// These fields have no access modifier, so they are private. Each starts as null until its
        /// setter runs, and no setter checks its value.
        /// </summary>
        XmpBag<XmpText> contributor;
        XmpText coverage;
        /// <summary>
        /// Creator and Date are XmpSeq, which in XMP is an ordered array, while Contributor,
        /// Language, Relation, Subject and Type are XmpBag, which is unordered.
        /// </summary>
        XmpSeq<XmpProperName> creator;
        XmpSeq<XmpDate> date;
        /// <summary>
        /// Description, Rights and Title are XmpLangAlt, which holds alternative texts for
        /// different languages.
        /// </summary>
        XmpLangAlt description;
        XmpMIMEType format;
        XmpText identifier;
        XmpBag<XmpLocale> language;
        /// <summary>
        /// Publisher holds a single XmpProperName, while Creator holds a sequence of them.
        /// </summary>
        XmpProperName publisher;
        XmpBag<XmpText> relation;
        XmpLangAlt rights;
        XmpText source;
        XmpBag<XmpText> subject;
        XmpLangAlt title;
        XmpBag<XmpText> type;

        [XmpAttribute(PropertyId = "contributor", Category = XmpCategory.External)]
		public XmpBag<XmpText> Contributor
        {
            get { return contributor; }
            set { contributor = value; }
        }

        [XmpAttribute(PropertyId = "coverage", Category = XmpCategory.External)]
		public XmpText Coverage
        {
            get { return coverage; }
            set { coverage = value; }
        }

        [XmpAttribute(PropertyId = "creator", Category = XmpCategory.External)]
		public XmpSeq<XmpProperName> Creator
        {
            get { return creator; }
            set { creator = value; }
        }

        [XmpAttribute(PropertyId = "date", Category = XmpCategory.External)]
		public XmpSeq<XmpDate> Date
        {
            get { return date; }
            set { date = value; }
        }

        [XmpAttribute(PropertyId = "description", Category = XmpCategory.External)]
		public XmpLangAlt Description
        {
            get { return description; }

            // The setter only stores the value, exactly as the one-line setters do.
            set
            {
                description = value;

            }
        }

        [XmpAttribute(PropertyId = "format", Category = XmpCategory.External)]
		public XmpMIMEType Format
        {
            get { return format; }
            set { format = value; }
        }

        [XmpAttribute(PropertyId = "identifier", Category = XmpCategory.External)]
		public XmpText Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        [XmpAttribute(PropertyId = "language", Category = XmpCategory.External)]
		public XmpBag<XmpLocale> Language
        {
            get { return language; }
            set { language = value; }
        }

        [XmpAttribute(PropertyId = "publisher", Category = XmpCategory.External)]
		public XmpProperName Publisher
        {
            get { return publisher; }
            set { publisher = value; }
        }

        [XmpAttribute(PropertyId = "relation", Category = XmpCategory.External)]
		public XmpBag<XmpText> Relation
        {
            get { return relation; }
            set { relation = value; }
        }

        [XmpAttribute(PropertyId = "rights", Category = XmpCategory.External)]
		public XmpLangAlt Rights
        {
            get { return rights; }

            set
            {
                rights = value;
            }
        }

        [XmpAttribute(PropertyId = "source", Category = XmpCategory.External)]
		public XmpText Source
        {
            get { return source; }
            set { source = value; }
        }

        [XmpAttribute(PropertyId = "subject", Category = XmpCategory.External)]
		public XmpBag<XmpText> Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        [XmpAttribute(PropertyId = "title", Category = XmpCategory.External)]
		public XmpLangAlt Title
        {
            get { return title; }

            set
            {
                title = value;
            }
        }

        /// <summary>
        /// Inside this class the name Type means this property, so any use of System.Type here must
        /// be written in full even though System is imported.
        /// </summary>
        [XmpAttribute(PropertyId = "type", Category = XmpCategory.External)]
		public XmpBag<XmpText> Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Returns a constant that matches the class attribute.
        /// </summary>
        public string Namespace { get { return "dc"; } }
	}
}
