/*
 * Shows RadioButton tabs inside a rounded border and slides a SelectionPointer element to the
 * checked tab over 300 ms. On load, it caches the first tab's size, puts all tabs into one new
 * radio group, records each tab's position in a lookup, and moves the pointer to any tab that is
 * already checked. Checking a tab later looks up its position and animates the pointer to the
 * position times the cached width. Unloading detaches the handlers and empties the lookup, so a
 * later load rebuilds it from scratch.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.PhotoStudio.Controls.Tabs
{
    [ContentProperty("Tabs")]
    public partial class ToolbarTabControl : Border
    {
        private readonly List<RadioButton> _tabs;

        public List<RadioButton> Tabs
        {
            get { return _tabs; }
        }

        /// <summary>
        /// Maps each tab to its position in Tabs, so Tab_Checked can find the sender's index
        /// without searching the list.
        /// </summary>
        private readonly Dictionary<RadioButton, int> _tabsLookup;

        private readonly DoubleAnimation _pointerAnimation;

        public ToolbarTabControl()
        {
            _tabs = new List<RadioButton>();
            _tabsLookup = new Dictionary<RadioButton, int>();
            _pointerAnimation = new DoubleAnimation { Duration = TimeSpan.FromMilliseconds(300) };
            InitializeComponent();
        }

        private static readonly DependencyProperty TabWidthProperty = DependencyProperty.Register("TabWidth", typeof(double), typeof(ToolbarTabControl));

        private double TabWidth
        {
            get { return (double) GetValue(TabWidthProperty); }
            set { SetValue(TabWidthProperty, value); }
        }

        private static readonly DependencyProperty TabHeightProperty = DependencyProperty.Register("TabHeight", typeof(double), typeof(ToolbarTabControl));

        private double TabHeight
        {
            get { return (double) GetValue(TabHeightProperty); }
            set { SetValue(TabHeightProperty, value); }
        }

        /// <summary>
        /// Overrides the Border defaults for this type only: padding 4, height 40, and a corner
        /// radius of 20, which is half that height.
        /// </summary>
        static ToolbarTabControl()
        {
            // Border default values
            PaddingProperty.OverrideMetadata(typeof(ToolbarTabControl), new FrameworkPropertyMetadata(new Thickness(4)));
            HeightProperty.OverrideMetadata(typeof(ToolbarTabControl), new FrameworkPropertyMetadata(40.0));
            CornerRadiusProperty.OverrideMetadata(typeof(ToolbarTabControl), new FrameworkPropertyMetadata(new CornerRadius(20)));
        }

        private void This_Loaded(object d, RoutedEventArgs e)
        {
            // Initialize properties with default size
            if (Tabs.Count > 0)
            {
                // Every tab is assumed to share the first tab's width; hidden tabs still count
                // toward positions, unlike in the sub tab control.
                TabWidth = Tabs[0].ActualWidth;
                TabHeight = Tabs[0].ActualHeight;
            }

            string groupName = Guid.NewGuid().ToString();

            for (int i = 0; i < Tabs.Count; i++)
            {
                RadioButton tab = Tabs[i];
                tab.GroupName = groupName;
                tab.Checked += Tab_Checked;
                _tabsLookup[tab] = i;

                // Move pointer to first checked tab
                if (tab.IsChecked == true)
                {
                    // Even the starting position is animated, sliding from wherever the pointer's
                    // transform currently sits.
                    AnimatePointer(i, TabWidth);
                }
            }
        }

        private void This_Unloaded(object d, RoutedEventArgs e)
        {
            foreach (RadioButton tab in Tabs)
            {
                tab.Checked -= Tab_Checked;
            }

            _tabsLookup.Clear();
        }

        private void Tab_Checked(object d, RoutedEventArgs e)
        {
            RadioButton tab = (RadioButton) d;
            // The indexer throws for a tab that was not registered on load, such as one added to
            // Tabs afterwards.
            int index = _tabsLookup[tab];

            AnimatePointer(index, TabWidth);
        }

        private void AnimatePointer(int index, double tabWidth)
        {
            // No margin term here: index 3 with a tab width of 60 places the pointer at 180.
            _pointerAnimation.To = index * tabWidth; 

            SelectionPointer.RenderTransform.BeginAnimation(TranslateTransform.XProperty, _pointerAnimation);
        }
    }
}
