/*
 * Lays out a row of radio-button tabs declared as XAML content and slides a selection pointer
 * under whichever tab is checked. On Loaded, the tabs are put in one group, subscribed and
 * indexed. When a tab is checked, its command runs and the pointer's position and width are
 * animated from the widths of the tabs before it. Unloaded undoes the subscriptions and the index.
 */
namespace Telranix.SolneVo.PhotoStudio.Controls
{
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for MainMenuControl.xaml
    /// </summary>
    [ContentProperty("Tabs")]
    public partial class MainMenuControl : StackPanel, IComponentConnector
    {
        /// <summary>
        /// Filled from XAML content through the ContentProperty attribute. The two 300 ms
        /// animations are reused for every tab change.
        /// </summary>
        private readonly List<RadioButton> _tabs;
        private readonly Dictionary<RadioButton, int> _tabToIndexMap;
        private readonly DoubleAnimation _pointerOnTabAnimation;
        private readonly DoubleAnimation _pointerWidthChangeAnimation;

        public MainMenuControl()
        {
            _tabs = new List<RadioButton>();
            _tabToIndexMap = new Dictionary<RadioButton, int>();
            _pointerOnTabAnimation = new DoubleAnimation { Duration = TimeSpan.FromMilliseconds(300) };
            _pointerWidthChangeAnimation = new DoubleAnimation { Duration = TimeSpan.FromMilliseconds(300) };
            this.InitializeComponent();
        }

        public List<RadioButton> Tabs
        {
            get
            {
                return _tabs;
            }
        }

        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            // A fresh GUID as group name makes these tabs exclusive with each other but not with
            // radio buttons outside this menu.
            string groupName = Guid.NewGuid().ToString();
            for (int index = 0; index < this.Tabs.Count; index++)
            {
                var tab = this.Tabs[index];
                tab.GroupName = groupName;
                tab.Checked += new RoutedEventHandler(OnTabChecked);
                _tabToIndexMap[tab] = index;
            }
        }

        /// <summary>
        /// Unsubscribing and clearing the map lets a later Loaded subscribe again without handling
        /// each Checked event twice.
        /// </summary>
        private void This_Unloaded(object sender, RoutedEventArgs e)
        {
            foreach (var tab in this.Tabs)
            {
                tab.Checked -= OnTabChecked;
            }

            _tabToIndexMap.Clear();
        }

        private void OnTabChecked(object sender, RoutedEventArgs e)
        {
            RadioButton targetTab = (RadioButton)sender;
            targetTab.IsChecked = true;

            if (targetTab.Command != null)
            {
                targetTab.Command.Execute(targetTab.CommandParameter);
            }

            int tabIndex = _tabToIndexMap[targetTab];
            // The offset starts at 4 and adds the widths of all earlier tabs. With widths 80 and
            // 100, checking tab index 2 moves the pointer to 4+80+100 = 184; a 120-wide tab gives
            // a pointer width of 112.
            double horizontalOffset = 4;
            for (int index = 0; index < tabIndex; index++)
            {
                horizontalOffset += this.Tabs[index].ActualWidth;
            }

            _pointerOnTabAnimation.To = horizontalOffset;
            //using default padding 4 pixels
            _pointerWidthChangeAnimation.To = targetTab.ActualWidth - 8;
            // Animates X on the pointer's RenderTransform and Width on the pointer itself, each
            // from its current value.
            this.SelectionPointer.RenderTransform.BeginAnimation(TranslateTransform.XProperty, _pointerOnTabAnimation);
            this.SelectionPointer.BeginAnimation(Border.WidthProperty, _pointerWidthChangeAnimation);
        }
    }
}
