/*
 * An Expander whose header toggle drives IsExpanded only while it is expandable and has content,
 * and which, when it opens to the right, hands itself to an enclosing NavigationForm to be shown
 * as a page. OnApplyTemplate, IsExpandable changes and content changes all go through
 * UpdateExpanderHeader, so the header binding is rebuilt whenever any of its inputs changes.
 * Moving the content into a page empties Content, which drops the binding until NavigationForm.Pop
 * puts the content back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// FormSection
    /// </summary>
    public class FormExpander : Expander
    {
        /// <summary>
        /// Template part named ExpanderHeader; it stays null if the template has no such
        /// ToggleButton, and then UpdateExpanderHeader does nothing.
        /// </summary>
        private ToggleButton _expanderHeader;

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(FormExpander), new PropertyMetadata(null));
        public static readonly DependencyProperty BottomHeaderProperty = DependencyProperty.Register(nameof(BottomHeader), typeof(object), typeof(FormExpander), new PropertyMetadata(null));
        public static readonly DependencyProperty IsExpandableProperty = DependencyProperty.Register(nameof(IsExpandable), typeof(bool), typeof(FormExpander), new PropertyMetadata(true, OnIsExpandableChanged));

        static FormExpander()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FormExpander), new FrameworkPropertyMetadata(typeof(FormExpander)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _expanderHeader = GetTemplateChild("ExpanderHeader") as ToggleButton;

            UpdateExpanderHeader();
        }

        private void UpdateExpanderHeader()
        {
            if (_expanderHeader == null)
            {
                return;
            }

            if (IsExpandable && Content != null)
            {
                // Two-way, so clicking the header sets IsExpanded and code that changes IsExpanded
                // also updates the header.
                _expanderHeader.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(IsExpanded)) { Source = this, Mode = BindingMode.TwoWay });
            }
            else
            {
                // Removing the binding leaves IsChecked unconnected, so clicking the header no
                // longer opens or closes the expander.
                _expanderHeader.ClearValue(ToggleButton.IsCheckedProperty);
            }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public object BottomHeader
        {
            get { return GetValue(BottomHeaderProperty); }
            set { SetValue(BottomHeaderProperty, value); }
        }

        public bool IsExpandable
        {
            get { return (bool)GetValue(IsExpandableProperty); }
            set { SetValue(IsExpandableProperty, value); }
        }

        private static void OnIsExpandableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FormExpander expander = (FormExpander)d;
            expander.OnIsExpandableChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsExpandableChanged(bool oldValue, bool newValue)
        {
            UpdateExpanderHeader();
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            UpdateExpanderHeader();
        }

        protected override void OnExpanded()
        {
            base.OnExpanded();

            // Only right-expanding instances are turned into navigation pages; other directions
            // expand in place.
            if (ExpandDirection == ExpandDirection.Right)
            {
                NavigationForm navigationParent = GetNavigationForm();
                navigationParent?.AddExpanderAsPage(this);
            }
        }
        
        internal NavigationForm GetNavigationForm()
        {
            // The search starts at the visual parent; a null result is handled by the caller's
            // null-conditional call.
            return SharedHelpers.GetAncestorOfType<NavigationForm>(VisualTreeHelper.GetParent(this));
        }
    }
}
