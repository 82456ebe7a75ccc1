using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Represents a section that is part of a form.
    /// </summary>
    public class FormSection : HeaderedItemsControl
    {

        /// <summary>
        /// Identifies the CornerRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                nameof(CornerRadius),
                typeof(CornerRadius),
                typeof(FormSection),
                new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// Gets or sets corner radius
        /// </summary>
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormSection"/> class.
        /// </summary>
        public FormSection()
        {
        }


        /// <summary>
        /// Initializes static members of the <see cref="FormSection"/> class.
        /// </summary>
        static FormSection()
        {
            // Dock is shared with FormPanel through AddOwner, so a FormPanel that reads
            // FormPanel.DockProperty from a FormSection child sees this value without any copying.
            DockProperty =
               FormPanel.DockProperty.AddOwner(
                   typeof(FormSection));

            // HasAdvancedItems defaults to false; a local value on an item container is cleared
            // whenever that container is prepared.
            HasAdvancedItemsProperty =
                DependencyProperty.Register(
                    nameof(HasAdvancedItems),
                    typeof(bool),
                    typeof(FormSection),
                    new PropertyMetadata(false));

            SpacingProperty =
                DependencyProperty.Register(
                    nameof(Spacing),
                    typeof(double),
                    typeof(FormSection),
                    new PropertyMetadata(0.0));

            LastChildFillProperty =
                DependencyProperty.Register(
                    nameof(LastChildFill),
                    typeof(bool),
                    typeof(FormSection),
                    new PropertyMetadata(false));

            // IsExpanded defaults to true, so a section starts open unless something sets it
            // false, and it binds two-way by default so a bound source picks up toggles made in
            // the UI.
            IsExpandedProperty =
                DependencyProperty.Register(
                    nameof(IsExpanded),
                    typeof(bool),
                    typeof(FormSection),
                    new FrameworkPropertyMetadata(
                        true,
                        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
                        FrameworkPropertyMetadataOptions.AffectsRender,
                        (d, e) =>
                        {
                            // The callback runs only when the value actually changes, so setting
                            // IsExpanded to its current value raises neither Expanded nor
                            // Collapsed.
                            var section = (FormSection)d;

                            // The new value decides which routed event is raised: true raises
                            // Expanded and false raises Collapsed, both bubbling from this
                            // section.
                            if ((bool)e.NewValue)
                                section.OnExpanded();
                            else
                                section.OnCollapsed();
                        }));

            ExpandedEvent =
                EventManager.RegisterRoutedEvent(
                    "Expanded",
                    RoutingStrategy.Bubble,
                    typeof(RoutedEventHandler),
                    typeof(FormSection));

            CollapsedEvent =
                EventManager.RegisterRoutedEvent(
                    "Collapsed",
                    RoutingStrategy.Bubble,
                    typeof(RoutedEventHandler),
                    typeof(FormSection));

            // IsExpandable and IsExpanded are separate properties; this class never makes one
            // depend on the other.
            IsExpandableProperty =
                DependencyProperty.Register(
                    nameof(IsExpandable),
                    typeof(bool),
                    typeof(FormSection),
                    new PropertyMetadata(false));

            RightHeaderProperty =
                DependencyProperty.Register(
                    nameof(RightHeader),
                    typeof(object),
                    typeof(FormSection),
                    new PropertyMetadata(null));

            RightHeaderTemplateProperty =
                DependencyProperty.Register(
                    nameof(RightHeaderTemplate),
                    typeof(DataTemplate),
                    typeof(FormSection),
                    new PropertyMetadata(null));

            IsMoreExpandedProperty =
                DependencyProperty.Register(
                    nameof(IsMoreExpanded),
                    typeof(bool),
                    typeof(FormSection),
                    new PropertyMetadata(false));

            TitleProperty =
                DependencyProperty.Register(
                    nameof(Title),
                    typeof(object),
                    typeof(FormSection),
                    new PropertyMetadata(null));

            TitleTemplateProperty =
                DependencyProperty.Register(
                    nameof(TitleTemplate),
                    typeof(DataTemplate),
                    typeof(FormSection),
                    new PropertyMetadata(null));

            RightTitleProperty =
                DependencyProperty.Register(
                    nameof(RightTitle),
                    typeof(object),
                    typeof(FormSection),
                    new PropertyMetadata(null));

            RightTitleTemplateProperty =
                DependencyProperty.Register(
                    nameof(RightTitleTemplate),
                    typeof(DataTemplate),
                    typeof(FormSection),
                    new PropertyMetadata(null));

            // Without this override the section would pick up the HeaderedItemsControl style, and
            // none of the title, right header or expander properties would be shown.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FormSection),
                new FrameworkPropertyMetadata(typeof(FormSection)));

            // The section is only a container, so it is taken out of the tab order and keyboard
            // focus moves straight to the controls inside it.
            IsTabStopProperty.OverrideMetadata(
                typeof(FormSection),
                new FrameworkPropertyMetadata(false));
        }


        /// <summary>
        /// Identifies the Dock dependency property.
        /// </summary>
        public static readonly DependencyProperty DockProperty;

        /// <summary>
        /// Gets or sets the edge of the parent FormPanel that content is aligned with.
        /// </summary>
        public System.Windows.Controls.Dock Dock
        {
            get
            {
                return (System.Windows.Controls.Dock)GetValue(DockProperty);
            }
            set
            {
                SetValue(DockProperty, value);
            }
        }


        /// <summary>
        /// Identifies the HasAdvancedItems dependency property.
        /// </summary>
        public static readonly DependencyProperty HasAdvancedItemsProperty;

        /// <summary>
        /// Gets or sets the flag indicating whether this section has any advanced items.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this section has any advanced items; otherwise, <c>false</c>.
        /// </value>
        public bool HasAdvancedItems
        {
            get => (bool)GetValue(HasAdvancedItemsProperty);
            set => SetValue(HasAdvancedItemsProperty, value);
        }


        /// <summary>
        /// Clears the effects of the <see cref="HasAdvancedItemsProperty"/> if it was set.
        /// </summary>
        /// <param name="element">
        /// Element used to display the specified item.
        /// </param>
        /// <param name="item">
        /// Specified item.
        /// </param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The base call has to run first so the container is fully set up before its own state
            // is touched.
            base.PrepareContainerForItemOverride(element, item);

            // This clears HasAdvancedItems on the container, not on the section, so a value set
            // locally on the section is kept.
            ClearProperties(element);
        }


        /// <summary>
        /// Clears the effect of the <see cref="HasAdvancedItemsProperty"/> if it was set.
        /// </summary>
        void ClearProperties(DependencyObject element)
        {
            // ClearValue removes a local value but leaves styles, triggers and inherited values in
            // place, so a HasAdvancedItems supplied by a style still applies.
            element.ClearValue(HasAdvancedItemsProperty);
        }


        /// <summary>
        /// Identifies the Spacing dependency property.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty;

        /// <summary>
        /// Gets or sets the spacing between each child stacked by the FormPanel.
        /// </summary>
        public double Spacing
        {
            get
            {
                return (double)GetValue(SpacingProperty);
            }
            set
            {
                SetValue(SpacingProperty, value);
            }
        }


        /// <summary>
        /// Identifies the LastChildFill dependency property.
        /// </summary>
        public static readonly DependencyProperty LastChildFillProperty;

        /// <summary>
        /// Gets or sets a value indicating whether the last child fills the remaining space in the FormPanel.
        /// </summary>
        public bool LastChildFill
        {
            get
            {
                return (bool)GetValue(LastChildFillProperty);
            }
            set
            {
                SetValue(LastChildFillProperty, value);
            }
        }


        /// <summary>
        /// Identifies the IsExpanded dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty;

        /// <summary>
        /// Gets or sets the expanded state of the FormSection.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the FormSection is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }


        /// <summary>
        /// Identifies the Expanded routed event.
        /// </summary>
        public static readonly RoutedEvent ExpandedEvent;

        /// <summary>
        /// Occurs when the FormSection is expanded.
        /// </summary>
        public event RoutedEventHandler Expanded
        {
            add => AddHandler(ExpandedEvent, value);
            remove => RemoveHandler(ExpandedEvent, value);
        }


        /// <summary>
        /// Raises the <see cref="E:Expanded"/> event.
        /// </summary>
        protected virtual void OnExpanded()
        {
            // The sender is the section itself, so handlers further up the tree can tell which
            // section changed.
            RaiseEvent(new RoutedEventArgs(FormSection.ExpandedEvent, this));
        }


        /// <summary>
        /// Identifies the Collapsed routed event.
        /// </summary>
        public static readonly RoutedEvent CollapsedEvent;

        /// <summary>
        /// Occurs when the FormSection is collapsed.
        /// </summary>
        public event RoutedEventHandler Collapsed
        {
            add => AddHandler(CollapsedEvent, value);
            remove => RemoveHandler(CollapsedEvent, value);
        }


        /// <summary>
        /// Raises the <see cref="E:Collapsed"/> event.
        /// </summary>
        protected virtual void OnCollapsed()
        {
            // Like Expanded, this bubbles, so one handler on an ancestor can watch every section
            // beneath it.
            RaiseEvent(new RoutedEventArgs(FormSection.CollapsedEvent, this));
        }


        /// <summary>
        /// Identifies the IsExpandable dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandableProperty;

        /// <summary>
        /// Gets or sets the flag indicating whether this section is expandable.
        /// </summary>
        public bool IsExpandable
        {
            get
            {
                return (bool)GetValue(IsExpandableProperty);
            }
            set
            {
                SetValue(IsExpandableProperty, value);
            }
        }


        /// <summary>
        /// Identifies the RightHeader dependency property.
        /// </summary>
        public static readonly DependencyProperty RightHeaderProperty;

        /// <summary>
        /// Gets or sets the right header.
        /// </summary>
        public object RightHeader
        {
            get
            {
                return GetValue(RightHeaderProperty);
            }
            set
            {
                SetValue(RightHeaderProperty, value);
            }
        }


        /// <summary>
        /// Identifies the RightHeaderTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty RightHeaderTemplateProperty;

        /// <summary>
        /// Gets or sets the right header template.
        /// </summary>
        public DataTemplate RightHeaderTemplate
        {
            get
            {
                return (DataTemplate)GetValue(RightHeaderTemplateProperty);
            }
            set
            {
                SetValue(RightHeaderTemplateProperty, value);
            }
        }


        /// <summary>
        /// Identifies the IsMoreExpanded dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMoreExpandedProperty;

        /// <summary>
        /// Gets or sets IsMoreExpanded state of the FormSection.
        /// </summary>
        public bool IsMoreExpanded
        {
            get
            {
                return (bool)GetValue(IsMoreExpandedProperty);
            }
            set
            {
                SetValue(IsMoreExpandedProperty, value);
            }
        }


        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public object Title
        {
            get
            {
                return GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }


        /// <summary>
        /// Identifies the TitleTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleTemplateProperty;

        /// <summary>
        /// Gets or sets the title template.
        /// </summary>
        public DataTemplate TitleTemplate
        {
            get
            {
                return (DataTemplate)GetValue(TitleTemplateProperty);
            }
            set
            {
                SetValue(TitleTemplateProperty, value);
            }
        }


        /// <summary>
        /// Identifies the RightTitle dependency property.
        /// </summary>
        public static readonly DependencyProperty RightTitleProperty;

        /// <summary>
        /// Gets or sets the right title.
        /// </summary>
        public object RightTitle
        {
            get
            {
                return GetValue(RightTitleProperty);
            }
            set
            {
                SetValue(RightTitleProperty, value);
            }
        }


        /// <summary>
        /// Identifies the RightTitleTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty RightTitleTemplateProperty;

        /// <summary>
        /// Gets or sets the right title template.
        /// </summary>
        public DataTemplate RightTitleTemplate
        {
            get
            {
                return (DataTemplate)GetValue(RightTitleTemplateProperty);
            }
            set
            {
                SetValue(RightTitleTemplateProperty, value);
            }
        }
    }
}
