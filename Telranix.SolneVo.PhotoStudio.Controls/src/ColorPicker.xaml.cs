/*
 * A WPF color picker control that keeps its Color dependency property in step with three editors:
 * a hue slider, a saturation/value canvas with a draggable marker, and an optional opacity slider.
 * Edits on the canvas or sliders become HSV, then RGB, and are written to Color.
 * ColorPicker_UpdateColorAfterUserInput works the other way, placing the sliders and marker from
 * an RGB color while a flag stops the slider handlers from writing back. Seven favorite-color
 * radio buttons keep their colors in their background brushes; these are loaded from
 * ColorPickerSettings when the template is applied and saved on unload. A screen dropper moves a
 * nearly transparent topmost window with the mouse and samples the screen pixel under a click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using ColorHelper;
using Telranix.SolneVo.PhotoStudio.Controls.Helpers;
using Telranix.SolneVo.PhotoStudio.Controls.Properties;
using Telranix.SolneVo.Controls;
using Grid = System.Windows.Controls.Grid;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using RGB = ColorHelper.RGB;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// Interaction logic for ColorPicker.xaml
    /// </summary>
    public partial class ColorPicker : Control
    {
        /// <summary>
        /// Two-way by default, so a binding on Color picks up edits made inside the picker without
        /// setting Mode. Every change is forwarded to the instance OnColorChanged, which raises
        /// ColorChanged.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(nameof(Color), typeof(Color), typeof(ColorPicker),
                new FrameworkPropertyMetadata(OnColorChanged) { BindsTwoWayByDefault = true });

        /// <summary>
        /// Set true when the dropper toggle is checked and false when it is unchecked.
        /// </summary>
        public static readonly DependencyProperty IsDropperActiveProperty =
            DependencyProperty.Register(nameof(IsDropperActive), typeof(bool), typeof(ColorPicker));

        /// <summary>
        /// Defaults to Collapsed. Only Visible makes the code read alpha from the opacity slider
        /// and write alpha into it; in any other state the colors built here are opaque.
        /// </summary>
        public static readonly DependencyProperty OpacitySliderVisibilityProperty =
            DependencyProperty.Register(nameof(OpacitySliderVisibility), typeof(Visibility), typeof(ColorPicker),
                new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// When true, the transparent favorite takes the place of the seventh custom favorite; the
        /// change callback reapplies that swap.
        /// </summary>
        public static readonly DependencyProperty IsTransparentFavoriteColorAvailableProperty =
           DependencyProperty.Register(nameof(IsTransparentFavoriteColorAvailable), typeof(bool), typeof(ColorPicker),
               new PropertyMetadata(OnIsTransparentFavoriteColorAvailableChanged));

        /// <summary>
        /// Private and registered under a string name. Holds the color of the current hue at full
        /// saturation and value, as computed by ColorPicker_UpdateHueColor. Starts black.
        /// </summary>
        private static readonly DependencyProperty SelectedHueColorProperty =
            DependencyProperty.Register("SelectedHueColor", typeof(Color), typeof(ColorPicker),
                new PropertyMetadata(Color.FromRgb(0, 0, 0)));

        private RangeBase _hueSlider;
        private RangeBase _opacitySlider;
        private Canvas _saturationSelectorParent;
        private Grid _saturationSelector;
        private ToggleButton _dropperButton;
        private RadioButton _previousFavoriteColorChecked;
        private RadioButton _favortieColorCustom1;
        private RadioButton _favortieColorCustom2;
        private RadioButton _favortieColorCustom3;
        private RadioButton _favortieColorCustom4;
        private RadioButton _favortieColorCustom5;
        private RadioButton _favortieColorCustom6;
        private RadioButton _favortieColorCustom7;
        private RadioButton _favoriteColorTransparent;
        /// <summary>
        /// True between a mouse press on the saturation canvas and its release; mouse moves change
        /// the color only while it is set.
        /// </summary>
        private bool _isSaturationChanging;
        /// <summary>
        /// Cleared while ColorPicker_UpdateColorAfterUserInput assigns slider values, so the
        /// ValueChanged handlers do not recompute Color from the marker's old position partway
        /// through the update.
        /// </summary>
        private bool _updateColorOnHueChange;
        /// <summary>
        /// False after the transparent favorite is chosen. While it is false, canvas, slider and
        /// dropper edits move the editors but leave Color and the favorite brushes unchanged.
        /// Checking a custom favorite sets it true again.
        /// </summary>
        private bool _updateColorOnFavortieColor;
        /// <summary>
        /// The timer is kept once created; the window and the tracker are discarded when the
        /// dropper is turned off.
        /// </summary>
        private DispatcherTimer _dropperTimer;
        private Window _fullScreenWindow;
        private ScreenPixelColorTracker _mouseColorTracker;

        public event RoutedPropertyChangedEventHandler<Color> ColorChanged;

        /// <summary>
        /// Both flags start true, so editor changes write to Color from the start.
        /// </summary>
        public ColorPicker()
        {
            _updateColorOnHueChange = true;
            _updateColorOnFavortieColor = true;

            InitializeComponent();
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorPicker)d).OnColorChanged((Color)e.OldValue, (Color)e.NewValue);
        }
        /// <summary>
        /// Overrides run on every change of Color. The base implementation raises ColorChanged with
        /// the old and new values.
        /// </summary>
        protected virtual void OnColorChanged(Color oldValue, Color newValue)
        {
            ColorChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Color>(oldValue, newValue));
        }

        private static void OnIsTransparentFavoriteColorAvailableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorPicker)d).SetFavoriteTransparent();
        }

        public bool IsDropperActive
        {
            get => (bool)GetValue(IsDropperActiveProperty);
            set => SetValue(IsDropperActiveProperty, value);
        }

        public Visibility OpacitySliderVisibility
        {
            get => (Visibility)GetValue(OpacitySliderVisibilityProperty);
            set => SetValue(OpacitySliderVisibilityProperty, value);
        }

        public bool IsTransparentFavoriteColorAvailable
        {
            get => (bool)GetValue(IsTransparentFavoriteColorAvailableProperty);
            set => SetValue(IsTransparentFavoriteColorAvailableProperty, value);
        }

        private Color SelectedHueColor
        {
            get => (Color)GetValue(SelectedHueColorProperty);
            set => SetValue(SelectedHueColorProperty, value);
        }

        /// <summary>
        /// The hue swatch is refreshed on every change, including values set in code. Color is
        /// recomputed only when _updateColorOnHueChange is set, which means the user moved the
        /// slider.
        /// </summary>
        private void HueSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ColorPicker_UpdateHueColor();

            if (_updateColorOnHueChange)
            {
                ColorPicker_UpdateColorAfterUserInputColorSameHueColor();
            }
        }

        /// <summary>
        /// Uses the hue flag as well, so opacity values assigned by
        /// ColorPicker_UpdateColorAfterUserInput do not trigger a recompute.
        /// </summary>
        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_updateColorOnHueChange)
            {
                ColorPicker_UpdateColorAfterUserInputColorSameHueColor();
            }
        }

        /// <summary>
        /// Template parts are looked up by name. The template must supply all seven custom favorite
        /// buttons, because they are passed to ColorPicker_UpdateFavoriteColor without a null
        /// check. The other parts may be missing, since the methods that use them check for null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _hueSlider = (RangeBase)GetTemplateChild("HueSlider");
            _opacitySlider = (RangeBase)GetTemplateChild("OpacitySlider");
            _saturationSelectorParent = (Canvas)GetTemplateChild("SaturationCanvas");
            _saturationSelector = (Grid)GetTemplateChild("SaturationSelector");
            _dropperButton = (ToggleButton)GetTemplateChild("DropperButton");
            _favortieColorCustom1 = (RadioButton)GetTemplateChild("FavortieColorCustom1");
            _favortieColorCustom2 = (RadioButton)GetTemplateChild("FavortieColorCustom2");
            _favortieColorCustom3 = (RadioButton)GetTemplateChild("FavortieColorCustom3");
            _favortieColorCustom4 = (RadioButton)GetTemplateChild("FavortieColorCustom4");
            _favortieColorCustom5 = (RadioButton)GetTemplateChild("FavortieColorCustom5");
            _favortieColorCustom6 = (RadioButton)GetTemplateChild("FavortieColorCustom6");
            _favortieColorCustom7 = (RadioButton)GetTemplateChild("FavortieColorCustom7");
            _favoriteColorTransparent = (RadioButton)GetTemplateChild("FavoriteColorTransparent");

            // Applies the transparent-slot swap now that the buttons exist. The property callback
            // may have run earlier, while they were still null.
            SetFavoriteTransparent();

            // Each slot gets a new SolidColorBrush. Other methods rely on this when they cast
            // Background and change its Color in place.
            ColorPicker_UpdateFavoriteColor(_favortieColorCustom1, s => s.FavoriteColor1);
            ColorPicker_UpdateFavoriteColor(_favortieColorCustom2, s => s.FavoriteColor2);
            ColorPicker_UpdateFavoriteColor(_favortieColorCustom3, s => s.FavoriteColor3);
            ColorPicker_UpdateFavoriteColor(_favortieColorCustom4, s => s.FavoriteColor4);
            ColorPicker_UpdateFavoriteColor(_favortieColorCustom5, s => s.FavoriteColor5);
            ColorPicker_UpdateFavoriteColor(_favortieColorCustom6, s => s.FavoriteColor6);
            ColorPicker_UpdateFavoriteColor(_favortieColorCustom7, s => s.FavoriteColor7);
        }


        /// <summary>
        /// Does nothing until both buttons exist. For example, IsTransparentFavoriteColorAvailable
        /// true collapses custom slot 7 and shows the transparent slot.
        /// </summary>
        private void SetFavoriteTransparent()
        {
            if (_favoriteColorTransparent != null && _favortieColorCustom7 != null)
            {
                _favortieColorCustom7.Visibility = IsTransparentFavoriteColorAvailable ? Visibility.Collapsed : Visibility.Visible;
                _favoriteColorTransparent.Visibility = IsTransparentFavoriteColorAvailable ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A Color other than the default (transparent black, all channels zero) is copied into the
        /// first favorite slot. That slot is then checked in either case, so the picker opens with
        /// the first favorite selected.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_favortieColorCustom1 != null)
            {
                if (Color != default)
                {
                    ((SolidColorBrush)_favortieColorCustom1.Background).Color = Color;
                }

                _favortieColorCustom1.IsChecked = true;
            }
            // Refreshes the hue swatch from whatever value the slider holds at load.
            ColorPicker_UpdateHueColor();
        }
        /// <summary>
        /// Saves only when all seven slots exist. The current Color is written into slot 1 first,
        /// so the last color used becomes the first favorite next time. Then all seven slots are
        /// stored and Save is called. Alpha is lost in ColorPicker_GetColor.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_favortieColorCustom1 == null || _favortieColorCustom2 == null || _favortieColorCustom3 == null ||
                _favortieColorCustom4 == null || _favortieColorCustom5 == null || _favortieColorCustom6 == null ||
                _favortieColorCustom7 == null)
            {
                return;
            }

            ((SolidColorBrush)_favortieColorCustom1.Background).Color = Color;

            ColorPickerSettings.Default.FavoriteColor1 = ColorPicker_GetColor(_favortieColorCustom1);
            ColorPickerSettings.Default.FavoriteColor2 = ColorPicker_GetColor(_favortieColorCustom2);
            ColorPickerSettings.Default.FavoriteColor3 = ColorPicker_GetColor(_favortieColorCustom3);
            ColorPickerSettings.Default.FavoriteColor4 = ColorPicker_GetColor(_favortieColorCustom4);
            ColorPickerSettings.Default.FavoriteColor5 = ColorPicker_GetColor(_favortieColorCustom5);
            ColorPickerSettings.Default.FavoriteColor6 = ColorPicker_GetColor(_favortieColorCustom6);
            ColorPickerSettings.Default.FavoriteColor7 = ColorPicker_GetColor(_favortieColorCustom7);

            ColorPickerSettings.Default.Save();
        }

        /// <summary>
        /// The selector picks which settings value to read. The stored alpha is ignored and the
        /// brush is opaque: a stored (128, 10, 20, 30) gives an opaque (10, 20, 30) brush.
        /// </summary>
        private static void ColorPicker_UpdateFavoriteColor(RadioButton button,
            Func<ColorPickerSettings, System.Drawing.Color> saveName)
        {
            ColorPickerSettings settings = ColorPickerSettings.Default;
            System.Drawing.Color color = saveName(settings);

            button.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(color.R, color.G, color.B));
        }

        /// <summary>
        /// Mirrors the loading step: only R, G and B are kept, so the saved System.Drawing.Color is
        /// opaque.
        /// </summary>
        private static System.Drawing.Color ColorPicker_GetColor(RadioButton button)
        {
            Color color = ((SolidColorBrush)button.Background).Color;

            return System.Drawing.Color.FromArgb(color.R, color.G, color.B);
        }

        /// <summary>
        /// The flag is set before the update so Color is written even after a transparent pick. The
        /// editors then move to the slot's color. Afterwards the slot is remembered, so later edits
        /// repaint it through ColorPicker_UpdatePreviousFavoriteColor.
        /// </summary>
        private void FavortieColorCustom_Checked(object sender, RoutedEventArgs e)
        {
            _updateColorOnFavortieColor = true;
            var colorButton = ((RadioButton)sender);

            ColorPicker_UpdateColorAfterUserInput(((SolidColorBrush)colorButton.Background).Color);
            _previousFavoriteColorChecked = colorButton;
        }

        /// <summary>
        /// Turns off color writes and forgets the checked slot before assigning Transparent. Later
        /// edits then neither overwrite Transparent nor repaint a custom slot.
        /// </summary>
        private void FavoriteColorTransparent_Checked(object sender, RoutedEventArgs e)
        {
            _updateColorOnFavortieColor = false;
            _previousFavoriteColorChecked = null;
            Color = System.Windows.Media.Colors.Transparent;
        }

        /// <summary>
        /// Treats the slider value as a fraction of the hue circle, truncated to whole degrees. A
        /// value of 0.5 gives hue 180 at full saturation and value, which is cyan.
        /// </summary>
        private void ColorPicker_UpdateHueColor()
        {
            if (_hueSlider == null)
            {
                return;
            }

            var hueRgb = ColorHelper.ColorConverter.HsvToRgb(new HSV((int)(_hueSlider.Value * 360), 100, 100));
            SelectedHueColor = System.Windows.Media.Color.FromRgb(hueRgb.R, hueRgb.G, hueRgb.B);
        }

        /// <summary>
        /// Handles the MouseDown event of the saturationElement control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void saturationElement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse on the canvas keeps MouseMove and MouseUp arriving while a drag
            // goes outside it. The press itself only moves the marker.
            _isSaturationChanging = true;
            _saturationSelectorParent?.CaptureMouse();
            ColorPicker_UpdateSaturationPosition();
        }

        /// <summary>
        /// Handles the MouseMove event of the saturationElement control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void saturationElement_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isSaturationChanging)
            {
                return;
            }

            // The marker moves first, because the color is then read back from the marker's Canvas
            // position.
            ColorPicker_UpdateSaturationPosition();
            ColorPicker_UpdateColorAfterUserInputColorSameHueColor();
        }

        /// <summary>
        /// Handles the MouseUp event of the saturationElement control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void saturationElement_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag started on mouse down and releases the capture taken there.
            _isSaturationChanging = false;
            _saturationSelectorParent?.ReleaseMouseCapture();
        }

        /// <summary>
        /// Updates the saturation position.
        /// </summary>
        private void ColorPicker_UpdateSaturationPosition()
        {
            if (_saturationSelectorParent == null)
            {
                return;
            }

            // The position is clamped to the canvas, so a drag past an edge pins the marker to
            // that edge.
            var position = ColorPicker_GetCorrectPositionFromSaturationSelector(_saturationSelectorParent);
            var left = position.left;
            var top = position.top;

            ColorPicker_SetSaturationPosition(left, top);
        }

        /// <summary>
        /// Sets the saturation position.
        /// </summary>
        private void ColorPicker_SetSaturationPosition(double left, double top)
        {
            if (_saturationSelector == null)
            {
                return;
            }

            // Subtracts half the marker's size so its center, not its top-left corner, lands on
            // the point. The color computation adds the half back.
            var hw = _saturationSelector.ActualWidth / 2.0;
            var hh = _saturationSelector.ActualHeight / 2.0;

            Canvas.SetLeft(_saturationSelector, left - hw);
            Canvas.SetTop(_saturationSelector, top - hh);
        }

        /// <summary>
        /// Updates the color after user input.
        /// </summary>
        private void ColorPicker_UpdateColorAfterUserInputColorSameHueColor()
        {
            if (_saturationSelectorParent == null || _hueSlider == null || _saturationSelector == null)
            {
                return;
            }

            // Recovers the marker center. Example on a 300×300 canvas with the hue slider at 0.5
            // and the center at (150, 75): hue 180, saturation 150/300 = 50, value 1 − 75/300 =
            // 0.75, giving 75, which yields about (96, 191, 191).
            double slLeft = Canvas.GetLeft(_saturationSelector) + _saturationSelector.ActualWidth / 2.0;
            double slTop = Canvas.GetTop(_saturationSelector) + _saturationSelector.ActualHeight / 2.0;

            double valueSaturation = _hueSlider.Value;
            double valueLuminance = slLeft / _saturationSelectorParent.ActualWidth;
            double valueTransparance = 1 - slTop / _saturationSelectorParent.ActualHeight;

            // The arguments go to HSV in the order hue, saturation, value. The (byte) casts
            // truncate, so a fraction of 0.999 becomes 99.
            RGB rgb = ColorHelper.ColorConverter.HsvToRgb(new HSV((int)(valueSaturation * 360), (byte)(100.0 * valueLuminance), (byte)(100.0 * valueTransparance)));

            Color c;
            // Alpha comes from the opacity slider only when it is shown: 0.5 gives (byte)127.5 =
            // 127. Otherwise FromRgb makes the color opaque.
            if (_opacitySlider != null && OpacitySliderVisibility == Visibility.Visible)
            {
                c = System.Windows.Media.Color.FromArgb((byte)(255 * _opacitySlider.Value), rgb.R, rgb.G, rgb.B);
            }
            else
            {
                c = System.Windows.Media.Color.FromRgb(rgb.R, rgb.G, rgb.B);
            }

            // When writes are turned off, the computed color is dropped and neither Color nor the
            // remembered slot changes.
            if (_updateColorOnFavortieColor)
            {
                Color = c;
                ColorPicker_UpdatePreviousFavoriteColor(c);
            }
        }

        /// <summary>
        /// Gets the correct position from saturation selector.
        /// </summary>
        /// <param name="element">The element.</param>
        private static (double left, double top) ColorPicker_GetCorrectPositionFromSaturationSelector(FrameworkElement element)
        {
            // The mouse position relative to the element, clamped to [0, ActualWidth] horizontally
            // and [0, ActualHeight] vertically.
            Point position = Mouse.GetPosition(element);
            double left = System.Math.Clamp(position.X, 0, element.ActualWidth);
            double top = System.Math.Clamp(position.Y, 0, element.ActualHeight);

            return (left, top);
        }

        /// <summary>
        /// Runs each time the toggle is checked. The timer is reused, but the window and tracker
        /// are rebuilt, because unchecking closes or disposes them and sets them to null. Each
        /// handler added here is removed in DropperButton_Unchecked, so one activation holds one
        /// subscription. The window is not shown here; DropperButton_MouseLeave shows it once the
        /// mouse leaves the toggle.
        /// </summary>
        private void DropperButton_Checked(object sender, RoutedEventArgs e)
        {
            IsDropperActive = true;
            Mouse.OverrideCursor = ToolCursors.Pickup;

            if (_dropperTimer == null)
            {
                // Every 50 ms the window is centered on the cursor again. This also covers mouse
                // moves outside the window, where it receives no MouseMove.
                _dropperTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            }

            if (_fullScreenWindow == null)
            {
                _fullScreenWindow = CreateFullScreenWindow();
            }

            if (_mouseColorTracker == null)
            {
                _mouseColorTracker = new ScreenPixelColorTracker();
            }

            _dropperTimer.Tick += DropperTimer_Tick;
            _dropperTimer.Start();

            _fullScreenWindow.MouseMove += _fullScreenWindow_MouseMove;
            _fullScreenWindow.MouseDown += _fullScreenWindow_MouseDown;

            _fullScreenWindow.KeyUp += _fullScreenWindow_KeyUp;

            if (_dropperButton != null)
            {
                _dropperButton.MouseLeave += DropperButton_MouseLeave;
            }
        }

        /// <summary>
        /// Disable user input into selecting color (like while the color's panel closing)
        /// </summary>
        public void DisableDropper()
        {
            if (_dropperButton != null)
            {
                _dropperButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Escape, while the window has keyboard focus, ends the dropper in the same way as
        /// unchecking the toggle.
        /// </summary>
        private void _fullScreenWindow_KeyUp(object sender, KeyEventArgs e)
        {
            if (_dropperButton != null)
            {
                if (e.Key == Key.Escape)
                {
                    _dropperButton.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Reverses DropperButton_Checked: it clears the cursor override, stops the timer, closes
        /// and releases the window, and disposes the tracker, so the next check builds new ones.
        /// </summary>
        private void DropperButton_Unchecked(object sender, RoutedEventArgs e)
        {
            IsDropperActive = false;
            Mouse.OverrideCursor = null;

            if (_dropperTimer != null)
            {
                _dropperTimer.Tick -= DropperTimer_Tick;
                _dropperTimer.Stop();
            }

            if (_fullScreenWindow != null)
            {
                _fullScreenWindow.MouseMove -= _fullScreenWindow_MouseMove;
                _fullScreenWindow.MouseDown -= _fullScreenWindow_MouseDown;
                _fullScreenWindow.KeyUp -= _fullScreenWindow_KeyUp;

                _fullScreenWindow.Close();
                _fullScreenWindow = null;
            }

            _mouseColorTracker?.Dispose();
            _mouseColorTracker = null;

            if (_dropperButton != null)
            {
                _dropperButton.MouseLeave -= DropperButton_MouseLeave;
            }
        }

        /// <summary>
        /// Shows the window once the mouse leaves the toggle. From then on the window sits under
        /// the cursor and takes the clicks.
        /// </summary>
        private void DropperButton_MouseLeave(object sender, MouseEventArgs e)
        {
            _fullScreenWindow?.Show();
        }

        /// <summary>
        /// Assigns Left and Top only when they differ, so a still mouse causes no assignments.
        /// Example: a 500×500 window with the cursor at (1000, 600) gets Left 750 and Top 350.
        /// </summary>
        private void DropperTimer_Tick(object sender, EventArgs e)
        {
            var point = MouseHelper.GetMouseScreenPoistion();
            if (_fullScreenWindow != null)
            {
                double left = point.X - _fullScreenWindow.ActualWidth / 2.0;
                double top = point.Y - _fullScreenWindow.ActualHeight / 2.0;
                if (_fullScreenWindow.Left != left)
                {
                    _fullScreenWindow.Left = left;
                }

                if (_fullScreenWindow.Top != top)
                {
                    _fullScreenWindow.Top = top;
                }
            }
        }

        /// <summary>
        /// While the cursor is over the dropper toggle, the window is hidden and the normal cursor
        /// restored, so the toggle itself can be clicked to stop the dropper. Anywhere else, the
        /// pickup cursor and the window come back.
        /// </summary>
        private void _fullScreenWindow_MouseMove(object sender, MouseEventArgs e)
        {
            var point = MouseHelper.GetMouseScreenPoistion();

            if (_fullScreenWindow != null)
            {
                _fullScreenWindow.Left = point.X - _fullScreenWindow.ActualWidth / 2.0;
                _fullScreenWindow.Top = point.Y - _fullScreenWindow.ActualHeight / 2.0;
            }

            if (_dropperButton != null)
            {
                Point mousePosition = Mouse.GetPosition(_dropperButton);
                if (mousePosition.X >= 0 && mousePosition.Y >= 0 && mousePosition.X <= _dropperButton.ActualWidth && mousePosition.Y <= _dropperButton.ActualHeight)
                {
                    Mouse.OverrideCursor = null;
                    _fullScreenWindow?.Hide();
                }
                else
                {
                    Mouse.OverrideCursor = ToolCursors.Pickup;
                    _fullScreenWindow?.Show();
                }
            }
        }

        /// <summary>
        /// The window is hidden only for the read, so the sampled pixel is the screen beneath it
        /// and not its own faint fill; then it is shown again. The editors and Color move to the
        /// sample, the remembered slot is repainted, and the press is marked handled.
        /// </summary>
        private void _fullScreenWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_mouseColorTracker == null)
            {
                return;
            }

            var point = MouseHelper.GetMouseScreenPoistion();
            _fullScreenWindow?.Hide();
            var color = _mouseColorTracker.GetPixelColorUnderMousePosition(point);
            _fullScreenWindow?.Show();

            ColorPicker_UpdateColorAfterUserInput(color);
            ColorPicker_UpdatePreviousFavoriteColor(color);
            e.Handled = true;
        }

        /// <summary>
        /// Updates the color after the user input color.
        /// </summary>
        /// <param name="color">The color.</param>
        private void ColorPicker_UpdateColorAfterUserInput(System.Windows.Media.Color color)
        {
            if (_hueSlider == null || _saturationSelectorParent == null)
            {
                return;
            }

            HSV hsv = ColorHelper.ColorConverter.RgbToHsv(new RGB(color.R, color.G, color.B));

            double saturation = hsv.H / 360.0;
            double left = _saturationSelectorParent.ActualWidth * ((double)hsv.S / 100);
            double top = _saturationSelectorParent.ActualHeight * (1 - (double)hsv.V / 100);

            // The flag covers both slider assignments, so their ValueChanged handlers only refresh
            // the hue swatch and do not read the marker, which has not moved yet.
            _updateColorOnHueChange = false;
            _hueSlider.Value = saturation;

            if (_opacitySlider != null && OpacitySliderVisibility == Visibility.Visible)
            {
                _opacitySlider.Value = color.A / 255.0;
            }

            _updateColorOnHueChange = true;

            // Moving the marker does not trigger a recompute; only the slider handlers and a
            // canvas drag do that.
            ColorPicker_SetSaturationPosition(left, top);

            // The input color is assigned as it is, so its exact RGB and alpha are kept and not
            // replaced by the result of an HSV round trip.
            if (_updateColorOnFavortieColor)
            {
                Color = color;
            }
        }

        /// <summary>
        /// Updates the custom color of the selected favorite color checkbox.
        /// </summary>
        private void ColorPicker_UpdatePreviousFavoriteColor(System.Windows.Media.Color color)
        {
            if (_previousFavoriteColorChecked != null)
            {
                ((SolidColorBrush)_previousFavoriteColorChecked.Background).Color = color;
            }
        }

        /// <summary>
        /// A 500×500 borderless, topmost window that does not appear in the taskbar. The background
        /// alpha of 1 looks invisible but is not fully transparent, which lets the window take
        /// mouse input over its whole area.
        /// </summary>
        private static Window CreateFullScreenWindow()
        {
            var window = new Window
            {
                Width = 500,
                Height = 500,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.None,
                Topmost = true,
                AllowsTransparency = true, //Needed to accept right transparent
                Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(1, 0, 0, 0))
            };

            // The render mode is set in SourceInitialized because the window's HwndSource exists
            // only from that point.
            window.SourceInitialized += (s, e) =>
            {
                var source = PresentationSource.FromVisual(window) as HwndSource;
                if (source != null && source.CompositionTarget != null)
                {
                    //Needed to make mouse down clickable on transparent zone
                    source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
                }
            };

            return window;
        }
    }
}
