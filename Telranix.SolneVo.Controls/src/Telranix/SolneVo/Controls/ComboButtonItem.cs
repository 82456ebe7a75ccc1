/*
 * Defines a templated control that carries an icon, content with an optional template, a tooltip
 * and command settings, all as dependency properties so XAML can bind and style them. It
 * implements ICommandSource only by exposing Command, CommandParameter and CommandTarget. Every
 * property defaults to null and has no change callback.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    public class ComboButtonItem : Control, System.Windows.Input.ICommandSource
    {
        public static readonly DependencyProperty IconSourceProperty =
            DependencyProperty.Register("IconSource", typeof(IconSource), typeof(ComboButtonItem), new PropertyMetadata(null));
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ComboButtonItem), new PropertyMetadata(null));
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ComboButtonItem), new PropertyMetadata(null));
        public static readonly DependencyProperty ToolTipProperty =
            DependencyProperty.Register("ToolTip", typeof(object), typeof(ComboButtonItem), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(System.Windows.Input.ICommand), typeof(ComboButtonItem), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(ComboButtonItem), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(ComboButtonItem), new PropertyMetadata(null));

        /// <summary>
        /// Points DefaultStyleKey at this type so WPF picks the theme style keyed by
        /// ComboButtonItem; without it the control would keep Control's default style key and have
        /// no template of its own.
        /// </summary>
        static ComboButtonItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboButtonItem), new FrameworkPropertyMetadata(typeof(ComboButtonItem)));
        }

        public IconSource IconSource
        {
            get { return (IconSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        /// <summary>
        /// Declared here because Control has no Content property; a template can bind to it and
        /// hand ContentTemplate to a presenter.
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        /// <summary>
        /// Registered as a separate dependency property owned by ComboButtonItem, so it hides the
        /// inherited FrameworkElement.ToolTip when accessed through a ComboButtonItem reference.
        /// </summary>
        public object ToolTip
        {
            get { return GetValue(ToolTipProperty); }
            set { SetValue(ToolTipProperty, value); }
        }

        #region ICommandSource
        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }
        #endregion ICommandSource
    }
}
