/*
 * Holds the trimap settings for the sky mask: whether to use one, a version number, the brush size
 * and the paint colour. Each setter raises PropertyChanged through SetAndRaisePropertyChanged.
 */
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models.Corrections
{
    public class TrimapSettings : CorrectionSettings
    {
        private bool _useTrimap = true;

        /// <summary>
        /// Starts at 0, so with the default UseTrimap = true ReallyUseTrimap still returns false
        /// until the version is raised above 0.
        /// </summary>
        private int _trimapVersion;

        private double _brushSize = 30;

        private TrimapColor _color;

        public bool UseTrimap
        {
            get { return _useTrimap; }
            set
            {
                SetAndRaisePropertyChanged(ref _useTrimap, value);
            }
        }

        /// <summary>
        /// True only when the option is on and TrimapVersion is positive; UseTrimap alone is not
        /// enough.
        /// </summary>
        public bool ReallyUseTrimap() => UseTrimap && TrimapVersion > 0;


        public int TrimapVersion
        {
            get { return _trimapVersion; }
            set
            {
                SetAndRaisePropertyChanged(ref _trimapVersion, value);
            }
        }


        public double BrushSize
        {
            get { return _brushSize; }
            set
            {
                SetAndRaisePropertyChanged(ref _brushSize, value);
            }
        }


        public TrimapColor Color
        {
            get { return _color; }
            set
            {
                SetAndRaisePropertyChanged(ref _color, value);
            }
        }
    }
}
