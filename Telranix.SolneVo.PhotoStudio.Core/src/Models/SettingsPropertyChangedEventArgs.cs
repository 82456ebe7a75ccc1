/*
 * Carries one settings change forwarded by RenderSettings: the correction that changed, its dotted
 * full name, and the old and new values, with the bare name kept in the base PropertyName.
 */
using System.ComponentModel;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    public class SettingsPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        private readonly string _fullPropertyName;
        private readonly CorrectionSettings _correction;
        private readonly object _oldValue;
        private readonly object _newValue;

        /// <summary>
        /// For example, fullPropertyName "Crop.Angle" goes with propertyName "Angle".
        /// </summary>
        public SettingsPropertyChangedEventArgs(CorrectionSettings correction, string fullPropertyName, string propertyName, object oldValue, object newValue)
            : base(propertyName)
        {
            _fullPropertyName = fullPropertyName;
            _correction = correction;
            _oldValue = oldValue;
            _newValue = newValue;
        }
        public string FullPropertyName
        {
            get
            {
                return _fullPropertyName;
            }
        }

        public CorrectionSettings Correction
        {
            get
            {
                return _correction;
            }
        }

        public object OldValue
        {
            get
            {
                return _oldValue;
            }
        }

        public object NewValue
        {
            get
            {
                return _newValue;
            }
        }
    }

}
