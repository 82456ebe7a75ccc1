using System;
using System.Windows;
using SolneVo.Mathematics.Collision;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  /// <summary>
  /// Provides the base model that holds all adjustments parameters used for an adjustment layer
  /// </summary>
  public class AdjustmentsLayerModel
  {
    #region Members
    /// <summary>
    /// Hold the value that indicate if the mask is inverted or not
    /// </summary>
    protected bool _invertMask;

    /// <summary>
    /// Exposure parameter value
    /// </summary>
    private double _exposure;
    /// <summary>
    /// Brightness parameter value
    /// </summary>
    private double _brightness;
    /// <summary>
    /// Contrast parameter value
    /// </summary>
    private double _contrast;
    /// <summary>
    /// Temperature parameter value
    /// </summary>
    private double _temperature;
    /// <summary>
    /// Blur parameter value
    /// </summary>
    private double _blur;
    /// <summary>
    /// Sharpness parameter value
    /// </summary>
    private double _sharpness;
    /// <summary>
    /// Shadows parameter value
    /// </summary>
    private double _shadows;
    /// <summary>
    /// Blacks parameter value
    /// </summary>
    private double _blacks;
    /// <summary>
    /// Whites parameter value
    /// </summary>
    private double _whites;
    /// <summary>
    /// Highlights parameter value
    /// </summary>
    private double _highlights;
    /// <summary>
    /// Saturation parameter value
    /// </summary>
    private double _saturation;
    /// <summary>
    /// Vibrance parameter value
    /// </summary>
    private double _vibrance;
    /// <summary>
    /// Clarity parameter value
    /// </summary>
    private double _clarity;
    /// <summary>
    /// Tint parameter value
    /// </summary>
    private double _tint;
    /// <summary>
    /// Dehaze parameter value
    /// </summary>
    private double _dehaze;
    /// <summary>
    /// Texture parameter value
    /// </summary>
    private double _texture;
    /// <summary>
    /// Midtone Contrast parameter value
    /// </summary>
    private double _midtoneContrast;
    /// <summary>
    /// RedEyeCorrection parameter value
    /// </summary>
    private double _redEyeCorrection;
    #endregion

    /// <summary>
    /// Gets the semantics associated with the current state of the model
    /// </summary>
    /// <value>The semantics.</value>
    public MaskSemantic Semantics
    {
      get
      {
        // Each non-zero parameter adds its flag, so a model with every value at zero reports None.
        MaskSemantic semantic = MaskSemantic.None;
        if (!Exposure.IsZero())           semantic |= MaskSemantic.Exposure;
        if (!Brightness.IsZero())         semantic |= MaskSemantic.Brightness;
        if (!Contrast.IsZero())           semantic |= MaskSemantic.Contrast;
        if (!Blur.IsZero())               semantic |= MaskSemantic.Blur;
        if (!Temperature.IsZero())        semantic |= MaskSemantic.Temperature;
        if (!Tint.IsZero())               semantic |= MaskSemantic.Tint;
        if (!Shadows.IsZero())            semantic |= MaskSemantic.Shadows;
        if (!Blacks.IsZero())             semantic |= MaskSemantic.Blacks;
        if (!Whites.IsZero())             semantic |= MaskSemantic.Whites;
        if (!Highlights.IsZero())         semantic |= MaskSemantic.Highlights;
        if (!Saturation.IsZero())         semantic |= MaskSemantic.Saturation;
        if (!Vibrance.IsZero())           semantic |= MaskSemantic.Vibrance;
        if (!Clarity.IsZero())            semantic |= MaskSemantic.Clarity;
        if (!Sharpness.IsZero())          semantic |= MaskSemantic.Sharpness;
        if (!Dehaze.IsZero())             semantic |= MaskSemantic.Dehaze;
        if (!Texture.IsZero())            semantic |= MaskSemantic.Texture;
        if (!MidtoneContrast.IsZero())    semantic |= MaskSemantic.MidtoneContrast;
        if (!RedEyeCorrection.IsZero())   semantic |= MaskSemantic.RedEyeCorrection;

        return semantic;
      }
    }

    /// <summary>
    /// Gets the value of adjustment parameters from the corresponding MaskSemantic value
    /// </summary>
    /// <param name="semantic">Masking semantic</param>
    /// <returns>Value of the corresponding adjustments parameter</returns>
    public float GetValue( MaskSemantic semantic )
    {
      switch (semantic)
      {
        // None yields 1, a neutral full weight, rather than a parameter value.
        case MaskSemantic.None:               return 1;
        case MaskSemantic.Exposure:           return (float)Exposure;
        case MaskSemantic.Brightness:         return (float)Brightness;
        case MaskSemantic.Contrast:           return (float)Contrast;
        case MaskSemantic.Blur:               return (float)Blur;
        case MaskSemantic.Temperature:        return (float)Temperature;
        case MaskSemantic.Tint:               return (float)Tint;
        case MaskSemantic.Shadows:            return (float)Shadows;
        case MaskSemantic.Highlights:         return (float)Highlights;
        case MaskSemantic.Blacks:             return (float)Blacks;
        case MaskSemantic.Whites:             return (float)Whites;
        case MaskSemantic.Saturation:         return (float)Saturation;
        case MaskSemantic.Vibrance:           return (float)Vibrance;
        case MaskSemantic.Clarity:            return (float)Clarity;
        case MaskSemantic.Sharpness:          return (float)Sharpness;
        case MaskSemantic.Dehaze:             return (float)Dehaze;
        case MaskSemantic.Texture:            return (float)Texture;
        case MaskSemantic.MidtoneContrast:    return (float)MidtoneContrast;
        case MaskSemantic.RedEyeCorrection:   return (float)RedEyeCorrection;
      }

      // Combined flags are not matched by any case and also throw here.
      throw new ArgumentOutOfRangeException("semantic");
    }


    #region Parameters property

    /// <summary>
    /// Gets or sets the exposure parameter value.
    /// </summary>
    /// <value>The exposure parameter value.</value>
    public double Exposure
    {
      get { return _exposure; }
      set { _exposure = value; }
    }

    /// <summary>
    /// Gets or sets the saturation parameter value.
    /// </summary>
    /// <value>The saturation parameter value.</value>
    public double Saturation
    {
      get { return _saturation; }
      set { _saturation = value; }
    }

    /// <summary>
    /// Gets or sets the contrast parameter value.
    /// </summary>
    /// <value>The contrast parameter value.</value>
    public double Contrast
    {
      get { return _contrast; }
      set { _contrast = value; }
    }

    /// <summary>
    /// Gets or sets the temperature parameter value.
    /// </summary>
    /// <value>The temperature parameter value.</value>
    public double Temperature
    {
      get { return _temperature; }
      set { _temperature = value; }
    }

    /// <summary>
    /// Gets or sets the blur parameter value.
    /// </summary>
    /// <value>The blur parameter value.</value>
    public double Blur
    {
      get { return _blur; }
      set { _blur = value; }
    }

    /// <summary>
    /// Gets or sets the sharpness parameter value.
    /// </summary>
    /// <value>The sharpness parameter value.</value>
    public double Sharpness
    {
      get { return _sharpness; }
      set { _sharpness = value; }
    }

    /// <summary>
    /// Gets or sets the brightness parameter value.
    /// </summary>
    /// <value>The brightness parameter value.</value>
    public double Brightness
    {
      get { return _brightness; }
      set { _brightness = value; }
    }

    /// <summary>
    /// Gets or sets the vibrance parameter value.
    /// </summary>
    /// <value>The vibrance parameter value.</value>
    public double Vibrance
    {
      get { return _vibrance; }
      set { _vibrance = value; }
    }

    /// <summary>
    /// Gets or sets the tint parameter value.
    /// </summary>
    /// <value>The tint parameter value.</value>
    public double Tint
    {
      get { return _tint; }
      set { _tint = value; }
    }

    /// <summary>
    /// Gets or sets the shadows parameter value.
    /// </summary>
    /// <value>The shadows parameter value.</value>
    public double Shadows
    {
      get { return _shadows; }
      set { _shadows = value; }
    }

    /// <summary>
    /// Gets or sets the highlights parameter value.
    /// </summary>
    /// <value>The highlights parameter value.</value>
    public double Highlights
    {
      get { return _highlights; }
      set { _highlights = value; }
    }

    /// <summary>
    /// Gets or sets the blacks parameter value.
    /// </summary>
    /// <value>The blacks parameter value.</value>
    public double Blacks
    {
      get { return _blacks; }
      set { _blacks = value; }
    }

    /// <summary>
    /// Gets or sets the whites parameter value.
    /// </summary>
    /// <value>The whites parameter value.</value>
    public double Whites
    {
      get { return _whites; }
      set { _whites = value; }
    }

    /// <summary>
    /// Gets or sets the clarity parameter value.
    /// </summary>
    /// <value>The clarity parameter value.</value>
    public double Clarity
    {
      get { return _clarity; }
      set { _clarity = value; }
    }

    /// <summary>
    /// Gets or sets the dehaze parameter value.
    /// </summary>
    /// <value>The dehaze parameter value.</value>
    public double Dehaze
    {
      get { return _dehaze; }
      set { _dehaze = value; }
    }

    /// <summary>
    /// Gets or sets the midtone constrast parameter value.
    /// </summary>
    /// <value>The midtone contrast parameter value.</value>
    public double MidtoneContrast
    {
      get { return _midtoneContrast; }
      set { _midtoneContrast = value; }
    }

    /// <summary>
    /// Gets or sets the red-eye correction parameter value.
    /// </summary>
    /// <value>The red-eye correction parameter value.</value>
    public double RedEyeCorrection
    {
      get { return _redEyeCorrection; }
      set { _redEyeCorrection = value; }
    }

    /// <summary>
    /// Gets or sets the texture parameter value.
    /// </summary>
    /// <value>The texture parameter value.</value>
    public double Texture
    {
      get { return _texture; }
      set { _texture = value; }
    }

    #endregion

    #region InvertMask property

    /// <summary>
    /// Gets or sets a value indicating whether this instance invert the mask.
    /// </summary>
    /// <value><c>true</c> if the mask is inverted; otherwise, <c>false</c>.</value>
    public bool InvertMask
    {
      get
      {
        return _invertMask;
      }
      set
      {
        _invertMask = value;
      }
    }
    #endregion
  }
}
