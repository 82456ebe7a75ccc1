/*
 * Extends the WPF slider with icons, a header, a corner radius, a double-click reset value and
 * public thumb drag events. The constructor binds SelectionStart and SelectionEnd to
 * multi-bindings over Value and SelectionRangeOrigin, so the selection range is recomputed
 * whenever either changes. OnApplyTemplate finds the thumb and hooks its mouse events. The drag
 * overrides set IsDragging, raise the matching event and then call the base class. Auto tooltip
 * text comes from GetAutoToolTipNumber and its position from a custom placement callback; both
 * work on the base slider's private tooltip, which drag start looks up by reflection and caches
 * before any drag delta uses it.
 */
using Telranix.SolneVo.Controls.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Reflection;

namespace Telranix.SolneVo.Controls
{
    public partial class Slider : System.Windows.Controls.Slider
    {
        /// <summary>
        /// Thumb found in the current template, or null if the template has neither named part; it
        /// is kept so its handlers can be detached when the template is applied again.
        /// </summary>
        private Thumb _thumb;
        /// <summary>
        /// These drag events are raised from the overrides before the base handlers run, so
        /// subscribers see each drag step before the base class updates Value.
        /// </summary>
        public event ThumbDragStartedHandler ThumbDragStarted;
        public event ThumbDragCompletedHandler ThumbDragCompleted;
        public event ThumbDragDeltaHandler ThumbDragDelta;
        public event EventHandler ThumbDoubleClick;
        /// <summary>
        /// All dependency properties are registered here, so the readonly fields declared at the
        /// end of the class are set before any instance exists. The DefaultStyleKey override makes
        /// WPF look up a style keyed to this type instead of reusing the base slider's style.
        /// </summary>
        static Slider()
        {
            MinIconProperty = DependencyProperty.Register(nameof(MinIcon), typeof(IconElement), typeof(Slider), new PropertyMetadata(null));
            MaxIconProperty = DependencyProperty.Register(nameof(MaxIcon), typeof(IconElement), typeof(Slider), new PropertyMetadata(null));
            SelectionRangeOriginProperty = DependencyProperty.Register(nameof(SelectionRangeOrigin), typeof(double), typeof(Slider), new PropertyMetadata(0.0));
            AutoToolTipFormatProperty = DependencyProperty.Register(nameof(AutoToolTipFormat), typeof(string), typeof(Slider), new PropertyMetadata("N"));
            IsDraggingPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsDragging), typeof(bool), typeof(Slider), new PropertyMetadata(false));
            IsDraggingProperty = IsDraggingPropertyKey.DependencyProperty;
            DefaultValueProperty = DependencyProperty.Register("DefaultValue", typeof(double?), typeof(Slider), new PropertyMetadata(null));
            ThumbToolTipValueConverterProperty = DependencyProperty.Register(nameof(ThumbToolTipValueConverter), typeof(IValueConverter), typeof(Slider), new PropertyMetadata(null));
            StepFrequencyProperty = DependencyProperty.Register(nameof(StepFrequency), typeof(double), typeof(Slider), new PropertyMetadata(0.0));
            SnapsToProperty = DependencyProperty.Register(nameof(SnapsTo), typeof(SliderSnapsTo), typeof(Slider), new PropertyMetadata(SliderSnapsTo.StepValues));
            IsThumbToolTipEnabledProperty = DependencyProperty.Register(nameof(IsThumbToolTipEnabled), typeof(bool), typeof(Slider), new PropertyMetadata(true));
            IntermediateValueProperty = DependencyProperty.Register(nameof(IntermediateValue), typeof(double), typeof(Slider), new PropertyMetadata(0.0));
            HeaderTemplateProperty = DependencyProperty.Register(nameof(HeaderTemplate), typeof(DataTemplate), typeof(Slider), new PropertyMetadata());
            HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(Slider), new PropertyMetadata());
            CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(Slider), new PropertyMetadata(new CornerRadius()), ValidateCornerRadius);
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Slider), new FrameworkPropertyMetadata(typeof(Slider)));
        }
        /// <summary>
        /// Each multi-binding takes this instance as the source for both Value and
        /// SelectionRangeOrigin. The selection bounds are therefore derived values: any later local
        /// SetValue on SelectionStart or SelectionEnd would replace these bindings.
        /// </summary>
        public Slider()
        {
            var binding = new MultiBinding
            {
                Converter = new MinConverter()
            };
            var binding2 = new MultiBinding
            {
                Converter = new MaxConverter()
            };
            binding.Bindings.Add(new Binding("Value")
            {
                Source = this
            });
            binding.Bindings.Add(new Binding("SelectionRangeOrigin")
            {
                Source = this
            });
            binding2.Bindings.Add(new Binding("Value")
            {
                Source = this
            });
            binding2.Bindings.Add(new Binding("SelectionRangeOrigin")
            {
                Source = this
            });
            SetBinding(SelectionStartProperty, binding);
            SetBinding(SelectionEndProperty, binding2);
        }
        public IconElement MinIcon
        {
            get { return (IconElement)GetValue(MinIconProperty); }
            set { SetValue(MinIconProperty, value); }
        }
        public IconElement MaxIcon
        {
            get { return (IconElement)GetValue(MaxIconProperty); }
            set { SetValue(MaxIconProperty, value); }
        }
        public double SelectionRangeOrigin
        {
            get { return (double)GetValue(SelectionRangeOriginProperty); }
            set { SetValue(SelectionRangeOriginProperty, value); }
        }
        /// <summary>
        /// Handlers are removed from the previous thumb before the new one is looked up. Without
        /// this, a re-templated slider would keep the old thumb alive through its handlers, and
        /// reapplying the same template would subscribe twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            if (_thumb != null)
            {
                _thumb.MouseDoubleClick -= HandleThumbDoubleClick;
                _thumb.MouseEnter -= HandleThumbMouseEnter;
                
            }
            
            // The horizontal part name is tried first. A template that provides neither part
            // leaves _thumb null, and then no thumb handlers are attached.
            _thumb = (GetTemplateChild("HorizontalThumb") ?? GetTemplateChild("VerticalThumb")) as Thumb;
            
            if (_thumb != null)
            {
                _thumb.MouseDoubleClick += HandleThumbDoubleClick;
                _thumb.MouseEnter += HandleThumbMouseEnter;
            }
        }

        /// <summary>
        /// Lets a press that began elsewhere turn into a drag once the pointer reaches the thumb. A
        /// MouseLeftButtonDown is synthesized on the thumb only while the left button is down and
        /// no element holds mouse capture. The capture check stops the event being raised again
        /// while the thumb already owns a drag.
        /// </summary>
        private void HandleThumbMouseEnter(object sender, MouseEventArgs e)
        {
            var thumb = (Thumb)sender;
            if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
            {
                var e2 = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left)
                {
                    RoutedEvent = UIElement.MouseLeftButtonDownEvent
                };
                thumb.RaiseEvent(e2);
            }
        }
        /// <summary>
        /// With DefaultValue set, a double-click on the thumb resets Value to it, and the base
        /// range logic still coerces it into Minimum..Maximum. With DefaultValue null, Value is
        /// left alone. ThumbDoubleClick is raised in both cases.
        /// </summary>
        private void HandleThumbDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DefaultValue != null)
            {
                Value = DefaultValue.Value;
            }
            
            ThumbDoubleClick?.Invoke(this, EventArgs.Empty);
        }
        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            ThumbDragDelta?.Invoke(this, e);
            base.OnThumbDragDelta(e);
           
            // Only drags that come from a thumb update the tooltip. This branch relies on
            // OnThumbDragStarted having already filled _autoToolTip and
            // _autoToolTipRepositionMethod for the same drag. Reposition is invoked on the
            // tooltip's parent popup so it follows the new content size and thumb position.
            if (e.OriginalSource is Thumb && AutoToolTipPlacement != AutoToolTipPlacement.None)
            {
                
                _autoToolTip.Content = GetAutoToolTipNumber();
                _autoToolTipRepositionMethod.Invoke(_autoToolTip.Parent, null);
                
            }
        }

        public string AutoToolTipFormat
        {
            get { return (string)GetValue(AutoToolTipFormatProperty); }
            set { SetValue(AutoToolTipFormatProperty, value); }
        }

        /// <summary>
        /// A clone is formatted because NumberFormatInfo.CurrentInfo can be read-only.
        /// AutoToolTipPrecision becomes the default decimal count. With Value 3.14159, precision 2
        /// and format "N" under an en-US culture, the result is "3.14". A format such as "N3"
        /// carries its own precision and overrides this count.
        /// </summary>
        protected virtual string GetAutoToolTipNumber()
        {
            var formatInfo = NumberFormatInfo.CurrentInfo.Clone() as NumberFormatInfo;
            formatInfo.NumberDecimalDigits = AutoToolTipPrecision;
            return Value.ToString(AutoToolTipFormat, formatInfo);
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            // IsDragging is set before ThumbDragStarted is raised, so handlers already read true.
            IsDragging = true;
            ThumbDragStarted?.Invoke(this, e);
            base.OnThumbDragStarted(e);
            
            if (e.OriginalSource is Thumb && AutoToolTipPlacement != AutoToolTipPlacement.None)
            {
                // The reflection lookup runs once per instance, on the first thumb drag with a
                // tooltip placement. Setting CustomPopupPlacementCallback lets this class choose
                // where the tooltip appears.
                if (_autoToolTip == null)
                {
                    _autoToolTip = typeof(System.Windows.Controls.Slider).GetField("_autoToolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this) as ToolTip;
                    _autoToolTipRepositionMethod = typeof(Popup).GetMethod("Reposition", BindingFlags.Instance | BindingFlags.NonPublic);
                    _autoToolTip.CustomPopupPlacementCallback = HandleSliderCustomPopupPlacementCallback;
                }

                // This runs after the base call, so the text written here replaces whatever the
                // base class put in the tooltip for this drag.
                _autoToolTip.Content = GetAutoToolTipNumber();
                _autoToolTipRepositionMethod.Invoke(_autoToolTip.Parent, null);
                
            }
            
        }
        
        /// <summary>
        /// Offsets are relative to the thumb. Vertical TopLeft with a 40×20 popup and a 10×30 thumb
        /// gives (-40, 5): left of the thumb and centred vertically. Horizontal TopLeft with the
        /// same sizes gives (-15, -20): centred above the thumb. Horizontal BottomRight gives (-15,
        /// 30), directly below the thumb.
        /// </summary>
        private CustomPopupPlacement[] HandleSliderCustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            switch (AutoToolTipPlacement)
            {
                case AutoToolTipPlacement.TopLeft:
                    if (Orientation == Orientation.Vertical)
                    {
                        return new CustomPopupPlacement[]
                        {
                            new CustomPopupPlacement(new Point(((0.0 - popupSize.Width)), ((targetSize.Height - popupSize.Height) * 0.5)),
                                PopupPrimaryAxis.Vertical)
                        };
                    }

                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(new Point(((targetSize.Width - popupSize.Width) * 0.5), (0.0 - popupSize.Height)),
                            PopupPrimaryAxis.Horizontal)
                    };
                case AutoToolTipPlacement.BottomRight:
                    if (Orientation == Orientation.Vertical)
                    {
                        return new CustomPopupPlacement[]
                        {
                            new CustomPopupPlacement(new Point(targetSize.Width, (targetSize.Height - popupSize.Height) * 0.5), PopupPrimaryAxis.Vertical)
                        };
                    }

                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(new Point((targetSize.Width - popupSize.Width) * 0.5, targetSize.Height), PopupPrimaryAxis.Horizontal)
                    };
            }

            // Any placement without a case here, such as None, yields no custom positions.
            return new CustomPopupPlacement[0];
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            // Cleared before ThumbDragCompleted is raised, so handlers see the drag as finished.
            IsDragging = false;
            ThumbDragCompleted?.Invoke(this, e);
            base.OnThumbDragCompleted(e);
        }

        /// <summary>
        /// The setter is internal and writes through the private key, so code outside the assembly
        /// can read or bind to this but cannot set it.
        /// </summary>
        public bool IsDragging
        {
            get { return (bool)GetValue(IsDraggingProperty); }
            internal set { SetValue(IsDraggingPropertyKey, value); }
        }

        public double? DefaultValue
        {
            get { return (double?)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        public IValueConverter ThumbToolTipValueConverter
        {
            get { return (IValueConverter)GetValue(ThumbToolTipValueConverterProperty); }
            set { SetValue(ThumbToolTipValueConverterProperty, value); }
        }

        public double StepFrequency
        {
            get { return (double)GetValue(StepFrequencyProperty); }
            set { SetValue(StepFrequencyProperty, value); }
        }

        public SliderSnapsTo SnapsTo
        {
            get { return (SliderSnapsTo)GetValue(SnapsToProperty); }
            set { SetValue(SnapsToProperty, value); }
        }

        public bool IsThumbToolTipEnabled
        {
            get { return (bool)GetValue(IsThumbToolTipEnabledProperty); }
            set { SetValue(IsThumbToolTipEnabledProperty, value); }
        }

        public double IntermediateValue
        {
            get { return (double)GetValue(IntermediateValueProperty); }
            set { SetValue(IntermediateValueProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Invoked for every value assigned to CornerRadius; a value that fails this check makes
        /// SetValue throw ArgumentException. Because every flag passed is false, negative, NaN or
        /// infinite radii are not accepted.
        /// </summary>
        private static bool ValidateCornerRadius(object value)
        {
            return ((CornerRadius)value).IsValid(false, false, false, false);
        }
        /// <summary>
        /// These fields are assigned once, in the static constructor, rather than at their
        /// declarations.
        /// </summary>
        public static readonly DependencyProperty MinIconProperty;
        public static readonly DependencyProperty MaxIconProperty;
        public static readonly DependencyProperty SelectionRangeOriginProperty;
        public static readonly DependencyProperty AutoToolTipFormatProperty;
        private static readonly DependencyPropertyKey IsDraggingPropertyKey ;
        public static readonly DependencyProperty IsDraggingProperty;
        public static readonly DependencyProperty DefaultValueProperty;
        public static readonly DependencyProperty ThumbToolTipValueConverterProperty;
        public static readonly DependencyProperty StepFrequencyProperty;
        public static readonly DependencyProperty SnapsToProperty;
        public static readonly DependencyProperty IsThumbToolTipEnabledProperty;
        public static readonly DependencyProperty IntermediateValueProperty;
        public static readonly DependencyProperty HeaderTemplateProperty;
        public static readonly DependencyProperty HeaderProperty;
        public static readonly DependencyProperty CornerRadiusProperty;

        /// <summary>
        /// Holds the base slider's own tooltip instance once the first qualifying drag has read it
        /// through reflection; it stays null until then.
        /// </summary>
        private ToolTip _autoToolTip;
        /// <summary>
        /// Cached non-public Popup.Reposition method, invoked on each drag start and drag delta to
        /// move the tooltip after its text changes.
        /// </summary>
        private MethodInfo _autoToolTipRepositionMethod;
    }
}
