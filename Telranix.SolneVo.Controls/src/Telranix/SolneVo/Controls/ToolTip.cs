/*
 * A WPF tooltip that adds styling properties and positions itself through a custom popup placement
 * callback instead of the built-in placement modes. The constructor installs PlacePopup as the
 * CustomPopupPlacementCallback, and a change to CustomPlacement switches Placement to Custom so
 * that WPF calls it. PlacePopup combines CustomPlacement, PlacementMargin, Depth and
 * IsShadowEnabled into offsets relative to the target, all shifted up and left by the same
 * shadow-based vector. Reposition calls the hosting Popup's non-public Reposition method by
 * reflection, keeping the looked-up MethodInfo in a static field shared by every instance.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls
{
    public class ToolTip : System.Windows.Controls.ToolTip
    {
        /// <summary>
        /// Values that no case in PlacePopup matches, including this default of Auto, take the
        /// default branch, which offers a position below the target and then one above it.
        /// </summary>
        public static readonly DependencyProperty CustomPlacementProperty =
            DependencyProperty.Register("CustomPlacement", typeof(FlyoutPlacementMode), typeof(ToolTip), new PropertyMetadata(defaultValue: FlyoutPlacementMode.Auto, OnCustomPlacementPropertyChanged));

        /// <summary>
        /// Depth is turned into an offset in PlacePopup only while IsShadowEnabled is true;
        /// otherwise the shadow term is zero.
        /// </summary>
        public static readonly DependencyProperty DepthProperty =
            DependencyProperty.Register("Depth", typeof(double), typeof(ToolTip), new PropertyMetadata(defaultValue: 16.0));

        public static readonly DependencyProperty IsShadowEnabledProperty =
            DependencyProperty.Register("IsShadowEnabled", typeof(bool), typeof(ToolTip), new PropertyMetadata(defaultValue: true));

        public static readonly DependencyProperty BackgroundSizingProperty =
            DependencyProperty.Register("BackgroundSizing", typeof(BackgroundSizing), typeof(ToolTip), new PropertyMetadata(defaultValue: BackgroundSizing.InnerBorderEdge));

        /// <summary>
        /// ValidateCornerRadius runs on every assignment, and WPF throws an ArgumentException from
        /// SetValue when it returns false.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ToolTip), new PropertyMetadata(defaultValue: default(CornerRadius)), ValidateCornerRadius);

        public static readonly DependencyProperty ContentTransitionsProperty =
            DependencyProperty.Register("ContentTransitions", typeof(TransitionCollection), typeof(ToolTip), new PropertyMetadata(defaultValue: null));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(ToolTip), new PropertyMetadata(defaultValue: null));

        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(ToolTip), new PropertyMetadata(defaultValue: null));

        /// <summary>
        /// PlacePopup reads only the side that faces the target: Bottom when the popup is above,
        /// Top when below, Right when left and Left when right. The Full and Center cases ignore
        /// it.
        /// </summary>
        public static readonly DependencyProperty PlacementMarginProperty =
            DependencyProperty.Register("PlacementMargin", typeof(Thickness), typeof(ToolTip), new PropertyMetadata(defaultValue: new Thickness(0)));

        /// <summary>
        /// Static constructor of the class
        /// </summary>
        static ToolTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolTip), new FrameworkPropertyMetadata(typeof(ToolTip)));
        }

        /// <summary>
        /// Public constructor of the class
        /// </summary>
        public ToolTip()
        {
            // WPF consults this callback only while Placement is Custom. That is set in
            // OnCustomPlacementChanged, which runs only when CustomPlacement changes value, so
            // leaving the default Auto does not set it.
            CustomPopupPlacementCallback = PlacePopup;
        }

        /// <summary>
        /// Gets or sets the tooltip placement mode
        /// </summary>
        public FlyoutPlacementMode CustomPlacement
        {
            get { return (FlyoutPlacementMode)GetValue(CustomPlacementProperty); }
            set { SetValue(CustomPlacementProperty, value); }
        }

        private static void OnCustomPlacementPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ToolTip flyout = (ToolTip)sender;
            // Forwards to the virtual handler; an override that skips the base call also skips
            // switching Placement to Custom.
            flyout.OnCustomPlacementChanged((FlyoutPlacementMode)args.OldValue, (FlyoutPlacementMode)args.NewValue);
        }

        /// <summary>
        /// Both arguments are ignored; any change in either direction has the same effect.
        /// </summary>
        protected virtual void OnCustomPlacementChanged(FlyoutPlacementMode oldValue, FlyoutPlacementMode newValue)
        {
            // Setting PlacementMode is required for PlacePopup callback to work correctly
            Placement = PlacementMode.Custom;
        }

        /// <summary>
        /// Gets or sets the depth
        /// </summary>
        public double Depth
        {
            get { return (double)GetValue(DepthProperty); }
            set { SetValue(DepthProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the shadow is enabled
        /// </summary>
        public bool IsShadowEnabled
        {
            get { return (bool)GetValue(IsShadowEnabledProperty); }
            set { SetValue(IsShadowEnabledProperty, value); }
        }

        /// <summary>
        /// Each returned point is relative to the target's top-left corner. For example, with a
        /// 100x40 popup, a 60x20 target, Depth 16, PixelsPerDip 1.5 and the shadow enabled: shadow
        /// is 24 and popupOffset is (-21.6, -21.6). For Top with a zero margin, x is (60 - 100) *
        /// 0.5 = -20 and y is -40, which gives (-41.6, -61.6).
        /// </summary>
        public CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
        {
            DpiScale dpiScaling = this.GetDpi();
            // Multiplying by PixelsPerDip scales Depth by the current DPI, so the shadow shift
            // follows the display scaling.
            double shadow = IsShadowEnabled ? Depth * dpiScaling.PixelsPerDip : 0;
            // The same shift is added to every case below, moving the popup up and left by 0.9 of
            // the scaled shadow.
            Vector popupOffset = new Vector(-0.9 * shadow, -0.9 * shadow);
            Thickness margin = PlacementMargin;
            // Every case except the default returns a single candidate. The primary axis is
            // Vertical for placements above or below the target and Horizontal for placements
            // beside it. WPF uses that axis when it has to move a candidate that does not fit on
            // screen.
            switch (CustomPlacement)
            {
                case FlyoutPlacementMode.Top:
                    return new CustomPopupPlacement[] 
                    { 
                        new CustomPopupPlacement(popupOffset + new Point((targetSize.Width - popupSize.Width) * 0.5, -popupSize.Height - margin.Bottom), PopupPrimaryAxis.Vertical), 
                    };

                case FlyoutPlacementMode.Bottom:
                    return new CustomPopupPlacement[] 
                    { 
                        new CustomPopupPlacement(popupOffset + new Point((targetSize.Width - popupSize.Width) * 0.5, targetSize.Height + margin.Top), PopupPrimaryAxis.Vertical), 
                    };

                case FlyoutPlacementMode.Left:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point(-popupSize.Width - margin.Right, (targetSize.Height - popupSize.Height) * 0.5), PopupPrimaryAxis.Horizontal),
                    };

                case FlyoutPlacementMode.Right:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point(targetSize.Width + margin.Left, (targetSize.Height - popupSize.Height) * 0.5), PopupPrimaryAxis.Horizontal),
                    };

                // The edge-aligned cases pin one popup edge to the matching target edge instead of
                // centring. Left-aligned cases use x = 0, and right-aligned cases use targetWidth
                // - popupWidth.
                case FlyoutPlacementMode.TopEdgeAlignedLeft:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point(0, -popupSize.Height - margin.Bottom), PopupPrimaryAxis.Vertical),
                    };

                case FlyoutPlacementMode.TopEdgeAlignedRight:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point(targetSize.Width - popupSize.Width, -popupSize.Height - margin.Bottom), PopupPrimaryAxis.Vertical),
                    };

                case FlyoutPlacementMode.BottomEdgeAlignedLeft:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point(0, targetSize.Height + margin.Top), PopupPrimaryAxis.Vertical),
                    };

                case FlyoutPlacementMode.BottomEdgeAlignedRight:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point(targetSize.Width - popupSize.Width, targetSize.Height + margin.Top), PopupPrimaryAxis.Vertical),
                    };

                case FlyoutPlacementMode.LeftEdgeAlignedTop:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point(-popupSize.Width - margin.Right, 0), PopupPrimaryAxis.Horizontal),
                    };

                case FlyoutPlacementMode.LeftEdgeAlignedBottom:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point(-popupSize.Width - margin.Right, targetSize.Height - popupSize.Height), PopupPrimaryAxis.Horizontal),
                    };

                case FlyoutPlacementMode.RightEdgeAlignedTop:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point(targetSize.Width + margin.Left, 0), PopupPrimaryAxis.Horizontal),
                    };

                case FlyoutPlacementMode.RightEdgeAlignedBottom:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point(targetSize.Width + margin.Left, targetSize.Height - popupSize.Height), PopupPrimaryAxis.Horizontal),
                    };

                // Both modes centre the popup over the target on both axes, so it covers the
                // target and no margin applies.
                case FlyoutPlacementMode.Full:
                case FlyoutPlacementMode.Center:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point((targetSize.Width - popupSize.Width) * 0.5, (targetSize.Height - popupSize.Height) * 0.5), PopupPrimaryAxis.Horizontal),
                    };

                // Gives two candidates in order, below the target first and above it second, so
                // WPF can fall back to the second one when the first does not fit.
                default:
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(popupOffset + new Point((targetSize.Width - popupSize.Width) * 0.5, targetSize.Height + margin.Top), PopupPrimaryAxis.Vertical),
                        new CustomPopupPlacement(popupOffset + new Point((targetSize.Width - popupSize.Width) * 0.5, -popupSize.Height - margin.Bottom), PopupPrimaryAxis.Vertical),
                    };
            }
        }

        /// <summary>
        /// Gets or sets the background sizing
        /// </summary>
        public BackgroundSizing BackgroundSizing
        {
            get { return (BackgroundSizing)GetValue(BackgroundSizingProperty); }
            set { SetValue(BackgroundSizingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the corner radius
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        private static bool ValidateCornerRadius(object value)
        {
            // The result of this check decides whether WPF accepts the value assigned to
            // CornerRadius.
            return ((CornerRadius)value).IsValid(false, false, false, false);
        }

        /// <summary>
        /// Gets or sets content transitions
        /// </summary>
        public TransitionCollection ContentTransitions
        {
            // No code in this class reads this value; it is only stored in the dependency
            // property.
            get { return (TransitionCollection)GetValue(ContentTransitionsProperty); }
            set { SetValue(ContentTransitionsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the tooltip header
        /// </summary>
        public object? Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the tooltip header template
        /// </summary>
        public DataTemplate? HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the tooltip placement margin
        /// </summary>
        public Thickness PlacementMargin
        {
            get { return (Thickness)GetValue(PlacementMarginProperty); }
            set { SetValue(PlacementMarginProperty, value); }
        }

        /// <summary>
        /// Does nothing unless the tooltip's logical parent is a Popup. Popup.Reposition recomputes
        /// the popup position, and with Placement set to Custom that runs PlacePopup again.
        /// </summary>
        public void Reposition()
        {
            // On the first call the method is looked up by name. If the lookup finds nothing, the
            // null-conditional skips the invoke, and because ??= assigns only while the field is
            // null, the lookup is tried again on the next call.
            if (Parent is System.Windows.Controls.Primitives.Popup popup)
            {
                (RepositionMethodInfo ??= typeof(System.Windows.Controls.Primitives.Popup).GetMethod("Reposition", BindingFlags.Instance | BindingFlags.NonPublic))?.Invoke(popup, null);
            }
        }

        /// <summary>
        /// Static, so a single lookup result serves all ToolTip instances.
        /// </summary>
        private static MethodInfo? RepositionMethodInfo;
    }
}
