/*
 * Holds the settings for an exposure fusion run as plain get/set properties over private fields,
 * with no validation. The constructor sets the well-exposedness sigma to 0.2, value to 0.5 and
 * beta to 0.5, the saturation factor to 1, the level count to int.MaxValue, and turns the contrast
 * and saturation terms on. Normalize, BoostLocalContrast, DebugFolder, the method and the two
 * normalize bounds keep their type defaults: false, 0, null, the enum's zero value and 0.
 */
using Telranix.SolneVo.Imaging.Primitives;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class ExposureFusionOptions
{
    /// <summary>
    /// ExposureFusion parameters
    /// </summary>
    private double _wellExposednessSigma;
    private double _wellExposednessValue;
    private double _wellExposednessBeta;
    private double _saturationFactor;
    private bool _normalize;
    private double _boostLocalContrast;
    private int _maxLevels;
    private bool _contrastTerm;
    private bool _saturationTerm;

    private WellExposednessMethod _wellExposednessMethod;
    private string _debugFolder;

    private float _normalizeMinValue;
    private float _normalizeMaxValue;

    public double WellExposednessSigma
    {
        get => _wellExposednessSigma;
        set => _wellExposednessSigma = value;
    }

    public double WellExposednessValue
    {
        get => _wellExposednessValue;
        set => _wellExposednessValue = value;
    }

    public double WellExposednessBeta
    {
        get => _wellExposednessBeta;
        set => _wellExposednessBeta = value;
    }

    public double SaturationFactor
    {
        get => _saturationFactor;
        set => _saturationFactor = value;
    }

    public bool Normalize
    {
        get => _normalize;
        set => _normalize = value;
    }

    public double BoostLocalContrast
    {
        get => _boostLocalContrast;
        set => _boostLocalContrast = value;
    }

    public int MaxLevels
    {
        get => _maxLevels;
        set => _maxLevels = value;
    }

    public bool ContrastTerm
    {
        get => _contrastTerm;
        set => _contrastTerm = value;
    }

    public bool SaturationTerm
    {
        get => _saturationTerm;
        set => _saturationTerm = value;
    }

    public WellExposednessMethod WellExposednessMethod
    {
        get => _wellExposednessMethod;
        set => _wellExposednessMethod = value;
    }

    public string DebugFolder
    {
        get => _debugFolder;
        set => _debugFolder = value;
    }

    /// <summary>
    /// NormalizeMinValue and NormalizeMaxValue can be read from anywhere but can be set only from
    /// inside this assembly.
    /// </summary>
    public float NormalizeMinValue
    {
        get => _normalizeMinValue;
        internal set => _normalizeMinValue = value;
    }

    public float NormalizeMaxValue
    {
        get => _normalizeMaxValue;
        internal set => _normalizeMaxValue = value;
    }

    public ExposureFusionOptions()
    {
        _wellExposednessSigma = 0.2;
        _wellExposednessValue = 0.5;
        _wellExposednessBeta = 0.5;

        _saturationFactor = 1.0;

        // int.MaxValue is the largest value an int holds, so this default sets no practical cap of
        // its own on the level count.
        _maxLevels = int.MaxValue;

        _contrastTerm = true;
        _saturationTerm = true;
    }
}
