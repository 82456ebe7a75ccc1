using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp
{
    /// <summary>
    /// A ClosedChoice of Integer is just an integer value but the value is limited to a choice of values
    /// </summary>
    public class XmpClosedChoiceOfInteger : XmpInteger
    {
        /// <summary>
        /// Sets the value
        /// </summary>
        /// <param name="value">The value</param>
        public XmpClosedChoiceOfInteger(int value) : base(value) { }

        /// <summary>
        /// Sets the value
        /// </summary>
        /// <param name="value">A text value that will be parsed into an integer</param>
        public XmpClosedChoiceOfInteger(string value) : base(value) { }
    }

    /// <summary>
    /// A ClosedChoice of Real is just a real value but the value is limited to a choice of values
    /// </summary>
    public class XmpClosedChoiceOfReal : XmpReal
    {
        /// <summary>
        /// Sets the value
        /// </summary>
        /// <param name="value">The value</param>
        public XmpClosedChoiceOfReal(double value) : base(value) { }

        /// <summary>
        /// Sets the value
        /// </summary>
        /// <param name="value">A text value that will be parsed into a float</param>
        public XmpClosedChoiceOfReal(string value) : base(value) { }
    }

    /// <summary>
    /// Represents a xmp lang alt
    /// </summary>
    public class XmpLangAlt : Dictionary<string, string>, IXmpObject
    {
        /// <summary>
        /// Creates a new lang alt
        /// </summary>
        /// <param name="defaultValue">The default value (x-default)</param>
        public XmpLangAlt(string defaultValue)
        {
            // The "x-default" key is what ToString reads, so removing it makes ToString throw
            // KeyNotFoundException.
            Add("x-default", defaultValue);
        }

        /// <summary>
        /// Inits the lang alt from metadata
        /// </summary>
        /// <param name="metadata">The xmp metadata</param>
        public XmpLangAlt(BitmapMetadata metadata)
        {
            // Only an xmpalt container has language entries to read; any other format is rejected
            // before enumeration.
            if (metadata.Format != "xmpalt")
            {
                throw new InvalidOperationException("xmpalt not found");
            }

            foreach (string item in metadata)
            {
                string languageValue = (string)metadata.GetQuery(item)!;
                // Metadata enumeration yields query paths with a leading "/", so "/x-default" is
                // stored under the key "x-default".
                Add(item.Substring(1), languageValue);
            }
        }

        /// <summary>
        /// Converts the lang alt to a string (value of element "x-default")
        /// </summary>
        /// <returns>The value of element "x-default"</returns>
        public override string ToString()
        {
            // Throws KeyNotFoundException when the metadata read held no x-default entry.
            return this["x-default"];
        }

        /// <summary>
        /// Gets the value of the lang alt
        /// </summary>
        /// <returns>A BitmapMetadata</returns>
        public object? GetValue()
        {
            var metadata = new BitmapMetadata("xmpalt");
            foreach (var langValue in this)
            {
                metadata.SetQueryIfNotNull("/" + langValue.Key, langValue.Value);
            }

            // An alt with no entries written out returns null, so the caller writes nothing rather
            // than an empty container.
            if (!metadata.Any())
            {
                return null;
            }

            return metadata;
        }
    }

    /// <summary>
    /// A ClosedChoice of Sequence of Integer is just an equence of Integer but the value is limited to a choice of values
    /// </summary>
    public class XmpClosedChoiceOfSeqInteger : XmpSeq<XmpInteger>
    {
        /// <summary>
        /// This field is separate from the list the class inherits. The constructors fill both, but
        /// items added here later do not appear when the object is enumerated or written by GetValue.
        /// </summary>
        private XmpSeq<XmpInteger> value;

        /// <summary>
        /// Sets the value
        /// </summary>
        /// <param name="value">The value</param>
        public XmpClosedChoiceOfSeqInteger(XmpSeq<XmpInteger> value)
        {
            this.value = value;
            if (value != null)
            {
                AddRange(value);
            }
        }

        /// <summary>
        ///  Sets the value
        /// </summary>
        /// <param name="collection">The integer values</param>
        public XmpClosedChoiceOfSeqInteger(IEnumerable<int> collection)
        {
            this.value = new XmpSeq<XmpInteger>();
            foreach (int i in collection)
            {
                var item = new XmpInteger(i);
                this.value.Add(item);
                Add(item);
            }
        }
    }
}
