using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls.Toggles
{
    /// <summary>
    /// Interaction logic for LabeledToggleSwitch.xaml
    /// </summary>
    public partial class LabeledToggleSwitch : UserControl
    {
        /// <summary>
        /// Dependency property for the text associated with the control
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(LabeledToggleSwitch));

        /// <summary>
        /// Dependency property for the checked state associated with the control
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(LabeledToggleSwitch));

        /// <summary>
        /// Dependency property for the state of three state management
        /// </summary>
        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register(nameof(IsThreeState), typeof(bool), typeof(LabeledToggleSwitch), new PropertyMetadata(false));

        /// <summary>
        /// Constructor
        /// </summary>
        public LabeledToggleSwitch()
        {
            // default constructor
            InitializeComponent();
        }

        /// <summary>
        /// Label property
        /// </summary>
        public string Label
        {
            // Returns null until a value is set, because the registration gives no default
            // metadata.
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Checked property
        /// </summary>
        public bool IsChecked
        {
            // Unboxes the stored value; the default is false because the registration gives no
            // metadata and bool defaults to false.
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// IsThreeState property
        /// </summary>
        public bool IsThreeState
        {
            // Defaults to false through the registered PropertyMetadata, so the switch cycles
            // between two states unless a caller opts in.
            get { return (bool)GetValue(IsThreeStateProperty); }
            set { SetValue(IsThreeStateProperty, value); }
        }
    }
}
