/*
 * Holds the settings for one sky-replacement correction: which sky to use, its temperature and
 * exposure, how far the foreground adapts to it, and how the sky is scaled, flipped and offset.
 * Every setter goes through SetAndRaisePropertyChanged, so changes raise PropertyChanged for
 * bindings. The constructor chooses the first non-add item in the Blue category as the default
 * sky. First throws if there is no such item, so SkyDataSource.Items must already be filled before
 * a SkySettings is created.
 */
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Properties;
using System.Linq;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models.Corrections
{
    public class SkySettings : CorrectionSettings
    {
        private string _skyId;

        private double _temperature;

        private double _exposure;

        private double _foregroundAdaptation = 0.35;

        private double _scale = 1;

        private bool _flip;

        private double _horizontalOffset = 0.5;

        private double _verticalOffset = 1;


        public string SkyId
        {
            get { return _skyId; }
            set
            {
                // Setting PlusID is ignored, so choosing the add tile never replaces the current
                // sky.
                if (value != SolneVo.Core.DataModel.DataItem.PlusID)
                {
                    SetAndRaisePropertyChanged(ref _skyId, value);
                }
            }
        }


        public double Temperature
        {
            get { return _temperature; }
            set
            {
                SetAndRaisePropertyChanged(ref _temperature, value);
            }
        }


        public double Exposure
        {
            get { return _exposure; }
            set
            {
                SetAndRaisePropertyChanged(ref _exposure, value);
            }
        }


        public double ForegroundAdaptation
        {
            get { return _foregroundAdaptation; }
            set
            {
                SetAndRaisePropertyChanged(ref _foregroundAdaptation, value);
            }
        }


        public double Scale
        {
            get { return _scale; }
            set
            {
                SetAndRaisePropertyChanged(ref _scale, value);
            }
        }


        public bool Flip
        {
            get { return _flip; }
            set
            {
                SetAndRaisePropertyChanged(ref _flip, value);
            }
        }


        public double HorizontalOffset
        {
            get { return _horizontalOffset; }
            set
            {
                SetAndRaisePropertyChanged(ref _horizontalOffset, value);
            }
        }


        public double VerticalOffset
        {
            get { return _verticalOffset; }
            set
            {
                SetAndRaisePropertyChanged(ref _verticalOffset, value);
            }
        }

        public SkySettings()
        {
            _skyId = SkyDataSource.Items.First(s => !s.IsPlus && s.Category == StringTable.Category_Skies_Blue).UniqueId;
        }
    }
}
