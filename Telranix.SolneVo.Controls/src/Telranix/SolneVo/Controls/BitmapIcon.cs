/*
 * Defines an icon element that carries an ImageSource, with Source and ShowAsMonochrome registered
 * once as dependency properties in the static constructor. The static constructor also overrides
 * DefaultStyleKey with this type, so the element takes its appearance from a style keyed on
 * BitmapIcon and not from the base class's style. Source defaults to null and ShowAsMonochrome to
 * false. A change to ShowAsMonochrome goes through a static callback, which casts the sender and
 * passes the old and new bool values to an instance method.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
	public sealed class BitmapIcon : IconElement
    {
        public static readonly DependencyProperty SourceProperty;        
		public static readonly DependencyProperty ShowAsMonochromeProperty;

        static BitmapIcon()
        {
            SourceProperty = DependencyProperty.Register(
                "Source",
                typeof(ImageSource),
                typeof(BitmapIcon),
                new PropertyMetadata(null));
            
			ShowAsMonochromeProperty = DependencyProperty.Register(
				"ShowAsMonochrome",
				typeof(bool),
				typeof(BitmapIcon),
				new PropertyMetadata(false, OnShowAsMonochromePropertyChanged));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof (BitmapIcon),
                new FrameworkPropertyMetadata(typeof (BitmapIcon)));
        }

        public BitmapIcon()
        {
        }

        /// <summary>
        /// The value is stored through SetValue as a local value, so it takes precedence over any
        /// Source setter in the style.
        /// </summary>
        public BitmapIcon(ImageSource source)
        {
            Source = source;
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public bool ShowAsMonochrome
        {
            get { return (bool)GetValue(ShowAsMonochromeProperty); }
            set { SetValue(ShowAsMonochromeProperty, value); }
        }        

		private static void OnShowAsMonochromePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((BitmapIcon)d).OnShowAsMonochromeChanged(
				(bool)e.OldValue,
				(bool)e.NewValue);
		}

		private void OnShowAsMonochromeChanged(
			bool oldValue,
			bool newValue)
		{
		}
	}
}
