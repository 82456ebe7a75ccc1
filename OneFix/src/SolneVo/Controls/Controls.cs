using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telranix.SolneVo.Core.Mvvm;

namespace SolneVo.Controls
{
	/// <summary>
	/// Hosts content at the monitor's DPI or, when the program is set not to be DPI aware, at 96
	/// DPI (the content is scaled back by the system scale factor).
	/// </summary>
	public class DpiDecorator : Decorator
	{
		/// <summary>
		/// Set once at start from the IsDpiAware setting.
		/// </summary>
		public static bool IsDpiAware { get; set; } = true;

		public DpiDecorator()
		{
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (IsDpiAware)
			{
				LayoutTransform = Transform.Identity;
				return;
			}

			DpiScale dpi = VisualTreeHelper.GetDpi(this);
			LayoutTransform = new ScaleTransform(1.0 / dpi.DpiScaleX, 1.0 / dpi.DpiScaleY);
		}
	}

	/// <summary>
	/// Program-wide style choices read by the control templates.
	/// </summary>
	public static class StyleService
	{
		/// <summary>
		/// True when tooltips may show their rich (video) form; set once at start from the
		/// UseRichTooltips setting.
		/// </summary>
		public static bool UseVideoTooltips { get; set; } = true;
	}

	public class GroupEventArgs : RoutedEventArgs
	{
		public GroupEventArgs(RoutedEvent routedEvent, object source, bool isExpanded)
			: base(routedEvent, source)
		{
			IsExpanded = isExpanded;
		}

		public bool IsExpanded { get; }
	}

	public delegate void GroupEventHandler(object sender, GroupEventArgs e);

	/// <summary>
	/// A collapsible group of tool settings in the side pane; raises ExpandedChanged when it is
	/// opened or closed.
	/// </summary>
	public class Palette : Expander
	{
		public static readonly RoutedEvent ExpandedChangedEvent = EventManager.RegisterRoutedEvent(
			"ExpandedChanged", RoutingStrategy.Bubble, typeof(GroupEventHandler), typeof(Palette));

		public event GroupEventHandler ExpandedChanged
		{
			add { AddHandler(ExpandedChangedEvent, value); }
			remove { RemoveHandler(ExpandedChangedEvent, value); }
		}

		protected override void OnExpanded()
		{
			base.OnExpanded();
			RaiseEvent(new GroupEventArgs(ExpandedChangedEvent, this, true));
		}

		protected override void OnCollapsed()
		{
			base.OnCollapsed();
			RaiseEvent(new GroupEventArgs(ExpandedChangedEvent, this, false));
		}
	}

	/// <summary>
	/// A button with a drop-down part: the button runs its command, the arrow opens DropDown.
	/// </summary>
	public class SplitButton : Button
	{
		public static readonly DependencyProperty DropDownProperty = DependencyProperty.Register(
			"DropDown", typeof(ContextMenu), typeof(SplitButton), new PropertyMetadata(null));

		public ContextMenu DropDown
		{
			get { return (ContextMenu)GetValue(DropDownProperty); }
			set { SetValue(DropDownProperty, value); }
		}

		protected override void OnMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			if (DropDown != null)
			{
				DropDown.PlacementTarget = this;
				DropDown.Placement = PlacementMode.Bottom;
				DropDown.IsOpen = true;
				e.Handled = true;
				return;
			}
			base.OnMouseRightButtonUp(e);
		}
	}

	/// <summary>
	/// A toggle button with a drop-down part (opened by right click).
	/// </summary>
	public class SplitToggleButton : ToggleButton
	{
		public static readonly DependencyProperty DropDownProperty = DependencyProperty.Register(
			"DropDown", typeof(ContextMenu), typeof(SplitToggleButton), new PropertyMetadata(null));

		public ContextMenu DropDown
		{
			get { return (ContextMenu)GetValue(DropDownProperty); }
			set { SetValue(DropDownProperty, value); }
		}

		protected override void OnMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			if (DropDown != null)
			{
				DropDown.PlacementTarget = this;
				DropDown.Placement = PlacementMode.Bottom;
				DropDown.IsOpen = true;
				e.Handled = true;
				return;
			}
			base.OnMouseRightButtonUp(e);
		}
	}

	/// <summary>
	/// Empty space between toolbar items.
	/// </summary>
	public class Spacer : FrameworkElement
	{
		public Spacer()
		{
			Width = 8;
		}
	}

	/// <summary>
	/// Busy indicator: a turning ring while IsActive.
	/// </summary>
	public class ProgressRing : ProgressBar
	{
		public ProgressRing()
		{
			IsIndeterminate = true;
			Width = 20;
			Height = 20;
		}

		public bool IsActive
		{
			get { return Visibility == Visibility.Visible; }
			set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
		}
	}

	/// <summary>
	/// Progress of a long operation shown by the shell.
	/// </summary>
	public class ProgressIndicator : NotificationObject
	{
		private bool _isBusy;
		private double _progress;
		private string _message;

		public bool IsBusy
		{
			get { return _isBusy; }
			set { SetAndRaisePropertyChanged(ref _isBusy, value); }
		}

		/// <summary>
		/// 0 to 100.
		/// </summary>
		public double Progress
		{
			get { return _progress; }
			set { SetAndRaisePropertyChanged(ref _progress, value); }
		}

		public string Message
		{
			get { return _message; }
			set { SetAndRaisePropertyChanged(ref _message, value); }
		}
	}

	/// <summary>
	/// An image edited elsewhere (another program, the soft-proof view) is back at Path.
	/// </summary>
	public class ImageEditedEventArgs : EventArgs
	{
		public ImageEditedEventArgs(string path, string callerName)
		{
			Path = path;
			CallerName = callerName;
		}

		public string Path { get; }

		public string CallerName { get; }
	}

	public delegate void ImageEditedEventHandler(object sender, ImageEditedEventArgs e);
}

namespace SolneVo.Controls
{
	/// <summary>
	/// What the photo view shows: the edited photo, the original, or both side by side or split.
	/// </summary>
	public enum BeforeAfterMode
	{
		After,
		Before,
		BeforeAfterLeftRight,
		BeforeAfterLeftRightSplit,
		BeforeAfterTopBottom,
		BeforeAfterTopBottomSplit,
		None
	}
}
