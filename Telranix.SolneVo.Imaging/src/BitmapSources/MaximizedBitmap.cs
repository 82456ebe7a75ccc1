/*
 * Resamples a source bitmap to a new pixel size and builds the filter weights for that resampling.
 * Each constructor fixes the output size and the per-axis ratio of destination to source, applies
 * the Robidoux B/C presets and a default radius, then calls InitializeKernels. InitializeKernels
 * fills the destination-to-source index maps and, for the SolneVo method only, the kernel lookup
 * tables. The kernel builders turn either an analytic kernel function or one of those tables into
 * a row of weights for each destination pixel. Crop changes only the reported pixel size, and
 * CopyCore passes the same arrays on to a copy.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Filters.ResizeFiltering;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  public class MaximizedBitmap : ChainedBitmap
  {
    /// <summary>
    /// Output size before any Crop, and the length of the index maps built from it.
    /// </summary>
    private int _destWidth;

    private int _destHeight;

    /// <summary>
    /// Destination over source size per axis, e.g. 100 source columns resized to 250 gives 2.5.
    /// </summary>
    private float _deltaX;

    private float _deltaY;

    /// <summary>
    /// For each destination column, the source column it falls in: with delta 2.5, column 5 maps to
    /// (int)(5 * 0.4) = 2.
    /// </summary>
    private int[] _dqListX;

    private int[] _dqListY;

    /// <summary>
    /// Select-kernel integral tables for X and Y, built only for SolneVo and left null otherwise.
    /// </summary>
    private float[] _kerI;

    private float[] _kerI2;

    /// <summary>
    /// Smooth-enlarge integral tables for X and Y, likewise built only for SolneVo.
    /// </summary>
    private float[] _kerTab8;

    private float[] _kerTab16;

    private Int32Size? _crop;

    private ResizeMethod _resizeMethod;

    private double _radius;

    private double _B;

    private double _C;

    private double _r;

    private double _preSharpen;

    private double _dither;

    private double _fractalNoise;

    private double _denoise;

    private bool _quick;

    /// <summary>
    /// Delta is destination over source size, so a value below one on either axis means that axis
    /// shrinks.
    /// </summary>
    private bool IsScalingDown => _deltaX < 1f || _deltaY < 1f;

    /// <summary>
    /// The B and C arguments apply only to methods without a preset, because the three Robidoux
    /// methods overwrite them below.
    /// </summary>
    public MaximizedBitmap(System.Windows.Media.Imaging.BitmapSource source, int targetWidth, int targetHeight, ResizeMethod method, double radius = 0.0, double b = 0.333, double c = 0.333, double r = 1.0)
      : base(source)
    {
      _destWidth = targetWidth;
      _destHeight = targetHeight;
      _deltaX = (float)_destWidth / (float)source.PixelWidth;
      _deltaY = (float)_destHeight / (float)source.PixelHeight;
      _B = b;
      _C = c;
      _r = r;
      _resizeMethod = method;
      if (method == ResizeMethod.Robidoux)
      {
        _B = 0.3782;
        _C = 0.3109;
      }
      else if (method == ResizeMethod.RobidouxSharp)
      {
        _B = 0.262;
        _C = 0.369;
      }
      else if (method == ResizeMethod.RobidouxSoft)
      {
        _B = 0.6796;
        _C = 0.1602;
      }
      // A radius near zero means "use the method default", e.g. Lanczos with radius 0 gets 3.0.
      _radius = (radius.IsClose(0.0) ? DefaultRadiusByMethod(_resizeMethod) : radius);
      // Must come last, since InitializeKernels reads the deltas, the sizes and the method set
      // above.
      InitializeKernels();
    }

    public MaximizedBitmap(System.Windows.Media.Imaging.BitmapSource source, double scalingFactor, ResizeMethod method, double radius = 0.0, double b = 0.333, double c = 0.333, double r = 1.0)
      : base(source)
    {
      // Ceiling rounds partial pixels up, so 101 px at 0.5 gives 51 and the stored delta becomes
      // 51/101 ≈ 0.505 rather than exactly 0.5.
      _destWidth = (int)Math.Ceiling((double)source.PixelWidth * scalingFactor);
      _destHeight = (int)Math.Ceiling((double)source.PixelHeight * scalingFactor);
      _deltaX = (float)_destWidth / (float)source.PixelWidth;
      _deltaY = (float)_destHeight / (float)source.PixelHeight;
      _resizeMethod = method;
      _B = b;
      _C = c;
      _r = r;
      _resizeMethod = method;
      if (method == ResizeMethod.Robidoux)
      {
        _B = 0.3782;
        _C = 0.3109;
      }
      else if (method == ResizeMethod.RobidouxSharp)
      {
        _B = 0.262;
        _C = 0.369;
      }
      else if (method == ResizeMethod.RobidouxSoft)
      {
        _B = 0.6796;
        _C = 0.1602;
      }
      _radius = (radius.IsClose(0.0) ? DefaultRadiusByMethod(_resizeMethod) : radius);
      InitializeKernels();
    }

    private float ComputeScaleFactor(int i, float delta)
    {
      return (float)i * delta;
    }

    private void InitializeKernels()
    {
      // Inverse delta is the number of source pixels per destination pixel.
      float inverseDeltaX = 1f / _deltaX;
      float inverseDeltaY = 1f / _deltaY;
      _dqListX = new int[_destWidth];
      for (int i = 0; i < _destWidth; i++)
      {
        // The cast truncates, so for dest width 250 from source 100 the last column maps to
        // (int)(249 * 0.4) = 99, the last source column.
        _dqListX[i] = (int)ComputeScaleFactor(i, inverseDeltaX);
      }
      _dqListY = new int[_destHeight];
      for (int j = 0; j < _destHeight; j++)
      {
        _dqListY[j] = (int)ComputeScaleFactor(j, inverseDeltaY);
      }
      // Only the SolneVo method uses the precomputed integral tables. Every other method marks the
      // bitmap Quick and leaves the table fields null.
      if (_resizeMethod != ResizeMethod.SolneVo)
      {
        Quick = true;
        return;
      }
      // Table length grows with the scale and is always odd: delta 2 gives half length 57 and
      // length 115 here, and 60 and 121 for the select tables below.
      int halfLengthX = (int)(28.8f * _deltaX);
      int halfLengthY = (int)(28.8f * _deltaY);
      int lengthX = 2 * halfLengthX + 1;
      int lengthY = 2 * halfLengthY + 1;
      _kerTab8 = SolneVoResizeFilter.Enlarger.CreateSmoothEnlargeKernelIntegralTab(lengthX);
      _kerTab16 = SolneVoResizeFilter.Enlarger.CreateSmoothEnlargeKernelIntegralTab(lengthY);
      halfLengthX = (int)(30.4f * _deltaX);
      halfLengthY = (int)(30.4f * _deltaY);
      lengthX = 2 * halfLengthX + 1;
      lengthY = 2 * halfLengthY + 1;
      _kerI = SolneVoResizeFilter.Enlarger.CreateSelectKernelIntegralTab(lengthX);
      _kerI2 = SolneVoResizeFilter.Enlarger.CreateSelectKernelIntegralTab(lengthY);
    }

    /// <summary>
    /// Methods not listed fall back to radius 1.0.
    /// </summary>
    private double DefaultRadiusByMethod(ResizeMethod method)
    {
      switch (method)
      {
        case ResizeMethod.Box:
          return 0.5;
        case ResizeMethod.Lanczos:
          return 3.0;
        case ResizeMethod.Robidoux:
        case ResizeMethod.RobidouxSharp:
        case ResizeMethod.RobidouxSoft:
          return 2.0;
        case ResizeMethod.Triangle:
          return 1.0;
        case ResizeMethod.SolneVo:
          return 1.8;
        default:
          return 1.0;
      }
    }

    /// <summary>
    /// Setting Crop changes only PixelWidth and PixelHeight; the index maps and tables still cover
    /// the full destination size.
    /// </summary>
    public Int32Size? Crop
    {
      get
      {
        return _crop;
      }
      set
      {
        _crop = value;
      }
    }

    public override int PixelWidth
    {
      get
      {
        if (!Crop.HasValue)
        {
          return _destWidth;
        }
        return Crop.Value.Width;
      }
    }

    public override int PixelHeight
    {
      get
      {
        if (!Crop.HasValue)
        {
          return _destHeight;
        }
        return Crop.Value.Height;
      }
    }

    /// <summary>
    /// Changing the method after construction does not rebuild the tables or reset Quick, but
    /// CreateKernels and GetKernelFunction read this property, so they pick up the new value.
    /// </summary>
    public ResizeMethod ResizeMethod
    {
      get
      {
        return _resizeMethod;
      }
      set
      {
        _resizeMethod = value;
      }
    }

    /// <summary>
    /// JinCatmull, B8Sharp and Lanczos8 read this value, and GetKernelFunction uses it to choose
    /// among the SolneVo kernel shapes.
    /// </summary>
    public double Radius
    {
      get
      {
        return _radius;
      }
      set
      {
        _radius = value;
      }
    }

    /// <summary>
    /// B and C feed KeysSmoothingSave; R feeds KeysSharpenSave.
    /// </summary>
    public double B
    {
      get
      {
        return _B;
      }
      set
      {
        _B = value;
      }
    }

    public double C
    {
      get
      {
        return _C;
      }
      set
      {
        _C = value;
      }
    }

    public double R
    {
      get
      {
        return _r;
      }
      set
      {
        _r = value;
      }
    }

    public double PreSharpen
    {
      get
      {
        return _preSharpen;
      }
      set
      {
        _preSharpen = value;
      }
    }

    public double Dither
    {
      get
      {
        return _dither;
      }
      set
      {
        _dither = value;
      }
    }

    public double FractalNoise
    {
      get
      {
        return _fractalNoise;
      }
      set
      {
        _fractalNoise = value;
      }
    }

    public double Denoise
    {
      get
      {
        return _denoise;
      }
      set
      {
        _denoise = value;
      }
    }

    /// <summary>
    /// InitializeKernels sets this to true for every method except SolneVo and never sets it back
    /// to false.
    /// </summary>
    public bool Quick
    {
      get
      {
        return _quick;
      }
      set
      {
        _quick = value;
      }
    }

    /// <summary>
    /// Piecewise quadratic that is 0.75 at zero and reaches zero at distance 1.5.
    /// </summary>
    private double Quadratic(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 0.5)
      {
        return 0.75 - a * a;
      }
      if (a < 1.5)
      {
        a -= 1.5;
        return 0.5 * a * a;
      }
      return 0.0;
    }

    /// <summary>
    /// Sinc windowed by Hanning over a fixed support of 3, with tiny values zeroed.
    /// </summary>
    private double Lanczos(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (!(a < 3.0))
      {
        return 0.0;
      }
      return RemoveNearZero(Sinc(a) * Hanning(a / 3.0));
    }

    /// <summary>
    /// The interval is half-open, so -0.5 gets weight 1 and +0.5 gets 0, and a sample exactly
    /// between two pixels is counted once.
    /// </summary>
    private double Box(double a)
    {
      if (!(a >= -0.5) || !(a < 0.5))
      {
        return 0.0;
      }
      return 1.0;
    }

    /// <summary>
    /// Smooth bump that is exp(0) = 1 at zero and falls toward 0 as the distance nears 1.
    /// </summary>
    private double SolneVoLocal2(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.0)
      {
        return Math.Exp(2.0 - 1.0 / (1.0 + a + 9.99999993922529E-09) - 1.0 / (1.0 - a + 9.99999993922529E-09));
      }
      return 0.0;
    }

    /// <summary>
    /// Same bump stretched to a support of 1.8, reached through GetKernelFunction when Radius is
    /// close to 1.8.
    /// </summary>
    private double SolneVo_Old(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.7999000549316406)
      {
        return Math.Exp(2.0 - 1.7999999523162842 / (1.7999999523162842 + a) - 1.7999999523162842 / (1.7999999523162842 - a));
      }
      return 0.0;
    }

    /// <summary>
    /// Same bump stretched to 1.9; GetKernelFunction uses it for any SolneVo radius other than 1.0
    /// or 1.8.
    /// </summary>
    private double SolneVoLocal(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.899999976158142)
      {
        return Math.Exp(2.0 - 1.899999976158142 / (1.899999976158142 + a + 9.99999993922529E-09) - 1.899999976158142 / (1.899999976158142 - a + 9.99999993922529E-09));
      }
      return 0.0;
    }

    /// <summary>
    /// These are the Catmull-Rom cubic pieces: 1 at zero, 0 at distances 1 and 2. The square is
    /// taken before the sign flip, which gives the same value.
    /// </summary>
    private double SolneVoFilm(double a)
    {
      double squared = a * a;
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a <= 1.0)
      {
        return 1.5 * squared * a - 2.5 * squared + 1.0;
      }
      if (!(a <= 2.0))
      {
        return 0.0;
      }
      return -0.5 * squared * a + 2.5 * squared - 4.0 * a + 2.0;
    }

    /// <summary>
    /// Raised cosine over [-1, 1]: 1 at zero, 0.5 at ±0.5 and 0 at ±1.
    /// </summary>
    private double Triangle(double a)
    {
      if (!(a >= -1.0) || !(a <= 1.0))
      {
        return 0.0;
      }
      return (Math.Cos(a * Math.PI) + 1.0) / 2.0;
    }

    /// <summary>
    /// Cubic B-spline pieces: 2/3 at zero, 1/6 at distance 1 and 0 from 2 on.
    /// </summary>
    private double F2(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.0)
      {
        double squared = a * a;
        return 0.5 * squared * a - squared + 0.6666666666666666;
      }
      if (a < 2.0)
      {
        a = 2.0 - a;
        return 0.16666666666666666 * a * a * a;
      }
      return 0.0;
    }

    /// <summary>
    /// Same cubic B-spline as F2, with the outer piece computed through Math.Pow.
    /// </summary>
    private double F5(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.0)
      {
        double squared = a * a;
        return 0.5 * squared * a - squared + 0.6666666666666666;
      }
      if (!(a < 2.0))
      {
        return 0.0;
      }
      return Math.Pow(2.0 - a, 3.0) / 6.0;
    }

    /// <summary>
    /// Three-piece cubic with support 3 that is 1 at zero.
    /// </summary>
    private double F3(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      double squared = a * a;
      if (a <= 1.0)
      {
        return 1.3333333333333333 * squared * a - 2.3333333333333335 * squared + 1.0;
      }
      if (a <= 2.0)
      {
        return -0.5833333333333334 * squared * a + 3.0 * squared - 4.916666666666667 * a + 2.5;
      }
      if (!(a <= 3.0))
      {
        return 0.0;
      }
      return 0.08333333333333333 * squared * a - 0.6666666666666666 * squared + 1.75 * a - 1.5;
    }

    private double JinCatmull(double a)
    {
      double invSqrtPi = Math.Sqrt(1.0 / Math.PI);
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (!(a < Radius))
      {
        return 0.0;
      }
      return RemoveNearZero(Math.Exp(2.0 * a * a) * invSqrtPi * Hanning(a / Radius));
    }

    /// <summary>
    /// Falls from 1 at zero to 0 at distance 1, with zero slope at both ends.
    /// </summary>
    private double CubicArtless(double x)
    {
      if (x < 0.0)
      {
        x = 0.0 - x;
      }
      if (!(x < 1.0))
      {
        return 0.0;
      }
      return (2.0 * x - 3.0) * x * x + 1.0;
    }

    /// <summary>
    /// Sinc times a Bessel-based window normalized by BesselI0(beta), so the window is 1 at x = 0.
    /// Beta is derived from the fixed attenuation of 40.
    /// </summary>
    private double B8Sharp(double x)
    {
      double attenuation = 40.0;
      double beta = Math.Exp(Math.Log(0.58417 * (attenuation - 20.96)) * 0.4) + 0.07886 * (attenuation - 20.96);
      if (x < 0.0)
      {
        x = 0.0 - x;
      }
      if (x < Radius)
      {
        double normalizedX = x / Radius;
        return RemoveNearZero(Sinc(x) * (BesselI0(beta * Math.Sqrt(1.0 - normalizedX * normalizedX)) / BesselI0(beta)));
      }
      return 0.0;
    }

    /// <summary>
    /// Lanczos with the lobe count taken from Radius, e.g. Radius 3 gives sinc(x)·sinc(x/3) for |x|
    /// &lt; 3.
    /// </summary>
    private double Lanczos8(double x)
    {
      if (x < 0.0)
      {
        x = 0.0 - x;
      }
      if (!(x < Radius))
      {
        return 0.0;
      }
      return RemoveNearZero(Sinc(x) * Sinc(x / Radius));
    }

    /// <summary>
    /// BC-spline cubic: at zero it gives (6 − 2B)/6, and it is zero from distance 2 on.
    /// </summary>
    private double KeysSmoothingSave(double a)
    {
      double squared = a * a;
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.0)
      {
        return ((12.0 - 9.0 * B - 6.0 * C) * a * squared + (-18.0 + 12.0 * B + 6.0 * C) * squared + (6.0 - 2.0 * B)) / 6.0;
      }
      if (a < 2.0)
      {
        return ((0.0 - B - 6.0 * C) * a * squared + (6.0 * B + 30.0 * C) * squared + (-12.0 * B - 48.0 * C) * a + (8.0 * B + 24.0 * C)) / 6.0;
      }
      return 0.0;
    }

    /// <summary>
    /// Piecewise quadratic over 1.5 pixels whose peak 0.5(R + 1) is 1 when R = 1.
    /// </summary>
    private double KeysSharpenSave(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.5)
      {
        double squared = a * a;
        if (!(a <= 0.5))
        {
          return R * squared + (-2.0 * R + -0.5) * a + 0.75 * (R + 1.0);
        }
        return -2.0 * R * squared + 0.5 * (R + 1.0);
      }
      return 0.0;
    }

    /// <summary>
    /// Same values as Quadratic: 0.75 at zero, falling to 0 at 1.5.
    /// </summary>
    private double QuadraticSharpenSave(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a <= 0.5)
      {
        return -(a * a) + 0.75;
      }
      if (a <= 1.5)
      {
        return 0.5 * a * a - 1.5 * a + 1.125;
      }
      return 0.0;
    }

    private double Triangle2(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (!(a < 1.0))
      {
        return 0.0;
      }
      return 1.0 - a;
    }

    /// <summary>
    /// Keys cubic with a = −0.75: 1 at zero, 0 at distances 1 and 2.
    /// </summary>
    private double Cubic(double a)
    {
      a = Math.Abs(a);
      if (a >= 2.0)
      {
        return 0.0;
      }
      if (a >= 1.0)
      {
        return ((-0.75 * a - -3.75) * a + -6.0) * a - -3.0;
      }
      return (1.25 * a - 2.25) * a * a + 1.0;
    }

    /// <summary>
    /// Power series of the modified Bessel function I0: adds ((x/2)^k / k!)² until the last term
    /// falls below 1e-16 of the sum. For x = 0 the first term is 0, so it returns 1.
    /// </summary>
    private double BesselI0(double x)
    {
      double halfX = 0.5 * x;
      double sum = 1.0;
      double term = 1.0;
      int k = 0;
      for (double termSquared = 1.0; termSquared > sum * 1E-16; sum += termSquared)
      {
        k++;
        term *= halfX / (double)k;
        termSquared = term * term;
      }
      return sum;
    }

    private double Hanning(double x)
    {
      // The three coefficients sum to 1, so the window is 1 at x = 0; at x = 1 it is about 0.0069
      // rather than zero.
      return 0.42659071 + 0.49656062 * Math.Cos(Math.PI * x) + 0.07684867 * Math.Cos(Math.PI * 2.0 * x);
    }

    /// <summary>
    /// Values whose magnitude is below 1.25e-5 become exactly zero; all others pass unchanged.
    /// </summary>
    private double RemoveNearZero(double f)
    {
      double magnitude = f;
      if (magnitude < 0.0)
      {
        magnitude = 0.0 - f;
      }
      if (!(magnitude < 1.25E-05))
      {
        return f;
      }
      return 0.0;
    }

    /// <summary>
    /// Normalized sinc, sin(πx)/(πx). When πx is within ±0.01, a short series replaces the
    /// division, which avoids 0/0 and gives exactly 1 at x = 0.
    /// </summary>
    private double Sinc(double x)
    {
      x *= Math.PI;
      if (!(x < 0.01) || !(x > -0.01))
      {
        return Math.Sin(x) / x;
      }
      return 1.0 + x * x * (-0.16666666666666666 + x * x * 1.0 / 120.0);
    }

    public double Sharpness { get; set; }

    public double Flatness { get; set; }

    public bool IsSmilla { get; set; }

    /// <summary>
    /// Builds one row of taps weights per destination pixel, centred on remap[dst]; offset j is
    /// stored at index i·taps + halfTaps + j. The radius comes from DefaultRadiusByMethod, not from
    /// the Radius property.
    /// </summary>
    public float[] CreateKernels(int srcX, int srcWidth, int dstX, int dstWidth, int borderInMemLeft, int borderInMemRight, float scale, int[] remap)
    {
      double radiusByMethod = DefaultRadiusByMethod(ResizeMethod);
      double distanceScale = 1.0;
      // When downscaling, the kernel is stretched over more source pixels: Lanczos at scale 0.5
      // gets radius 6, halfTaps 6 and 13 taps, with distances halved.
      if (scale < 1f)
      {
        radiusByMethod /= scale;
        distanceScale = scale;
      }
      Func<double, double> kernelFunction = GetKernelFunction(ResizeMethod);
      int halfTaps = (int)Math.Ceiling(radiusByMethod);
      int taps = halfTaps * 2 + 1;
      float[] weights = new float[taps * dstWidth];
      float inverseScale = 1f / scale;
      int minSrc = srcX - borderInMemLeft;
      int maxSrc = srcX + srcWidth + borderInMemRight - 1;
      int i = 0;
      int dstIndex = dstX;
      for (; i < dstWidth; i++)
      {
        int srcIndex = remap[dstIndex];
        float weightSum = 0f;
        // Taps are limited to the source pixels held in memory, including the borders; excluded
        // slots stay zero.
        int firstTap = Math.Max(-halfTaps, minSrc - srcIndex);
        int lastTap = Math.Min(halfTaps, maxSrc - srcIndex);
        // With scale 2 and dst 5 the centre is 2.75 in source units; remap gives source 2, so tap
        // 0 lies 0.25 away and tap +1 lies −0.75 away.
        float dstCenterInSrc = ((float)dstIndex + 0.5f) * inverseScale;
        for (int j = firstTap; j <= lastTap; j++)
        {
          float weight = (float)kernelFunction((dstCenterInSrc - ((double)(srcIndex + j) + 0.5)) * distanceScale);
          weightSum += weight;
          weights[i * taps + halfTaps + j] = weight;
        }
        // Scales the row so its weights sum to 1.
        weightSum = 1f / weightSum;
        for (int k = firstTap; k <= lastTap; k++)
        {
          weights[i * taps + halfTaps + k] *= weightSum;
        }
        dstIndex++;
      }
      return weights;
    }

    /// <summary>
    /// Maps each method to its kernel function; unlisted methods get Box.
    /// </summary>
    private Func<double, double> GetKernelFunction(ResizeMethod method)
    {
      Func<double, double> kernelFunction = null;
      switch (method)
      {
        case ResizeMethod.Box:
          kernelFunction = Box;
          break;
        case ResizeMethod.Lanczos:
          kernelFunction = Lanczos8;
          break;
        case ResizeMethod.Robidoux:
        case ResizeMethod.RobidouxSharp:
        case ResizeMethod.RobidouxSoft:
          kernelFunction = KeysSmoothingSave;
          break;
        case ResizeMethod.Triangle:
          kernelFunction = Triangle2;
          break;
        case ResizeMethod.SolneVo:
          {
            // For SolneVo, the radius picks the kernel shape: 1.0 and 1.8 select dedicated
            // variants, and any other value uses SolneVoLocal.
            if (Radius.IsClose(1.0))
            {
              kernelFunction = SolneVoLocal2;
              break;
            }
            if (Radius.IsClose(1.8))
            {
              kernelFunction = SolneVo_Old;
              break;
            }
            kernelFunction = SolneVoLocal;
            break;
          }
        default:
          kernelFunction = Box;
          break;
      }
      return kernelFunction;
    }

    /// <summary>
    /// Five taps per destination pixel, each weight being the table difference across one source
    /// pixel's span. Edges are measured in 1/16 destination pixel, and the destination centre
    /// dst·16 + 8 lines up with the middle of the table.
    /// </summary>
    public float[] CreateSolneVoKernels(float[] kerITab, int srcX, int srcWidth, int dstX, int dstWidth, int borderInMemLeft, int borderInMemRight, float scale, int[] remap)
    {
      int tableLength = kerITab.Length;
      int halfTaps = 2;
      int taps = halfTaps * 2 + 1;
      float[] weights = new float[taps * dstWidth];
      float inverseScale = 1f / scale;
      int minSrc = srcX - borderInMemLeft;
      int maxSrc = srcX + srcWidth + borderInMemRight - 1;
      int i = 0;
      int dstIndex = dstX;
      for (; i < dstWidth; i++)
      {
        int srcIndex = remap[dstIndex];
        // With table length 115 and dst 5, offset is 80 + 8 − 57 = 31; at scale 2, source pixel 2
        // spans table indices 64 − 31 = 33 to 96 − 31 = 65.
        int tableOffset = (dstIndex << 4) + 8 - (tableLength >> 1);
        float weightSum = 0f;
        int firstTap = Math.Max(-halfTaps, minSrc - srcIndex);
        int lastTap = Math.Min(halfTaps, maxSrc - srcIndex);
        ComputeScaleFactor(dstIndex, inverseScale);
        for (int j = firstTap; j <= lastTap; j++)
        {
          int srcPixel = srcIndex + j;
          int lowerEdge = (int)((float)(srcPixel << 4) * scale) - tableOffset;
          int upperEdge = (int)((float)(srcPixel + 1 << 4) * scale) - tableOffset;
          // Clamping to the table ends means a source pixel lying wholly beyond one end gets
          // weight 0.
          lowerEdge = IntHelper.Clamp(lowerEdge, 0, tableLength - 1);
          upperEdge = IntHelper.Clamp(upperEdge, 0, tableLength - 1);
          float weight = kerITab[upperEdge] - kerITab[lowerEdge];
          weightSum += weight;
          weights[i * taps + halfTaps + j] = weight;
        }
        // A row whose weights sum to zero keeps its zeros instead of being divided by zero.
        if (weightSum > 0f)
        {
          weightSum = 1f / weightSum;
          for (int k = firstTap; k <= lastTap; k++)
          {
            weights[i * taps + halfTaps + k] *= weightSum;
          }
        }
        dstIndex++;
      }
      return weights;
    }

    /// <summary>
    /// Same table-difference weights as CreateSolneVoKernels, with no clamping to the source range
    /// and no normalization. kerList sets the row count, each row is written both to kerList and
    /// flat into kerList2 at i·5 + j, and dstToSrc must cover destX through destX + rows − 1.
    /// </summary>
    public void CreateKernelsFromIntegralTab(float[][] kerList, float[] kerList2, float[] kerITab, float scaleF, int destX, int[] dstToSrc)
    {
      int rowCount = kerList.Length;
      int tableLength = kerITab.Length;
      int dstIndex = destX;
      for (int i = 0; i < rowCount; i++)
      {
        kerList[i] = new float[5];
        int srcIndex = dstToSrc[dstIndex];
        int tableOffset = (dstIndex << 4) + 8 - (tableLength >> 1);
        for (int j = 0; j < 5; j++)
        {
          int srcPixel = srcIndex - 2 + j;
          int lowerEdge = (int)((float)(srcPixel << 4) * scaleF) - tableOffset;
          int upperEdge = (int)((float)(srcPixel + 1 << 4) * scaleF) - tableOffset;
          lowerEdge = IntHelper.Clamp(lowerEdge, 0, tableLength - 1);
          upperEdge = IntHelper.Clamp(upperEdge, 0, tableLength - 1);
          float weight = kerITab[upperEdge] - kerITab[lowerEdge];
          kerList[i][j] = weight;
          kerList2[i * 5 + j] = weight;
        }
        dstIndex++;
      }
    }

    /// <summary>
    /// Sums raw table samples into five slots instead of taking differences. Sample k sits at
    /// (dst·16 + k − L/2 + 8) sixteenths of a destination pixel, converted to a source pixel by
    /// srcPerTableStep. With scale 2, L = 115 and dst 5, the middle sample gives 88/32 = 2.75,
    /// which is source pixel 2 and slot 2.
    /// </summary>
    public void CreateKernelsFromTab(float[][] kerList, float[] kerList2, float[] kerTab, float scaleF, int destX, int[] dstToSrc)
    {
      int rowCount = kerList.Length;
      int tableLength = kerTab.Length;
      float srcPerTableStep = 1f / scaleF * 0.0625f;
      int dstIndex = destX;
      for (int i = 0; i < rowCount; i++)
      {
        kerList[i] = new float[5];
        for (int j = 0; j < 5; j++)
        {
          kerList[i][j] = 0f;
        }
        int srcIndex = dstToSrc[dstIndex];
        for (int k = 0; k < tableLength; k++)
        {
          int srcPixel = (int)((float)((dstIndex << 4) + (k - (tableLength >> 1)) + 8) * srcPerTableStep);
          // Each table sample is added into one of five slots relative to the mapped source pixel.
          // A sample landing more than two pixels away falls outside the row and is skipped.
          int slot = 2 + srcPixel - srcIndex;
          if (slot < 0 || slot > 4)
          {
            continue;
          }
          kerList[i][slot] += kerTab[k];
        }
        // Rows are not normalized; the flat copy in kerList2 matches kerList row by row.
        for (int l = 0; l < 5; l++)
        {
          kerList2[i * 5 + l] = kerList[i][l];
        }
        dstIndex++;
      }
    }

    public new MaximizedBitmap Clone()
    {
      return (MaximizedBitmap)base.Clone();
    }

    public new MaximizedBitmap CloneCurrentValue()
    {
      return (MaximizedBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// Copies size, deltas, tables, Crop, Quick and filter parameters from the source. The effect
    /// settings are not copied.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
      base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
      MaximizedBitmap maximizedBitmap = (MaximizedBitmap)sourceBitmap;
      _destWidth = maximizedBitmap._destWidth;
      _destHeight = maximizedBitmap._destHeight;
      _deltaX = maximizedBitmap._deltaX;
      _deltaY = maximizedBitmap._deltaY;
      // Arrays are assigned by reference, so the copy and the source share the same index maps and
      // tables, and a write into one shows in the other.
      _dqListX = maximizedBitmap._dqListX;
      _dqListY = maximizedBitmap._dqListY;
      _kerI = maximizedBitmap._kerI;
      _kerI2 = maximizedBitmap._kerI2;
      _kerTab8 = maximizedBitmap._kerTab8;
      _kerTab16 = maximizedBitmap._kerTab16;
      _crop = maximizedBitmap._crop;
      Quick = maximizedBitmap.Quick;
      ResizeMethod = maximizedBitmap.ResizeMethod;
      Radius = maximizedBitmap.Radius;
      B = maximizedBitmap.B;
      C = maximizedBitmap.C;
      R = maximizedBitmap.R;
    }
  }
}
