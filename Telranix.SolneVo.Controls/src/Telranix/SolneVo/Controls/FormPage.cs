using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Represents a single page of a form.
    /// </summary>
    public class FormPage : DependencyObject
    {

        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                "Title",
                typeof(string),
                typeof(FormPage),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the title of a <see cref="FormPage"/>.
        /// </summary>
        public string Title
        {
            // The title is a plain string, defaults to null, and is set or read only through this
            // dependency property.
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }
    }
}
