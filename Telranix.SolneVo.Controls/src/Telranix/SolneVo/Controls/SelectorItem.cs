using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// List item that tracks its own pressed state, runs Command on a left click when its list
    /// allows item clicks, and reports double-clicks and content changes to its owning
    /// ListViewBase.
    /// </summary>
    public class SelectorItem : ListBoxItem, ICommandSource
    {
        //============================================================
        // Properties
        //============================================================

        #region "properties

        private static readonly DependencyPropertyKey IsPressedPropertyKey =
           DependencyProperty.RegisterReadOnly(
              "IsPressed",
              typeof(bool),
              typeof(SelectorItem),
              new PropertyMetadata(false)
           );

        /// <summary>
        /// Dependency property for IsPressed.
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty =
           IsPressedPropertyKey.DependencyProperty;

        /// <summary>
        /// Dependency property for CommandParameter.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
           DependencyProperty.Register(
              "CommandParameter",
              typeof(object),
              typeof(SelectorItem),
              new PropertyMetadata(null)
           );

        /// <summary>
        /// Dependency property for Command.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
           DependencyProperty.Register(
              "Command",
              typeof(ICommand),
              typeof(SelectorItem),
              new PropertyMetadata(null)
           );

        /// <summary>
        /// Dependency property for CommandTarget.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty =
           DependencyProperty.Register(
              "CommandTarget",
              typeof(IInputElement),
              typeof(SelectorItem),
              new PropertyMetadata(null)
           );

        /// <summary>
        /// Dependency property for IsMostSelected.
        /// </summary>
        public static readonly DependencyProperty IsMostSelectedProperty =
           DependencyProperty.Register(
              "IsMostSelected",
              typeof(bool),
              typeof(SelectorItem),
              new PropertyMetadata(false)
           );

        /// <summary>
        /// Dependency property for CornerRadius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
           DependencyProperty.Register(
              "CornerRadius",
              typeof(CornerRadius),
              typeof(SelectorItem),
              new PropertyMetadata(default(CornerRadius))
           );

        #endregion

        #region "constructors"

        /// <summary>
        /// Static constructor.
        /// </summary>
        static SelectorItem()
        {
            // Points the default style lookup at this type, so the theme style keyed by
            // SelectorItem applies instead of the ListBoxItem style.
            DefaultStyleKeyProperty.OverrideMetadata(
               typeof(SelectorItem),
               new FrameworkPropertyMetadata(typeof(SelectorItem)));
        }

        #endregion

        #region "methods"

        /// <summary>
        /// Returns null when the item is not a generated container or its owner is some other
        /// ItemsControl than a ListViewBase; every caller must allow for that.
        /// </summary>
        private ListViewBase GetListViewBase()
        {
            return ItemsControl.ItemsControlFromItemContainer(this) as ListViewBase;
        }

        /// <summary>
        /// Called when the content of a System.Windows.Controls.ContentControl has changed.
        /// </summary>
        /// <param name="oldContent">The old value of the System.Windows.Controls.ContentControl.Content property.</param>
        /// <param name="newContent">The new value of the System.Windows.Controls.ContentControl.Content property.</param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            var listViewBase = GetListViewBase();
            if (listViewBase != null)
            {
                // The index is passed as -1 because the item does not look up its own position
                // here.
                var args = new ContainerContentChangingEventArgs(newContent, this,  -1);
                // Once the item is loaded, the list is told right away; otherwise the report waits
                // for Loaded so the list only sees containers that are in the visual tree.
                if (args.InRecycleQueue || this.IsLoaded)
                {
                    listViewBase.ForwardContainerContentChanging(this, args);
                    return;
                }

                // Several content changes before loading each add a handler, so the list gets one
                // report per pending change, each carrying the current Content rather than the
                // value at the time of the change.
                Loaded += OnDeferredContainerContentChanging;
            }
        }

        private void OnDeferredContainerContentChanging(object sender, RoutedEventArgs e)
        {
            // The handler removes itself first so that a later reload does not report the same
            // content again.
            Loaded -= OnDeferredContainerContentChanging;

            var listViewBase = GetListViewBase();
            if (listViewBase != null)
            {
                // Content is read again here because it may have changed since the deferred
                // subscription was made.
                var args = new ContainerContentChangingEventArgs(Content, this, -1);
                listViewBase.ForwardContainerContentChanging(this, args);
            }
        }

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Visual states are not set before this point because the template's state groups do
			// not exist yet; the flag gates every later update.
			mIsTemplateApplied = true;
			UpdateVisualStates(false);
		}

		/// <summary>
		/// The owning list calls this so the item follows multi-select mode changes; each subscribe
		/// needs a matching unsubscribe or the list keeps the item alive.
		/// </summary>
		internal void SubscribeMultiSelectChanged(ListViewBase parent)
		{
			parent.MultiSelectModeChanged += OnMultiSelectModeChanged;
		}

		private void OnMultiSelectModeChanged(object sender, EventArgs e)
		{
			UpdateVisualStates();
		}

		internal void UnsubscribeMultiSelectChanged(ListViewBase parent)
		{
			parent.MultiSelectModeChanged -= OnMultiSelectModeChanged;
		}

		private void UpdateVisualStates(bool useTransitions = true)
		{
			if (!mIsTemplateApplied)
			{
				return;
			}

			var parentListViewBase = GetListViewBase();
			// With no owning ListViewBase the item falls back to the single-select state.
			var useMultiSelectStates = parentListViewBase?.MultiSelectEnabled ?? false;
			var state = useMultiSelectStates ? "MultiSelectEnabled" : "MultiSelectDisabled";
			VisualStateManager.GoToState(this, state, useTransitions);
		}

		/// <summary>
		/// Indicates whether the element is currently pressed.
		/// </summary>
		public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            private set { SetValue(IsPressedPropertyKey, value); }
        }

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);

			// A resize while a drag is held can move the bounds under the cursor, so the pressed
			// state is worked out again.
			if (IsMouseCaptured && Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed)
			{
				UpdateIsPressed();
			}
		}

		/// <summary>
		/// True when there is no focus scope or the scope is the root of its visual tree;
		/// OnLostMouseCapture only clears keyboard focus when this is false.
		/// </summary>
		private bool HasFocus()
		{
			var focusScope = FocusManager.GetFocusScope(this) as Visual;
			return focusScope == null ||
							(VisualTreeHelper.GetParent(focusScope) == null);
		}

		/// <summary>
		/// Called before the <see cref="E:System.Windows.IInputElement.LostMouseCapture" /> event occurs.
		/// </summary>
		/// <param name="e">The event data for the <see cref="E:System.Windows.IInputElement.LostMouseCapture" /> event.</param>
		protected override void OnLostMouseCapture(MouseEventArgs e)
		{
			base.OnLostMouseCapture(e);

			// Capture changes raised for child elements are ignored; only losing this element's
			// own capture ends the press.
			if (e.OriginalSource == this)
            {
                if (IsKeyboardFocused && !HasFocus())
                {
                    Keyboard.Focus(null);
                }

                IsPressed = false;
            }
        }

        /// <summary>
        /// Updates the value of <see cref="IsPressed"/> by examines the current mouse state.
        /// </summary>
        protected virtual void UpdateIsPressed()
        {
            // Checks the pointer against the item's own bounds, from (0,0) to RenderSize, since
            // IsMouseOver alone stays true while the mouse is captured.
            bool isMouseOnElement =
               new Rect(new Point(), RenderSize)
                 .Contains(Mouse.GetPosition(this));
            if ((Mouse.LeftButton == MouseButtonState.Pressed) &&
                  IsMouseOver &&
                  isMouseOnElement)
            {
                // The value is only written when it changes, which avoids a redundant property
                // change notification.
                if (!IsPressed)
                {
                    IsPressed = true;
                }
            }
            else
            {
                IsPressed = false;
            }
        }

		/// <summary>
		/// Called before the System.Windows.UIElement.MouseLeftButtonDown event occurs.
		/// </summary>
		/// <param name="e">The event data for the System.Windows.UIElement.MouseLeftButtonDown event.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (!e.Handled)
			{
				// The event is marked handled before the base call, which keeps the base
				// ListBoxItem from running its own selection on mouse down; selection happens on
				// mouse up.
				e.Handled = true;
				Focus();
				if (e.ButtonState == MouseButtonState.Pressed)
				{
					CaptureMouse();
					// CaptureMouse can fail, for example when another element holds capture, so
					// the press is only recorded when capture actually succeeded.
					if (IsMouseCaptured)
					{
						if (e.ButtonState == MouseButtonState.Pressed)
						{
							if (!IsPressed)
							{
								IsPressed = true;
							}
						}
						else
						{
							ReleaseMouseCapture();
						}
					}
				}
			}

			base.OnMouseLeftButtonDown(e);
		}

        /// <summary>
        /// Called before the System.Windows.UIElement.MouseLeftButtonUp event occurs.
        /// </summary>
        /// <param name="e">The event data for the System.Windows.UIElement.MouseLeftButtonUp event.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
			if (!e.Handled)
			{
				e.Handled = true;
				// The press state is read before releasing capture, because releasing raises
				// LostMouseCapture, and that clears IsPressed.
				bool wasPressed = IsPressed;
				if (IsMouseCaptured)
				{
					ReleaseMouseCapture();
				}
				if (wasPressed)
				{
					// Selection is updated before the command runs, so the command sees the new
					// selection.
					GetListViewBase()?.HandleItemClicked(this, MouseButton.Left);
					// The Command runs only when the owning list has item clicks enabled; an item
					// without a ListViewBase owner never runs it.
					if (GetListViewBase()?.IsItemClickEnabled ?? false)
					{
						var item = Command;
						object parameter = CommandParameter;
						if (null != item && item.CanExecute(parameter))
						{
							item.Execute(parameter);
						}
					}
				}

				// Brings IsPressed back in line with the current button and pointer state after
				// the release.
				UpdateIsPressed();
			}

			base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.MouseLeave"/> event occurs.
        /// </summary>
        /// <param name="e">The event data for the System.Windows.UIElement.MouseLeave event.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateIsPressed();
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.MouseMove"/> event occurs.
        /// </summary>
        /// <param name="e">The event data for the System.Windows.UIElement.MouseMove event.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                UpdateIsPressed();
            }
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.MouseEnter"/> event occurs.
        /// </summary>
        /// <param name="e">The event data for the System.Windows.UIElement.MouseEnter event.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (IsMouseCaptured && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                UpdateIsPressed();
            }
        }

        /// <summary>
        /// A user defined data value that can be passed to the command when it is executed.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// The command to invoke when this item is clicked.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// The target element on which to fire the command.
        /// </summary>
        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the item is currently the most selected one.
        /// </summary>
        public bool IsMostSelected
        {
			get { return (bool)GetValue(IsMostSelectedProperty); }
			set { SetValue(IsMostSelectedProperty, value); }
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.Controls.Control.MouseDoubleClick"/> event occurs.
        /// </summary>
        /// <param name="e">The event data for the System.Windows.Controls.Control.MouseDoubleClick event.</param>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
			var listView = GetListViewBase();
			// Double-clicks are passed to the list only when it opts in; otherwise the event goes
			// through to the base unhandled.
			if (listView != null && listView.IsItemDoubleClickEnabled && !e.Handled)
			{
				e.Handled = true;
				DoubleClickItem();
			}

			base.OnMouseDoubleClick(e);
        }

        private void DoubleClickItem()
        {
            // The list is notified only when the item is a valid container and actually takes
            // focus.
            if (IsValidItemContainer(this) && Focus())
            {
				GetListViewBase()?.HandleItemDoubleClick(this);
            }
        }

        internal static bool IsSelectableItem(object item)
        {
            return item != null && (!(item is Separator));
        }

        /// <summary>
        /// A container counts as valid when it is not a Separator, it has an owning ItemsControl,
        /// and its data item is either the container itself or a non-null item that is not a
        /// Separator. Null or unowned containers are invalid.
        /// </summary>
        internal static bool IsValidItemContainer(DependencyObject container)
        {
            if (container != null)
            {
                if (!IsSelectableItem(container))
                {
                    return false;
                }

                var itemsOwner = ItemsControl.ItemsControlFromItemContainer(container);
                if (itemsOwner != null)
                {
                    var item = itemsOwner.ItemContainerGenerator.ItemFromContainer(container);
                    return (item == container || IsSelectableItem(item));
                }
            }

            return false;
        }
        
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

		private bool mIsTemplateApplied = false;

		#endregion
	}
}
