/*
 * Presents a selector's items as toggle buttons and keeps each button's IsChecked in step with
 * SelectedIndex in both directions. Button Checked and Unchecked handlers, attached while a
 * container is prepared and removed when it is cleared, route user clicks through Select, which
 * raises SelectionChanging and can be cancelled. OnSelectionChanged handles the other direction,
 * when the selection is changed from outside. All of these paths share the m_bInSelect flag, so
 * the IsChecked writes they make do not feed back into one another. Key and focus overrides move
 * focus between containers and send keyboard focus that enters the control to the selected item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Radio Buttons custom Selector component
    /// </summary>
    public partial class RadioButtons : Selector
    {
        /// <summary>
        /// Indicates whether the given item is its own container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Any ToggleButton item is used as its own container, while every other item gets a
            // new RadioButton from GetContainerForItemOverride.
            return item is ToggleButton;
        }

        /// <summary>
        /// Creates or identifies the element that is used to display the given item.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadioButton();
        }

        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ToggleButton toggleButton = element as ToggleButton;
            if (toggleButton != null)
            {
                toggleButton.Checked -= toggleButton_Checked;
                toggleButton.Unchecked -= toggleButton_Unchecked;
                int index = ItemContainerGenerator.IndexFromContainer(toggleButton);
                // An item that arrives already checked takes the selection. An unchecked container
                // at the selected index is checked, so a selection made before the container
                // existed becomes visible.
                if (toggleButton.IsChecked == true)
                {
                    Select(index);
                }
                else
                {
                    if (SelectedIndex == index)
                    {
                        toggleButton.IsChecked = true;
                    }
                }
                toggleButton.Checked += toggleButton_Checked;
                toggleButton.Unchecked += toggleButton_Unchecked;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:PreviewKeyDown"/> routed event by invoking handling class handlers attached to <see cref="T:System.Windows.UIElement"/> then attached to <see cref="T:System.Windows.ContentElement"/> objects.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Only arrow keys are handled, and all other keys keep their default handling. When
            // focus cannot move, the key is marked handled only if the source is already the first
            // item (for Left/Up) or the last item (for Right/Down).
            switch (e.Key)
            {
                case Key.Left:
                case Key.Up:
                    if (MoveFocusUp())
                    {
                        // Mark as handled
                        e.Handled = true;
                    }
                    else
                    {
                        // Check if we are in the first item
                        e.Handled = CheckLast(true, e.OriginalSource);
                    }
                    break;
                case Key.Right:
                case Key.Down:
                    if (MoveFocusDown())
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        // With three items and focus on index 2, Down finds no next container,
                        // CheckLast(false) compares against index 2 and returns true, so the key
                        // is consumed.
                        e.Handled = CheckLast(false, e.OriginalSource);
                    }
                    break;
            }
        }

        private bool MoveFocusDown()
        {
            return MoveFocus(1);
        }

        private bool MoveFocusUp()
        {
            return MoveFocus(-1);
        }

        private bool MoveFocus(int direction)
        {
            // Returns false when the focused element is not one of this control's containers,
            // because IndexFromContainer then gives -1.
            UIElement element = Keyboard.FocusedElement as UIElement;
            if (element != null)
            {
                int index = ItemContainerGenerator.IndexFromContainer(element);
                if (index >= 0)
                {
                    // Calculate the new index
                    index += direction;
                    int count = Items.Count;
                    // Move focus while the new index is valid
                    for (; index >= 0 && index < count; index += direction)
                    {
                        UIElement newfocuselement = ItemContainerGenerator.ContainerFromIndex(index) as UIElement;
                        if (newfocuselement != null)
                        {
                            Control control = newfocuselement as Control;
                            if (control != null && control.Focus())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private bool CheckLast(bool bFirst, object @object)
        {
            UIElement element = @object as UIElement;
            if (element != null)
            {
                int count = Items.Count;

                // bFirst selects index 0, and otherwise the last index, count - 1.
                int index = bFirst ? 0 : count - 1;
                if (ItemContainerGenerator.IndexFromContainer(element) == index)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Set while Select or OnSelectionChanged writes selection or IsChecked state. It makes the
        /// toggle handlers and any nested selection sync return early.
        /// </summary>
        private bool m_bInSelect;

        /// <summary>
        /// Called when SelectionChanged event is raised on a selector.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // A change made by Select runs while the flag is set, so this sync is skipped and
            // Select updates the buttons itself. Any other change, such as setting SelectedIndex
            // directly, is mirrored here.
            if (!m_bInSelect)
            {
                m_bInSelect = true;
                try
                {
                    // Only the first added item and the first removed item are synced, and items
                    // without a realized ToggleButton container are skipped.
                    if (e.AddedItems?.Count > 0)
                    {
                        if (ItemContainerGenerator.ContainerFromItem(e.AddedItems[0]) is ToggleButton element)
                        {
                            element.IsChecked = true;
                        }
                    }
                    if (e.RemovedItems?.Count > 0)
                    {
                        if (ItemContainerGenerator.ContainerFromItem(e.RemovedItems[0]) is ToggleButton element)
                        {
                            element.IsChecked = false;
                        }
                    }
                }
                finally
                {
                    m_bInSelect = false;
                }
            }
        }

        private void Select(int index)
        {
            // A request that matches the current index, or that arrives while a selection update
            // is already running, does nothing.
            if (m_bInSelect || this.SelectedIndex == index) return;
            m_bInSelect = true;
            try
            {
                int previousIndex = SelectedIndex;

                object oldItem = null;
                object newItem = null;
                if (index != -1)
                {
                    newItem = Items[index];
                }
                if (previousIndex != -1)
                {
                    oldItem = Items[previousIndex];
                }

                // Handlers receive the old and new items rather than indexes, and a null item
                // stands for index -1.
                var e = new RadioButtonsSelectionChangingEventArgs(oldItem, newItem);

                SelectionChanging?.Invoke(this, e);

                if (!e.Cancel)
                {
                    SelectedIndex = index;
                }
                else
                {
                    previousIndex = index;
                }

                if (SelectedIndex != -1)
                {
                    // When not cancelled, the new button is checked and the previous one is
                    // unchecked. For example, moving from 0 to 2 checks 2 and unchecks 0.
                    if (ItemContainerGenerator.ContainerFromIndex(SelectedIndex) is ToggleButton element)
                    {
                        element.IsChecked = true;
                    }
                }
                if (previousIndex != -1)
                {
                    if (ItemContainerGenerator.ContainerFromIndex(previousIndex) is ToggleButton element)
                    {
                        element.IsChecked = false;
                    }
                }
            }
            finally
            {
                m_bInSelect = false;
            }

        }

        void toggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // This ignores unchecks caused by Select or OnSelectionChanged themselves.
            if (m_bInSelect) return;
            if (ItemContainerGenerator.IndexFromContainer(sender as DependencyObject) == SelectedIndex)
            {
                // Unchecking the selected button clears the selection, unless another button is
                // already checked and its Checked handler will move the selection. Unchecking any
                // other button leaves it alone.
                for (int i = 0; i < Items.Count; i++)
                {
                    if (ItemContainerGenerator.ContainerFromIndex(i) is ToggleButton other && other != sender && other.IsChecked == true)
                    {
                        return;
                    }
                }
                Select(-1);
            }
        }

        void toggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // The guard stops the IsChecked = true writes made inside Select from starting a
            // second selection.
            if (m_bInSelect) return;

            int index = ItemContainerGenerator.IndexFromContainer(sender as DependencyObject);
            Select(index);
        }

        /// <summary>
        /// Event raised when the selection is about to change.
        /// </summary>
        public event TypedEventHandler<RadioButtons, RadioButtonsSelectionChangingEventArgs> SelectionChanging;


        /// <summary>
        /// Removes the specified container as the container for the specified item.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            ToggleButton toggleButton = element as ToggleButton;
            if (toggleButton != null)
            {
                // The handlers are detached so a container that has left the list can no longer
                // change the selection.
                toggleButton.Checked -= toggleButton_Checked;
                toggleButton.Unchecked -= toggleButton_Unchecked;
                // A checked container being removed gives up the selection, and Select(-1) raises
                // SelectionChanging with a null new item.
                if (toggleButton.IsChecked == true)
                {
                    Select(-1);
                }
            }
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.Input.Keyboard.GotKeyboardFocus"/> event occurs
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);

            // Focus that arrives by mouse is left where it landed, and only keyboard arrival is
            // redirected.
            if (InputManager.Current.MostRecentInputDevice is KeyboardDevice)
            {
                // Prevent double-route.
                if (e.OldFocus != null && !IsAncestorOf(e.OldFocus as DependencyObject) && SelectedIndex != -1)
                {
                    // Focus coming from outside the control, for example by Tab, moves to the
                    // selected item's container. When nothing is selected, or that container is
                    // not realized, focus stays where it went.
                    if (ItemContainerGenerator.ContainerFromIndex(SelectedIndex) is Control element)
                    {
                        if (element.Focus())
                        {
                            e.Handled = true;
                        }
                    }
                }
            }
        }
    }
}
