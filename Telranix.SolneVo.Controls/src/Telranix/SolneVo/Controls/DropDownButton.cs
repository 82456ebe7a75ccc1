/*
 * A Button subclass that adds two dependency properties, chevron visibility and chevron direction,
 * and maps them onto named visual states. Changing either property calls the inherited
 * UpdateVisualStates with transitions enabled.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Media3D;

namespace Telranix.SolneVo.Controls
{
    public class DropDownButton : Button
    {
        public static readonly DependencyProperty IsChevronVisibleProperty;

        public static readonly DependencyProperty ChevronDirectionProperty;

        static DropDownButton()
        {
            // Defaults to true; the callback ignores the old and new values and only re-evaluates
            // states.
            IsChevronVisibleProperty = DependencyProperty.Register(nameof(IsChevronVisible), typeof(bool), typeof(DropDownButton), new PropertyMetadata(true, (a, b) => (a as DropDownButton)?.UpdateVisualStates(true)));
            ChevronDirectionProperty = DependencyProperty.Register(nameof(ChevronDirection), typeof(ExpandDirection), typeof(DropDownButton), new PropertyMetadata(ExpandDirection.Down, (a, b) => (a as DropDownButton)?.UpdateVisualStates(true)));
            // Makes WPF look up the default style keyed on this type instead of Button's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        public DropDownButton()
        {
            
        }

        protected override void ChangeVisualStates(bool useTransitions)
        {
            // Two independent state choices are made: visibility (split by IsFlyoutOpen when
            // shown) and direction.
            if (IsChevronVisible)
                VisualStateManager.GoToState(this, IsFlyoutOpen ? "ChevronVisibleOpen" : "ChevronVisibleClosed", useTransitions);
            else
                VisualStateManager.GoToState(this, "ChevronHidden", useTransitions);

            // The state name comes from the enum name, so Up gives "ChevronUp" and Left gives
            // "ChevronLeft".
            VisualStateManager.GoToState(this, "Chevron" + ChevronDirection.ToString(), useTransitions);
        }

        public bool IsChevronVisible
        {
            // The false fallback applies only to a null value; the registered default is true.
            get => (bool?) GetValue(IsChevronVisibleProperty) ?? false;
            set => SetValue(IsChevronVisibleProperty, value);
        }

        public ExpandDirection ChevronDirection
        {
            get => (ExpandDirection?) GetValue(ChevronDirectionProperty) ?? ExpandDirection.Down;
            set => SetValue(ChevronDirectionProperty, value);
        }
    }
}
