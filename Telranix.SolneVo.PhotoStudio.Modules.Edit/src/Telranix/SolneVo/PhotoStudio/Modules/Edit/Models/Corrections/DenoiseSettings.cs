/*
 * Holds spatial and colour smoothing strengths plus a Lambda weight for noise reduction, and
 * reports identity when the correction is off or both strengths are zero.
 */
using System;
using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;

public class DenoiseSettings : CorrectionSettings
{
    #region Constants
    public const double MAXSIGMACOLOR = 0.05;
    public const double MAXSIGMA = 0.05;
    #endregion

    #region Properties

    public double Sigma
    {
        get => m_sigma;
        set => SetAndRaisePropertyChanged(ref m_sigma, value);
    }

    public double SigmaColor
    {
        get => m_sigmaColor;
        set => SetAndRaisePropertyChanged(ref m_sigmaColor, value);
    }

    public double Lambda
    {
        get => m_lambda;
        set => SetAndRaisePropertyChanged(ref m_lambda, value);
    }

    /// <summary>
    /// Lambda plays no part here: Sigma 0 and SigmaColor 0 count as identity whatever Lambda is.
    /// </summary>
    public override bool IsIdentity => !IsActive || (Sigma.IsZero() && SigmaColor.IsZero());

    public DenoiseSettings()
    {
        // This goes through the property, so a change notification fires during construction.
        Lambda = 16;
    }

    #endregion

    #region Private


    private double m_sigma;
    private double m_sigmaColor;
    private double m_lambda;

    #endregion
}
