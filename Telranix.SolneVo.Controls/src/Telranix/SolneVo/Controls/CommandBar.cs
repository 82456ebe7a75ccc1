/*
 * A command bar control built on AppBar that keeps its settings in dependency properties. The
 * constructor gives each instance its own primary-command collection and template settings. It
 * also binds the inherited HasOverflowItems value to an internal property, so every change of that
 * value re-runs the visual state logic. OnApplyTemplate caches the overflow panel and points
 * bindings inside the template's storyboards at this control. ChangeVisualState then picks the
 * overflow button state. The two overflow queries read the cached panel, so they return false
 * until a template with that panel has been applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.Controls
{
    public class CommandBar : AppBar
    {
        /// <summary>
        /// Set by OnApplyTemplate; stays null when no template is applied or the template has no
        /// matching part of this panel type, and both overflow queries return false while it is
        /// null.
        /// </summary>
        private ToolBarOverflowPanel _getOverflowPanel;
        /// <summary>
        /// The default is CommandBarOverflowStyle.CommandBar; no other member here reads this
        /// value.
        /// </summary>
        public static readonly DependencyProperty OverflowStyleProperty = DependencyProperty.Register("OverflowStyle", typeof(CommandBarOverflowStyle), typeof(CommandBar), new PropertyMetadata(CommandBarOverflowStyle.CommandBar));
        /// <summary>
        /// Used only as a binding target for HasOverflowItems; its change callback is the hook that
        /// refreshes visual state, and the false default means nothing fires until the bound value
        /// first becomes true.
        /// </summary>
        public static readonly DependencyProperty InternalHasOverflowItemsChangedProperty = DependencyProperty.Register("InternalHasOverflowItemsChanged", typeof(bool), typeof(CommandBar), new PropertyMetadata(false, OnHasOverflowChanged));
        /// <summary>
        /// The default collection is created once, when the metadata is registered, so each
        /// CommandBar sets its own collection in the constructor and items added through one bar
        /// are not seen by others.
        /// </summary>
        private static readonly DependencyPropertyKey _primaryCommands = DependencyProperty.RegisterReadOnly("PrimaryCommands", typeof(ObservableCollection<ICommandBarElement>), typeof(CommandBar), new PropertyMetadata(new ObservableCollection<ICommandBarElement>()));
        public static readonly DependencyProperty PrimaryCommandsProperty = _primaryCommands.DependencyProperty;
        /// <summary>
        /// Created lazily by the SecondaryCommands getter, so a bar whose secondary commands are
        /// never read allocates no collection.
        /// </summary>
        private ObservableCollection<ICommandBarElement> _secondaryCommands;
        public static readonly DependencyProperty CommandBarOverflowPresenterStyleProperty = DependencyProperty.Register("CommandBarOverflowPresenterStyle", typeof(Style), typeof(CommandBar), new PropertyMetadata(null));
        /// <summary>
        /// Read-only registration: outside code can read the settings object through the public
        /// property, but only code holding this key can replace it.
        /// </summary>
        private static readonly DependencyPropertyKey _templateProperty = DependencyProperty.RegisterReadOnly("CommandBarTemplateSettings", typeof(CommandBarTemplateSettings), typeof(CommandBar), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandBarTemplateSettingsProperty = _templateProperty.DependencyProperty;
        /// <summary>
        /// With the default Auto, ChangeVisualState shows the overflow button only while
        /// HasOverflowItems is true.
        /// </summary>
        public static readonly DependencyProperty OverflowButtonVisibilityProperty = DependencyProperty.Register("OverflowButtonVisibility", typeof(CommandBarOverflowButtonVisibility), typeof(CommandBar), new PropertyMetadata(CommandBarOverflowButtonVisibility.Auto));
        public static readonly DependencyProperty IsDynamicOverflowEnabledProperty = DependencyProperty.Register("IsDynamicOverflowEnabled", typeof(bool), typeof(CommandBar), new PropertyMetadata(true));
        /// <summary>
        /// Backing delegate for the DefaultLabelPositionChanged event, combined and removed by hand
        /// in the event accessors.
        /// </summary>
        private RoutedPropertyChangedEventHandler<CommandBarDefaultLabelPosition> DefaultLabelPositionChangedEventHandler;
        public static readonly DependencyProperty DefaultLabelPositionProperty = DependencyProperty.Register("DefaultLabelPosition", typeof(CommandBarDefaultLabelPosition), typeof(CommandBar), new PropertyMetadata(CommandBarDefaultLabelPosition.Bottom, DefaultLabelPositionPropertyChanged));
        /// <summary>
        /// The validation callback also runs on the default value, and a value it rejects makes
        /// SetValue throw an ArgumentException instead of storing it.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(CommandBar), new PropertyMetadata(default(CornerRadius)), IsCornerRadiusValid);
        public static readonly DependencyProperty ContentTransitionsProperty = DependencyProperty.Register("ContentTransitions", typeof(TransitionCollection), typeof(CommandBar), new PropertyMetadata(null));

        /// <summary>
        /// Scans the overflow panel's children and returns true at the first AppBarToggleButton; an
        /// empty panel or no panel gives false.
        /// </summary>
        internal bool OverflowWithToggleButtons()
        {
            if (_getOverflowPanel != null)
            {
                foreach (var child in _getOverflowPanel.Children)
                {
                    if ((ICommandBarElement)child is AppBarToggleButton)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true as soon as one overflow child of the three checked button kinds has a
        /// non-null Icon; children of other kinds, or buttons without icons, leave the result
        /// false.
        /// </summary>
        internal bool OverflowWithMenuIcons()
        {
            if (_getOverflowPanel != null)
            {
                foreach (ICommandBarElement child in _getOverflowPanel.Children)
                {
                    // The checks run in order per child, so the first matching kind with an icon
                    // ends the scan early.
                    if (child is AppBarToggleButton toggle && toggle.Icon != null) return true;
                    if (child is AppBarDropDownButton dropDownButton && dropDownButton.Icon != null) return true;
                    if (child is AppBarButton button && button.Icon != null) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs once for the type, before any instance is created.
        /// </summary>
        static CommandBar()
        {
            // Makes the theme style lookup use the CommandBar type as its key instead of
            // inheriting the AppBar style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CommandBar), new FrameworkPropertyMetadata(typeof(CommandBar)));
        }

        public CommandBar()
        {
            // Goes through the internal setter, which stores the value via the read-only key, so
            // each bar owns a separate settings object.
            CommandBarTemplateSettings = new CommandBarTemplateSettings();
            SetValue(_primaryCommands, new ObservableCollection<ICommandBarElement>());

            // Source is this control, so the binding works without a DataContext. When
            // HasOverflowItems changes and notifies, the internal property follows it and
            // OnHasOverflowChanged runs.
            SetBinding(InternalHasOverflowItemsChangedProperty, new Binding("HasOverflowItems") { Source = this });
        }

        public CommandBarOverflowStyle OverflowStyle
        {
            get { return (CommandBarOverflowStyle)GetValue(OverflowStyleProperty); }
            set { SetValue(OverflowStyleProperty, value); }
        }

        public bool InternalHasOverflowItemsChanged
        {
            get { return (bool)GetValue(InternalHasOverflowItemsChangedProperty); }
            set { SetValue(InternalHasOverflowItemsChangedProperty, value); }
        }

        /// <summary>
        /// Static callback that forwards old and new values to the virtual instance method, so
        /// subclasses can react by overriding it.
        /// </summary>
        private static void OnHasOverflowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CommandBar)d).OnInternalHasOverflowItemsChangedChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Animates the change, because it happens after the template is live. At apply time the
        /// state is set without transitions instead.
        /// </summary>
        protected virtual void OnInternalHasOverflowItemsChangedChanged(bool oldValue, bool newValue)
        {
            UpdateVisualState(useTransitions: true);
        }

        /// <summary>
        /// Runs the base state logic first, then sets the overflow button group from
        /// OverflowButtonVisibility.
        /// </summary>
        protected override void ChangeVisualState(bool useTransitions)
        {
            base.ChangeVisualState(useTransitions);

            // For example, Auto with HasOverflowItems true goes to "OverflowButtonVisible", and
            // Auto with it false goes to "OverflowButtonCollapsed". Visible and Collapsed ignore
            // HasOverflowItems. A value outside these three cases changes no state here.
            switch (OverflowButtonVisibility)
            {
                case CommandBarOverflowButtonVisibility.Auto:
                    VisualStateManager.GoToState(this, HasOverflowItems ? "OverflowButtonVisible" : "OverflowButtonCollapsed", useTransitions);
                    break;
                case CommandBarOverflowButtonVisibility.Visible:
                    VisualStateManager.GoToState(this, "OverflowButtonVisible", useTransitions);
                    break;
                case CommandBarOverflowButtonVisibility.Collapsed:
                    VisualStateManager.GoToState(this, "OverflowButtonCollapsed", useTransitions);
                    break;
            }
        }

        /// <summary>
        /// Caches the overflow panel, re-targets storyboard bindings found under LayoutRoot, then
        /// sets the initial visual state.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as cast yields null when the part is missing or has another type, and no
            // exception is raised.
            _getOverflowPanel = GetTemplateChild("PART_ToolBarOverflowPanel") as ToolBarOverflowPanel;

            // Visual state groups are read from the LayoutRoot grid; when it is absent or is not a
            // Grid, an empty array is used and only the final state update runs.
            var group = GetTemplateChild("LayoutRoot") as Grid;

            // Collects both transition and state storyboards so all of them can be scanned for
            // bindings.
            var storyboards = new List<Storyboard>();

            foreach (VisualStateGroup visualState in group != null ? VisualStateManager.GetVisualStateGroups(group) : new VisualStateGroup[0])
            {
                foreach (VisualTransition transition in visualState.Transitions)
                {
                    if (transition.Storyboard != null)
                    {
                        storyboards.Add(transition.Storyboard);
                    }
                }

                foreach (VisualState visualState1 in visualState.States)
                {
                    if (visualState1.Storyboard != null)
                    {
                        storyboards.Add(visualState1.Storyboard);
                    }
                }

                // Each binding found on a key frame value or a DoubleAnimation To is replaced with
                // one whose Source is this control. For example, a key frame bound to Path
                // "ActualWidth" then reads this CommandBar's ActualWidth. Only Path, FallbackValue
                // and Mode are carried over, so settings such as a converter, ElementName or
                // RelativeSource on the original binding are dropped.
                foreach (var storyboard in storyboards)
                {
                    foreach (Timeline timeline in storyboard.Children)
                    {
                        // Handled timeline kinds are object, double, Int32 and Rect key-frame
                        // animations plus a plain DoubleAnimation; any other timeline in the
                        // storyboard keeps its bindings unchanged.
                        var objectTimline = timeline as ObjectAnimationUsingKeyFrames;
                        if (objectTimline != null)
                        {
                            foreach (ObjectKeyFrame keyFrame in objectTimline.KeyFrames)
                            {
                                var binding = BindingOperations.GetBinding(keyFrame, ObjectKeyFrame.ValueProperty);
                                if (binding != null)
                                {
                                    BindingOperations.SetBinding(keyFrame, ObjectKeyFrame.ValueProperty, new Binding { Path = binding.Path, Source = this, FallbackValue = binding.FallbackValue, Mode = binding.Mode });
                                }
                            }
                        }
                        else
                        {
                            var doubleTimeline = timeline as DoubleAnimationUsingKeyFrames;
                            if (doubleTimeline != null)
                            {
                                foreach (DoubleKeyFrame keyFrame in doubleTimeline.KeyFrames)
                                {
                                    var binding = BindingOperations.GetBinding(keyFrame, DoubleKeyFrame.ValueProperty);
                                    if (binding != null)
                                    {
                                        BindingOperations.SetBinding(keyFrame, DoubleKeyFrame.ValueProperty, new Binding { Path = binding.Path, Source = this, FallbackValue = binding.FallbackValue, Mode = binding.Mode });
                                    }
                                }
                            }
                            else
                            {
                                var int32Timeline = timeline as Int32AnimationUsingKeyFrames;
                                if (int32Timeline != null)
                                {
                                    foreach (Int32KeyFrame keyFrame in int32Timeline.KeyFrames)
                                    {
                                        var binding = BindingOperations.GetBinding(keyFrame, Int32KeyFrame.ValueProperty);
                                        if (binding != null)
                                        {
                                            BindingOperations.SetBinding(keyFrame, Int32KeyFrame.ValueProperty, new Binding { Path = binding.Path, Source = this, FallbackValue = binding.FallbackValue, Mode = binding.Mode });
                                        }
                                    }
                                }
                                else
                                {
                                    // For a plain DoubleAnimation only the To property is
                                    // re-bound; bindings on From or By stay as they were.
                                    var doubleAnimation = timeline as DoubleAnimation;
                                    if (doubleAnimation != null)
                                    {
                                        var binding = BindingOperations.GetBinding(doubleAnimation, DoubleAnimation.ToProperty);
                                        if (binding != null)
                                        {
                                            BindingOperations.SetBinding(doubleAnimation, DoubleAnimation.ToProperty, new Binding { Path = binding.Path, Source = this, FallbackValue = binding.FallbackValue, Mode = binding.Mode });
                                        }
                                    }
                                    else
                                    {
                                        var rectTimeline = timeline as RectAnimationUsingKeyFrames;
                                        if (rectTimeline != null)
                                        {
                                            foreach (RectKeyFrame keyFrame in rectTimeline.KeyFrames)
                                            {
                                                var binding = BindingOperations.GetBinding(keyFrame, RectKeyFrame.ValueProperty);
                                                if (binding != null)
                                                {
                                                    BindingOperations.SetBinding(keyFrame, RectKeyFrame.ValueProperty, new Binding { Path = binding.Path, Source = this, FallbackValue = binding.FallbackValue, Mode = binding.Mode });
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Without transitions the correct states apply at once, so the bar does not animate
            // from the template's default look.
            UpdateVisualState(useTransitions: false);
        }

        public ObservableCollection<ICommandBarElement> PrimaryCommands
        {
            get { return (ObservableCollection<ICommandBarElement>)GetValue(PrimaryCommandsProperty); }
            internal set { SetValue(PrimaryCommandsProperty, value); }
        }

        /// <summary>
        /// Lazily creates the collection and subscribes its change handler once, on the first read.
        /// </summary>
        public ObservableCollection<ICommandBarElement> SecondaryCommands
        {
            get
            {
                if (_secondaryCommands == null)
                {
                    _secondaryCommands = new ObservableCollection<ICommandBarElement>();
                    _secondaryCommands.CollectionChanged += OnSecondaryCommandsCollectionChanged;
                }
                return _secondaryCommands;
            }
        }

        private void OnSecondaryCommandsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        public Style CommandBarOverflowPresenterStyle
        {
            get { return (Style)GetValue(CommandBarOverflowPresenterStyleProperty); }
            set { SetValue(CommandBarOverflowPresenterStyleProperty, value); }
        }

        /// <summary>
        /// Internal setter writes through the read-only key, so the public CLR property stays
        /// read-only to outside code.
        /// </summary>
        public CommandBarTemplateSettings CommandBarTemplateSettings
        {
            get { return (CommandBarTemplateSettings)GetValue(CommandBarTemplateSettingsProperty); }
            internal set { SetValue(_templateProperty, value); }
        }

        public CommandBarOverflowButtonVisibility OverflowButtonVisibility
        {
            get { return (CommandBarOverflowButtonVisibility)GetValue(OverflowButtonVisibilityProperty); }
            set { SetValue(OverflowButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Stored with a default of true; nothing in this class reads it.
        /// </summary>
        public bool IsDynamicOverflowEnabled
        {
            get { return (bool)GetValue(IsDynamicOverflowEnabledProperty); }
            set { SetValue(IsDynamicOverflowEnabledProperty, value); }
        }

        /// <summary>
        /// Plain event accessors over a private delegate field; the event is raised by a direct
        /// invoke, not through the routed event system, so it does not bubble.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<CommandBarDefaultLabelPosition> DefaultLabelPositionChanged
        {
            add { DefaultLabelPositionChangedEventHandler = (RoutedPropertyChangedEventHandler<CommandBarDefaultLabelPosition>)Delegate.Combine(DefaultLabelPositionChangedEventHandler, value); }
            remove { DefaultLabelPositionChangedEventHandler = (RoutedPropertyChangedEventHandler<CommandBarDefaultLabelPosition>)Delegate.Remove(DefaultLabelPositionChangedEventHandler, value); }
        }

        public CommandBarDefaultLabelPosition DefaultLabelPosition
        {
            get { return (CommandBarDefaultLabelPosition)GetValue(DefaultLabelPositionProperty); }
            set { SetValue(DefaultLabelPositionProperty, value); }
        }

        /// <summary>
        /// Static change callback that forwards to the virtual method, which raises the event with
        /// the old and new positions.
        /// </summary>
        private static void DefaultLabelPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CommandBar)d).OnDefaultLabelPositionChanged((CommandBarDefaultLabelPosition)e.OldValue, (CommandBarDefaultLabelPosition)e.NewValue);
        }

        protected virtual void OnDefaultLabelPositionChanged(CommandBarDefaultLabelPosition oldValue, CommandBarDefaultLabelPosition newValue)
        {
            // The null check skips raising when no handler is attached. The sender is this
            // control.
            DefaultLabelPositionChangedEventHandler?.Invoke(this, new RoutedPropertyChangedEventArgs<CommandBarDefaultLabelPosition>(oldValue, newValue));
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Validation callback for CornerRadius; its result decides whether SetValue accepts the
        /// value.
        /// </summary>
        private static bool IsCornerRadiusValid(object value)
        {
            // Passes all four flags as false to the shared IsValid helper.
            return CornerRadiusExtensions.IsValid((CornerRadius)value, false, false, false, false);
        }

        /// <summary>
        /// Stored with a null default.
        /// </summary>
        public TransitionCollection ContentTransitions
        {
            get { return (TransitionCollection)GetValue(ContentTransitionsProperty); }
            set { SetValue(ContentTransitionsProperty, value); }
        }
    }
}
