/*
 * Holds the sharpening amount, radius and noise reduction, and the correction is identity when it
 * is off or the amount is zero, whatever the radius.
 */
using System;
using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;

public class SharpenSettings : CorrectionSettings
{
    #region Constants

    public const double DETAIL = 0.5;
    #endregion

    #region Properties

    public double Amount
    {
        get => m_amount;
        set => SetAndRaisePropertyChanged(ref m_amount, value);
    }

    public double Radius
    {
        get => m_radius;
        set => SetAndRaisePropertyChanged(ref m_radius, value);
    }

    public double ReduceNoise
    {
        get => iReduceNoise;
        set => SetAndRaisePropertyChanged(ref iReduceNoise, value);
    }

    public override bool IsIdentity => !IsActive || m_amount.IsZero();

    public SharpenSettings()
    {
        // Radius defaults to 1 through the field, so no notification fires; Amount stays 0, so a
        // new instance is identity.
        m_radius = 1;    
    }

    #endregion

    #region Private fields

    private double m_amount;
    private double m_radius;
    private double iReduceNoise;

    #endregion
}
