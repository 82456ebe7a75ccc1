/*
 * Adds a Text dependency property to a radio-button base so the companion XAML can bind a caption
 * to it; the value has no registered default, so Text reads null until it is set.
 */
using System.Windows;
using System.Windows.Controls;
using Telranix.SolneVo.PhotoStudio.Controls.Buttons;

namespace Telranix.SolneVo.PhotoStudio.Controls.Tabs
{
    /// <summary>
    /// Interaction logic for ToolbarSubTabButton.xaml
    /// </summary>
    public partial class ToolbarSubTabButton : ExecutableOnLoadedRadionButton
    {
        /// <summary>
        /// Text property
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(ToolbarSubTabButton));

        /// <summary>
        /// InitializeComponent loads the companion XAML, so its elements exist before any bound
        /// property is used.
        /// </summary>
        public ToolbarSubTabButton()
        {
            // default constructor
            InitializeComponent();
        }

        /// <summary>
        /// Text property
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
