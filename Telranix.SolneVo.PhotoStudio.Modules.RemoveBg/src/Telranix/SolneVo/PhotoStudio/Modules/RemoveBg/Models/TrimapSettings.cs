using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models
{
    /// <summary>
    ///     Class which represent the trimap settings
    /// </summary>
    public class TrimapSettings : CorrectionSettings
    {
        private bool _useTrimap;
        private double _brushSize;
        private TrimapColor _trimapColor;

        /// <summary>
        ///     Creates the settings
        /// </summary>
        public TrimapSettings()
        {
            // Default brush size is 30; no range is enforced by the setter.
            _brushSize = 30;
        }

        /// <summary>
        ///     Gets or sets the fact to use the trimap or not
        /// </summary>
        public bool UseTrimap
        {
            get => _useTrimap;
            // SetAndRaisePropertyChanged raises the notification under the given name, so a
            // renamed property must keep nameof in step.
            set => SetAndRaisePropertyChanged(ref _useTrimap, value, nameof(UseTrimap));
        }

        /// <summary>
        ///     Gets or sets the size of the brush
        /// </summary>
        public double BrushSize
        {
            get => _brushSize;

            set => SetAndRaisePropertyChanged(ref _brushSize, value, nameof(BrushSize));
        }

        /// <summary>
        ///     Gets or sets color to use (for drawing)
        /// </summary>
        public TrimapColor Color
        {
            get => _trimapColor;
            set => SetAndRaisePropertyChanged(ref _trimapColor, value, nameof(Color));
        }
    }
}
