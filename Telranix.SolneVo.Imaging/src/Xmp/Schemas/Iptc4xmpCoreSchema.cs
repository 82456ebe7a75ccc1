/*
 * Models the IPTC Core XMP schema as plain property holders. Iptc4xmpCoreSchema holds the
 * top-level values and nests an XmpContactInfoDetails structure for the creator's contact fields.
 * Each property only stores and returns its value with no checks, so unset members stay null. The
 * XmpAttribute markers carry the namespace and, where given, a field id that differs from the
 * property name.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas;

[XmpAttribute(Namespace="Iptc4xmpCore")]
public class XmpContactInfoDetails : XmpStructure
{
	private XmpText _address;

	private XmpText _city;

	private XmpText _country;

	private XmpText _emails;

	private XmpText _phones;

	private XmpText _postalCode;

	private XmpText _stateProvince;

	private XmpText _webUrls;

	/// <summary>
	/// The ids use Ci-prefixed field names, for example Address maps to CiAdrExtadr rather than to
	/// its own name. Emails, Phones and WebURLs each map to one work field that is held as a single
	/// XmpText.
	/// </summary>
	[XmpAttribute(PropertyId="CiAdrExtadr")]
	public XmpText Address
	{
		get
		{
			return _address;
		}
		set
		{
			_address = value;
		}
	}

	[XmpAttribute(PropertyId="CiAdrCity")]
	public XmpText City
	{
		get
		{
			return _city;
		}
		set
		{
			_city = value;
		}
	}

	[XmpAttribute(PropertyId="CiAdrCtry")]
	public XmpText Country
	{
		get
		{
			return _country;
		}
		set
		{
			_country = value;
		}
	}

	[XmpAttribute(PropertyId="CiEmailWork")]
	public XmpText Emails
	{
		get
		{
			return _emails;
		}
		set
		{
			_emails = value;
		}
	}

	[XmpAttribute(PropertyId="CiTelWork")]
	public XmpText Phones
	{
		get
		{
			return _phones;
		}
		set
		{
			_phones = value;
		}
	}

	[XmpAttribute(PropertyId="CiAdrPcode")]
	public XmpText PostalCode
	{
		get
		{
			return _postalCode;
		}
		set
		{
			_postalCode = value;
		}
	}

	[XmpAttribute(PropertyId="CiAdrRegion")]
	public XmpText StateProvince
	{
		get
		{
			return _stateProvince;
		}
		set
		{
			_stateProvince = value;
		}
	}

	[XmpAttribute(PropertyId="CiUrlWork")]
	public XmpText WebURLs
	{
		get
		{
			return _webUrls;
		}
		set
		{
			_webUrls = value;
		}
	}

	public XmpContactInfoDetails()
	{
	}

	/// <summary>
	/// Passes the metadata to the XmpStructure base and adds no steps of its own, so any filling of
	/// the fields depends on that base.
	/// </summary>
	public XmpContactInfoDetails(BitmapMetadata metadata)
		: base(metadata)
	{
	}
}
/// <summary>
/// The schema root uses the same namespace prefix as the contact structure. The Namespace property
/// below returns the same string, so the two must stay equal.
/// </summary>
[XmpAttribute(Namespace = "Iptc4xmpCore", Category = XmpCategory.External)]
public class Iptc4xmpCoreSchema : IXmpSchema
{
	private XmpContactInfoDetails _creatorContactInfo;

	private XmpClosedChoiceOfText _legacyCountryCode;

	private XmpText _legacyLocation;

	private XmpText _intellectualGenre;

	private XmpBag<XmpClosedChoiceOfText> _scene;

	private XmpBag<XmpClosedChoiceOfText> _subjectCode;

	/// <summary>
	/// Has no XmpAttribute, unlike the two legacy properties, so it carries no PropertyId override.
	/// </summary>
	public XmpContactInfoDetails CreatorContactInfo
	{
		get
		{
			return _creatorContactInfo;
		}
		set
		{
			_creatorContactInfo = value;
		}
	}

	/// <summary>
	/// The legacy fields are exposed under Legacy names but keep their plain ids, CountryCode and
	/// Location.
	/// </summary>
	[XmpAttribute(PropertyId = "CountryCode")]
	public XmpClosedChoiceOfText LegacyCountryCode
	{
		get
		{
			return _legacyCountryCode;
		}
		set
		{
			_legacyCountryCode = value;
		}
	}

	[XmpAttribute(PropertyId = "Location")]
	public XmpText LegacyLocation
	{
		get
		{
			return _legacyLocation;
		}
		set
		{
			_legacyLocation = value;
		}
	}

	public XmpText IntellectualGenre
	{
		get
		{
			return _intellectualGenre;
		}
		set
		{
			_intellectualGenre = value;
		}
	}

	public XmpBag<XmpClosedChoiceOfText> Scene
	{
		get
		{
			return _scene;
		}
		set
		{
			_scene = value;
		}
	}

	public XmpBag<XmpClosedChoiceOfText> SubjectCode
	{
		get
		{
			return _subjectCode;
		}
		set
		{
			_subjectCode = value;
		}
	}

	public string Namespace => "Iptc4xmpCore";

	/// <summary>
	/// Sets nothing, so a new schema has every property null until it is assigned.
	/// </summary>
	public Iptc4xmpCoreSchema()
	{
	}
}
