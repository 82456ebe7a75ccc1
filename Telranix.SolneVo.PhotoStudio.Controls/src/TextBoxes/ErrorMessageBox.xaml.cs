using System.Windows;
using System.Windows.Controls;


namespace Telranix.SolneVo.PhotoStudio.Controls.TextBoxes
{
    /// <summary>
    /// Interaction logic for ErrorMessageBox.xaml
    /// </summary>
    public partial class ErrorMessageBox : UserControl
    {
        /// <summary>
        /// Text property
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(ErrorMessageBox));

        /// <summary>
        /// Constructor
        /// </summary>
        public ErrorMessageBox()
        {
            // default constructor
            InitializeComponent();
        }

        /// <summary>
        /// Text property
        /// </summary>
        public string Text
        {
            get
            {
                // Null until set; the registration gives no default.
                return (string)GetValue(TextProperty);
            }

            set
            {
                SetValue(TextProperty, value);
            }
        }  
    }
}
