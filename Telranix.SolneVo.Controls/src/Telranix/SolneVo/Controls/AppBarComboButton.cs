/*
 * A combo button for command bars that shows the label of the selected item and picks visual
 * states from where it is placed. Selecting or clearing an item sets SelectionBoxItemLabel. A
 * change to that label, LabelPosition or IsInOverflow runs OnUpdateVisualState, then
 * UpdateVisualState, then ChangeVisualState. State changes are suspended from construction until
 * OnApplyTemplate. OnVisualParentChanged moves the DefaultLabelPositionChanged subscription from
 * the old command bar to the new one, refreshes the other elements of an overflow panel and sets
 * IsInOverflow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls
{
	public class AppBarComboButton : ComboButton, ICommandBarElement, ControlSupport.IVisualStateHost
	{
		/// <summary>
		/// Set true in the constructor and cleared in OnApplyTemplate. While it is true,
		/// UpdateVisualState does nothing, so property callbacks that fire before the template is
		/// applied never call GoToState.
		/// </summary>
		protected bool VisualStateChangeSuspended;

		/// <summary>
		/// The private key is the only way to write the read-only SelectionBoxItemLabel, so only
		/// this assembly's internal setter can change it.
		/// </summary>
		private static readonly DependencyPropertyKey SelectionBoxItemLabelPropertyKey;

		/// <summary>
		/// Holds the Label of the selected AppBarComboButtonItem, or null when nothing is selected.
		/// A change re-evaluates the visual state.
		/// </summary>
		public string? SelectionBoxItemLabel
		{
			get
			{
				return (string?)GetValue(SelectionBoxItemLabelProperty);
			}
			internal set
			{
				SetValue(SelectionBoxItemLabelPropertyKey, value);
			}
		}

		public static readonly DependencyProperty SelectionBoxItemLabelProperty;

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

		static AppBarComboButton()
		{
			// Only SelectionBoxItemLabel, LabelPosition and IsInOverflow have a change callback.
			// Changing IsCompact alone leaves the current state in place until one of those
			// changes, or DefaultLabelPositionChanged fires.
			SelectionBoxItemLabelPropertyKey = DependencyProperty.RegisterReadOnly("SelectionBoxItemLabel", typeof(string), typeof(AppBarComboButton), new PropertyMetadata((object?)null, OnUpdateVisualState));
			SelectionBoxItemLabelProperty = SelectionBoxItemLabelPropertyKey.DependencyProperty;
			LabelPositionProperty = DependencyProperty.Register("LabelPosition", typeof(CommandBarLabelPosition), typeof(AppBarComboButton), new PropertyMetadata(CommandBarLabelPosition.Default, OnUpdateVisualState));
			KeyboardAcceleratorTextOverrideProperty = DependencyProperty.Register("KeyboardAcceleratorTextOverride", typeof(string), typeof(AppBarComboButton), new PropertyMetadata((object?)null));
			TemplateSettingsPropertyKey = DependencyProperty.RegisterReadOnly("TemplateSettings", typeof(AppBarButtonTemplateSettings), typeof(AppBarComboButton), new PropertyMetadata((object?)null));
			TemplateSettingsProperty = TemplateSettingsPropertyKey.DependencyProperty;
			IsCompactProperty = DependencyProperty.Register("IsCompact", typeof(bool), typeof(AppBarComboButton), new PropertyMetadata(false));
			DynamicOverflowOrderProperty = DependencyProperty.Register("DynamicOverflowOrder", typeof(int), typeof(AppBarComboButton), new PropertyMetadata(0));
			IsInOverflowPropertyKey = DependencyProperty.RegisterReadOnly("IsInOverflow", typeof(bool), typeof(AppBarComboButton), new PropertyMetadata(false, OnUpdateVisualState));
			IsInOverflowProperty = IsInOverflowPropertyKey.DependencyProperty;
			// Points the default style lookup at this type instead of the base ComboButton, so a
			// style keyed on AppBarComboButton is applied.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AppBarComboButton), new FrameworkPropertyMetadata(typeof(AppBarComboButton)));
		}

		/// <summary>
		/// An item that is already an AppBarComboButtonItem serves as its own container. Any other
		/// item is wrapped in a new AppBarComboButtonItem by GetContainerForItemOverride below.
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is AppBarComboButtonItem;
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new AppBarComboButtonItem();
		}

		protected override void SelectItem(ComboButtonItem item)
		{
			base.SelectItem(item);
			// The cast relies on the container being an AppBarComboButtonItem, which the two
			// overrides above provide for generated containers; any other ComboButtonItem type
			// would make it throw. The label is copied when the item is selected, so a later
			// change to the item's Label is not carried over here.
			SelectionBoxItemLabel = ((AppBarComboButtonItem)item).Label;
		}

		protected override void DeselectItem()
		{
			base.DeselectItem();
			// A null label makes ChangeVisualState choose LabelCollapsed whenever the button is
			// not in the overflow.
			SelectionBoxItemLabel = null;
		}

		public AppBarComboButton()
		{
			VisualStateChangeSuspended = true;
			// The read-only property has a null default, so each instance creates its own settings
			// object here.
			TemplateSettings = new AppBarButtonTemplateSettings();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Cleared after the base call so that the template parts exist before the first
			// GoToState. Passing false applies the initial state without transitions.
			VisualStateChangeSuspended = false;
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
			((AppBarComboButton)d).UpdateVisualState();
		}

		/// <summary>
		/// Resolves the owning CommandBar through the logical Parent: either directly, or as the
		/// templated parent of the ToolBarPanel or ToolBarOverflowPanel that hosts the button. Any
		/// other parent gives null.
		/// </summary>
		private CommandBar? GetCommandBarParent()
		{
			if (base.Parent is CommandBar result)
			{
				return result;
			}
			if (base.Parent is ToolBarPanel toolBarPanel)
			{
				return toolBarPanel.TemplatedParent as CommandBar;
			}
			if (base.Parent is ToolBarOverflowPanel toolBarOverflowPanel)
			{
				return toolBarOverflowPanel.TemplatedParent as CommandBar;
			}
			return null;
		}

		/// <summary>
		/// Overflow states apply only when IsInOverflow is true and the bar's OverflowStyle is
		/// CommandBar; the menu-icon and toggle-button flags then choose among the four variants.
		/// Otherwise, a Collapsed LabelPosition or an empty label wins over the bar's
		/// DefaultLabelPosition. For example, with no overflow, a label of "Open" and the bar set
		/// to Right, the state is LabelOnRight.
		/// </summary>
		protected virtual void ChangeVisualState(bool useTransitions)
		{
			CommandBar? commandBarParent = GetCommandBarParent();
			if (commandBarParent == null)
			{
				// With no CommandBar found, no state is applied and the control keeps its last
				// visual state.
				return;
			}
			if (IsInOverflow && commandBarParent.OverflowStyle == CommandBarOverflowStyle.CommandBar)
			{
				if (commandBarParent.OverflowWithMenuIcons())
				{
					if (commandBarParent.OverflowWithToggleButtons())
					{
						VisualStateManager.GoToState(this, "OverflowWithToggleButtonsAndMenuIcons", useTransitions);
					}
					else
					{
						VisualStateManager.GoToState(this, "OverflowWithMenuIcons", useTransitions);
					}
				}
				else if (commandBarParent.OverflowWithToggleButtons())
				{
					VisualStateManager.GoToState(this, "OverflowWithToggleButtons", useTransitions);
				}
				else
				{
					VisualStateManager.GoToState(this, "Overflow", useTransitions);
				}
			}
			else if (LabelPosition == CommandBarLabelPosition.Collapsed || string.IsNullOrEmpty(SelectionBoxItemLabel))
			{
				VisualStateManager.GoToState(this, "LabelCollapsed", useTransitions);
			}
			else if (commandBarParent.DefaultLabelPosition == CommandBarDefaultLabelPosition.Right)
			{
				VisualStateManager.GoToState(this, "LabelOnRight", useTransitions);
			}
			else if (commandBarParent.DefaultLabelPosition == CommandBarDefaultLabelPosition.Collapsed)
			{
				VisualStateManager.GoToState(this, "LabelCollapsed", useTransitions);
			}
			else
			{
				VisualStateManager.GoToState(this, IsCompact ? "Compact" : "FullSize", useTransitions);
			}
		}

		/// <summary>
		/// Runs on every change of visual parent, including removal, where VisualParent is null and
		/// IsInOverflow is reset to false.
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
					// Every IVisualStateHost child of the panel being left re-evaluates its own
					// state after this element moves.
					foreach (ICommandBarElement commandBarElement in toolBarOverflowPanel.Children)
					{
						(commandBarElement as ControlSupport.IVisualStateHost)?.UpdateVisualState();
					}
				}
			}
			// Stays false unless the new visual parent is a ToolBarOverflowPanel, whatever the old
			// parent was.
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
					isInOverflow = true;
				}
			}
			// Writing a changed value fires OnUpdateVisualState, so the state follows the move
			// into or out of the overflow.
			IsInOverflow = isInOverflow;
		}

		/// <summary>
		/// Attached only while the visual parent is a panel templated by a CommandBar, so the
		/// button tracks that bar's DefaultLabelPosition.
		/// </summary>
		private void OnDefaultLabelPositionChanged(object sender, RoutedPropertyChangedEventArgs<CommandBarDefaultLabelPosition> e)
		{
			UpdateVisualState();
		}
	}
}
