/*
 * Describes an SVG icon by URI, monochrome flag and size-preservation flag, and builds a new
 * SvgIcon from them in CreateIconElement. The coercion callback rewrites the URI before it is
 * stored. A trailing ! switches PreserveSize on and is removed, and relative paths are prefixed
 * with SvgIcon.DefaultAbsolutePathRoot when that root is set.
 */
using System;
using System.IO;
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public class SvgIconSource : IconSource
    {
        public static readonly DependencyProperty UriSourceProperty = DependencyProperty.Register(nameof(UriSource), typeof(Uri), typeof(SvgIconSource), new PropertyMetadata(null, OnUriSourceChanged, OnCoerceUriSource));

        public static readonly DependencyProperty ShowAsMonochromeProperty = DependencyProperty.Register(nameof(ShowAsMonochrome), typeof(bool), typeof(SvgIconSource), new PropertyMetadata(true));

        public static readonly DependencyProperty PreserveSizeProperty = DependencyProperty.Register(nameof(PreserveSize), typeof(bool), typeof(SvgIconSource), new PropertyMetadata(false));

        public SvgIconSource() { }

        public SvgIconSource(Uri uriSource) => UriSource = uriSource;

        public Uri UriSource
        {
            get
            {
                return (Uri)GetValue(UriSourceProperty);
            }
            set
            {
                SetValue(UriSourceProperty, value);
            }
        }

        private static void OnUriSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            SvgIconSource iconSource = (SvgIconSource)dependencyObject;
        }

        private static object OnCoerceUriSource(DependencyObject dependencyObject, object uriSourceValue)
        {
            var self = (SvgIconSource)dependencyObject;
            if (uriSourceValue == null)
            {
                return null;
            }
            var originalString = ((Uri)uriSourceValue).OriginalString;
            // A trailing ! only ever turns PreserveSize on; a URI without it leaves the flag as it
            // was.
            var preserveSize = originalString.EndsWith("!");
            if (preserveSize)
            {
                self.PreserveSize = true;
            }
            // Paths that are neither rooted nor pack URIs get the root prepended by plain string
            // joining, with no separator added. For example, root R with "add.svg!" gives R +
            // "add.svg" and sets PreserveSize to true.
            if (!Path.IsPathRooted(originalString) && !originalString.StartsWith("pack://") && SvgIcon.DefaultAbsolutePathRoot != null)
            {
                return new Uri(SvgIcon.DefaultAbsolutePathRoot + originalString.TrimEnd('!'), UriKind.RelativeOrAbsolute);
            }
            else if (preserveSize)
            {
                return new Uri(originalString.TrimEnd('!'), UriKind.RelativeOrAbsolute);
            }
            // URIs that neither branch rewrites, such as rooted paths without !, are stored as
            // given.
            return uriSourceValue;
        }

        public bool ShowAsMonochrome
        {
            get
            {
                return (bool)GetValue(ShowAsMonochromeProperty);
            }
            set
            {
                SetValue(ShowAsMonochromeProperty, value);
            }
        }

        public bool PreserveSize
        {
            get
            {
                return (bool)GetValue(PreserveSizeProperty);
            }
            set
            {
                SetValue(PreserveSizeProperty, value);
            }
        }

        public override SvgIcon CreateIconElement()
        {
            // UriSource here is the coerced value, so the icon receives the rewritten URI.
            return new SvgIcon { UriSource = UriSource, ShowAsMonochrome = ShowAsMonochrome, PreserveSize = PreserveSize };
        }
    }
}
