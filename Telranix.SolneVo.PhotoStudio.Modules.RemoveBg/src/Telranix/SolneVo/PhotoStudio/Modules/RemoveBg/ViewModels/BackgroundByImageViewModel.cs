/*
 * Edits the adjustments of an image background: temperature, exposure, scale, two mirror flags and
 * a rotation step. Each property setter and both rotate commands pass a small edit to
 * ChangeRotation. ChangeRotation runs the edit inside UpdateSettings only when the current
 * background is a BackgroundImageSettings. DataBind copies those values from the settings back
 * into the properties when the background is an image.
 */
using System;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels
{
    public class BackgroundByImageViewModel : ViewModelWithDataBindingBase
    {
        private sbyte _temperature;
        private double _exposure;
        private byte _scale;

        private DelegateCommand _rotateLeftCommand;
        private DelegateCommand _rotateRightCommand;
        private bool _symmetryLeftRight;
        private bool _symmetryUpDown;

        public BackgroundByImageViewModel(
            IImageSettingsService imageSettingsService,
            IEventAggregator eventAggregator,
            IArtBoardImageStorage artBoardImageStorage)
            : base(imageSettingsService, eventAggregator, artBoardImageStorage)
        {
        }

        public sbyte Temperature
        {
            get { return _temperature; }
            set
            {
                var temp = value;

                // Passed as SetProperty's change callback, this copies the new value into the
                // image background settings through ChangeRotation.
                SetProperty(ref _temperature, temp, () =>
                {
                    ChangeRotation(settings => settings.TemperaturePercent = temp);
                });
            }
        }

        public double Exposure
        {
            get { return _exposure; }
            set
            {
                var newValue = value;

                SetProperty(ref _exposure, newValue, () =>
                {
                    ChangeRotation(settings => settings.Exposure = newValue);
                });
            }
        }

        public byte Scale
        {
            get { return _scale; }
            set
            {
                var temp = value;
                SetProperty(ref _scale, temp, () =>
                {
                    ChangeRotation(settings => settings.ScalePercent = temp);
                });
            }
        }

        public bool SymmetryLeftRight
        {
            get { return _symmetryLeftRight; }
            set
            {
                var newValue = value;

                SetProperty(ref _symmetryLeftRight, newValue, () =>
                {
                    // Sets or clears only the LeftRight bit and keeps any other flags. For
                    // example, LeftRight|UpDown with false becomes UpDown.
                    ChangeRotation(settings => settings.Symmetry = newValue
                        ? settings.Symmetry | ImageSymmetry.LeftRight
                        : settings.Symmetry & ~ImageSymmetry.LeftRight);
                });
            }
        }
        public bool SymmetryUpDown
        {
            get { return _symmetryUpDown; }
            set
            {
                var newValue = value;

                SetProperty(ref _symmetryUpDown, newValue, () =>
                {
                    // Same bit handling as the left-right setter, applied to UpDown.
                    ChangeRotation(settings => settings.Symmetry = newValue
                        ? settings.Symmetry | ImageSymmetry.UpDown
                        : settings.Symmetry & ~ImageSymmetry.UpDown);
                });
            }
        }

        public DelegateCommand RotateLeftCommand => _rotateLeftCommand ??= new DelegateCommand(RotateLeft);

        private void RotateLeft()
        {
            // Steps the enum down by one, wrapping 0 round to Rotate270, so a left turn from 0
            // gives Rotate270.
            ChangeRotation(settings => settings.Rotate = settings.Rotate == 0 ? ImageRotate.Rotate270 : settings.Rotate - 1);
        }

        public DelegateCommand RotateRightCommand => _rotateRightCommand ??= new DelegateCommand(RotateRight);

        private void RotateRight()
        {
            // Steps the enum up by one and wraps Rotate270 back to 0, the inverse of RotateLeft.
            ChangeRotation(settings => settings.Rotate = settings.Rotate == ImageRotate.Rotate270 ? 0 : settings.Rotate + 1);
        }

        /// <summary>
        /// Shared by every setter and both commands. The edit is silently skipped when the
        /// background is a color background or any other non-image type.
        /// </summary>
        private void ChangeRotation(Action<BackgroundImageSettings> action)
        {
            UpdateSettings(x =>
            {
                var settings = x.Background as BackgroundImageSettings;

                if (settings == null)
                {
                    return;
                }

                action(settings);
            });
        }

        protected override void DataBind(ImageSettings settings)
        {
            // A non-image background returns early and leaves the properties at their last values.
            var temp = settings.Background as BackgroundImageSettings;

            if (temp == null)
            {
                return;
            }

            // Assigned through the properties rather than the fields, so the view is notified and
            // each changed value also passes back through ChangeRotation into the same settings.
            Temperature = temp.TemperaturePercent;
            Exposure = temp.Exposure;
            Scale = temp.ScalePercent;
            SymmetryUpDown = temp.Symmetry.HasFlag(ImageSymmetry.UpDown);
            SymmetryLeftRight = temp.Symmetry.HasFlag(ImageSymmetry.LeftRight);
        }
    }
}
