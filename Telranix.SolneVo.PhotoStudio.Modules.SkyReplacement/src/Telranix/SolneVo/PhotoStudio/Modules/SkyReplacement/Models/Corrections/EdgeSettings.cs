/*
 * Holds the mask edge settings for sky replacement. Contrast and Smoothing raise change
 * notifications through the base setter, and Smoothing starts at 0.03 while Contrast starts at
 * zero.
 */
using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models.Corrections;

public class EdgeSettings : CorrectionSettings
{
    public const int    GuidedFilterMaxRadius = 100;
    public const double GuidedFilterEpsilon   = 0.0001;

    private double _contrast;
    private double _smoothing;


    public EdgeSettings()
    {
        _smoothing = 0.03;
    }

    public double Contrast
    {
        get { return _contrast; }
        set { SetAndRaisePropertyChanged(ref _contrast, value); }
    }

    public double Smoothing
    {
        get { return _smoothing; }
        set { SetAndRaisePropertyChanged(ref _smoothing, value); }
    }

    /// <summary>
    /// Is decontamination on
    /// </summary>
    public bool Decontaminate
    {
        // Fixed at false, so the full render takes the branch that uses the source image itself as
        // foreground instead of estimating it.
        get { return false; }
    }
}
