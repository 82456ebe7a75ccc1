/*
 * A drop-down button for command bars. It uses the same suspension, overflow-tracking and
 * label-position logic as AppBarComboButton, but it takes its label from its own Label property
 * instead of a selected item. ChangeVisualState always enters HasFlyout first, then picks a label
 * or overflow state only when the logical Parent is a CommandBar itself. OnVisualParentChanged
 * keeps the DefaultLabelPositionChanged subscription on the templated-parent CommandBar of the
 * hosting panel, refreshes the children of an overflow panel and sets IsInOverflow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls
{
	public class AppBarDropDownButton : DropDownButton, ICommandBarElement, ControlSupport.IVisualStateHost
	{
		/// <summary>
		/// True from construction until OnApplyTemplate. While it is true, UpdateVisualState skips
		/// ChangeVisualState, so even HasFlyout is not entered before the template exists.
		/// </summary>
		protected bool VisualStateChangeSuspended;

		public static readonly DependencyProperty LabelProperty;

		public string? Label
		{
			get
			{
				return (string?)GetValue(LabelProperty);
			}
			set
			{
				SetValue(LabelProperty, value);
			}
		}

		public static readonly DependencyProperty LabelPositionProperty;

		public CommandBarLabelPosition LabelPosition
		{
			get
			{
				return (CommandBarLabelPosition)GetValue(LabelPositionProperty);
			}
			set
			{
				SetValue(LabelPositionProperty, value);
			}
		}

		public static readonly DependencyProperty KeyboardAcceleratorTextOverrideProperty;

		public string? KeyboardAcceleratorTextOverride
		{
			get
			{
				return (string?)GetValue(KeyboardAcceleratorTextOverrideProperty);
			}
			set
			{
				SetValue(KeyboardAcceleratorTextOverrideProperty, value);
			}
		}

		private static readonly DependencyPropertyKey TemplateSettingsPropertyKey;

		public static readonly DependencyProperty TemplateSettingsProperty;

		public static readonly DependencyProperty IsCompactProperty;

		public static readonly DependencyProperty DynamicOverflowOrderProperty;

		private static readonly DependencyPropertyKey IsInOverflowPropertyKey;

		public static readonly DependencyProperty IsInOverflowProperty;

		public AppBarButtonTemplateSettings TemplateSettings
		{
			get
			{
				return (AppBarButtonTemplateSettings)GetValue(TemplateSettingsProperty);
			}
			internal set
			{
				SetValue(TemplateSettingsPropertyKey, value);
			}
		}

		public bool IsCompact
		{
			get
			{
				return (bool)GetValue(IsCompactProperty);
			}
			set
			{
				SetValue(IsCompactProperty, value);
			}
		}

		public int DynamicOverflowOrder
		{
			get
			{
				return (int)GetValue(DynamicOverflowOrderProperty);
			}
			set
			{
				SetValue(DynamicOverflowOrderProperty, value);
			}
		}

		public bool IsInOverflow
		{
			get
			{
				return (bool)GetValue(IsInOverflowProperty);
			}
			internal set
			{
				SetValue(IsInOverflowPropertyKey, value);
			}
		}

		static AppBarDropDownButton()
		{
			// Label, LabelPosition and IsInOverflow trigger a visual update when they change.
			// IsCompact and the other properties do not, so their new values show only at the next
			// triggered update.
			LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(AppBarDropDownButton), new PropertyMetadata((object?)null, OnUpdateVisualState));
			LabelPositionProperty = DependencyProperty.Register("LabelPosition", typeof(CommandBarLabelPosition), typeof(AppBarDropDownButton), new PropertyMetadata(CommandBarLabelPosition.Default, OnUpdateVisualState));
			KeyboardAcceleratorTextOverrideProperty = DependencyProperty.Register("KeyboardAcceleratorTextOverride", typeof(string), typeof(AppBarDropDownButton), new PropertyMetadata((object?)null));
			TemplateSettingsPropertyKey = DependencyProperty.RegisterReadOnly("TemplateSettings", typeof(AppBarButtonTemplateSettings), typeof(AppBarDropDownButton), new PropertyMetadata((object?)null));
			TemplateSettingsProperty = TemplateSettingsPropertyKey.DependencyProperty;
			IsCompactProperty = DependencyProperty.Register("IsCompact", typeof(bool), typeof(AppBarDropDownButton), new PropertyMetadata(false));
			DynamicOverflowOrderProperty = DependencyProperty.Register("DynamicOverflowOrder", typeof(int), typeof(AppBarDropDownButton), new PropertyMetadata(0));
			IsInOverflowPropertyKey = DependencyProperty.RegisterReadOnly("IsInOverflow", typeof(bool), typeof(AppBarDropDownButton), new PropertyMetadata(false, OnUpdateVisualState));
			IsInOverflowProperty = IsInOverflowPropertyKey.DependencyProperty;
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AppBarDropDownButton), new FrameworkPropertyMetadata(typeof(AppBarDropDownButton)));
		}

		public AppBarDropDownButton()
		{
			VisualStateChangeSuspended = true;
			// The read-only TemplateSettings default is null, so each button gets its own instance
			// here.
			TemplateSettings = new AppBarButtonTemplateSettings();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			VisualStateChangeSuspended = false;
			// The first state is applied without transitions, right after the template is
			// available.
			UpdateVisualState(false);
		}

		public void UpdateVisualState(bool useTransitions = true)
		{
			if (!VisualStateChangeSuspended)
			{
				ChangeVisualState(useTransitions);
			}
		}

		protected static void OnUpdateVisualState(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AppBarDropDownButton)d).UpdateVisualState();
		}

		protected virtual void ChangeVisualState(bool useTransitions)
		{
			// Entered before the parent check, so HasFlyout is applied even when no CommandBar is
			// found.
			VisualStateManager.GoToState(this, "HasFlyout", useTransitions);
			// Unlike AppBarComboButton, only a direct logical Parent of type CommandBar counts
			// here. A button whose Parent is a ToolBarPanel or ToolBarOverflowPanel stops after
			// HasFlyout, even though OnVisualParentChanged subscribes through those panels.
			if (!(base.Parent is CommandBar commandBar))
			{
				return;
			}
			// Overflow variants are chosen only when the bar's OverflowStyle is CommandBar.
			// Otherwise an overflowed button falls through to the label rules below.
			if (IsInOverflow && commandBar.OverflowStyle == CommandBarOverflowStyle.CommandBar)
			{
				if (commandBar.OverflowWithMenuIcons())
				{
					if (commandBar.OverflowWithToggleButtons())
					{
						VisualStateManager.GoToState(this, "OverflowWithToggleButtonsAndMenuIcons", useTransitions);
					}
					else
					{
						VisualStateManager.GoToState(this, "OverflowWithMenuIcons", useTransitions);
					}
				}
				else if (commandBar.OverflowWithToggleButtons())
				{
					VisualStateManager.GoToState(this, "OverflowWithToggleButtons", useTransitions);
				}
				else
				{
					VisualStateManager.GoToState(this, "Overflow", useTransitions);
				}
			}
			else if (LabelPosition == CommandBarLabelPosition.Collapsed || string.IsNullOrEmpty(Label))
			{
				VisualStateManager.GoToState(this, "LabelCollapsed", useTransitions);
			}
			else if (commandBar.DefaultLabelPosition == CommandBarDefaultLabelPosition.Right)
			{
				VisualStateManager.GoToState(this, "LabelOnRight", useTransitions);
			}
			else if (commandBar.DefaultLabelPosition == CommandBarDefaultLabelPosition.Collapsed)
			{
				VisualStateManager.GoToState(this, "LabelCollapsed", useTransitions);
			}
			else
			{
				// Reached when the bar's DefaultLabelPosition is neither Right nor Collapsed;
				// IsCompact then chooses between Compact and FullSize.
				VisualStateManager.GoToState(this, IsCompact ? "Compact" : "FullSize", useTransitions);
			}
		}

		/// <summary>
		/// Unsubscribes from the old parent's command bar before subscribing to the new one, so a
		/// button that moves between panels is attached to at most one bar's event.
		/// </summary>
		protected override void OnVisualParentChanged(DependencyObject? oldParent)
		{
			base.OnVisualParentChanged(oldParent);
			if (oldParent != null)
			{
				if (oldParent is ToolBarPanel toolBarPanel)
				{
					if (toolBarPanel.TemplatedParent is CommandBar commandBar)
					{
						commandBar.DefaultLabelPositionChanged -= OnDefaultLabelPositionChanged;
					}
				}
				else if (oldParent is ToolBarOverflowPanel toolBarOverflowPanel)
				{
					if (toolBarOverflowPanel.TemplatedParent is CommandBar commandBar2)
					{
						commandBar2.DefaultLabelPositionChanged -= OnDefaultLabelPositionChanged;
					}
					// After this button leaves an overflow panel, every IVisualStateHost child of
					// that panel re-evaluates its own state.
					foreach (ICommandBarElement commandBarElement in toolBarOverflowPanel.Children)
					{
						(commandBarElement as ControlSupport.IVisualStateHost)?.UpdateVisualState();
					}
				}
			}
			// Becomes true only when the new visual parent is a ToolBarOverflowPanel; a null or
			// other parent leaves it false.
			bool isInOverflow = false;
			if (base.VisualParent != null)
			{
				if (base.VisualParent is ToolBarPanel toolBarPanel2)
				{
					if (toolBarPanel2.TemplatedParent is CommandBar commandBar3)
					{
						commandBar3.DefaultLabelPositionChanged += OnDefaultLabelPositionChanged;
					}
				}
				else if (base.VisualParent is ToolBarOverflowPanel toolBarOverflowPanel2)
				{
					if (toolBarOverflowPanel2.TemplatedParent is CommandBar commandBar4)
					{
						commandBar4.DefaultLabelPositionChanged += OnDefaultLabelPositionChanged;
					}
					foreach (ICommandBarElement commandBarElement2 in toolBarOverflowPanel2.Children)
					{
						(commandBarElement2 as ControlSupport.IVisualStateHost)?.UpdateVisualState();
					}
					// The new overflow panel's children are refreshed before IsInOverflow changes
					// for this button, and this button updates itself through that property's
					// callback.
					isInOverflow = true;
				}
			}
			// A changed value fires OnUpdateVisualState. If the value is unchanged, no update
			// happens here.
			IsInOverflow = isInOverflow;
		}

		/// <summary>
		/// Re-evaluates the state when the hosting bar's DefaultLabelPosition changes; this is
		/// suppressed while VisualStateChangeSuspended is true.
		/// </summary>
		private void OnDefaultLabelPositionChanged(object sender, RoutedPropertyChangedEventArgs<CommandBarDefaultLabelPosition> e)
		{
			UpdateVisualState();
		}
	}
}
