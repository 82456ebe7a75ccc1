/*
 * Extends the WPF expander with its own template settings object, an icon, a right-hand header,
 * background sizing and a validated corner radius. Each time a template is applied, it finds the
 * "ExpanderContent" part, and on every size change of that part it copies the part's actual height
 * and its negation into TemplateSettings for the template to use. OnApplyTemplate jumps straight
 * to a non-animated expand or collapse state. Later expand and collapse calls go through
 * UpdateVisualState, which picks an animated state only for the Down and Up directions and only
 * once a template has been applied.
 */
using System.Windows;
using System.Windows.Controls;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls
{
    public class Expander : System.Windows.Controls.Expander
    {
        /// <summary>
        /// Template part whose size is tracked; it is replaced and resubscribed on each template
        /// application.
        /// </summary>
        private FrameworkElement _expanderContent;
        public static readonly DependencyProperty TemplateSettingsProperty = DependencyProperty.Register("TemplateSettings", typeof(ExpanderTemplateSettings), typeof(Expander), new PropertyMetadata(null));

        public ExpanderTemplateSettings TemplateSettings
        {
            get { return (ExpanderTemplateSettings)GetValue(TemplateSettingsProperty); }
            set { SetValue(TemplateSettingsProperty, value); }
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(IconElement), typeof(Expander), new PropertyMetadata(null));

        public static readonly DependencyProperty RightHeaderProperty = DependencyProperty.Register("RightHeader", typeof(object), typeof(Expander), new PropertyMetadata(null));

        /// <summary>
        /// Points the default style key at this type, so its own theme style is looked up instead
        /// of the base expander's.
        /// </summary>
        static Expander()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Expander), new FrameworkPropertyMetadata(typeof(Expander)));
        }

        public Expander()
        {
            ControlHelper.InitFocusVisualStyle(this);
            // Each instance gets its own settings object because the registered default is null,
            // and UpdateContentHeight writes through TemplateSettings without a null check.
            TemplateSettings = new ExpanderTemplateSettings();
        }

        /// <summary>
        /// Only called from the content part's SizeChanged handler, so _expanderContent is set
        /// whenever this runs. For Right expansion the values are left untouched. Example: content
        /// 120 px high gives ContentHeight 120 and NegativeContentHeight -120.
        /// </summary>
        private void UpdateContentHeight()
        {
            if (ExpandDirection != ExpandDirection.Right)
            {
                TemplateSettings.ContentHeight = _expanderContent.ActualHeight;
                TemplateSettings.NegativeContentHeight = -TemplateSettings.ContentHeight;
            }
        }

        #region Dependency properties
        public IconElement Icon
        {
            get { return (IconElement)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public object RightHeader
        {
            get { return GetValue(RightHeaderProperty); }
            set { SetValue(RightHeaderProperty, value); }
        }
        #endregion

        #region Overriders

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooks the previous template's part first, so a reapplied template neither leaves
            // the old part calling in nor hooks the same handler twice.
            if (_expanderContent != null)
                _expanderContent.SizeChanged -= ExpanderContent_SizeChanged;

            _expanderContent = GetTemplateChild("ExpanderContent") as FrameworkElement;

            if (_expanderContent != null)
                _expanderContent.SizeChanged += ExpanderContent_SizeChanged;

            // Clearing the flag lets later expand and collapse calls change visual states.
            _initialStateChanged = false;

            var rootGrid = GetTemplateChild("RootGrid") as FrameworkElement;
            if (rootGrid != null)
                VisualStateHelper.FixBindings(this, rootGrid);

            // Sets the starting state without transitions so the template matches IsExpanded at
            // once; Right expansion always starts in the collapsed state.
            if (ExpandDirection != ExpandDirection.Right)
                _ = VisualStateManager.GoToState(this, IsExpanded ? "ExpandNoAnimation" : "CollapseNoAnimation", false);
            else
                _ = VisualStateManager.GoToState(this, "CollapseNoAnimation", false);
        }

        private void ExpanderContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateContentHeight();
        }

        #endregion

        #region UI
        /// <summary>
        /// Starts true and is set false in OnApplyTemplate, so UpdateVisualState does nothing until
        /// a template has been applied.
        /// </summary>
        private bool _initialStateChanged = true;

        private void UpdateVisualState(bool useTransitions = true)
        {
            if (!_initialStateChanged)
                ChangeVisualState(useTransitions);
        }

        /// <summary>
        /// Left and Right fall outside the switch, so no state change happens for them. Example: Up
        /// with IsExpanded true goes to "ExpandUp2".
        /// </summary>
        protected virtual void ChangeVisualState(bool useTransitions)
        {

            switch (ExpandDirection)
            {
                case ExpandDirection.Down:
                    _ = VisualStateManager.GoToState(this, IsExpanded ? "ExpandDown2" : "CollapseDown2", useTransitions);
                    break;

                case ExpandDirection.Up:
                    _ = VisualStateManager.GoToState(this, IsExpanded ? "ExpandUp2" : "CollapseUp2", useTransitions);
                    break;
            }
        }

        /// <summary>
        /// The base call raises Expanded before the visual state is updated.
        /// </summary>
        protected override void OnExpanded()
        {
            base.OnExpanded();
            UpdateVisualState();
        }

        protected override void OnCollapsed()
        {
            base.OnCollapsed();
            UpdateVisualState();
        }

        #endregion

        #region BackgroundSizing Dependency Property

        /// <summary>
        /// Background separate from border
        /// </summary>
        public BackgroundSizing BackgroundSizing
        {
            get
            {
                return (BackgroundSizing)GetValue(BackgroundSizingProperty);
            }
            set
            {
                SetValue(BackgroundSizingProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for BackgroundSizing.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BackgroundSizingProperty =
            DependencyProperty.Register("BackgroundSizing", typeof(BackgroundSizing), typeof(Expander), new PropertyMetadata(BackgroundSizing.InnerBorderEdge));

        #endregion

        /// <summary>
        /// Corner radius of border
        /// </summary>
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> for CornerRadius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Expander),
            new PropertyMetadata(new CornerRadius()), IsCornerRadiusValid);

        /// <summary>
        /// Validate callback for CornerRadius; a false result makes SetValue throw and keeps the
        /// previous value.
        /// </summary>
        private static bool IsCornerRadiusValid(object value)
        {
            return ((CornerRadius)value).IsValid(false, false, false, false);
        }
    }
}
