/*
 * A Button with a Text property whose press effect grows the template part PART_PressedAnimation
 * from 40 by 40 to the button's full size, animating width and height together over 300 ms.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons
{
    public partial class ToolbarRectButton : Button
    {
        #region Constructors

        public ToolbarRectButton()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Properties

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ToolbarRectButton));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        #endregion

        #region Events  

        private void OnButtonMouseDown(object sender, RoutedEventArgs e)
        {
            if (_pressedAnimationBorder == null)
            {
                // Cached after the first lookup, which needs the control template to have been
                // applied.
                _pressedAnimationBorder = (FrameworkElement)GetTemplateChild("PART_PressedAnimation");
            }

            if (!_pressedAnimationX.To.HasValue)
            {
                // Both targets are captured on the first press and reused after that; for a 120 by
                // 40 button, width runs from 40 to 120 while height stays at 40.
                _pressedAnimationX.To = ((FrameworkElement)sender).ActualWidth;
            }

            if (!_pressedAnimationY.To.HasValue)
            {
                _pressedAnimationY.To = ((FrameworkElement)sender).ActualHeight;
            }

            // The two animations start back to back with equal durations, so the part grows in
            // both directions in step.
            _pressedAnimationBorder.BeginAnimation(WidthProperty, _pressedAnimationX);
            _pressedAnimationBorder.BeginAnimation(HeightProperty, _pressedAnimationY);
        }

        #endregion

        #region Private/Protected Members 

        private FrameworkElement _pressedAnimationBorder;
        private readonly DoubleAnimation _pressedAnimationX = new DoubleAnimation
        {
            Duration = TimeSpan.FromMilliseconds(300),
            From = 40
        };

        private readonly DoubleAnimation _pressedAnimationY = new DoubleAnimation
        {
            Duration = TimeSpan.FromMilliseconds(300),
            From = 40
        };
        #endregion   
    }
}
