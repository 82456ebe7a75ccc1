/*
 * Defines a radio button for the sidebar that chooses its visual state in code among
 * CheckedNormal, UncheckedPointerOver and UncheckedNormal, together with a small settings object
 * its template can bind to. State changes are held back from construction until OnApplyTemplate
 * has looked up the template parts. After that, the state is refreshed on check, uncheck, mouse
 * enter and mouse leave. The width of the template's BackgroundRectangle feeds ExpandedLength in
 * the settings object, and DockType changes are forwarded to a virtual hook.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Helpers;
using Telranix.SolneVo.PhotoStudio.Core.Enums;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// Carries a value computed in code for the button's template; outside code can read
    /// ExpandedLength, but its setter is internal to this assembly.
    /// </summary>
    public sealed class SideBarButtonTemplateSettings : DependencyObject
    {
        #region Declarations

        /// <summary>
        /// Read-only registration means only holders of this key can set the value. It stays at 0
        /// until the first size change of the background rectangle is seen.
        /// </summary>
        private static readonly DependencyPropertyKey ExpandedLengthPropertyKey = DependencyProperty.RegisterReadOnly(
          nameof(ExpandedLength), typeof(double), typeof(SideBarButtonTemplateSettings), new PropertyMetadata((double)0)
          );
        public static readonly DependencyProperty ExpandedLengthProperty = ExpandedLengthPropertyKey.DependencyProperty;

        #endregion

        #region Properties

        public double ExpandedLength
        {
            get { return (double)GetValue(ExpandedLengthProperty); }
            internal set { SetValue(ExpandedLengthPropertyKey, value); }
        }

        #endregion
    }

    public class SideBarButton : RadioButton
    {
        #region Members

        /// <summary>
        /// True from construction until OnApplyTemplate, so check and mouse events that arrive
        /// before the template exists make no VisualStateManager calls.
        /// </summary>
        protected bool VisualStateChangeSuspended;
        private FrameworkElement _backgroundRectangle;

        #endregion

        #region Constructors

        public SideBarButton()
        {
            VisualStateChangeSuspended = true;
            // TemplateSettingsProperty has a null default, so each button creates its own settings
            // object here; an object given as a metadata default would be one instance shared by
            // all buttons.
            TemplateSettings = new SideBarButtonTemplateSettings();
        }

        #endregion

        #region Dependency properties

        private static readonly DependencyPropertyKey TemplateSettingsPropertyKey = DependencyProperty.RegisterReadOnly(
          nameof(TemplateSettings), typeof(SideBarButtonTemplateSettings), typeof(SideBarButton), new PropertyMetadata()
          );
        public static readonly DependencyProperty TemplateSettingsProperty = TemplateSettingsPropertyKey.DependencyProperty;

        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register(
          nameof(IconSource), typeof(IconSource), typeof(SideBarButton), new PropertyMetadata(null)
          );

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
          nameof(IsExpanded), typeof(bool), typeof(SideBarButton), new PropertyMetadata(false)
          );

        public static readonly DependencyProperty DockTypeProperty = DependencyProperty.Register(
          nameof(DockType), typeof(DockSidePanel), typeof(SideBarButton), new PropertyMetadata(default(DockSidePanel), OnDockTypeChanged)
          );

        #endregion

        #region Methods - Override

        static SideBarButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SideBarButton), new FrameworkPropertyMetadata(typeof(SideBarButton)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_backgroundRectangle != null)
                _backgroundRectangle.SizeChanged -= OnBackgroundRectangleSizeChanged;
            // The previous rectangle's handler is removed first, so a replaced template stops
            // feeding ExpandedLength.
            _backgroundRectangle = GetTemplateChild("BackgroundRectangle") as FrameworkElement;
            if (_backgroundRectangle != null)
                _backgroundRectangle.SizeChanged += OnBackgroundRectangleSizeChanged;

            var rootElement = GetTemplateChild("RootGrid") as FrameworkElement;
            if (rootElement != null)
                VisualStateHelper.FixBindings(this, rootElement);

            // Lifting the suspension and updating without transitions makes the button show its
            // current state at once instead of animating into it.
            VisualStateChangeSuspended = false;
            UpdateVisualState(false);
        }

        private void OnBackgroundRectangleSizeChanged(object d, SizeChangedEventArgs e)
        {
            // Keeps the largest width seen, so the value never shrinks: widths of 40, 120 and then
            // 80 leave ExpandedLength at 40, then 120, then 120.
            TemplateSettings.ExpandedLength = System.Math.Max(TemplateSettings.ExpandedLength, e.NewSize.Width);
        }

        public void UpdateVisualState(bool useTransitions = true)
        {
            if (!VisualStateChangeSuspended)
                ChangeVisualState(useTransitions);
        }

        /// <summary>
        /// Shaped as a property-changed callback; it casts d to SideBarButton and refreshes with
        /// transitions.
        /// </summary>
        protected static void OnUpdateVisualState(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SideBarButton)d).UpdateVisualState(true);
        }

        protected virtual void ChangeVisualState(bool useTransitions)
        {
            // IsChecked is a nullable bool, so only true selects CheckedNormal. Both null and
            // false fall to the unchecked branch, where the pointer decides between the two
            // remaining states.
            if (IsChecked == true)
                VisualStateManager.GoToState(this, "CheckedNormal", useTransitions);
            else
            {
                if (IsMouseOver)
                    VisualStateManager.GoToState(this, "UncheckedPointerOver", useTransitions);
                else
                    VisualStateManager.GoToState(this, "UncheckedNormal", useTransitions);
            }
        }

        /// <summary>
        /// Each of the four input overrides lets the base class run first, then picks the state
        /// with transitions from the values of IsChecked and IsMouseOver at that moment.
        /// </summary>
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            UpdateVisualState();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            UpdateVisualState();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateVisualState();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateVisualState();
        }
        #endregion

        #region Properties

        public SideBarButtonTemplateSettings TemplateSettings
        {
            get { return (SideBarButtonTemplateSettings)GetValue(TemplateSettingsProperty); }
            internal set => SetValue(TemplateSettingsPropertyKey, value);
        }

        public IconSource IconSource
        {
            get { return (IconSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public DockSidePanel DockType
        {
            get { return (DockSidePanel)GetValue(DockTypeProperty); }
            set { SetValue(DockTypeProperty, value); }
        }

        /// <summary>
        /// Registered as the DockTypeProperty change callback, so it runs on every value change,
        /// including those coming through the sidebar's binding. It forwards the typed old and new
        /// values to the virtual overload.
        /// </summary>
        private static void OnDockTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SideBarButton)d).OnDockTypeChanged((DockSidePanel)e.OldValue, (DockSidePanel)e.NewValue);
        }

        /// <summary>
        /// Empty here; a derived class can override it to react when the dock side changes.
        /// </summary>
        protected virtual void OnDockTypeChanged(DockSidePanel oldValue, DockSidePanel newValue)
        {
        }

        #endregion
    }
}
