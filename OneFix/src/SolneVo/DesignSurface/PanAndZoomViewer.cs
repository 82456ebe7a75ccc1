using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SolneVo.DesignSurface.Views
{
	public class PanAndZoomChangedEventArgs : EventArgs
	{
		public PanAndZoomChangedEventArgs(double oldZoomFactor, double newZoomFactor)
		{
			OldZoomFactor = oldZoomFactor;
			NewZoomFactor = newZoomFactor;
		}

		public double OldZoomFactor { get; }

		public double NewZoomFactor { get; }
	}

	/// <summary>
	/// Scrolling view of the artboard that zooms its content (ZoomFactor, Ctrl + wheel) between
	/// MinZoomFactor and MaxZoomFactor.
	/// </summary>
	public class PanAndZoomViewer : ScrollViewer
	{
		public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register(
			"ZoomFactor", typeof(double), typeof(PanAndZoomViewer),
			new FrameworkPropertyMetadata(1.0, OnZoomFactorChanged, CoerceZoomFactor));

		private readonly ScaleTransform _scale = new ScaleTransform(1.0, 1.0);

		public PanAndZoomViewer()
		{
			HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
			VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
		}

		public double MinZoomFactor { get; set; } = 0.05;

		public double MaxZoomFactor { get; set; } = 32.0;

		public double ZoomFactor
		{
			get { return (double)GetValue(ZoomFactorProperty); }
			set { SetValue(ZoomFactorProperty, value); }
		}

		public event EventHandler<PanAndZoomChangedEventArgs> ZoomFactorChanged;

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);
			if (oldContent is FrameworkElement oldElement && oldElement.LayoutTransform == _scale)
				oldElement.LayoutTransform = Transform.Identity;
			if (newContent is FrameworkElement newElement)
				newElement.LayoutTransform = _scale;
		}

		protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
		{
			if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
			{
				ZoomFactor *= e.Delta > 0 ? 1.25 : 0.8;
				e.Handled = true;
				return;
			}
			base.OnPreviewMouseWheel(e);
		}

		private static object CoerceZoomFactor(DependencyObject d, object value)
		{
			var viewer = (PanAndZoomViewer)d;
			double zoom = (double)value;
			if (double.IsNaN(zoom) || zoom <= 0)
				return 1.0;
			return Math.Max(viewer.MinZoomFactor, Math.Min(viewer.MaxZoomFactor, zoom));
		}

		private static void OnZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var viewer = (PanAndZoomViewer)d;
			double zoom = (double)e.NewValue;
			viewer._scale.ScaleX = zoom;
			viewer._scale.ScaleY = zoom;
			viewer.ZoomFactorChanged?.Invoke(viewer, new PanAndZoomChangedEventArgs((double)e.OldValue, zoom));
		}
	}
}
