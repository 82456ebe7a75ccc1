/*
 * Exposes the background image's temperature, exposure, scale, mirroring and rotation as bindable
 * properties and commands. Each setter passes SetProperty a callback that writes the new value
 * into the shared image settings through the base class's ModifySettings.
 * ModifyBackgroundImageSettings applies that edit only when the current background is a
 * BackgroundImageSettings. DataBind copies stored settings back into the properties.
 */
using System;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;
namespace RemoveBgViewModels
{
    internal class BackgroundSettingsViewModel : EditorViewModelBase
    {
        private sbyte temperature;
        private double exposure;
        private byte scale;
        private bool symmetryLeftRight;
        private bool symmetryUpDown;
        private DelegateCommand rotateLeftCommand;
        private DelegateCommand rotateRightCommand;

        public BackgroundSettingsViewModel(IImageSettingsService imageSettingsService,
                                          IEventAggregator eventAggregator,
                                          IArtBoardImageStorage artBoardImageStorage)
            : base(imageSettingsService, eventAggregator, artBoardImageStorage)
        {
        }

        public sbyte Temperature
        {
            get => temperature;
            set => SetProperty(ref temperature, value, () => ModifyBackgroundImageSettings(x => x.TemperaturePercent = value));
        }

        public double Exposure
        {
            get => exposure;
            set => SetProperty(ref exposure, value, () => ModifyBackgroundImageSettings(x => x.Exposure = value));
        }

        public byte Scale
        {
            get => scale;
            set => SetProperty(ref scale, value, () => ModifyBackgroundImageSettings(x => x.ScalePercent = value));
        }

        public bool SymmetryLeftRight
        {
            get => symmetryLeftRight;
            // True ORs the LeftRight flag in and false masks it out with the complement, so an
            // UpDown flag already set stays as it is.
            set => SetProperty(ref symmetryLeftRight, value, () => ModifyBackgroundImageSettings(x => x.Symmetry = value ? x.Symmetry | ImageSymmetry.LeftRight : x.Symmetry & ~ImageSymmetry.LeftRight));
        }

        public bool SymmetryUpDown
        {
            get => symmetryUpDown;
            set => SetProperty(ref symmetryUpDown, value, () => ModifyBackgroundImageSettings(x => x.Symmetry = value ? x.Symmetry | ImageSymmetry.UpDown : x.Symmetry & ~ImageSymmetry.UpDown));
        }

        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings always get
        /// the same instance.
        /// </summary>
        public DelegateCommand RotateLeftCommand => rotateLeftCommand ?? (rotateLeftCommand = new DelegateCommand(RotateLeft));
        public DelegateCommand RotateRightCommand => rotateRightCommand ?? (rotateRightCommand = new DelegateCommand(RotateRight));

        /// <summary>
        /// Steps back one rotation value and wraps 0 round to Rotate270. This relies on the enum's
        /// values running consecutively from 0 to Rotate270.
        /// </summary>
        private void RotateLeft() => ModifyBackgroundImageSettings(x => x.Rotate = x.Rotate == 0 ? ImageRotate.Rotate270 : x.Rotate - 1);
        /// <summary>
        /// Steps forward one rotation value and wraps Rotate270 back to 0.
        /// </summary>
        private void RotateRight() => ModifyBackgroundImageSettings(x => x.Rotate = x.Rotate == ImageRotate.Rotate270 ? 0 : x.Rotate + 1);

        private void ModifyBackgroundImageSettings(Action<BackgroundImageSettings> modificationDelegate)
            => ModifySettings(new Action<ImageSettings>(x =>
            {
                // For any other background type the edit is dropped silently.
                if (x.Background is BackgroundImageSettings b)
                {
                    modificationDelegate(b);
                }
            }));

        protected override void DataBind(ImageSettings imageSettings)
        {
            // With no image background the properties keep their previous values.
            if (!(imageSettings.Background is BackgroundImageSettings b))
            {
                return;
            }

            // These assignments go through the setters, so each one also writes its value back
            // into the settings.
            Temperature = b.TemperaturePercent;
            Exposure = b.Exposure;
            Scale = b.ScalePercent;
            SymmetryUpDown = b.Symmetry.HasFlag(ImageSymmetry.UpDown);
            SymmetryLeftRight = b.Symmetry.HasFlag(ImageSymmetry.LeftRight);
        }
    }
}
