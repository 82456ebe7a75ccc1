/*
 * A WPF Button with a Text property, a 120-unit default MinWidth and a press effect. On mouse down
 * it widens the template part PART_PressedAnimation from 40 units to just under the button's width
 * over 300 ms.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons
{
    public partial class SecondaryButton : Button
    {
        #region Constructors

        static SecondaryButton()
        {
            // Changes the default only for this type, so an explicit MinWidth or a style setter
            // still takes precedence.
            MinWidthProperty.OverrideMetadata(typeof(SecondaryButton), new FrameworkPropertyMetadata(120.0));
        }

        public SecondaryButton()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Properties

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(SecondaryButton));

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
                // Looked up once and then cached; the lookup needs the control template to have
                // been applied.
                _pressedAnimationBorder = (FrameworkElement)GetTemplateChild("PART_PressedAnimation");
            }

            if (!_pressedAnimation.To.HasValue)
            {
                // Computed only on the first press and reused after that; a button 200 units wide
                // gives To = 198, two units short of its edge.
                _pressedAnimation.To = ((FrameworkElement)sender).ActualWidth - 2;
            }

            _pressedAnimationBorder.BeginAnimation(WidthProperty, _pressedAnimation);
        }

        #endregion

        #region Private/Protected Members 


        private FrameworkElement _pressedAnimationBorder;
        private readonly System.Windows.Media.Animation.DoubleAnimation _pressedAnimation = new System.Windows.Media.Animation.DoubleAnimation
        {
            Duration = TimeSpan.FromMilliseconds(300),
            From = 40
        };
        #endregion   
    }
}
