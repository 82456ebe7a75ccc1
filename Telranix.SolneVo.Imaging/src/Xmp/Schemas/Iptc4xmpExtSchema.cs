/*
 * Models the IPTC Extension XMP schema. Iptc4xmpExtSchema holds the top-level values, several of
 * them as bags of nested structures: XmpLocationDetails, XmpArtworkOrObjectDetails and
 * XmpRegistryEntryDetails. All four types are tagged with one namespace string, which
 * Iptc4xmpExtSchema.Namespace also returns and which is passed to InitFromMetadata, so every copy
 * must be kept identical. Properties only store and return their values, so anything not assigned
 * stays null. Each structure offers a parameterless constructor and a BitmapMetadata constructor.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas;

/// <summary>
/// The namespace string escapes its colon and slashes with backslashes. The same escaped form
/// appears in every copy in this file.
/// </summary>
[XmpAttribute(Namespace="http\\:\\/\\/iptc.org\\/std\\/Iptc4xmpExt\\/2008-02-29\\/")]
public class XmpLocationDetails : XmpStructure
{
	private XmpText _worldRegion;

	private XmpText _countryCode;

	private XmpText _countryName;

	private XmpText _provinceState;

	private XmpText _city;

	private XmpText _sublocation;

	/// <summary>
	/// None of the location properties has an XmpAttribute, so they carry no PropertyId of their
	/// own.
	/// </summary>
	public XmpText WorldRegion
	{
		get
		{
			return _worldRegion;
		}
		set
		{
			_worldRegion = value;
		}
	}

	public XmpText CountryCode
	{
		get
		{
			return _countryCode;
		}
		set
		{
			_countryCode = value;
		}
	}

	public XmpText CountryName
	{
		get
		{
			return _countryName;
		}
		set
		{
			_countryName = value;
		}
	}

	public XmpText ProvinceState
	{
		get
		{
			return _provinceState;
		}
		set
		{
			_provinceState = value;
		}
	}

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

	public XmpText Sublocation
	{
		get
		{
			return _sublocation;
		}
		set
		{
			_sublocation = value;
		}
	}

	public XmpLocationDetails()
	{
	}

	/// <summary>
	/// Hands the metadata to the XmpStructure base constructor.
	/// </summary>
	public XmpLocationDetails(BitmapMetadata metadata)
		: base(metadata)
	{
	}
}

[XmpAttribute(Namespace = "http\\:\\/\\/iptc.org\\/std\\/Iptc4xmpExt\\/2008-02-29\\/")]
public class XmpRegistryEntryDetails : XmpStructure
{
	private XmpText _regItemId;

	private XmpText _regOrgId;

	public XmpText RegItemId
	{
		get
		{
			return _regItemId;
		}
		set
		{
			_regItemId = value;
		}
	}

	public XmpText RegOrgId
	{
		get
		{
			return _regOrgId;
		}
		set
		{
			_regOrgId = value;
		}
	}

	public XmpRegistryEntryDetails()
	{
	}

	/// <summary>
	/// Unlike the other structures, this one does not chain to base(metadata). The implicit
	/// parameterless base constructor runs first, and then InitFromMetadata is called with the
	/// namespace given explicitly.
	/// </summary>
	public XmpRegistryEntryDetails(BitmapMetadata metadata)
	{
		InitFromMetadata(metadata, "http\\:\\/\\/iptc.org\\/std\\/Iptc4xmpExt\\/2008-02-29\\/");
	}
}
[XmpAttribute(Namespace = "http\\:\\/\\/iptc.org\\/std\\/Iptc4xmpExt\\/2008-02-29\\/")]
public class XmpArtworkOrObjectDetails : XmpStructure
{
	private XmpText _aoCopyrightNotice;

	/// <summary>
	/// The creator is an ordered XmpSeq of proper names and the title is an XmpLangAlt, while the
	/// other artwork fields are single values.
	/// </summary>
	private XmpSeq<XmpProperName> _aoCreator;

	private XmpDate _aoDateCreated;

	private XmpText _aoSource;

	private XmpText _aoSourceInvNo;

	private XmpLangAlt _aoTitle;

	public XmpText AOCopyrightNotice
	{
		get
		{
			return _aoCopyrightNotice;
		}
		set
		{
			_aoCopyrightNotice = value;
		}
	}

	public XmpSeq<XmpProperName> AOCreator
	{
		get
		{
			return _aoCreator;
		}
		set
		{
			_aoCreator = value;
		}
	}

	public XmpDate AODateCreated
	{
		get
		{
			return _aoDateCreated;
		}
		set
		{
			_aoDateCreated = value;
		}
	}

	public XmpText AOSource
	{
		get
		{
			return _aoSource;
		}
		set
		{
			_aoSource = value;
		}
	}

	public XmpText AOSourceInvNo
	{
		get
		{
			return _aoSourceInvNo;
		}
		set
		{
			_aoSourceInvNo = value;
		}
	}

	public XmpLangAlt AOTitle
	{
		get
		{
			return _aoTitle;
		}
		set
		{
			_aoTitle = value;
		}
	}

	public XmpArtworkOrObjectDetails()
	{
	}

	public XmpArtworkOrObjectDetails(BitmapMetadata metadata)
		: base(metadata)
	{
	}
}
/// <summary>
/// The schema root has the External category. Two properties below set their own category instead.
/// </summary>
[XmpAttribute(Namespace = "http\\:\\/\\/iptc.org\\/std\\/Iptc4xmpExt\\/2008-02-29\\/", Category = XmpCategory.External)]
public class Iptc4xmpExtSchema : IXmpSchema
{
	/// <summary>
	/// Locations, artwork, organisations, CV terms, model ages and registry entries are XmpBag
	/// collections, so one image can hold several of each.
	/// </summary>
	private XmpBag<XmpLocationDetails> _locationCreated;

	private XmpBag<XmpLocationDetails> _locationShown;

	/// <summary>
	/// Width and height are separate XmpInteger values, and nothing checks them against each other.
	/// </summary>
	private XmpInteger _maxAvailWidth;

	private XmpInteger _maxAvailHeight;

	private XmpText _addModelInfo;

	private XmpBag<XmpArtworkOrObjectDetails> _artworkOrObject;

	private XmpBag<XmpText> _organisationInImageCode;

	private XmpBag<XmpUri> _cvTerm;

	private XmpBag<XmpInteger> _modelAge;

	private XmpBag<XmpText> _organisationInImageName;

	private XmpText _digImageGuid;

	private XmpUri _digitalSourcefileType;

	private XmpUri _digitalSourceType;

	private XmpLangAlt _event;

	private XmpBag<XmpRegistryEntryDetails> _registryId;

	private XmpDate _legacyIptcLastEdited;

	public XmpBag<XmpLocationDetails> LocationCreated
	{
		get
		{
			return _locationCreated;
		}
		set
		{
			_locationCreated = value;
		}
	}

	public XmpBag<XmpLocationDetails> LocationShown
	{
		get
		{
			return _locationShown;
		}
		set
		{
			_locationShown = value;
		}
	}

	public XmpInteger MaxAvailWidth
	{
		get
		{
			return _maxAvailWidth;
		}
		set
		{
			_maxAvailWidth = value;
		}
	}

	public XmpInteger MaxAvailHeight
	{
		get
		{
			return _maxAvailHeight;
		}
		set
		{
			_maxAvailHeight = value;
		}
	}

	/// <summary>
	/// The C# property is named AddModelInfo but maps to the id AddlModelInfo.
	/// </summary>
	[XmpAttribute(PropertyId = "AddlModelInfo")]
	public XmpText AddModelInfo
	{
		get
		{
			return _addModelInfo;
		}
		set
		{
			_addModelInfo = value;
		}
	}

	public XmpBag<XmpArtworkOrObjectDetails> ArtworkOrObject
	{
		get
		{
			return _artworkOrObject;
		}
		set
		{
			_artworkOrObject = value;
		}
	}

	public XmpBag<XmpText> OrganisationInImageCode
	{
		get
		{
			return _organisationInImageCode;
		}
		set
		{
			_organisationInImageCode = value;
		}
	}

	public XmpBag<XmpUri> CVterm
	{
		get
		{
			return _cvTerm;
		}
		set
		{
			_cvTerm = value;
		}
	}

	public XmpBag<XmpInteger> ModelAge
	{
		get
		{
			return _modelAge;
		}
		set
		{
			_modelAge = value;
		}
	}

	public XmpBag<XmpText> OrganisationInImageName
	{
		get
		{
			return _organisationInImageName;
		}
		set
		{
			_organisationInImageName = value;
		}
	}

	/// <summary>
	/// Marked Internal, unlike the External category on the class.
	/// </summary>
	[XmpAttribute(Category = XmpCategory.Internal)]
	public XmpText DigImageGUID
	{
		get
		{
			return _digImageGuid;
		}
		set
		{
			_digImageGuid = value;
		}
	}

	public XmpUri DigitalSourcefileType
	{
		get
		{
			return _digitalSourcefileType;
		}
		set
		{
			_digitalSourcefileType = value;
		}
	}

	public XmpUri DigitalSourceType
	{
		get
		{
			return _digitalSourceType;
		}
		set
		{
			_digitalSourceType = value;
		}
	}

	public XmpLangAlt Event
	{
		get
		{
			return _event;
		}
		set
		{
			_event = value;
		}
	}

	public XmpBag<XmpRegistryEntryDetails> RegistryId
	{
		get
		{
			return _registryId;
		}
		set
		{
			_registryId = value;
		}
	}

	/// <summary>
	/// Marked ExternalOrInternal and mapped to IptcLastEdited. The Legacy prefix appears only in
	/// the C# name.
	/// </summary>
	[XmpAttribute(Category = XmpCategory.ExternalOrInternal, PropertyId = "IptcLastEdited")]
	public XmpDate LegacyIptcLastEdited
	{
		get
		{
			return _legacyIptcLastEdited;
		}
		set
		{
			_legacyIptcLastEdited = value;
		}
	}

	/// <summary>
	/// Must match the namespace string on the class attributes above character for character,
	/// escapes included.
	/// </summary>
	public string Namespace => "http\\:\\/\\/iptc.org\\/std\\/Iptc4xmpExt\\/2008-02-29\\/";

	/// <summary>
	/// Sets nothing, so every property starts null.
	/// </summary>
	public Iptc4xmpExtSchema()
	{
	}
}
