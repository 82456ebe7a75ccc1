/*
 * Shows the selection as an animated dashed outline made of two Path children. A black path is
 * filled with SelectedBrush, and a white dashed path mirrors its data, thickness and visibility
 * while its dash offset is animated. UpdateSelectionPath rebuilds the outline from the clipped
 * selection geometry on selection change, on load and on brush change. It starts the animation
 * when geometry appears and stops it when the geometry becomes empty. The behavior properties set
 * the adorner's visibility and fill: the selection tool hides it, the patch tool follows IsSource,
 * CurrentAction and IsBusy through property-changed listeners, and the clone stamp shows it
 * unfilled.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Selection;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Adorners;
/// <summary>
/// This <see cref="T:System.Windows.Documents.Adorner" /> derived class is used to draw custom markers on the selection.
/// </summary>
public class SelectionAdorner : EraseToolAdorner<SelectionToolBehavior>
{
	private Path m_DashedPath;
	/// <summary>
	/// Holds the solid outline. Its Data being null also records that the dash animation is
	/// stopped.
	/// </summary>
	private Path m_SelectionPath;
	private System.Windows.Media.Brush m_SelectedBrush;
	private SelectionToolBehavior m_SelectionBehavior;
	private PatchToolBehavior m_PatchBehavior;
	private CloneStampBehavior m_CloneStampBehavior;
	/// <summary>
	/// Only stored here; nothing in this class reads it.
	/// </summary>
	private ToolBehaviorBase m_Behavior;

	public System.Windows.Media.Brush SelectedBrush
	{
		get
		{
			return this.m_SelectedBrush;
		}
		set
		{
			if (base.SetAndRaisePropertyChanged(ref this.m_SelectedBrush, value, "SelectedBrush"))
			{
				this.UpdateSelectionPath();
			}
		}
	}

	public SelectionToolBehavior SelectionBehavior
	{
		get
		{
			return this.m_SelectionBehavior;
		}
		set
		{
			if (this.m_SelectionBehavior == value)
			{
				return;
			}
			// Replacing a previous selection behavior makes the adorner visible again. A new
			// non-null one resets the red fill and hides it.
			if (m_SelectionBehavior != null)
			{
				Visibility = Visibility.Visible;
			}
			this.m_SelectionBehavior = value;
			if (m_SelectionBehavior != null)
			{
				SelectedBrush = new SolidColorBrush(Color.FromArgb(32, byte.MaxValue, 0, 0));
				Visibility = Visibility.Hidden;
			}
		}
	}

	public PatchToolBehavior PatchBehavior
	{
		get
		{
			return this.m_PatchBehavior;
		}
		set
		{
			if (this.m_PatchBehavior == value)
			{
				return;
			}
			// The old behavior's listeners are removed before the new one is stored, so the
			// previous behavior no longer changes this adorner.
			if (m_PatchBehavior != null)
			{
				PropertyChangedEventManager.RemoveListener(m_PatchBehavior, this, "IsSource");
				PropertyChangedEventManager.RemoveListener(m_PatchBehavior, this, "CurrentAction");
				PropertyChangedEventManager.RemoveListener(m_PatchBehavior, this, "IsBusy");
				Visibility = Visibility.Visible;
			}
			this.m_PatchBehavior = value;
			if (m_PatchBehavior != null)
			{
				SelectedBrush = m_PatchBehavior.IsSource ? null : new SolidColorBrush(Color.FromArgb(32, byte.MaxValue, 0, 0));
				// The adorner is hidden while the patch tool is moving or busy, and shown
				// otherwise.
				Visibility = ((m_PatchBehavior.CurrentAction == PatchToolBehavior.Action.Move || m_PatchBehavior.IsBusy) ? Visibility.Hidden : Visibility.Visible);
				PropertyChangedEventManager.AddListener(m_PatchBehavior, this, "IsSource");
				PropertyChangedEventManager.AddListener(m_PatchBehavior, this, "CurrentAction");
				PropertyChangedEventManager.AddListener(m_PatchBehavior, this, "IsBusy");
			}
		}
	}

	/// <summary>
	/// Handles the names registered in PatchBehavior's setter. IsSource updates the fill, and
	/// CurrentAction or IsBusy apply the same visibility rule as the setter. Any other name goes to
	/// the base.
	/// </summary>
	protected override bool OnReceivePropertyChanged(object sender, string propertyName)
	{
		if (propertyName == "IsSource")
		{
			if (PatchBehavior != null)
			{
				SelectedBrush = PatchBehavior.IsSource ? null : new SolidColorBrush(Color.FromArgb(32, byte.MaxValue, 0, 0));
			}
			return true;
		}
		if (propertyName == "CurrentAction" || propertyName == "IsBusy")
		{
			if (PatchBehavior != null)
			{
				Visibility = ((m_PatchBehavior.CurrentAction == PatchToolBehavior.Action.Move || m_PatchBehavior.IsBusy) ? Visibility.Hidden : Visibility.Visible);
			}
			return true;
		}
		return base.OnReceivePropertyChanged(sender, propertyName);
	}

	public CloneStampBehavior CloneStampBehavior
	{
		get
		{
			return this.m_CloneStampBehavior;
		}
		set
		{
			if (this.m_CloneStampBehavior == value)
			{
				return;
			}
			// Clearing a clone stamp behavior hides the adorner. Setting one shows the outline
			// with no fill.
			if (m_CloneStampBehavior != null)
			{
				Visibility = Visibility.Hidden;
			}
			this.m_CloneStampBehavior = value;
			if (m_CloneStampBehavior != null)
			{
				SelectedBrush = null;
				Visibility = Visibility.Visible;
			}
		}
	}

	public ToolBehaviorBase Behavior
	{
		get
		{
			return this.m_Behavior;
		}
		set
		{
			if (this.m_Behavior != value)
			{
				this.m_Behavior = value;
			}
		}
	}

	public SelectionAdorner(EraseView view, UIElement adornedElement)
		: base(view, adornedElement)
	{
		CreatePaths();
		// Runs after CreatePaths so the fill binding exists. Because the brush changes from null,
		// the setter also calls UpdateSelectionPath.
		SelectedBrush = new SolidColorBrush(Color.FromArgb(32, byte.MaxValue, 0, 0));
		base.ViewModel.Selection.Changed += OnSelectionChanged;
		Loaded += OnLoaded;
		Unloaded += OnUnloaded;
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		// Removing before adding keeps a single subscription, both after the constructor's own
		// subscription and when the element is loaded again after an unload.
		base.ViewModel.Selection.Changed -= OnSelectionChanged;
		base.ViewModel.Selection.Changed += OnSelectionChanged;
		UpdateSelectionPath();
	}

	private void OnUnloaded(object sender, RoutedEventArgs e)
	{
		base.ViewModel.Selection.Changed -= OnSelectionChanged;
		// Passing null removes the running dash animation.
		m_DashedPath.BeginAnimation(Shape.StrokeDashOffsetProperty, null);
		m_SelectionPath.Visibility = Visibility.Hidden;
		m_SelectionPath.Data = null;
	}

	private void OnSelectionChanged(SelectionModel selection, GeometrySelectionChangedEventArgs e)
	{
		UpdateSelectionPath();
	}

	private void UpdateSelectionPath()
	{
		Geometry clippedGeometry = base.ViewModel.Selection.GetClippedGeometry();
		if (!clippedGeometry.IsObviouslyEmpty())
		{
			// Null Data means the outline was empty, so the animation starts only on the change
			// from empty to non-empty and is not restarted on every update.
			if (m_SelectionPath.Data == null)
			{
				DoubleAnimation doubleAnimation = new DoubleAnimation();
				doubleAnimation.From = 8.0;
				doubleAnimation.To = 0.0;
				doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1.0));
				doubleAnimation.AutoReverse = false;
				doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;
				// At four frames per second over an offset span of 8 per second, the dashes step
				// about 2 units per frame.
				Timeline.SetDesiredFrameRate(doubleAnimation, 4);
				this.m_SelectionPath.Visibility = Visibility.Visible;
				this.m_DashedPath.BeginAnimation(Shape.StrokeDashOffsetProperty, doubleAnimation);
			}
			m_SelectionPath.Data = clippedGeometry;
		}
		else if (m_SelectionPath.Data != null)
		{
			m_DashedPath.BeginAnimation(Shape.StrokeDashOffsetProperty, null);
			m_SelectionPath.Visibility = Visibility.Hidden;
			m_SelectionPath.Data = null;
		}
	}

	private void CreatePaths()
	{
		SelectionAdorner selectionAdorner = this;
		Path path = new Path();
		path.Stroke = System.Windows.Media.Brushes.Black;
		selectionAdorner.m_SelectionPath = path;
		// The outline thickness follows the selection pen's Thickness, and the fill follows
		// SelectedBrush.
		m_SelectionPath.SetBinding(Shape.StrokeThicknessProperty, new System.Windows.Data.Binding("Thickness")
		{
			Source = base.SelectionPen
		});
		m_SelectionPath.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("SelectedBrush")
		{
			Source = this
		});
		Path dashedPath = new Path();
		dashedPath.Stroke = System.Windows.Media.Brushes.White;
		// The white dashes reuse the dashed pen's pattern.
		dashedPath.StrokeDashArray = base.SelectionDashedPen.DashStyle.Dashes;
		m_DashedPath = dashedPath;
		// These bindings make the dashed path copy the solid path's thickness, visibility and
		// data, so setting only m_SelectionPath drives both.
		m_DashedPath.SetBinding(Shape.StrokeThicknessProperty, new System.Windows.Data.Binding("StrokeThickness")
		{
			Source = m_SelectionPath
		});
		m_DashedPath.SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding("Visibility")
		{
			Source = m_SelectionPath
		});
		m_DashedPath.SetBinding(Path.DataProperty, new System.Windows.Data.Binding("Data")
		{
			Source = m_SelectionPath
		});
		// The dashed path is added second so the white dashes render over the black stroke.
		Children.Add(m_SelectionPath);
		Children.Add(m_DashedPath);
		UpdateSelectionPath();
	}
}
