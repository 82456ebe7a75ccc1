/*
 * Generic XMP containers that convert between lists or dictionaries of IXmpObject items and WPF
 * BitmapMetadata blocks of format xmpalt, xmpbag or xmpseq. The reading constructors walk each
 * child query of the block and build a T through whichever public constructor of T takes that
 * child value's runtime type, keeping only what could be built. GetValue goes the other way: it
 * asks each item for its own value and sets it under a child query. XmpTextBag and XmpIntBag fix T
 * to text and integer items and add a one-item constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp
{
    // definition of some basics alt, sequences, bag...
    public class XmpAlt<T> : Dictionary<string, T>, IXmpObject
        where T : IXmpObject
    {
        public XmpAlt(T defaultValue)
        {
            // Stored under the x-default key, which ToString reads later; the metadata constructor
            // only has this key if the block contains an x-default child.
            base.Add("x-default", defaultValue);
        }

        public XmpAlt(BitmapMetadata metadata)
        {
            if (metadata.Format != "xmpalt")
            {
                throw new InvalidOperationException("xmpalt not found");
            }

            var t = typeof(T);
            foreach (string item in metadata)
            {
                object objValue = metadata.GetQuery(item)!;
                // The constructor is chosen by the runtime type of the stored value, so a child
                // for which T has no matching one-argument public constructor is skipped without
                // error.
                var constructorInfo = t.GetConstructor(new[] { objValue.GetType() });
                if (constructorInfo != null)
                {
                    T? value = (T)constructorInfo.Invoke(new[] { objValue });
                    if (value != null)
                    {
                        // Child query names begin with a slash, so "/x-default" becomes the key
                        // "x-default".
                        base.Add(item.Substring(1), value);
                    }
                }
            }
        }

        public override string ToString()
        {
            // The Dictionary indexer throws KeyNotFoundException when there is no x-default entry.
            return this["x-default"].ToString();
        }

        public object? GetValue()
        {
            var metadata = new BitmapMetadata("xmpalt");
            foreach (var langValue in this)
            {
                metadata.SetQueryIfNotNull("/" + langValue.Key, langValue.Value.GetValue());
            }

            // Returns null rather than an empty block when no child query was set, for instance
            // when the dictionary is empty.
            if (!metadata.Any())
            {
                return null;
            }

            return metadata;
        }
    }

    public class XmpBag<T> : List<T>, IXmpObject
        where T : IXmpObject
    {
        public XmpBag() { }

        public XmpBag(BitmapMetadata metadata)
        {
            // A seq block is accepted here as well, so either array form can be read into a bag.
            if (metadata.Format != "xmpbag" && metadata.Format != "xmpseq")
            {
                throw new InvalidOperationException("xmpbag not found");
            }

            var t = typeof(T);
            foreach (string item in metadata)
            {
                object objValue = metadata.GetQuery(item);
                var constructorInfo = t.GetConstructor(new[] { objValue.GetType() });
                if (constructorInfo != null)
                {
                    var value = (T?)constructorInfo.Invoke(new[] { objValue });
                    if (value != null)
                    {
                        base.Add(value);
                    }
                }
            }
        }

        public XmpBag(IEnumerable<T> collection) : base(collection) { }

        public object? GetValue()
        {
            var metadata = new BitmapMetadata("xmpbag");
            for (int i = 0; i < Count; i++)
            {
                // Items are addressed by their list index, so three items give the queries
                // /{ulong=0}, /{ulong=1} and /{ulong=2}.
                metadata.SetQueryIfNotNull("/{ulong=" + i + "}", this[i].GetValue());
            }

            if (!metadata.Any())
            {
                return null;
            }

            return metadata;
        }
    }

    public class XmpSeq<T> : List<T>, IXmpObject
        where T : IXmpObject
    {
        public XmpSeq() { }

        public XmpSeq(BitmapMetadata metadata)
        {
            // Mirrors XmpBag: a bag block is also accepted, and children are added in the order
            // the metadata enumerates them.
            if (metadata.Format != "xmpseq" && metadata.Format != "xmpbag")
            {
                throw new InvalidOperationException("xmpseq not found");
            }

            var t = typeof(T);
            foreach (string item in metadata)
            {
                object objValue = metadata.GetQuery(item);
                var constructorInfo = t.GetConstructor(new[] { objValue.GetType() });
                if (constructorInfo != null)
                {
                    var value = (T?)constructorInfo.Invoke(new[] { objValue });
                    if (value != null)
                    {
                        base.Add(value);
                    }
                }
            }
        }

        public XmpSeq(IEnumerable<T> collection) : base(collection) { }

        public object? GetValue()
        {
            var metadata = new BitmapMetadata("xmpseq");
            for (int i = 0; i < Count; i++)
            {
                metadata.SetQueryIfNotNull("/{ulong=" + i + "}", this[i].GetValue());
            }

            if (!metadata.Any())
            {
                return null;
            }

            return metadata;
        }
    }

    public class XmpTextBag : XmpBag<XmpText>
    {
        public XmpTextBag() : base() { }

        public XmpTextBag(IEnumerable<XmpText> collection) : base(collection) { }

        /// <summary>
        /// Wraps the single item in an array so the list starts with exactly that one element.
        /// </summary>
        public XmpTextBag(XmpText item) : base(new[] { item }) { }
    }

    public class XmpIntBag : XmpBag<XmpInteger>
    {
        public XmpIntBag() : base() { }

        public XmpIntBag(IEnumerable<XmpInteger> collection) : base(collection) { }

        public XmpIntBag(XmpInteger item) : base(new[] { item }) { }
    }
}
