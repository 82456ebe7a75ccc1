/*
 * Highlights a Geometry by publishing derived values through a TemplateSettings object that the
 * control template binds to. Applying the template, a size change and a Geometry change each call
 * UpdateTemplateSettings. That method turns the geometry into a widened outline, a circle diameter
 * and a circle center. Template application and Geometry changes also pick the NotFound or Found
 * visual state. FixBindings retargets bindings inside the template's visual-state storyboards to
 * the control. Nothing is computed until the template is applied and layout gives a nonzero size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Controls
{
    public class ObjectHighlighterControl : Control
    {
        /// <summary>
        /// Set from the template part "PART_Ellipse" and only checked for null; a template without
        /// that part leaves every setting at its default.
        /// </summary>
        private Ellipse ellipse;
        /// <summary>
        /// Stays true until OnApplyTemplate runs, which keeps UpdateVisualState and
        /// UpdateTemplateSettings from acting on a control without a template.
        /// </summary>
        private bool isTemplateMissing = true;
        /// <summary>
        /// Read-only registration: only code with this key, through the internal setter, can
        /// replace the settings object, while bindings read it through TemplateSettingsProperty.
        /// </summary>
        private static readonly DependencyPropertyKey TemplateSettingsPropertyKey = DependencyProperty.RegisterReadOnly("TemplateSettings", typeof(ObjectHighlighterControlTemplateSettings), typeof(ObjectHighlighterControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TemplateSettingsProperty = TemplateSettingsPropertyKey.DependencyProperty;
        public static readonly DependencyProperty GeometryProperty;
        public ObjectHighlighterControl()
        {
            // Each instance gets its own settings object; the registered default is null, so
            // without this UpdateTemplateSettings would have nothing to write into.
            TemplateSettings = new ObjectHighlighterControlTemplateSettings();
        }

        public ObjectHighlighterControlTemplateSettings TemplateSettings
        {
            get => (ObjectHighlighterControlTemplateSettings)GetValue(TemplateSettingsProperty);
            internal set => SetValue(TemplateSettingsPropertyKey, value);
        }

        static ObjectHighlighterControl()
        {
            GeometryProperty = DependencyProperty.Register("Geometry", typeof(Geometry), typeof(ObjectHighlighterControl), new PropertyMetadata(null, OnGeometryPropertyChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObjectHighlighterControl), new FrameworkPropertyMetadata(typeof(ObjectHighlighterControl)));
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The pen width depends on ActualWidth and ActualHeight, so the outline is recomputed
            // on each resize; the visual state is left unchanged here.
            UpdateTemplateSettings();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing part, or one that is not an Ellipse, gives null here, and
            // UpdateTemplateSettings then does nothing.
            ellipse = GetTemplateChild("PART_Ellipse") as Ellipse;
            // Must be cleared before the two update calls below, which return early while it is
            // true.
            isTemplateMissing = false;
            // Bindings are retargeted only when the template has an element named "Root" that is a
            // FrameworkElement.
            if (GetTemplateChild("Root") is FrameworkElement visualRoot)
            {
                FixBindings(this, visualRoot);
            }
            UpdateTemplateSettings();
            UpdateVisualState(false);
        }

        /// <summary>
        /// Replaces each binding found on a storyboard value in visualRoot's visual state groups
        /// with a new one that keeps its path, fallback value and mode but takes control as its
        /// source. Keyframe values of object, double and Int32 keyframe animations and the To value
        /// of DoubleAnimation and ColorAnimation are handled; other timeline types and unbound
        /// values are left alone.
        /// </summary>
        public static void FixBindings(Control control, FrameworkElement visualRoot)
        {
            // visualRoot is checked before control, so when both are null the exception names
            // visualRoot.
            if (visualRoot == null)
            {
                throw new ArgumentNullException("visualRoot");
            }
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            var list = new List<Storyboard>();
            foreach (VisualStateGroup visualStateGroup in VisualStateManager.GetVisualStateGroups(visualRoot))
            {
                foreach (VisualTransition visualTransition in visualStateGroup.Transitions)
                {
                    if (visualTransition.Storyboard != null)
                    {
                        list.Add(visualTransition.Storyboard);
                    }
                }
                foreach (VisualState visualState in visualStateGroup.States)
                {
                    if (visualState.Storyboard != null)
                    {
                        list.Add(visualState.Storyboard);
                    }
                }
                foreach (Storyboard storyboard in list)
                {
                    // Only the storyboard's direct children are visited; timelines nested inside
                    // child groups are not rebound.
                    foreach (Timeline timeline in ((TimelineGroup)storyboard).Children)
                    {
                        if (timeline is ObjectAnimationUsingKeyFrames)
                        {
                            foreach (ObjectKeyFrame objectKeyFrame in ((ObjectAnimationUsingKeyFrames)timeline).KeyFrames)
                            {
                                Binding binding = BindingOperations.GetBinding(objectKeyFrame, ObjectKeyFrame.ValueProperty);
                                if (binding != null)
                                {
                                    BindingOperations.SetBinding(objectKeyFrame, ObjectKeyFrame.ValueProperty, new Binding
                                    {
                                        Path = binding.Path,
                                        Source = control,
                                        FallbackValue = binding.FallbackValue,
                                        Mode = binding.Mode
                                    });
                                }
                            }
                        }
                        else if (timeline is DoubleAnimationUsingKeyFrames)
                        {
                            foreach (DoubleKeyFrame doubleKeyFrame in ((DoubleAnimationUsingKeyFrames)timeline).KeyFrames)
                            {
                                Binding binding = BindingOperations.GetBinding(doubleKeyFrame, DoubleKeyFrame.ValueProperty);
                                if (binding != null)
                                {
                                    BindingOperations.SetBinding(doubleKeyFrame, DoubleKeyFrame.ValueProperty, new Binding
                                    {
                                        Path = binding.Path,
                                        Source = control,
                                        FallbackValue = binding.FallbackValue,
                                        Mode = binding.Mode
                                    });
                                }
                            }
                        }
                        else if (timeline is Int32AnimationUsingKeyFrames)
                        {
                            foreach (Int32KeyFrame int32KeyFrame in ((Int32AnimationUsingKeyFrames)timeline).KeyFrames)
                            {
                                Binding binding = BindingOperations.GetBinding(int32KeyFrame, Int32KeyFrame.ValueProperty);
                                if (binding != null)
                                {
                                    BindingOperations.SetBinding(int32KeyFrame, Int32KeyFrame.ValueProperty, new Binding
                                    {
                                        Path = binding.Path,
                                        Source = control,
                                        FallbackValue = binding.FallbackValue,
                                        Mode = binding.Mode
                                    });
                                }
                            }
                        }
                        else if (timeline is DoubleAnimation)
                        {
                            // Only To is rebound; a binding on From or By stays as it was.
                            Binding binding = BindingOperations.GetBinding(timeline, DoubleAnimation.ToProperty);
                            if (binding != null)
                            {
                                BindingOperations.SetBinding(timeline, DoubleAnimation.ToProperty, new Binding
                                {
                                    Path = binding.Path,
                                    Source = control,
                                    FallbackValue = binding.FallbackValue,
                                    Mode = binding.Mode
                                });
                            }
                        }
                        else if (timeline is ColorAnimation)
                        {
                            Binding binding = BindingOperations.GetBinding(timeline, ColorAnimation.ToProperty);
                            if (binding != null)
                            {
                                BindingOperations.SetBinding(timeline, ColorAnimation.ToProperty, new Binding
                                {
                                    Path = binding.Path,
                                    Source = control,
                                    FallbackValue = binding.FallbackValue,
                                    Mode = binding.Mode
                                });
                            }
                        }
                    }
                }
            }
        }

        private void UpdateVisualState(bool useTransitions = true)
        {
            // Before the template exists there are no states to enter, so the call is skipped;
            // OnApplyTemplate sets the state once the template is applied.
            if (isTemplateMissing)
            {
                return;
            }
            ChangeVisualState(useTransitions);
        }

        private void ChangeVisualState(bool useTransitions)
        {
            // NotFound is entered first on every call, then Found when a geometry is set, so a
            // non-null Geometry ends in Found and a null one in NotFound.
            VisualStateManager.GoToState(this, "NotFound", useTransitions);
            if (Geometry != null)
            {
                VisualStateManager.GoToState(this, "Found", useTransitions);
            }
        }

        public Geometry Geometry
        {
            get => (Geometry)GetValue(GeometryProperty);
            set => SetValue(GeometryProperty, value);
        }

        private static void OnGeometryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ObjectHighlighterControl)d).OnGeometryChanged((Geometry)e.OldValue, (Geometry)e.NewValue);
        }

        /// <summary>
        /// An override that does not call this base method leaves the settings and the visual state
        /// unchanged when Geometry changes.
        /// </summary>
        protected virtual void OnGeometryChanged(Geometry oldValue, Geometry newValue)
        {
            UpdateTemplateSettings();
            UpdateVisualState();
        }

        private void UpdateTemplateSettings()
        {
            // All checks are needed: before templating there is nothing to update, and with
            // no geometry or before layout gives a size the last settings are kept.
            if (!isTemplateMissing && ellipse != null && Geometry != null && ActualWidth > 0 && ActualHeight > 0)
            {
                Point center = Geometry.Bounds.Center();
                // The reference size is 928 by 608 scaled to the control; for a control larger
                // than that, penScale falls below 1.
                new ImageLength(ImageLengthType.WidthAndHeight, 928.0, 608.0, true).ComputeSize((int)ActualWidth, (int)ActualHeight, out var width, out var height);
                // Capped at 1 so the outline is never thinner than 3 units; at penScale = 0.5 the pen
                // width becomes 6.
                double penScale = System.Math.Min(1.0, System.Math.Max(width, height) / System.Math.Max(ActualWidth, ActualHeight));
                // 0.75 of the bounds' diagonal, so the circle encloses the whole bounding box;
                // bounds of 30 by 40 give a diagonal of 50, a radius of 37.5 and a diameter of 75.
                double ellipseRadius = System.Math.Sqrt(Geometry.Bounds.Width * Geometry.Bounds.Width + Geometry.Bounds.Height * Geometry.Bounds.Height) * 0.75;
                // Widening uses the pen's shape settings, not its brush, so the color has no
                // effect on the result.
                Pen pen = new Pen(Brushes.White, 3.0 / penScale);
                pen.LineJoin = PenLineJoin.Round;
                pen.Freeze();
                // The result is a band of the pen's thickness along the geometry's outline, not
                // the filled shape.
                PathGeometry pathGeometry = Geometry.GetWidenedPathGeometry(pen);
                pathGeometry.Freeze();
                // Each setter writes through a read-only property key, so template bindings to
                // TemplateSettings pick up the new values.
                TemplateSettings.ClipGeometry = pathGeometry;
                TemplateSettings.EllipseDiameter = ellipseRadius * 2.0;
                TemplateSettings.CircleHorizontalOffset = center.X;
                TemplateSettings.CircleVerticalOffset = center.Y;
            }
        }
    }
}
