/*
 * Two nested classes form a minimal settings tree: a PhotoSettings (a RenderSettings) that holds
 * one ExposureSettings correction. After Initialize, setting a value on the correction raises
 * PropertyChanged on the settings object. The event arguments carry the dotted path, the bare
 * property name, the old and new values and the correction instance. The tests check that nothing
 * is raised when the value does not change, when the property has [IgnoreCorrection], or after
 * Uninitialize.
 */
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Xunit;

namespace Program.Tests.Core
{
    // A photo's correction settings relay each value change as one settings-level change.
    public class RenderSettingsTests
    {
        public class ExposureSettings : CorrectionSettings
        {
            private double _value;
            private bool _isExpanded;

            public double Value
            {
                get => _value;
                // SetAndRaisePropertyChanged stays silent when the new value equals the stored
                // one, as the repeated 0.3 test shows.
                set => SetAndRaisePropertyChanged(ref _value, value);
            }

            /// <summary>
            /// [IgnoreCorrection] keeps this flag out of the relayed changes; changing it raises
            /// nothing at the settings level.
            /// </summary>
            [IgnoreCorrection]
            public bool IsExpanded
            {
                get => _isExpanded;
                set => SetAndRaisePropertyChanged(ref _isExpanded, value);
            }
        }

        public class PhotoSettings : RenderSettings
        {
            /// <summary>
            /// The property name "Exposure" becomes the prefix of FullPropertyName, as in
            /// "Exposure.Value".
            /// </summary>
            public ExposureSettings Exposure { get; } = new ExposureSettings();
        }

        [Fact]
        public void ChangeIsRelayedWithItsFullNameAndBothValues()
        {
            var settings = new PhotoSettings();
            settings.Initialize();
            // If no change is relayed this stays null, and the assertions below then fail by
            // dereferencing it.
            SettingsPropertyChangedEventArgs change = null;
            settings.PropertyChanged += (sender, e) => change = e;

            settings.Exposure.Value = 0.3;

            Assert.Equal("Exposure.Value", change.FullPropertyName);
            Assert.Equal("Value", change.PropertyName);
            // The old value is 0.0, the default of _value, because nothing was set before.
            Assert.Equal(0.0, change.OldValue);
            Assert.Equal(0.3, change.NewValue);
            Assert.Same(settings.Exposure, change.Correction);
        }

        [Fact]
        public void SettingTheSameValueAgainRelaysNothing()
        {
            var settings = new PhotoSettings();
            settings.Initialize();
            // This first set happens before the handler is attached, so only the repeat at 0.3
            // could be counted.
            settings.Exposure.Value = 0.3;
            int changes = 0;
            settings.PropertyChanged += (sender, e) => changes++;

            settings.Exposure.Value = 0.3;

            Assert.Equal(0, changes);
        }

        [Fact]
        public void IgnoredPropertyIsNotRelayed()
        {
            var settings = new PhotoSettings();
            settings.Initialize();
            int changes = 0;
            settings.PropertyChanged += (sender, e) => changes++;

            settings.Exposure.IsExpanded = true;

            Assert.Equal(0, changes);
        }

        [Fact]
        public void NothingIsRelayedAfterUninitialize()
        {
            var settings = new PhotoSettings();
            settings.Initialize();
            // The handler is attached after Uninitialize, so any count would come only from the
            // change below.
            settings.Uninitialize();
            int changes = 0;
            settings.PropertyChanged += (sender, e) => changes++;

            settings.Exposure.Value = 0.8;

            Assert.Equal(0, changes);
        }
    }
}
