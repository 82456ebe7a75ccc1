/*
 * Maps button and toggle-button properties to visual-state names, moves a control into the first
 * reachable state from a list of candidates, and retargets bindings in a template's state
 * animations to a given control. GetToggleButtonState builds on GetButtonState, producing a
 * checked-state prefix followed by the button state. FixBindings reads the VisualStateGroups
 * attached to the visual root it is given and rewrites each binding it finds in place, so it has
 * effect only once those groups exist.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.Controls.Helpers
{
    public static class VisualStateHelper
    {
        /// <summary>
        /// Get a string like "Pressed", "PointerOver", "Normal" or "Disabled"
        /// </summary>
        public static string GetButtonState(this ButtonBase button)
        {
            // The order of checks sets precedence: disabled beats everything, then pressed beats
            // hover, so an enabled button that is pressed under the mouse gives "Pressed".
            if (button.IsEnabled)
            {
                if (button.IsPressed)
                    return "Pressed";

                if (button.IsMouseOver)
                    return "PointerOver";

                return "Normal";
            }
            else
            {
                return "Disabled";

            }
        }
        public static string GetToggleButtonState(this ToggleButton button)
        {
            string checkedState;

            // A null IsChecked falls through to "Indeterminate"; e.g. null, enabled and under the
            // mouse gives "IndeterminatePointerOver".
            if (button.IsChecked == false)
                checkedState = "Unchecked";

            else if (button.IsChecked == true)
                checkedState = "Checked";
            else
                checkedState = "Indeterminate";

            return checkedState + GetButtonState(button);
        }
        /// <summary>
        /// Go to any of those states in argument.
        /// Try first, and succeed if at least one is successfully reached
        /// </summary>
        public static void GoToState(Control control, bool useTransitions, params string[] stateNames)
        {
            // Names are tried in the order given and the loop stops at the first one
            // VisualStateManager reports as reached; if none is reached the control keeps its
            // current state.
            if (stateNames == null)
                return;

            foreach (string name in stateNames)
            {
                if (VisualStateManager.GoToState(control, name, useTransitions))
                    break;
            }
        }
        /// <summary>
        /// Some way to "trick" the framework for creating interdependant styles: this make it possible to have
        /// a change in a valuefrom a style have effect into another style, by replacing the binding source in
        /// the template resources with the control. <see cref="Thumb"/> for a demo.
        /// </summary>
        public static void FixBindings(Control control, FrameworkElement visualRoot)
        {
            // visualRoot is checked before control, so with both null the exception names
            // visualRoot.
            if (visualRoot == null)
                throw new ArgumentNullException(nameof(visualRoot));

            if (control == null)
                throw new ArgumentNullException(nameof(control));

            // Created once outside the group loop, so it grows across groups and storyboards from
            // earlier groups are walked again on each later group's pass; rebinding them again
            // produces an equivalent binding.
            var storyboards = new List<Storyboard>();

            // Only groups attached directly to visualRoot are visited; groups set on nested
            // elements are not.
            foreach (VisualStateGroup vsgroup in VisualStateManager.GetVisualStateGroups(visualRoot))
            {
                foreach (VisualTransition trans in vsgroup.Transitions)
                {
                    if (trans.Storyboard != null)
                        storyboards.Add(trans.Storyboard);
                }
                foreach (VisualState currentState in vsgroup.States)
                {
                    if (currentState.Storyboard != null)
                        storyboards.Add(currentState.Storyboard);
                }

                foreach (var sb in storyboards)
                {
                    // Only the storyboard's direct children are inspected, and each child is
                    // handled by the first type test it passes.
                    foreach (var t in sb.Children)
                    {
                        // For each bound keyframe value, a new binding keeps Path, FallbackValue
                        // and Mode but uses the control as Source. Any converter or other setting
                        // of the old binding is not carried over, and a path such as Tag now reads
                        // the control's Tag.
                        if (t is ObjectAnimationUsingKeyFrames animation)
                        {
                            foreach (ObjectKeyFrame kf in animation.KeyFrames)
                            {
                                Binding b = BindingOperations.GetBinding(kf, ObjectKeyFrame.ValueProperty);
                                // Keyframes without a binding keep their fixed values.
                                if (b != null)
                                {
                                    var b2 = new Binding
                                    {
                                        Path = b.Path,
                                        Source = control,
                                        FallbackValue = b.FallbackValue,
                                        Mode = b.Mode
                                    };

                                    BindingOperations.SetBinding(kf, ObjectKeyFrame.ValueProperty, b2);
                                }
                            }
                        }
                        else if (t is DoubleAnimationUsingKeyFrames animationKeyFrames)
                        {
                            // Same rewrite as for object keyframes, applied to each double
                            // keyframe's Value.
                            foreach (DoubleKeyFrame kf in animationKeyFrames.KeyFrames)
                            {
                                var b = BindingOperations.GetBinding(kf, DoubleKeyFrame.ValueProperty);

                                if (b != null)
                                {
                                    var b2 = new Binding
                                    {
                                        Path = b.Path,
                                        Source = control,
                                        FallbackValue = b.FallbackValue,
                                        Mode = b.Mode
                                    };

                                    BindingOperations.SetBinding(kf, DoubleKeyFrame.ValueProperty, b2);
                                }
                            }
                        }
                        else if (t is Int32AnimationUsingKeyFrames animation32KeyFrames)
                        {
                            // Same rewrite applied to each Int32 keyframe's Value.
                            foreach (Int32KeyFrame kf in animation32KeyFrames.KeyFrames)
                            {
                                var b = BindingOperations.GetBinding(kf, Int32KeyFrame.ValueProperty);

                                if (b != null)
                                {
                                    var b2 = new Binding
                                    {
                                        Path = b.Path,
                                        Source = control,
                                        FallbackValue = b.FallbackValue,
                                        Mode = b.Mode
                                    };

                                    BindingOperations.SetBinding(kf, Int32KeyFrame.ValueProperty, b2);
                                }
                            }
                        }
                        else if (t is DoubleAnimation animationBase)
                        {
                            // Only the To binding is rewritten; From and By bindings are left as
                            // they are.
                            var b = BindingOperations.GetBinding(animationBase, DoubleAnimation.ToProperty);
                            if (b != null)
                            {
                                var b2 = new Binding
                                {
                                    Path = b.Path,
                                    Source = control,
                                    FallbackValue = b.FallbackValue,
                                    Mode = b.Mode
                                };

                                BindingOperations.SetBinding(animationBase, DoubleAnimation.ToProperty, b2);
                            }
                        }
                        else if (t is ColorAnimation animationColor)
                        {
                            // Again only To is rewritten, now for a color animation.
                            var b = BindingOperations.GetBinding(animationColor, ColorAnimation.ToProperty);
                            if (b != null)
                            {
                                var b2 = new Binding
                                {
                                    Path = b.Path,
                                    Source = control,
                                    FallbackValue = b.FallbackValue,
                                    Mode = b.Mode
                                };

                                BindingOperations.SetBinding(animationColor, ColorAnimation.ToProperty, b2);
                            }
                        }
                        else if (t is RepositionThemeAnimation animationRepositionThemeAnimation)
                        {
                            // For this animation only the binding on FromHorizontalOffsetProperty
                            // is moved to the control.
                            var b = BindingOperations.GetBinding(animationRepositionThemeAnimation, RepositionThemeAnimation.FromHorizontalOffsetProperty);
                            if (b != null)
                            {
                                var b2 = new Binding
                                {
                                    Path = b.Path,
                                    Source = control,
                                    FallbackValue = b.FallbackValue,
                                    Mode = b.Mode
                                };

                                BindingOperations.SetBinding(animationRepositionThemeAnimation, RepositionThemeAnimation.FromHorizontalOffsetProperty, b2);
                            }
                        }
                    }
                }
            }
        }
    }
}
