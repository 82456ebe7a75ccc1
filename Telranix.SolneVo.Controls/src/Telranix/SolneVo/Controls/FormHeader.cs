/*
 * Content control with no behaviour of its own. Its static constructor redirects the default style
 * key so that a style keyed by FormHeader applies to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    public class FormHeader : ContentControl
    {

        #region Methods

        #region Constructors

        static FormHeader()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FormHeader), new FrameworkPropertyMetadata(typeof(FormHeader)));
        }

        public FormHeader()
        {
        }

        #endregion

        #endregion
    }
}
