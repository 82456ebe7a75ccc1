/*
 * Displays an SVG as an icon by placing an SvgIconViewbox in the template's PART_Root border and
 * binding the viewbox back to this control. The image can come from UriSource or from the Icon
 * enum, and the viewbox's Color follows Foreground through a binding. OnApplyTemplate finds the
 * border. Each change to UriSource, PreserveSize or Icon then rebuilds the viewbox through
 * OnPropertyChanged, which returns early until the template has been applied. UriSource is coerced
 * before it is stored: a trailing "!" turns PreserveSize on and is removed, and a relative path
 * gets the static DefaultAbsolutePathRoot as a prefix.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telranix.SolneVo.Controls.Icon;
using SharpVectors.Converters;
using SharpVectors.Runtime;

namespace Telranix.SolneVo.Controls
{
    public sealed class SvgIcon : IconElement
    {
        /// <summary>
        /// Holds the viewer. It is null before the template is applied, or when the template has no
        /// Border named PART_Root.
        /// </summary>
        private System.Windows.Controls.Border _root;

        public static readonly DependencyProperty UriSourceProperty;
        public static readonly DependencyProperty PreserveSizeProperty;
        public static readonly DependencyProperty IconProperty;
        public static readonly DependencyProperty ShowAsMonochromeProperty;

        static SvgIcon()
        {
            UriSourceProperty = DependencyProperty.Register(
                "UriSource",
                typeof (Uri),
                typeof (SvgIcon),
                new PropertyMetadata(null, OnUriSourcePropertyChanged, CoerceUriSourceProperty));
            PreserveSizeProperty = DependencyProperty.Register(
                "PreserveSize",
                typeof (bool),
                typeof (SvgIcon),
                new PropertyMetadata(false, OnPreserveSizePropertyChanged));
            IconProperty = DependencyProperty.Register(
                "Icon",
                typeof (SvgIconType?),
                typeof (SvgIcon),
                new PropertyMetadata(null, OnIconPropertyChanged));
			ShowAsMonochromeProperty = DependencyProperty.Register(
				"ShowAsMonochrome",
				typeof(bool),
				typeof(SvgIcon),
				new PropertyMetadata(false));
            DefaultStyleKeyProperty.OverrideMetadata(typeof (SvgIcon),
                new FrameworkPropertyMetadata(typeof (SvgIcon)));
        }

        public SvgIcon()
        {
        }

        public SvgIcon(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            _root = GetTemplateChild("PART_Root") as System.Windows.Controls.Border;            

            // Builds the viewer now, because property changes made before the template existed
            // returned without effect.
            OnPropertyChanged();
        }

        private void OnPropertyChanged()
        {
            if (_root == null)
            {
                return;
            }

            SvgIconViewbox svgViewer;

            // Clears the old viewer's bindings before it is replaced, so it stops following Icon,
            // UriSource and Foreground on this control.
            if (_root.Child is SvgIconViewbox svg)
            {
                BindingOperations.ClearAllBindings(svg);
            }

            // A new viewer is created on every call. EnsureViewboxSize copies PreserveSize once
            // instead of binding to it, so a change to PreserveSize has to rebuild the viewer.
            svgViewer = new SvgIconViewbox
            {
                EnsureViewboxSize = PreserveSize
            };
            
            // Any SvgErrorException raised while a binding is set is swallowed. Bindings after the
            // one that failed stay unset, and the viewer is still placed in the border.
            try
            {
                svgViewer.SetBinding(
                    SvgIconViewbox.IconProperty,
                    new Binding("Icon")
                    {
                        Source = this,
                    });

                svgViewer.SetBinding(
                    SvgViewbox.UriSourceProperty,
                    new Binding("UriSource")
                    {
                        Source = this,
                    });

                svgViewer.SetBinding(
                    SvgIconViewbox.ColorProperty,
                    new Binding("Foreground")
                    {
                        Source = this,
                    });
            }
            catch (SvgErrorException) { }

            _root.Child = svgViewer;
        }

        public Uri UriSource
        {
            get { return (Uri)GetValue(UriSourceProperty); }
            set { SetValue(UriSourceProperty, value); }
        }

        private static void OnUriSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SvgIcon)d).OnPropertyChanged();
        }

		/// <summary>
		/// Prefix for relative UriSource strings. It is read only during coercion, so a change
		/// affects only values coerced afterwards.
		/// </summary>
		public static string DefaultAbsolutePathRoot { get; set; }

		/// <summary>
		/// Example: with DefaultAbsolutePathRoot "C:\icons\" and UriSource "app.svg!", PreserveSize
		/// becomes true and the stored Uri is "C:\icons\app.svg". A pack URI ending in "!" only
		/// loses the "!". A value without "!" that is rooted, is a pack URI, or meets a null root
		/// passes through unchanged. PreserveSize is only ever turned on here, never off.
		/// </summary>
		private static object CoerceUriSourceProperty(DependencyObject d, object baseValue)
		{
			if (baseValue == null)
			{
				return null;
			}
			SvgIcon c = (SvgIcon)d;
			string u = ((Uri)baseValue).OriginalString;
			bool endsWithBang = u.EndsWith("!");
			if (endsWithBang)
			{
				// Setting PreserveSize from inside coercion runs its change callback, which
				// rebuilds the viewer.
				c.PreserveSize = true;
			}
			// SVG path can be relative (app's path) or absolute (pack://...)
			if (!System.IO.Path.IsPathRooted(u) && !u.StartsWith("pack://") && DefaultAbsolutePathRoot != null)
			{
				// The root and path are joined by plain string concatenation, so the root must end
				// with a path separator.
				return new Uri(DefaultAbsolutePathRoot + u.TrimEnd('!'), UriKind.RelativeOrAbsolute);
			}
			else if (endsWithBang)
			{
				return new Uri(u.TrimEnd('!'), UriKind.RelativeOrAbsolute);
			}
			return baseValue;
		}

		public bool PreserveSize
        {
            get { return (bool)GetValue(PreserveSizeProperty); }
            set { SetValue(PreserveSizeProperty, value); }
        }

        private static void OnPreserveSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SvgIcon)d).OnPropertyChanged();
        }

        public SvgIconType? Icon
        {
            get { return (SvgIconType?)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        private static void OnIconPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SvgIcon)d).OnPropertyChanged();
        }

		public bool ShowAsMonochrome
		{
			get { return (bool)GetValue(ShowAsMonochromeProperty); }
			set { SetValue(ShowAsMonochromeProperty, value); }
		}
	}
}
