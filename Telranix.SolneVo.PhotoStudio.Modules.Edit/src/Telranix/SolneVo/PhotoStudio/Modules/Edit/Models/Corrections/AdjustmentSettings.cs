/*
 * Holds the tonal and colour adjustment values of one correction, each kept in a backing field and
 * published through SetAndRaisePropertyChanged so bound views and renderers see edits. The Has
 * flags are read-only checks that pair the inherited IsActive switch with a non-zero test, which
 * lets a caller skip a step whose value is zero or whose correction is off. The public constants
 * are fixed values exposed next to the settings, not per-instance state.
 */
using System;
using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;

/// <summary>
/// Describe temperature and exposure settings.
/// </summary>
public class AdjustmentSettings : CorrectionSettings
{
    /// <summary>
    /// These are compile-time constants, so their values are copied into any code that reads them,
    /// and changing one means rebuilding those callers as well.
    /// </summary>
    public const double SIGMACOLOR = 0.2;
    public const double LAMBDA = 20;
    public const double EPSILON = 0.2;
    public const int RADIUS = 30;
    public const int SHOWMASK = 0;
    public const bool TYPE2 = false;
    public const int POWER = 2;
    public const double TEXTURE = 0;
    public const double TINT = 0;
    public const double VIBRANCE = 0;

    #region Properties

    /// <summary>
    /// The exposure correction setting.
    /// </summary>
    public double Exposure
    {
        get => m_exposure;
        set => SetAndRaisePropertyChanged(ref m_exposure, value);
    }

    /// <summary>
    /// The contrast correction setting.
    /// </summary>
    public double Contrast
    {
        get => m_contrast;
        set => SetAndRaisePropertyChanged(ref m_contrast, value);
    }

    /// <summary>
    /// The saturation correction setting.
    /// </summary>
    public double Saturation
    {
        get => m_saturation;
        set => SetAndRaisePropertyChanged(ref m_saturation, value);
    }

    /// <summary>
    /// The temperature correction setting.
    /// </summary>
    public double Temperature
    {
        get => m_temperature;
        set => SetAndRaisePropertyChanged(ref m_temperature, value);
    }

    /// <summary>
    /// The clarity correction setting.
    /// </summary>
    public double Clarity
    {
        get => m_clarity;
        set => SetAndRaisePropertyChanged(ref m_clarity, value);
    }

    /// <summary>
    /// The shadows correction setting.
    /// </summary>
    public double Shadows
    {
        get => m_shadows;
        set => SetAndRaisePropertyChanged(ref m_shadows, value);
    }

    /// <summary>
    /// The highlights correction setting.
    /// </summary>
    public double Highlights
    {
        get => m_highlights;
        set => SetAndRaisePropertyChanged(ref m_highlights, value);
    }

    /// <summary>
    /// The blacks correction setting.
    /// </summary>
    public double Blacks
    {
        get => m_blacks;
        set => SetAndRaisePropertyChanged(ref m_blacks, value);
    }

    /// <summary>
    /// The whites correction setting.
    /// </summary>
    public double Whites
    {
        get => m_whites;
        set => SetAndRaisePropertyChanged(ref m_whites, value);
    }

    /// <summary>
    /// Each flag is computed on every read and raises no change notification of its own; for
    /// example, Exposure 0.3 with IsActive false still yields false.
    /// </summary>
    public bool HasExposure => IsActive && !Exposure.IsZero();
    public bool HasContrast => IsActive && !Contrast.IsZero();
    public bool HasSaturation => IsActive && !Saturation.IsZero();
    public bool HasClarity => IsActive && !Clarity.IsZero();
    /// <summary>
    /// Shadows and highlights share one flag, which is true when either is non-zero; Shadows 0 with
    /// Highlights -0.4 gives true.
    /// </summary>
    public bool HasShadowsOrHighlights => IsActive && (!Shadows.IsZero() || !Highlights.IsZero());
    /// <summary>
    /// Blacks and whites are grouped the same way, so one non-zero value is enough to report the
    /// pair as present.
    /// </summary>
    public bool HasBlacksOrWhites => IsActive && (!Blacks.IsZero() || !Whites.IsZero());
    public bool HasTemperature => IsActive && !Temperature.IsZero();
    public bool HasVibrance => IsActive && !Vibrance.IsZero();
    public bool HasMidtoneContrast => IsActive && !MidtoneContrast.IsZero();

    /// <summary>
    /// Vibrance and MidtoneContrast use the same set-and-notify pattern as the properties above,
    /// and both start at 0, so their flags start false.
    /// </summary>
    public double Vibrance
    {
        get => m_vibrance;
        set => SetAndRaisePropertyChanged(ref m_vibrance, value);
    }

    public double MidtoneContrast
    {
        get => iMidtoneContrast;
        set => SetAndRaisePropertyChanged(ref iMidtoneContrast, value);
    }

    private double m_exposure;
    private double m_contrast;
    private double m_saturation;
    private double m_temperature;
    private double m_clarity;
    private double m_shadows;
    private double m_highlights;
    private double m_blacks;
    private double m_whites;
    private double m_vibrance;
    private double iMidtoneContrast;

    #endregion
}
