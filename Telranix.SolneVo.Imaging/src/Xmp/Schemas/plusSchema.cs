/*
 * Holds the PLUS licensing values of an XMP packet as one plain object. Each property is a plain
 * accessor over a private field of an Xmp value type: XmpText, XmpUrl and XmpDate for single
 * values, XmpLangAlt for language-alternative text, and XmpBag or XmpSeq for collections. No
 * method reads or changes more than its own field, so the properties can be set in any order and
 * no state is shared between them. The schema's identity comes from the class attribute and the
 * Namespace property, which both give the prefix "plus".
 */
using System;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
  /// <summary>
  /// The External category is set once at class level, so, unlike the rights-management schema,
  /// none of the properties below carries its own XmpAttribute. The "plus" prefix here equals the
  /// string Namespace returns; change both together.
  /// </summary>
  [XmpAttribute(Namespace = "plus", Category = XmpCategory.External)]
  public class plusSchema : IXmpSchema
  {
    /// <summary>
    /// No constructor assigns any field, so each holds its type's default value until its setter
    /// runs.
    /// </summary>
    private XmpText version;

    /// <summary>
    /// Licensee, end user and licensor are XmpSeq collections of structured detail records. In XMP
    /// a Seq is an ordered array, so entry order is meaningful for these three.
    /// </summary>
    private XmpSeq<XmpLicenseeDetail> licensee;

    private XmpSeq<XmpEndUserDetail> endUser;

    private XmpSeq<XmpLicensorDetail> licensor;

    /// <summary>
    /// XmpLangAlt fields hold one text in several language alternatives rather than a single
    /// string.
    /// </summary>
    private XmpLangAlt licensorNotes;

    private XmpText mediaSummaryCode;

    /// <summary>
    /// Start and end dates are stored independently; nothing in this class compares them or
    /// requires the start to come first.
    /// </summary>
    private XmpDate licenseStartDate;

    private XmpDate licenseEndDate;

    private XmpLangAlt mediaConstraints;

    private XmpLangAlt regionConstraints;

    private XmpLangAlt productOrServiceConstraints;

    /// <summary>
    /// These two constraints are XmpBag collections of URLs. A Bag is an unordered XMP array, so
    /// the position of an entry carries no meaning.
    /// </summary>
    private XmpBag<XmpUrl> imageFileConstraints;

    private XmpBag<XmpUrl> imageAlterationConstraints;

    /// <summary>
    /// The constraint and status fields typed XmpUrl hold a single URL value each, unlike the bags
    /// just above.
    /// </summary>
    private XmpUrl imageDuplicationConstraints;

    private XmpUrl modelReleaseStatus;

    /// <summary>
    /// Model and property release IDs are unordered bags of text, so one image can list several
    /// release identifiers.
    /// </summary>
    private XmpBag<XmpText> modelReleaseID;

    private XmpUrl minorModelAgeDisclosure;

    private XmpUrl propertyReleaseStatus;

    private XmpBag<XmpText> propertyReleaseID;

    private XmpLangAlt otherConstraints;

    private XmpUrl creditLineRequired;

    private XmpUrl adultContentWarning;

    private XmpLangAlt otherLicenseRequirements;

    private XmpLangAlt termsAndConditionsText;

    /// <summary>
    /// This field is typed XmpUrl and pairs with the XmpLangAlt text field above it: one holds the
    /// terms as text, the other as a URL.
    /// </summary>
    private XmpUrl termsAndConditionsXmpUrl;

    private XmpLangAlt otherConditions;

    private XmpUrl imageType;

    private XmpText licensorImageID;

    private XmpText fileNameAsDelivered;

    private XmpUrl imageFileFormatAsDelivered;

    private XmpUrl imageFileSizeAsDelivered;

    private XmpUrl copyrightStatus;

    private XmpText copyrightRegistrationNumber;

    private XmpDate firstPublicationDate;

    private XmpSeq<XmpCopyrightOwnerDetail> copyrightOwner;

    private XmpText copyrightOwnerImageID;

    private XmpSeq<XmpImageCreatorDetail> imageCreator;

    private XmpText imageCreatorImageID;

    private XmpSeq<XmpImageSupplierDetail> imageSupplier;

    private XmpText imageSupplierImageID;

    private XmpText licenseeImageID;

    private XmpLangAlt licenseeImageNotes;

    private XmpLangAlt otherImageInfo;

    private XmpText licenseID;

    /// <summary>
    /// The two transaction ID fields and the project reference are bags of text, so several
    /// identifiers can be kept for one license.
    /// </summary>
    private XmpBag<XmpText> licensorTransactionID;

    private XmpBag<XmpText> licenseeTransactionID;

    private XmpBag<XmpText> licenseeProjectReference;

    private XmpDate licenseTransactionXmpDate;

    private XmpUrl reuse;

    private XmpBag<XmpText> otherLicenseDocuments;

    private XmpLangAlt otherLicenseInfo;

    /// <summary>
    /// Custom1 through Custom10 share one type, a bag of language-alternative values, and differ
    /// only in name.
    /// </summary>
    private XmpBag<XmpLangAlt> custom1;

    private XmpBag<XmpLangAlt> custom2;

    private XmpBag<XmpLangAlt> custom3;

    private XmpBag<XmpLangAlt> custom4;

    private XmpBag<XmpLangAlt> custom5;

    private XmpBag<XmpLangAlt> custom6;

    private XmpBag<XmpLangAlt> custom7;

    private XmpBag<XmpLangAlt> custom8;

    private XmpBag<XmpLangAlt> custom9;

    private XmpBag<XmpLangAlt> custom10;

    /// <summary>
    /// Every property below has this shape: the getter returns the backing field and the setter
    /// assigns the given value with no validation, conversion or null check. Reading a property
    /// that was never set returns the field's default value.
    /// </summary>
    public XmpText Version
    {
      get
      {
        return version;
      }
      set
      {
        version = value;
      }
    }

    /// <summary>
    /// Assigning Licensee replaces the whole sequence field; the setter does not merge the new
    /// value with the previous one.
    /// </summary>
    public XmpSeq<XmpLicenseeDetail> Licensee
    {
      get
      {
        return licensee;
      }
      set
      {
        licensee = value;
      }
    }

    public XmpSeq<XmpEndUserDetail> EndUser
    {
      get
      {
        return endUser;
      }
      set
      {
        endUser = value;
      }
    }

    public XmpSeq<XmpLicensorDetail> Licensor
    {
      get
      {
        return licensor;
      }
      set
      {
        licensor = value;
      }
    }

    public XmpLangAlt LicensorNotes
    {
      get
      {
        return licensorNotes;
      }
      set
      {
        licensorNotes = value;
      }
    }

    public XmpText MediaSummaryCode
    {
      get
      {
        return mediaSummaryCode;
      }
      set
      {
        mediaSummaryCode = value;
      }
    }

    /// <summary>
    /// LicenseStartDate and LicenseEndDate are plain accessors; any rule relating the two dates
    /// would have to be kept by callers.
    /// </summary>
    public XmpDate LicenseStartDate
    {
      get
      {
        return licenseStartDate;
      }
      set
      {
        licenseStartDate = value;
      }
    }

    public XmpDate LicenseEndDate
    {
      get
      {
        return licenseEndDate;
      }
      set
      {
        licenseEndDate = value;
      }
    }

    public XmpLangAlt MediaConstraints
    {
      get
      {
        return mediaConstraints;
      }
      set
      {
        mediaConstraints = value;
      }
    }

    public XmpLangAlt RegionConstraints
    {
      get
      {
        return regionConstraints;
      }
      set
      {
        regionConstraints = value;
      }
    }

    public XmpLangAlt ProductOrServiceConstraints
    {
      get
      {
        return productOrServiceConstraints;
      }
      set
      {
        productOrServiceConstraints = value;
      }
    }

    /// <summary>
    /// This getter returns the stored bag field itself, so it yields whatever collection the last
    /// setter call supplied.
    /// </summary>
    public XmpBag<XmpUrl> ImageFileConstraints
    {
      get
      {
        return imageFileConstraints;
      }
      set
      {
        imageFileConstraints = value;
      }
    }

    public XmpBag<XmpUrl> ImageAlterationConstraints
    {
      get
      {
        return imageAlterationConstraints;
      }
      set
      {
        imageAlterationConstraints = value;
      }
    }

    public XmpUrl ImageDuplicationConstraints
    {
      get
      {
        return imageDuplicationConstraints;
      }
      set
      {
        imageDuplicationConstraints = value;
      }
    }

    /// <summary>
    /// The status properties typed XmpUrl take a single URL value, while the release ID properties
    /// that follow take bags of text.
    /// </summary>
    public XmpUrl ModelReleaseStatus
    {
      get
      {
        return modelReleaseStatus;
      }
      set
      {
        modelReleaseStatus = value;
      }
    }

    public XmpBag<XmpText> ModelReleaseID
    {
      get
      {
        return modelReleaseID;
      }
      set
      {
        modelReleaseID = value;
      }
    }

    public XmpUrl MinorModelAgeDisclosure
    {
      get
      {
        return minorModelAgeDisclosure;
      }
      set
      {
        minorModelAgeDisclosure = value;
      }
    }

    public XmpUrl PropertyReleaseStatus
    {
      get
      {
        return propertyReleaseStatus;
      }
      set
      {
        propertyReleaseStatus = value;
      }
    }

    public XmpBag<XmpText> PropertyReleaseID
    {
      get
      {
        return propertyReleaseID;
      }
      set
      {
        propertyReleaseID = value;
      }
    }

    public XmpLangAlt OtherConstraints
    {
      get
      {
        return otherConstraints;
      }
      set
      {
        otherConstraints = value;
      }
    }

    public XmpUrl CreditLineRequired
    {
      get
      {
        return creditLineRequired;
      }
      set
      {
        creditLineRequired = value;
      }
    }

    public XmpUrl AdultContentWarning
    {
      get
      {
        return adultContentWarning;
      }
      set
      {
        adultContentWarning = value;
      }
    }

    public XmpLangAlt OtherLicenseRequirements
    {
      get
      {
        return otherLicenseRequirements;
      }
      set
      {
        otherLicenseRequirements = value;
      }
    }

    public XmpLangAlt TermsAndConditionsText
    {
      get
      {
        return termsAndConditionsText;
      }
      set
      {
        termsAndConditionsText = value;
      }
    }

    /// <summary>
    /// The property name matches its backing field exactly, including the XmpUrl part.
    /// </summary>
    public XmpUrl TermsAndConditionsXmpUrl
    {
      get
      {
        return termsAndConditionsXmpUrl;
      }
      set
      {
        termsAndConditionsXmpUrl = value;
      }
    }

    public XmpLangAlt OtherConditions
    {
      get
      {
        return otherConditions;
      }
      set
      {
        otherConditions = value;
      }
    }

    public XmpUrl ImageType
    {
      get
      {
        return imageType;
      }
      set
      {
        imageType = value;
      }
    }

    public XmpText LicensorImageID
    {
      get
      {
        return licensorImageID;
      }
      set
      {
        licensorImageID = value;
      }
    }

    public XmpText FileNameAsDelivered
    {
      get
      {
        return fileNameAsDelivered;
      }
      set
      {
        fileNameAsDelivered = value;
      }
    }

    public XmpUrl ImageFileFormatAsDelivered
    {
      get
      {
        return imageFileFormatAsDelivered;
      }
      set
      {
        imageFileFormatAsDelivered = value;
      }
    }

    public XmpUrl ImageFileSizeAsDelivered
    {
      get
      {
        return imageFileSizeAsDelivered;
      }
      set
      {
        imageFileSizeAsDelivered = value;
      }
    }

    public XmpUrl CopyrightStatus
    {
      get
      {
        return copyrightStatus;
      }
      set
      {
        copyrightStatus = value;
      }
    }

    public XmpText CopyrightRegistrationNumber
    {
      get
      {
        return copyrightRegistrationNumber;
      }
      set
      {
        copyrightRegistrationNumber = value;
      }
    }

    public XmpDate FirstPublicationDate
    {
      get
      {
        return firstPublicationDate;
      }
      set
      {
        firstPublicationDate = value;
      }
    }

    public XmpSeq<XmpCopyrightOwnerDetail> CopyrightOwner
    {
      get
      {
        return copyrightOwner;
      }
      set
      {
        copyrightOwner = value;
      }
    }

    public XmpText CopyrightOwnerImageID
    {
      get
      {
        return copyrightOwnerImageID;
      }
      set
      {
        copyrightOwnerImageID = value;
      }
    }

    public XmpSeq<XmpImageCreatorDetail> ImageCreator
    {
      get
      {
        return imageCreator;
      }
      set
      {
        imageCreator = value;
      }
    }

    public XmpText ImageCreatorImageID
    {
      get
      {
        return imageCreatorImageID;
      }
      set
      {
        imageCreatorImageID = value;
      }
    }

    public XmpSeq<XmpImageSupplierDetail> ImageSupplier
    {
      get
      {
        return imageSupplier;
      }
      set
      {
        imageSupplier = value;
      }
    }

    public XmpText ImageSupplierImageID
    {
      get
      {
        return imageSupplierImageID;
      }
      set
      {
        imageSupplierImageID = value;
      }
    }

    public XmpText LicenseeImageID
    {
      get
      {
        return licenseeImageID;
      }
      set
      {
        licenseeImageID = value;
      }
    }

    public XmpLangAlt LicenseeImageNotes
    {
      get
      {
        return licenseeImageNotes;
      }
      set
      {
        licenseeImageNotes = value;
      }
    }

    public XmpLangAlt OtherImageInfo
    {
      get
      {
        return otherImageInfo;
      }
      set
      {
        otherImageInfo = value;
      }
    }

    /// <summary>
    /// LicenseID is a single text value, while the transaction IDs and project references that
    /// follow are bags.
    /// </summary>
    public XmpText LicenseID
    {
      get
      {
        return licenseID;
      }
      set
      {
        licenseID = value;
      }
    }

    public XmpBag<XmpText> LicensorTransactionID
    {
      get
      {
        return licensorTransactionID;
      }
      set
      {
        licensorTransactionID = value;
      }
    }

    public XmpBag<XmpText> LicenseeTransactionID
    {
      get
      {
        return licenseeTransactionID;
      }
      set
      {
        licenseeTransactionID = value;
      }
    }

    public XmpBag<XmpText> LicenseeProjectReference
    {
      get
      {
        return licenseeProjectReference;
      }
      set
      {
        licenseeProjectReference = value;
      }
    }

    /// <summary>
    /// The property name matches its backing field and is typed XmpDate, like the other date
    /// properties.
    /// </summary>
    public XmpDate LicenseTransactionXmpDate
    {
      get
      {
        return licenseTransactionXmpDate;
      }
      set
      {
        licenseTransactionXmpDate = value;
      }
    }

    public XmpUrl Reuse
    {
      get
      {
        return reuse;
      }
      set
      {
        reuse = value;
      }
    }

    public XmpBag<XmpText> OtherLicenseDocuments
    {
      get
      {
        return otherLicenseDocuments;
      }
      set
      {
        otherLicenseDocuments = value;
      }
    }

    public XmpLangAlt OtherLicenseInfo
    {
      get
      {
        return otherLicenseInfo;
      }
      set
      {
        otherLicenseInfo = value;
      }
    }

    /// <summary>
    /// The ten custom properties behave identically; a caller chooses a slot by number, and nothing
    /// in this class gives one slot a different meaning.
    /// </summary>
    public XmpBag<XmpLangAlt> Custom1
    {
      get
      {
        return custom1;
      }
      set
      {
        custom1 = value;
      }
    }

    public XmpBag<XmpLangAlt> Custom2
    {
      get
      {
        return custom2;
      }
      set
      {
        custom2 = value;
      }
    }

    public XmpBag<XmpLangAlt> Custom3
    {
      get
      {
        return custom3;
      }
      set
      {
        custom3 = value;
      }
    }

    public XmpBag<XmpLangAlt> Custom4
    {
      get
      {
        return custom4;
      }
      set
      {
        custom4 = value;
      }
    }

    public XmpBag<XmpLangAlt> Custom5
    {
      get
      {
        return custom5;
      }
      set
      {
        custom5 = value;
      }
    }

    public XmpBag<XmpLangAlt> Custom6
    {
      get
      {
        return custom6;
      }
      set
      {
        custom6 = value;
      }
    }

    public XmpBag<XmpLangAlt> Custom7
    {
      get
      {
        return custom7;
      }
      set
      {
        custom7 = value;
      }
    }

    public XmpBag<XmpLangAlt> Custom8
    {
      get
      {
        return custom8;
      }
      set
      {
        custom8 = value;
      }
    }

    public XmpBag<XmpLangAlt> Custom9
    {
      get
      {
        return custom9;
      }
      set
      {
        custom9 = value;
      }
    }

    public XmpBag<XmpLangAlt> Custom10
    {
      get
      {
        return custom10;
      }
      set
      {
        custom10 = value;
      }
    }

    /// <summary>
    /// Namespace has only a getter and returns the constant "plus" on every call, matching the
    /// prefix given in the class attribute.
    /// </summary>
    public string Namespace
    {
      get
      {
        return "plus";
      }
    }
  }
}
