/*
 * Lays out ToolbarSubTabButton tabs in a stack panel and moves a SelectionPointer element under
 * whichever visible tab is checked. On load, every tab gets the same new group name so the tabs
 * act as one radio group, and the control subscribes to each tab's Checked and SizeChanged events.
 * Unload removes those subscriptions again. Sizes are read from the first visible tab into private
 * dependency properties, and the pointer offset is computed from them and the checked tab's index
 * among visible tabs. A tab resizing makes the pointer jump into place, while the control resizing
 * or a tab being checked slides it over 300 ms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.PhotoStudio.Controls.Tabs
{
    [ContentProperty("Tabs")]
    public partial class ToolbarSubTabControl : StackPanel
    {
        /// <summary>
        /// Filled from markup through the ContentProperty attribute; tabs added after Loaded get no
        /// group name and no handlers.
        /// </summary>
        private readonly List<ToolbarSubTabButton> _tabs;

        public List<ToolbarSubTabButton> Tabs
        {
            get { return _tabs; }
        }

        private readonly DoubleAnimation _pointerAnimation;

        public ToolbarSubTabControl()
        {
            _tabs = new List<ToolbarSubTabButton>();
            // One animation object serves every move and only its To value changes, so each move
            // starts from the pointer's current, possibly mid-animation, position.
            _pointerAnimation = new DoubleAnimation { Duration = TimeSpan.FromMilliseconds(300) };
            InitializeComponent();
        }

        /// <summary>
        /// Cached from the first visible tab by InitProperties; GetPointerX reads the width and
        /// margin from here.
        /// </summary>
        private static readonly DependencyProperty TabWidthProperty = DependencyProperty.Register("TabWidth", typeof(double), typeof(ToolbarSubTabControl));

        private double TabWidth
        {
            get { return (double) GetValue(TabWidthProperty); }
            set { SetValue(TabWidthProperty, value); }
        }

        private static readonly DependencyProperty TabHeightProperty = DependencyProperty.Register("TabHeight", typeof(double), typeof(ToolbarSubTabControl));

        private double TabHeight
        {
            get { return (double) GetValue(TabHeightProperty); }
            set { SetValue(TabHeightProperty, value); }
        }

        private static readonly DependencyProperty TabMarginProperty = DependencyProperty.Register("TabMargin", typeof(Thickness), typeof(ToolbarSubTabControl));

        private Thickness TabMargin
        {
            get { return (Thickness) GetValue(TabMarginProperty); }
            set { SetValue(TabMarginProperty, value); }
        }

        // Called at creation time
        private void This_Loaded(object d, RoutedEventArgs e)
        {
            // Initialize properties with default size
            InitProperties();

            // A fresh GUID on each load gives these tabs a group name that no other radio buttons
            // share, so checking one unchecks only its siblings.
            string groupName = Guid.NewGuid().ToString();

            for (int i = 0; i < Tabs.Count; i++)
            {
                ToolbarSubTabButton tab = Tabs[i];
                tab.GroupName = groupName;
                tab.Checked += Tab_Checked;
                tab.SizeChanged += Tab_SizeChanged;
            }

            // Move pointer to first checked tab
            MovePointerImmediately();
        }

        /// <summary>
        /// A tab resizing re-reads the sizes and snaps the pointer without animation.
        /// </summary>
        private void Tab_SizeChanged(object d, SizeChangedEventArgs e)
        {
            // Initialize properties with default size
            InitProperties();
            
            // Move pointer to first checked tab
            MovePointerImmediately();
        }

        /// <summary>
        /// When no tab is visible, the cached values keep what they held before, which is 0 and a
        /// zero margin if they were never set.
        /// </summary>
        private void InitProperties()
        {
            List<ToolbarSubTabButton> visibleTabs = GetVisibleTabs();

            // Get first visible tab sizes
            if (visibleTabs.Count > 0)
            {
                ToolbarSubTabButton tab = visibleTabs[0];
                TabWidth = tab.ActualWidth;
                TabHeight = tab.ActualHeight;
                TabMargin = tab.Margin;
            }
        }

        private void This_Unloaded(object d, RoutedEventArgs e)
        {
            foreach (ToolbarSubTabButton tab in Tabs)
            {
                tab.Checked -= Tab_Checked;
                tab.SizeChanged -= Tab_SizeChanged;
            }
        }

        // Called at creation time and when size changes
        private void This_SizeChanged(object d, SizeChangedEventArgs e)
        {
            // Initialize properties with new size
            InitProperties();

            // Move pointer to first checked tab
            MovePointerAnimated();
        }

        // Called when user select a new tab
        private void Tab_Checked(object d, RoutedEventArgs e)
        {
            MovePointerAnimated();
        }

        private void MovePointerAnimated()
        {
            int index = GetSelectedTabIndex();

            if (index > -1)
            {
                // The target is an absolute offset, so repeated checks of the same tab end at the
                // same place.
                _pointerAnimation.To = GetPointerX(index);

                // Animates X on whichever TranslateTransform MovePointerImmediately last installed
                // as the pointer's RenderTransform.
                SelectionPointer.RenderTransform.BeginAnimation(TranslateTransform.XProperty, _pointerAnimation);
            }
        }

        private int GetSelectedTabIndex()
        {
            List<ToolbarSubTabButton> visibleTabs = GetVisibleTabs();

            // The index counts visible tabs only, matching the visible layout; it is -1 when
            // nothing is checked or the checked tab is hidden, and callers then leave the pointer
            // where it is.
            return visibleTabs.FindIndex(0, visibleTabs.Count, x => x.IsChecked == true);
        }

        private List<ToolbarSubTabButton> GetVisibleTabs()
        {
            return Tabs.Where(x => x.Visibility == Visibility.Visible).ToList();
        }

        // Called when size changes
        private void MovePointerImmediately()
        {
            int index = GetSelectedTabIndex();

            if (index > -1)
            {
                // Replacing the transform instead of setting X drops any animation still running
                // on the old one, so the pointer lands at once.
                SelectionPointer.RenderTransform = new TranslateTransform(GetPointerX(index), 0);
            }
        }

        private double GetPointerX(int index)
        {
            // Assumes every visible tab has the first visible tab's width and margins: with width
            // 40 and margins of 4 and 4, index 2 gives 2 × 48 = 96.
            return index * (TabWidth + TabMargin.Left + TabMargin.Right);
        }
    }
}
