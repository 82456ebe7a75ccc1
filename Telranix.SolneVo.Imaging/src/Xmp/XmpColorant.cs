using System.Linq;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp
{
    /// <summary>
    /// Represents an xmp swatch colorant
    /// </summary>
    [XmpAttribute(Namespace = "xmpG")]
    public class XmpColorant : XmpStructure
    {
        /// <summary>
        /// Creates a new colorant
        /// </summary>
        public XmpColorant() { }

        /// <summary>
        /// Creates a colorant from BitmapMetadata
        /// </summary>
        public XmpColorant(BitmapMetadata metadata) : base(metadata) { }

        /// <summary>
        /// Gets or sets the xmpG:A field
        /// </summary>
        public XmpInteger? A { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:B field
        /// </summary>
        public XmpInteger? B { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:L field
        /// </summary>
        public XmpReal? L { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:black field
        /// </summary>
        public XmpReal? black { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:cyan field
        /// </summary>
        public XmpReal? cyan { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:magenta field
        /// </summary>
        public XmpReal? magenta { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:yellow field
        /// </summary>
        public XmpReal? yellow { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:red field
        /// </summary>
        public XmpInteger? red { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:green field
        /// </summary>
        public XmpInteger? green { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:blue field
        /// </summary>
        public XmpInteger? blue { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:mode field
        /// </summary>
        public XmpClosedChoiceOfText? mode { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:swatchName field
        /// </summary>
        public XmpText? swatchName { get; set; }

        /// <summary>
        /// Gets or sets the xmpG:type field
        /// </summary>
        public XmpClosedChoiceOfText? type { get; set; }
    }
}
