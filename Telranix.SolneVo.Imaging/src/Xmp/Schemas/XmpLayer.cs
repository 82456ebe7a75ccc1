/*
 * Defines two small XmpStructure types under the photoshop namespace prefix. XmpAncestor holds one
 * ancestor URI, and XmpLayer holds a layer's name and text. Both only store their values, and
 * their metadata constructors pass the BitmapMetadata straight to the base.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas;

[XmpAttribute(Namespace = "photoshop")]
public class XmpAncestor : XmpStructure
{
	private XmpUri _ancestorId;

	public XmpUri AncestorID
	{
		get
		{
			return _ancestorId;
		}
		set
		{
			_ancestorId = value;
		}
	}

	public XmpAncestor()
	{
	}

	public XmpAncestor(BitmapMetadata metadata)
		: base(metadata)
	{
	}
}

[XmpAttribute(Namespace = "photoshop")]
public class XmpLayer : XmpStructure
{
	private XmpText _layerName;

	private XmpText _layerText;

	public XmpText LayerName
	{
		get
		{
			return _layerName;
		}
		set
		{
			_layerName = value;
		}
	}

	public XmpText LayerText
	{
		get
		{
			return _layerText;
		}
		set
		{
			_layerText = value;
		}
	}

	public XmpLayer()
	{
	}

	public XmpLayer(BitmapMetadata metadata)
		: base(metadata)
	{
	}
}
