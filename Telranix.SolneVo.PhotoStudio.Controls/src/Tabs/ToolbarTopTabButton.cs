/*
 * Defines a radio-style tab button with a Text property and a flag, true by default, that says
 * whether an underline is shown when the tab is selected. On load it caches the RelativeTransform
 * of a Border's Background brush. Pressing the mouse animates that transform's ScaleX and ScaleY
 * over 200 ms to the button width divided by 52. Releasing the mouse animates both back to 1. Both
 * mouse handlers do nothing until a transform has been cached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telranix.SolneVo.PhotoStudio.Controls.Buttons;

namespace Telranix.SolneVo.PhotoStudio.Controls.Tabs
{
    public partial class ToolbarTopTabButton : ExecutableOnLoadedRadionButton
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ToolbarTopTabButton));

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Read by ToolbarTopTabControl when the tab becomes checked, to show or collapse its
        /// shared underline.
        /// </summary>
        public static readonly DependencyProperty IsUnderlineVisibleOnSelectedProperty =
            DependencyProperty.Register("IsUnderlineVisibleOnSelected", typeof(bool), typeof(ToolbarTopTabButton),
                new PropertyMetadata(true));

        public bool IsUnderlineVisibleOnSelected
        {
            get { return (bool) GetValue(IsUnderlineVisibleOnSelectedProperty); }
            set { SetValue(IsUnderlineVisibleOnSelectedProperty, value); }
        }

        /// <summary>
        /// One 200 ms animation serves both press and release; only its To value is changed before
        /// each use.
        /// </summary>
        private readonly DoubleAnimation _scaleAnimation;
        /// <summary>
        /// Set on the first load and kept afterwards; while it is null, both mouse handlers return
        /// without animating.
        /// </summary>
        private Transform _transform; 

        public ToolbarTopTabButton()
        {
            _scaleAnimation = new DoubleAnimation { Duration = TimeSpan.FromMilliseconds(200) };
            InitializeComponent();
        }

        private void This_Loaded(object d, RoutedEventArgs e)
        {
             if (_transform == null)
             {
                 // The event sender is cast to Border, so the handler has to be attached to a
                 // Border whose Background brush carries the transform to animate.
                 Border border = (Border) d;
                 _transform = border.Background.RelativeTransform;
             }
        }
        
        // Scale the background brush relative to the button width (52px being the reference size)
        private void This_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
             if (_transform == null)
             {
                 return;
             }

            // An 80 px wide button gives 80 / 52 ≈ 1.54, and the same factor goes to both axes, so
            // the background grows evenly.
            double scale = ActualWidth / 52;
            _scaleAnimation.To = scale;
            _transform.BeginAnimation(ScaleTransform.ScaleXProperty, _scaleAnimation);
            _transform.BeginAnimation(ScaleTransform.ScaleYProperty, _scaleAnimation);
        }

        // When button is released, restore initial state (retractation)
        private void This_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_transform == null)
            {
                return;
            }

            // Uses the same animation back to scale 1, starting from whatever scale the press had
            // reached.
            _scaleAnimation.To = 1;
            _transform.BeginAnimation(ScaleTransform.ScaleXProperty, _scaleAnimation);
            _transform.BeginAnimation(ScaleTransform.ScaleYProperty, _scaleAnimation);
        }
    }
}
