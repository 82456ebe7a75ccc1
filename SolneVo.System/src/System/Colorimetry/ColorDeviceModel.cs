/*
 * Maps a colour device model XML document onto plain public fields, so XmlSerializer can fill the
 * whole graph from element and attribute names alone. The root holds localized names, colorant
 * limits and a device element. That device element holds one measurement set: XYZ primaries plus a
 * single tone-response element. Fields marked with several XmlElement attributes take whichever
 * element appears, and the element name picks the concrete type. Callers must then test the type
 * of each such object field.
 */
using System.Xml.Serialization;

namespace System.Colorimetry
{
    // Windows Color System colour device model profile (.cdmp), read with XmlSerializer by
    // ICCProfile. Only the RGB virtual device model is modelled.

    [XmlRoot("ColorDeviceModel", Namespace = ColorDeviceModel.CdmNamespace)]
    [XmlType(Namespace = ColorDeviceModel.CdmNamespace)]
    public class ColorDeviceModel
    {
        /// <summary>
        /// These namespace strings must match the document exactly; XmlSerializer skips elements in
        /// any other namespace instead of binding them.
        /// </summary>
        public const string CdmNamespace = "http://schemas.microsoft.com/windows/2005/02/color/ColorDeviceModel";
        public const string WcsNamespace = "http://schemas.microsoft.com/windows/2005/02/color/WcsCommonProfileTypes";

        public MultiLocalizedTextType ProfileName;

        public MultiLocalizedTextType Description;

        public MultiLocalizedTextType Author;

        public bool SelfLuminous;

        public float MaxColorant;

        public float MinColorant;

        /// <summary>
        /// The device model; only RGBVirtualDevice is read.
        /// </summary>
        [XmlElement("RGBVirtualDevice", typeof(ColorDeviceModelRGBVirtualDevice))]
        public object Item;

        [XmlAttribute]
        public string ID;
    }

    [XmlType(Namespace = ColorDeviceModel.CdmNamespace)]
    public class MultiLocalizedTextType
    {
        /// <summary>
        /// Text sits in the WCS common namespace while its parent is in the device model namespace,
        /// so the namespace is set per element.
        /// </summary>
        [XmlElement(Namespace = ColorDeviceModel.WcsNamespace)]
        public TextType Text;
    }

    public class TextType
    {
        /// <summary>
        /// Binds xml:lang through the reserved XML namespace URI.
        /// </summary>
        [XmlAttribute("lang", Namespace = "http://www.w3.org/XML/1998/namespace")]
        public string Lang;

        /// <summary>
        /// XmlText binds the element's character content rather than a child element.
        /// </summary>
        [XmlText]
        public string Value;
    }

    /// <summary>
    /// AnonymousType matches a type the schema declares inline inside its parent element.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = ColorDeviceModel.CdmNamespace)]
    public class ColorDeviceModelRGBVirtualDevice
    {
        public RGBVirtualMeasurementType MeasurementData;
    }

    /// <summary>
    /// Primaries are XYZ with white Y = 100. Item is the tone response: GammaType,
    /// GammaOffsetGainType, GammaOffsetGainLinearGainType or HDRToneResponseCurvesType.
    /// </summary>
    [XmlType(Namespace = ColorDeviceModel.CdmNamespace)]
    public class RGBVirtualMeasurementType
    {
        public float MaxColorantUsed;

        public float MinColorantUsed;

        public XYZType WhitePrimary;

        public XYZType RedPrimary;

        public XYZType GreenPrimary;

        public XYZType BluePrimary;

        public XYZType BlackPrimary;

        /// <summary>
        /// After deserializing, test Item with a type check against the four classes; it stays null
        /// when none of these elements is present.
        /// </summary>
        [XmlElement("Gamma", typeof(GammaType))]
        [XmlElement("GammaOffsetGain", typeof(GammaOffsetGainType))]
        [XmlElement("GammaOffsetGainLinearGain", typeof(GammaOffsetGainLinearGainType))]
        [XmlElement("ToneResponseCurves", typeof(HDRToneResponseCurvesType))]
        public object Item;

        /// <summary>
        /// Parsed as an xs:dateTime attribute; when the attribute is absent the field keeps
        /// default(DateTime).
        /// </summary>
        [XmlAttribute]
        public DateTime TimeStamp;
    }

    [XmlType(Namespace = ColorDeviceModel.CdmNamespace)]
    public class XYZType
    {
        [XmlAttribute]
        public float X;

        [XmlAttribute]
        public float Y;

        [XmlAttribute]
        public float Z;
    }

    /// <summary>
    /// y = x ^ value
    /// </summary>
    [XmlType(Namespace = ColorDeviceModel.CdmNamespace)]
    public class GammaType
    {
        /// <summary>
        /// The field name is lowercase so that it matches the attribute name "value".
        /// </summary>
        [XmlAttribute]
        public float value;
    }

    /// <summary>
    /// y = (Gain * x + Offset) ^ Gamma
    /// </summary>
    [XmlType(Namespace = ColorDeviceModel.CdmNamespace)]
    public class GammaOffsetGainType
    {
        [XmlAttribute]
        public float Gamma;

        [XmlAttribute]
        public float Offset;

        [XmlAttribute]
        public float Gain;
    }

    /// <summary>
    /// y = x / LinearGain below TransitionPoint, else (Gain * x + Offset) ^ Gamma (sRGB-style).
    /// </summary>
    [XmlType(Namespace = ColorDeviceModel.CdmNamespace)]
    public class GammaOffsetGainLinearGainType
    {
        [XmlAttribute]
        public float Gamma;

        [XmlAttribute]
        public float Offset;

        [XmlAttribute]
        public float Gain;

        [XmlAttribute]
        public float LinearGain;

        [XmlAttribute]
        public float TransitionPoint;
    }

    /// <summary>
    /// Sampled tone response curves, TRCLength values per channel.
    /// </summary>
    [XmlType(Namespace = ColorDeviceModel.CdmNamespace)]
    public class HDRToneResponseCurvesType
    {
        public OneDimensionCurveType RedTRC;

        public OneDimensionCurveType GreenTRC;

        public OneDimensionCurveType BlueTRC;

        /// <summary>
        /// The value is read as stored; nothing here checks it against the lengths of the Input and
        /// Output arrays.
        /// </summary>
        [XmlAttribute]
        public int TRCLength;
    }

    [XmlType(Namespace = ColorDeviceModel.CdmNamespace)]
    public class OneDimensionCurveType
    {
        /// <summary>
        /// XmlElement on an array binds repeated Input elements with no wrapper element, and each
        /// element becomes one float.
        /// </summary>
        [XmlElement("Input")]
        public float[] Input;

        [XmlElement("Output")]
        public float[] Output;
    }
}
