/*
 * Groups ToolbarTopTabButton tabs in a stack panel and controls one shared Underline element. On
 * load, it gives the tabs a common new group name and subscribes to their Checked events. Whenever
 * a tab becomes checked, the underline is shown or collapsed according to that tab's
 * IsUnderlineVisibleOnSelected flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.PhotoStudio.Controls.Tabs
{
    [ContentProperty("Tabs")]
     public partial class ToolbarTopTabControl : StackPanel
    {
        private readonly List<ToolbarTopTabButton> _tabs;

        public List<ToolbarTopTabButton> Tabs
        {
            get { return _tabs; }
        }

        public ToolbarTopTabControl()
        {
            _tabs = new List<ToolbarTopTabButton>();
            InitializeComponent();
        }

        private void This_Loaded(object d, RoutedEventArgs e)
        {
            // A fresh GUID keeps this group apart from every other radio group in the window.
            string groupName = Guid.NewGuid().ToString();

            foreach (ToolbarTopTabButton tab in Tabs)
            {
                tab.GroupName = groupName;
                tab.Checked += Tab_Checked;

                if (tab.IsChecked == true)
                {
                    // The tab was already checked before the subscription, so no Checked event
                    // will come for it; calling the handler directly applies its underline setting
                    // at load.
                    Tab_Checked(tab, e);     
                }
            }
        }

        private void Tab_Checked(object d, RoutedEventArgs e)
        {
            ToolbarTopTabButton tab = (ToolbarTopTabButton) d;

            // Collapsed rather than Hidden, so a hidden underline also gives up its layout space
            // in the panel.
            Underline.Visibility = tab.IsUnderlineVisibleOnSelected ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
