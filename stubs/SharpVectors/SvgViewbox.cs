// Stands in for SharpVectors.Converters.SvgViewbox and SvgErrorException (SharpVectors.Wpf): a
// Viewbox that loads an SVG (from a Uri or from SVG text) and shows it as WPF drawings.
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SharpVectors.Renderers.Wpf;
using SharpVectors.Runtime;

namespace SharpVectors.Converters
{
    /// <summary>An SVG that cannot be read or converted.</summary>
    public class SvgErrorException : Exception
    {
        public SvgErrorException()
        {
        }

        public SvgErrorException(string message)
            : base(message)
        {
        }

        public SvgErrorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Shows an SVG scaled like a Viewbox. Setting Source, UriSource or SvgSource loads the
    /// drawing at once, so DrawingCanvas (its DrawObjects and Bounds) is ready before layout.
    /// A source that cannot be read leaves the canvas empty.
    /// </summary>
    public class SvgViewbox : Viewbox
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(SvgViewbox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnUriSourceChanged));

        public static readonly DependencyProperty UriSourceProperty =
            DependencyProperty.Register("UriSource", typeof(Uri), typeof(SvgViewbox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnUriSourceChanged));

        public static readonly DependencyProperty SvgSourceProperty =
            DependencyProperty.Register("SvgSource", typeof(string), typeof(SvgViewbox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnSvgSourceChanged));

        private readonly SvgDrawingCanvas _drawingCanvas;

        public SvgViewbox()
        {
            _drawingCanvas = new SvgDrawingCanvas();
            Child = _drawingCanvas;
        }

        public Uri Source
        {
            get => (Uri)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Uri UriSource
        {
            get => (Uri)GetValue(UriSourceProperty);
            set => SetValue(UriSourceProperty, value);
        }

        public string SvgSource
        {
            get => (string)GetValue(SvgSourceProperty);
            set => SetValue(SvgSourceProperty, value);
        }

        /// <summary>When true, the canvas keeps the SVG's declared size (viewBox or width/height) instead of the drawing's bounds.</summary>
        public bool EnsureViewboxSize { get; set; }

        public SvgDrawingCanvas DrawingCanvas => _drawingCanvas;

        /// <summary>The converted SVG; null when nothing is loaded.</summary>
        public DrawingGroup Drawings => _drawingCanvas.Drawing;

        private static void OnUriSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewbox = (SvgViewbox)d;
            var uri = (Uri)e.NewValue;
            if (uri == null)
            {
                viewbox._drawingCanvas.Clear();
                return;
            }
            try
            {
                using var stream = OpenUri(uri, System.Windows.Navigation.BaseUriHelper.GetBaseUri(viewbox));
                viewbox.Load(stream);
            }
            catch (Exception)
            {
                viewbox._drawingCanvas.Clear();
            }
        }

        private static void OnSvgSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewbox = (SvgViewbox)d;
            var text = (string)e.NewValue;
            if (string.IsNullOrEmpty(text))
            {
                viewbox._drawingCanvas.Clear();
                return;
            }
            try
            {
                using var stream = new MemoryStream(Encoding.UTF8.GetBytes(text));
                viewbox.Load(stream);
            }
            catch (SvgErrorException)
            {
                viewbox._drawingCanvas.Clear();
            }
        }

        private void Load(Stream stream)
        {
            var reader = new FileSvgReader(new WpfDrawingSettings());
            var drawing = reader.Read(stream);
            _drawingCanvas.Load(drawing, reader.DeclaredSize, EnsureViewboxSize);
        }

        /// <summary>File and pack Uris; a relative Uri is taken against the element's base Uri, else as an application resource.</summary>
        private static Stream OpenUri(Uri uri, Uri baseUri)
        {
            if (!uri.IsAbsoluteUri)
            {
                if (baseUri != null && baseUri.IsAbsoluteUri)
                    uri = new Uri(baseUri, uri);
                else
                    return Application.GetResourceStream(uri)?.Stream ?? throw new IOException($"Cannot find the SVG resource '{uri}'.");
            }
            if (uri.IsFile)
                return File.OpenRead(uri.LocalPath);
            if (uri.Scheme == "pack")
                return Application.GetResourceStream(uri)?.Stream ?? throw new IOException($"Cannot find the SVG resource '{uri}'.");
            throw new IOException($"Cannot read the SVG from '{uri}'.");
        }
    }
}
