/*
 * Changes how the toggle cycles when IsThreeState is on: instead of the base three-step cycle, the
 * checked value is written through a non-public method found by reflection. Otherwise the base
 * ToggleButton behaviour applies unchanged.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.PhotoStudio.Controls.Toggles
{
    /// <summary>
    /// ToggleSwitch class
    /// </summary>
    public partial class ToggleSwitch : ToggleButton
    {
        #region Static members

        /// <summary>
        /// Reflection MethodInfo updating protected property IsChecked.
        /// </summary>
        private static MethodInfo _setCurrentValueInternalMethodInfo;
        #endregion
        #region Constructors/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ToggleSwitch()
        {
            // default constructor
            InitializeComponent();
        }
        #endregion

        #region Override methods

        /// <summary>
        /// On toggle process
        /// </summary>
        protected override void OnToggle()
        {
            if (IsThreeState)
            {
                // method config
                if (_setCurrentValueInternalMethodInfo == null)
                {
                    // The lookup runs once and is cached in a static field shared by every
                    // instance.
                    _setCurrentValueInternalMethodInfo = GetType().GetMethod("SetCurrentValueInternal", BindingFlags.Instance | BindingFlags.NonPublic);
                }

                // Null or false becomes true, and true becomes false, so clicking never returns
                // the switch to the indeterminate state.
                _setCurrentValueInternalMethodInfo.Invoke(this, new object[] { IsCheckedProperty, (bool?)(IsChecked != true) });
            }
            else
            {
                base.OnToggle();
            }
        }
        #endregion
    }
}
