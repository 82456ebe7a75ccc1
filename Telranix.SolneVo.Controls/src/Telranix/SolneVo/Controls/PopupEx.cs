/*
 * Popup that places itself next to its placement target through a custom placement callback,
 * picking the spot from a flyout-style placement mode instead of WPF's PlacementMode values. The
 * constructor sets Placement to Custom and installs PlacePopup as the callback, and any change to
 * CustomPlacement forces Placement back to Custom. PlacePopup combines the target and popup sizes,
 * the PlacementMargin gap and a shadow offset derived from Depth, and returns one candidate
 * position, or two for Auto and unlisted modes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls
{
    public class PopupEx : Popup
    {
        #region Members

        #region Properties

        /// <summary>
        /// Defaults to Auto, which PlacePopup handles in its default branch as a below-then-above
        /// pair of candidates.
        /// </summary>
        public static readonly DependencyProperty CustomPlacementProperty = DependencyProperty.Register("CustomPlacement", typeof(FlyoutPlacementMode), typeof(PopupEx), new PropertyMetadata(FlyoutPlacementMode.Auto, OnCustomPlacementChanged));

        /// <summary>
        /// Read only by PlacePopup, and only while HasDropShadow is true.
        /// </summary>
        public static readonly DependencyProperty DepthProperty = DependencyProperty.Register("Depth", typeof(double), typeof(PopupEx), new PropertyMetadata(32.0));

        /// <summary>
        /// Gap between target and popup. PlacePopup uses only the side that faces the target, for
        /// example Bottom for Top placement. Defaults to 8 on every side.
        /// </summary>
        public static readonly DependencyProperty PlacementMarginProperty = DependencyProperty.Register("PlacementMargin", typeof(Thickness), typeof(PopupEx), new PropertyMetadata(new Thickness(8)));

        public static readonly DependencyProperty LightDismissOverlayModeProperty = DependencyProperty.Register("LightDismissOverlayMode", typeof(LightDismissOverlayMode), typeof(PopupEx), new PropertyMetadata(LightDismissOverlayMode.Auto));

        #endregion

        #endregion

        #region Methods

        #region Constructors

        static PopupEx()
        {
            // Changes the default of the Placement property for PopupEx to Custom, matching what
            // the instance constructor sets.
            ContextMenu.PlacementProperty.OverrideMetadata(typeof(PopupEx), new FrameworkPropertyMetadata(PlacementMode.Custom));
        }

        public PopupEx()
        {
            Placement = PlacementMode.Custom;
            // Each time WPF positions the popup, it asks PlacePopup for the candidate positions.
            CustomPopupPlacementCallback = PlacePopup;
        }

        #endregion

        #region Properties

        public FlyoutPlacementMode CustomPlacement
        {
            get { return (FlyoutPlacementMode)GetValue(CustomPlacementProperty); }
            set { SetValue(CustomPlacementProperty, value); }
        }

        private static void OnCustomPlacementChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var instance = (PopupEx)dependencyObject;
            instance.OnCustomPlacementChanged((FlyoutPlacementMode)e.OldValue, (FlyoutPlacementMode)e.NewValue);
        }

        protected virtual void OnCustomPlacementChanged(FlyoutPlacementMode oldValue, FlyoutPlacementMode newValue)
        {
            // Setting Custom again keeps PlacePopup in charge even if Placement was changed in the
            // meantime. The old and new values are not needed for this.
            Placement = PlacementMode.Custom;
        }

        public double Depth
        {
            get { return (double)GetValue(DepthProperty); }
            set { SetValue(DepthProperty, value); }
        }

        public CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
        {
            var dpi = this.GetDpi();
            // Depth is scaled by PixelsPerDip so the shadow allowance follows the display scale.
            // Without a drop shadow, the offset is zero.
            var depth = HasDropShadow ? Depth * dpi.PixelsPerDip : 0;
            // Moves every candidate up and left by 90% of the scaled depth; for example, Depth 32
            // at PixelsPerDip 1.5 gives 48 and an offset of (-43.2, -43.2).
            var shadowOffset = new Vector(-0.9 * depth, -0.9 * depth);
            var placementMargin = PlacementMargin;
            // Positions are measured from the target's top-left corner. A centred axis uses
            // (target - popup) * 0.5, so a 100-wide target and a 60-wide popup give x = 20.
            switch (CustomPlacement)
            {
                case FlyoutPlacementMode.Top:
                    // Above the target, y = -popupHeight - Bottom margin, so a 40-high popup with
                    // an 8 margin sits at y = -48. The vertical primary axis tells WPF which
                    // direction to adjust it in when it does not fit.
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point((targetSize.Width - popupSize.Width) * 0.5, -popupSize.Height - placementMargin.Bottom), PopupPrimaryAxis.Vertical) };
                case FlyoutPlacementMode.Bottom:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point((targetSize.Width - popupSize.Width) * 0.5, +targetSize.Height + placementMargin.Top), PopupPrimaryAxis.Vertical) };
                case FlyoutPlacementMode.Left:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point(-popupSize.Width - placementMargin.Right, (targetSize.Height - popupSize.Height) * 0.5), PopupPrimaryAxis.Horizontal) };
                case FlyoutPlacementMode.Right:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point(targetSize.Width + placementMargin.Left, (targetSize.Height - popupSize.Height) * 0.5), PopupPrimaryAxis.Horizontal) };
                // Edge-aligned modes put the popup's left or top edge on the target's with
                // coordinate 0, or its right or bottom edge with target size minus popup size.
                case FlyoutPlacementMode.TopEdgeAlignedLeft:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point(0, -popupSize.Height - placementMargin.Bottom), PopupPrimaryAxis.Vertical) };
                case FlyoutPlacementMode.TopEdgeAlignedRight:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point(targetSize.Width - popupSize.Width, -popupSize.Height - placementMargin.Bottom), PopupPrimaryAxis.Vertical) };
                case FlyoutPlacementMode.BottomEdgeAlignedLeft:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point(0, targetSize.Height + placementMargin.Top), PopupPrimaryAxis.Vertical) };
                case FlyoutPlacementMode.BottomEdgeAlignedRight:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point(targetSize.Width - popupSize.Width, targetSize.Height + placementMargin.Top), PopupPrimaryAxis.Vertical) };
                case FlyoutPlacementMode.LeftEdgeAlignedTop:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point(-popupSize.Width - placementMargin.Right, 0), PopupPrimaryAxis.Horizontal) };
                case FlyoutPlacementMode.LeftEdgeAlignedBottom:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point(-popupSize.Width - placementMargin.Right, targetSize.Height - popupSize.Height), PopupPrimaryAxis.Horizontal) };
                case FlyoutPlacementMode.RightEdgeAlignedTop:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point(+targetSize.Width + placementMargin.Left, 0), PopupPrimaryAxis.Horizontal) };
                case FlyoutPlacementMode.RightEdgeAlignedBottom:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point(targetSize.Width + placementMargin.Left, targetSize.Height - popupSize.Height), PopupPrimaryAxis.Horizontal) };
                // Full and Center both centre the popup over the target on both axes and apply no
                // margin.
                case FlyoutPlacementMode.Full:
                case FlyoutPlacementMode.Center:
                    return new[] { new CustomPopupPlacement(shadowOffset + new Point((targetSize.Width - popupSize.Width) * 0.5, (targetSize.Height - popupSize.Height) * 0.5), PopupPrimaryAxis.Horizontal) };
                default:
                    // Auto and any other value offer two candidates: centred below the target
                    // first, then centred above. WPF takes them in array order and prefers the
                    // first that fits on screen.
                    return new[]
                           {
                               new CustomPopupPlacement(shadowOffset + new Point((targetSize.Width - popupSize.Width) * 0.5, +targetSize.Height + placementMargin.Top), PopupPrimaryAxis.Vertical),
                               new CustomPopupPlacement(shadowOffset + new Point((targetSize.Width - popupSize.Width) * 0.5, -popupSize.Height - placementMargin.Bottom), PopupPrimaryAxis.Vertical)
                           };
            }
        }

        public Thickness PlacementMargin
        {
            get { return (Thickness)GetValue(PlacementMarginProperty); }
            set { SetValue(PlacementMarginProperty, value); }
        }

        public LightDismissOverlayMode LightDismissOverlayMode
        {
            get { return (LightDismissOverlayMode)GetValue(LightDismissOverlayModeProperty); }
            set { SetValue(LightDismissOverlayModeProperty, value); }
        }

        #endregion

        #endregion
    }
}
