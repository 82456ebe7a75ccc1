using System.Linq;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp
{
    /// <summary>
    /// Specifies a type that represents a dimension.
    /// </summary>
    [XmpAttribute(Namespace = "stDim")]
    public class XmpDimensions : XmpStructure
    {
        /// <summary>
        /// Creates a new dimension
        /// </summary>
        public XmpDimensions() { }

        /// <summary>
        /// Creates dimensions from xmp metadata
        /// </summary>
        public XmpDimensions(BitmapMetadata metadata)
            : base(metadata)
        {
        }

        /// <summary>
        /// Gets or Sets height
        /// </summary>
        public XmpInteger? h { get; set; }

        /// <summary>
        /// Gets or Sets width
        /// </summary>
        public XmpInteger? w { get; set; }

        /// <summary>
        /// Gets or Sets unit
        /// </summary>
        public XmpOpenChoiceOfText? unit { get; set; }
    }
}
