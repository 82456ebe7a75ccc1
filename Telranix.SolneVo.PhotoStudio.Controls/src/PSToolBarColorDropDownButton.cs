/*
 * Shows a drop-down button for a nullable color and exposes a read-only IsTransparent flag for its
 * template to use. Each time Color is set, IsTransparent is recalculated from the new value and
 * from IsAlphaEnabled. When the template is applied, a Border named AlphaBackground, if present,
 * receives a checkerboard brush built from light gray and white.
 */
using Telranix.SolneVo.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Border = System.Windows.Controls.Border;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public class PSToolBarColorDropDownButton : DropDownButton
    {
        #region Dependency properties

        #region Color
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color?), typeof(PSToolBarColorDropDownButton), new PropertyMetadata(null, OnColorChanged));

        public Color? Color
        {
            get { return (Color?)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PSToolBarColorDropDownButton)d).OnColorChanged((Color?)e.OldValue, (Color?)e.NewValue);
        }

        protected virtual void OnColorChanged(Color? oldValue, Color? newValue)
        {
            // IsTransparent is true only when IsAlphaEnabled is on and the color is null or has
            // alpha 0. ARGB(1,0,0,0) gives false because A is 1. IsAlphaEnabled has no change
            // callback, so IsAlphaEnabled must be set before Color, as the property bar's
            // initializer does.
            IsTransparent = IsAlphaEnabled && (!newValue.HasValue || newValue.Value.A == 0);
        }
        #endregion

        #region IsAlphaEnabled
        public static readonly DependencyProperty IsAlphaEnabledProperty =
            DependencyProperty.Register("IsAlphaEnabled", typeof(bool), typeof(PSToolBarColorDropDownButton), new PropertyMetadata(false));

        public bool IsAlphaEnabled
        {
            get { return (bool)GetValue(IsAlphaEnabledProperty); }
            set { SetValue(IsAlphaEnabledProperty, value); }
        }
        #endregion

        #region IsTransparent
        /// <summary>
        /// The key stays private, so outside code can only read IsTransparent; the internal setter
        /// is the only way to write it.
        /// </summary>
        private static readonly DependencyPropertyKey IsTransparentPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsTransparent), typeof(bool), typeof(PSToolBarColorDropDownButton), new PropertyMetadata(false));
        public static readonly DependencyProperty IsTransparentProperty = IsTransparentPropertyKey.DependencyProperty;

        public bool IsTransparent
        {
            get { return (bool)GetValue(IsTransparentProperty); }
            internal set { SetValue(IsTransparentPropertyKey, value); }
        }
        #endregion
        #endregion

        static PSToolBarColorDropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PSToolBarColorDropDownButton), new FrameworkPropertyMetadata(typeof(PSToolBarColorDropDownButton)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no Border named AlphaBackground, the cast yields null and no
            // checkerboard brush is applied.
            Border alphaBackground = GetTemplateChild("AlphaBackground") as Border;

            if (alphaBackground != null)
                alphaBackground.Background = CheckerboardHelper.MakeCheckerboardBrush(4, System.Windows.Media.Color.FromRgb(224, 224, 224), Colors.White);
        }
    }
}
