/*
 * Presents a set of SideBarButton items, deriving from RadioButtons, and exposes a content
 * element, a filmstrip element and a dock side for its template to use. The item container
 * overrides wrap each item that is not already a SideBarButton in a new one. Each prepared button
 * gets a binding of its DockType to the sidebar's DockType, which is removed again when that
 * container is cleared. After the template is applied, the template buttons PART_ExpandButton and
 * PART_CollapseButton are both wired to one handler that flips IsFilmstripExpanded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Core.Enums;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public class SideBar : RadioButtons
    {
        private ButtonBase _buttonExpand;
        private ButtonBase _buttonCollapse;

        /// <summary>
        /// Registered with BindsTwoWayByDefault, so a markup binding on this property writes
        /// changes back to its source without naming Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
          nameof(IsExpanded), typeof(bool), typeof(SideBar),
          new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
          );

        /// <summary>
        /// Also two-way by default, so the flip done by the expand and collapse buttons reaches
        /// whatever source is bound here.
        /// </summary>
        public static readonly DependencyProperty IsFilmstripExpandedProperty = DependencyProperty.Register(
          nameof(IsFilmstripExpanded), typeof(bool), typeof(SideBar),
          new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
          );

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
          nameof(Content), typeof(UIElement), typeof(SideBar), new PropertyMetadata(null)
          );

        public static readonly DependencyProperty FilmstripProperty = DependencyProperty.Register(
          nameof(Filmstrip), typeof(UIElement), typeof(SideBar), new PropertyMetadata(null)
          );

        public static readonly DependencyProperty DockTypeProperty = DependencyProperty.Register(
          nameof(DockType), typeof(DockSidePanel), typeof(SideBar)
          );

        static SideBar()
        {
            // Points the default style key at SideBar, so the theme style for this type supplies
            // the template that holds the PART_ buttons.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SideBar), new FrameworkPropertyMetadata(typeof(SideBar)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already SideBarButton instances serve as their own containers, and
            // any other item gets a new button from GetContainerForItemOverride.
            return item is SideBarButton;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SideBarButton();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var button = element as SideBarButton;
            if (button != null)
            {
                // With Source set to this sidebar, each button follows later DockType changes, and
                // every change reaches the button's OnDockTypeChanged hook.
                button.SetBinding(SideBarButton.DockTypeProperty, new Binding(nameof(DockType)) { Source = this });
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var button = element as SideBarButton;
            if (button != null)
            {
                // Clearing the local values also removes the binding set during prepare, so a
                // button that is removed or reused stops following this sidebar.
                button.ClearValue(IsEnabledProperty);
                button.ClearValue(SideBarButton.DockTypeProperty);
            }
            base.ClearContainerForItemOverride(element, item);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_buttonExpand != null && _buttonCollapse != null)
            {
                // Handlers from a previous template are detached first; if the same buttons were
                // subscribed twice, one click would flip the flag twice and leave it unchanged.
                _buttonExpand.Click -= OnTogglePanel;
                _buttonCollapse.Click -= OnTogglePanel;
            }

            _buttonExpand = GetTemplateChild("PART_ExpandButton") as ButtonBase;
            _buttonCollapse = GetTemplateChild("PART_CollapseButton") as ButtonBase;

            // Wiring happens only when both parts are found, so a template missing either one
            // leaves both buttons without this handler.
            if (_buttonExpand != null && _buttonCollapse != null)
            {
                _buttonExpand.Click += OnTogglePanel;
                _buttonCollapse.Click += OnTogglePanel;
            }
        }

        private void OnTogglePanel(object d, RoutedEventArgs e)
        {
            // Both template buttons call this same toggle, so each click inverts the current value
            // rather than setting a fixed one: starting from false, two clicks end at false again.
            IsFilmstripExpanded = !IsFilmstripExpanded;
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, (bool)value); }
        }

        public bool IsFilmstripExpanded
        {
            get { return (bool)GetValue(IsFilmstripExpandedProperty); }
            set { SetValue(IsFilmstripExpandedProperty, (bool)value); }
        }

        public UIElement Content
        {
            get { return (UIElement)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public UIElement Filmstrip
        {
            get { return (UIElement)GetValue(FilmstripProperty); }
            set { SetValue(FilmstripProperty, value); }
        }

        public DockSidePanel DockType
        {
            get { return (DockSidePanel)GetValue(DockTypeProperty); }
            set { SetValue(DockTypeProperty, value); }
        }
    }
}
