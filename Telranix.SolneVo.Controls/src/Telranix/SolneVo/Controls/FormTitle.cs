/*
 * Content control that adds a left header slot and a right header slot next to the inherited
 * Content, each made of a content object and a DataTemplate. All four values are plain dependency
 * properties with null defaults and no change callbacks, so styles and bindings can set them, but
 * nothing in the class reads them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    public class FormTitle : ContentControl
    {

        #region Members

        #region Properties

        /// <summary>
        /// Typed as object, so any content can be placed here, and the slot is null until something
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty LeftHeaderProperty = DependencyProperty.Register("LeftHeader", typeof(object), typeof(FormTitle), new PropertyMetadata(null));

        public static readonly DependencyProperty LeftHeaderTemplateProperty = DependencyProperty.Register("LeftHeaderTemplate", typeof(DataTemplate), typeof(FormTitle), new PropertyMetadata(null));

        public static readonly DependencyProperty RightHeaderProperty = DependencyProperty.Register("RightHeader", typeof(object), typeof(FormTitle), new PropertyMetadata(null));

        public static readonly DependencyProperty RightHeaderTemplateProperty = DependencyProperty.Register("RightHeaderTemplate", typeof(DataTemplate), typeof(FormTitle), new PropertyMetadata(null));

        #endregion

        #endregion

        #region Methods

        #region Constructors

        static FormTitle()
        {
            // Without this override WPF would reuse ContentControl's style; with it, a style keyed
            // by FormTitle is looked up and can lay out the header properties.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FormTitle), new FrameworkPropertyMetadata(typeof(FormTitle)));
        }

        public FormTitle()
        {
        }

        #endregion

        #region Properties

        public object LeftHeader
        {
            get { return GetValue(LeftHeaderProperty); }
            set { SetValue(LeftHeaderProperty, value); }
        }

        public DataTemplate LeftHeaderTemplate
        {
            get { return (DataTemplate)GetValue(LeftHeaderTemplateProperty); }
            set { SetValue(LeftHeaderTemplateProperty, value); }
        }

        public object RightHeader
        {
            get { return GetValue(RightHeaderProperty); }
            set { SetValue(RightHeaderProperty, value); }
        }

        public DataTemplate RightHeaderTemplate
        {
            get { return (DataTemplate)GetValue(RightHeaderTemplateProperty); }
            set { SetValue(RightHeaderTemplateProperty, value); }
        }

        #endregion

        #endregion
    }
}
