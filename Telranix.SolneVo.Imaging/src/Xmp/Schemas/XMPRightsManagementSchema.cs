/*
 * Holds the rights-management values of an XMP packet as one plain object. Each private field
 * backs a get/set property that stores and returns the value unchanged. The XmpAttribute markings
 * and the read-only Namespace property carry the schema's identity.
 */
namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
  /// <summary>
  /// The "xmpRights" prefix here equals the string the Namespace property returns; edit both
  /// together so the two sources of the prefix stay equal.
  /// </summary>
  [XmpAttribute(Namespace = "xmpRights")]
  public class XMPRightsManagementSchema : IXmpSchema
  {
    private XmpUrl certificate;

    private XmpBool marked;

    private XmpBag<XmpText> owner;

    private XmpLangAlt usageTerms;

    private XmpUrl webStatement;

    /// <summary>
    /// Only the first four properties carry a per-property attribute with the External category.
    /// </summary>
    [XmpAttribute(Category = XmpCategory.External)]
    public XmpUrl Certificate
    {
      get
      {
        return certificate;
      }
      set
      {
        certificate = value;
      }
    }

    [XmpAttribute(Category = XmpCategory.External)]
    public XmpBool Marked
    {
      get
      {
        return marked;
      }
      set
      {
        marked = value;
      }
    }

    [XmpAttribute(Category = XmpCategory.External)]
    public XmpBag<XmpText> Owner
    {
      get
      {
        return owner;
      }
      set
      {
        owner = value;
      }
    }

    [XmpAttribute(Category = XmpCategory.External)]
    public XmpLangAlt UsageTerms
    {
      get
      {
        return usageTerms;
      }
      set
      {
        usageTerms = value;
      }
    }

    /// <summary>
    /// Unlike the four properties above, WebStatement has no XmpAttribute of its own.
    /// </summary>
    public XmpUrl WebStatement
    {
      get
      {
        return webStatement;
      }
      set
      {
        webStatement = value;
      }
    }

    public string Namespace
    {
      get
      {
        return "xmpRights";
      }
    }
  }
}
