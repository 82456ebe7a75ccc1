/*
 * Extends TabItem with extra properties for its template and lets a click on a selected item's
 * header deselect it. Each time the template is applied, the item finds its header part and moves
 * its Clicked subscription from any earlier header to the new one. On a click, it looks up the
 * owning Pivot to decide whether the item may collapse.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls;

public class PivotItem : TabItem
{
	public static readonly DependencyProperty InfoBadgeProperty = DependencyProperty.Register("InfoBadge", typeof(InfoBadge), typeof(PivotItem), new PropertyMetadata(null));

	public static readonly DependencyProperty UseSystemFocusVisualsProperty = DependencyProperty.Register("UseSystemFocusVisuals", typeof(bool), typeof(PivotItem), new PropertyMetadata(false));

	/// <summary>
	/// The validation callback rejects any value that fails IsValid with all four flags false. WPF
	/// then throws ArgumentException from SetValue.
	/// </summary>
	public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(PivotItem), new PropertyMetadata(default(CornerRadius)), (object a) => ((CornerRadius)a).IsValid(false, false, false, false));

	public static readonly DependencyProperty IsSeparatorProperty = DependencyProperty.Register("IsSeparator", typeof(bool), typeof(PivotItem), new PropertyMetadata(false));

	public static readonly DependencyProperty HasBulletProperty = DependencyProperty.Register("HasBullet", typeof(bool), typeof(PivotItem), new PropertyMetadata(false));

	public static readonly DependencyProperty HasNavigationItemLookProperty = DependencyProperty.Register("HasNavigationItemLook", typeof(bool), typeof(PivotItem), new PropertyMetadata(true));

	public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(PivotItem), new PropertyMetadata(Orientation.Horizontal));

	public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(IconElement), typeof(PivotItem), new PropertyMetadata(null));

	private PivotHeaderItem? _pivotHeaderItem;

	public InfoBadge? InfoBadge
	{
		get
		{
			return (InfoBadge?)GetValue(InfoBadgeProperty);
		}
		set
		{
			SetValue(InfoBadgeProperty, value);
		}
	}

	public bool UseSystemFocusVisuals
	{
		get
		{
			return (bool)GetValue(UseSystemFocusVisualsProperty);
		}
		set
		{
			SetValue(UseSystemFocusVisualsProperty, value);
		}
	}

	public CornerRadius CornerRadius
	{
		get
		{
			return (CornerRadius)GetValue(CornerRadiusProperty);
		}
		set
		{
			SetValue(CornerRadiusProperty, value);
		}
	}

	public bool IsSeparator
	{
		get
		{
			return (bool)GetValue(IsSeparatorProperty);
		}
		// Only code in this assembly can set the value. Other code can read it or use it in
		// triggers.
		internal set
		{
			SetValue(IsSeparatorProperty, value);
		}
	}

	public bool HasBullet
	{
		get
		{
			return (bool)GetValue(HasBulletProperty);
		}
		set
		{
			SetValue(HasBulletProperty, value);
		}
	}

	public bool HasNavigationItemLook
	{
		get
		{
			return (bool)GetValue(HasNavigationItemLookProperty);
		}
		set
		{
			SetValue(HasNavigationItemLookProperty, value);
		}
	}

	public Orientation Orientation
	{
		get
		{
			return (Orientation)GetValue(OrientationProperty);
		}
		set
		{
			SetValue(OrientationProperty, value);
		}
	}

	public IconElement? Icon
	{
		get
		{
			return (IconElement?)GetValue(IconProperty);
		}
		set
		{
			SetValue(IconProperty, value);
		}
	}

	static PivotItem()
	{
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PivotItem), new FrameworkPropertyMetadata(typeof(PivotItem)));
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		// Unhooking first keeps a re-applied template from leaving the handler on an old header or
		// attaching it twice.
		if (_pivotHeaderItem != null)
		{
			_pivotHeaderItem.Clicked -= OnClicked;
		}
		// The template part must be named ContentPresenter and be a PivotHeaderItem. Otherwise the
		// field stays null and clicks never deselect the item.
		_pivotHeaderItem = base.GetTemplateChild("ContentPresenter") as PivotHeaderItem;
		if (_pivotHeaderItem != null)
		{
			_pivotHeaderItem.Clicked += OnClicked;
		}
	}

	private void OnClicked(object? sender, EventArgs e)
	{
		// TabItem keeps its parent TabControl in a non-public property, which is read here by
		// reflection. The result is null unless that parent is a Pivot.
		Pivot? pivot = typeof(TabItem).GetProperty("TabControlParent", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(this) as Pivot;
		// Deselects only when all four hold: the owner is a Pivot, this item is selected, its
		// header is not locked, and the Pivot is collapsable. A click on an unselected or locked
		// item leaves the selection alone.
		if (pivot != null && base.IsSelected && !_pivotHeaderItem!.IsLocked && pivot.IsCollapsable)
		{
			base.IsSelected = false;
		}
	}
}
