using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Filters.ResizeFiltering;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  /// <summary>
  /// Resizes a source bitmap to a fixed size or by a factor. Output size is the destination size
  /// unless Crop is set, in which case Crop's size is reported instead.
  /// </summary>
  public class MaximizedBitmap : ChainedBitmap
  {
    private int _destWidth;

    private int _destHeight;

    private float _deltaX;

    private float _deltaY;

    private int[] _dqListX;

    private int[] _dqListY;

    private float[] _kerI;

    private float[] _kerI2;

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

    private double _f;

    private bool _quick;

    /// <summary>
    /// Delta is destination over source size, so a value below one on either axis means that axis
    /// shrinks. Despite the name, this is true when reducing.
    /// </summary>
    private bool IsScalingUp => _deltaX < 1f || _deltaY < 1f;

    public MaximizedBitmap(System.Windows.Media.Imaging.BitmapSource source, int targetWidth, int targetHeight, ResizeMethod method, double radius = 0.0, double b = 0.333, double c = 0.333, double r = 1.0)
      : base(source)
    {
      _destWidth = targetWidth;
      _destHeight = targetHeight;
      // Delta is destination over source per axis. For example, 400 wide to 1000 wide gives 2.5.
      _deltaX = (float)_destWidth / (float)source.PixelWidth;
      _deltaY = (float)_destHeight / (float)source.PixelHeight;
      _B = b;
      _C = c;
      _r = r;
      _resizeMethod = method;
      // The Robidoux variants always override the b and c arguments with their own fixed B and C
      // pairs.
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
      // A radius of zero means "use the method's default", so zero can never be chosen as an
      // explicit radius.
      _radius = (radius.IsClose(0.0) ? DefaultRadiusByMethod(_resizeMethod) : radius);
      InitializeKernels();
    }

    public MaximizedBitmap(System.Windows.Media.Imaging.BitmapSource source, double scalingFactor, ResizeMethod method, double radius = 0.0, double b = 0.333, double c = 0.333, double r = 1.0)
      : base(source)
    {
      // Ceiling keeps at least one destination pixel for any positive factor. For example, 101 *
      // 0.5 = 50.5 gives 51, so delta becomes 51/101 rather than exactly 0.5.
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
      // Inverse deltas map a destination index back to a source coordinate. Truncating gives the
      // source pixel each destination pixel starts in, e.g. delta 2.5 maps dest 7 to source 2.
      float num = 1f / _deltaX;
      float num2 = 1f / _deltaY;
      _dqListX = new int[_destWidth];
      for (int i = 0; i < _destWidth; i++)
      {
        _dqListX[i] = (int)ComputeScaleFactor(i, num);
      }
      _dqListY = new int[_destHeight];
      for (int j = 0; j < _destHeight; j++)
      {
        _dqListY[j] = (int)ComputeScaleFactor(j, num2);
      }
      // Only the SolneVo method uses the precomputed integral tables. Every other method marks the
      // bitmap Quick and leaves the table fields null.
      if (_resizeMethod != ResizeMethod.SolneVo)
      {
        Quick = true;
        return;
      }
      // Table lengths scale with delta and are forced odd (2n+1) so the tables have a centre
      // entry. For example, delta 2 gives n = 57 and a length of 115.
      int num3 = (int)(28.8f * _deltaX);
      int num4 = (int)(28.8f * _deltaY);
      int num5 = 2 * num3 + 1;
      int num6 = 2 * num4 + 1;
      // The 8 and 16 tables are built from the X and Y lengths respectively.
      _kerTab8 = SolneVoResizeFilter.Enlarger.CreateSmoothEnlargeKernelIntegralTab(num5);
      _kerTab16 = SolneVoResizeFilter.Enlarger.CreateSmoothEnlargeKernelIntegralTab(num6);
      num3 = (int)(30.4f * _deltaX);
      num4 = (int)(30.4f * _deltaY);
      num5 = 2 * num3 + 1;
      num6 = 2 * num4 + 1;
      _kerI = SolneVoResizeFilter.Enlarger.CreateSelectKernelIntegralTab(num5);
      _kerI2 = SolneVoResizeFilter.Enlarger.CreateSelectKernelIntegralTab(num6);
    }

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
        return _f;
      }
      set
      {
        _f = value;
      }
    }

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
    /// Quadratic B-spline: it is nonzero only for |a| &lt; 1.5, and its value at zero is 0.75.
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

    private double Box(double a)
    {
      if (!(a >= -0.5) || !(a < 0.5))
      {
        return 0.0;
      }
      return 1.0;
    }

    private double SolneVoLocal2(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.0)
      {
        // The small epsilon keeps the denominators nonzero. The exponent is 0 at a = 0, so the
        // peak value is 1, falling towards 0 at |a| = 1.
        return Math.Exp(2.0 - 1.0 / (1.0 + a + 9.99999993922529E-09) - 1.0 / (1.0 - a + 9.99999993922529E-09));
      }
      return 0.0;
    }

    private double SolneVo_Old(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      // The cutoff sits just below 1.8 so that 1.8 - a never reaches zero in the denominator.
      if (a < 1.7999000549316406)
      {
        return Math.Exp(2.0 - 1.7999999523162842 / (1.7999999523162842 + a) - 1.7999999523162842 / (1.7999999523162842 - a));
      }
      return 0.0;
    }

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
    /// The square is taken before the sign fold; since a*a is unchanged by sign, the result is
    /// still symmetric.
    /// </summary>
    private double SolneVoFilm(double a)
    {
      double num = a * a;
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a <= 1.0)
      {
        return 1.5 * num * a - 2.5 * num + 1.0;
      }
      if (!(a <= 2.0))
      {
        return 0.0;
      }
      return -0.5 * num * a + 2.5 * num - 4.0 * a + 2.0;
    }

    private double Triangle(double a)
    {
      if (!(a >= -1.0) || !(a <= 1.0))
      {
        return 0.0;
      }
      return (Math.Cos(a * Math.PI) + 1.0) / 2.0;
    }

    private double F2(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.0)
      {
        double num = a * a;
        return 0.5 * num * a - num + 0.6666666666666666;
      }
      if (a < 2.0)
      {
        a = 2.0 - a;
        return 0.16666666666666666 * a * a * a;
      }
      return 0.0;
    }

    private double F5(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.0)
      {
        double num = a * a;
        return 0.5 * num * a - num + 0.6666666666666666;
      }
      if (!(a < 2.0))
      {
        return 0.0;
      }
      return Math.Pow(2.0 - a, 3.0) / 6.0;
    }

    private double F3(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      double num = a * a;
      if (a <= 1.0)
      {
        return 1.3333333333333333 * num * a - 2.3333333333333335 * num + 1.0;
      }
      if (a <= 2.0)
      {
        return -0.5833333333333334 * num * a + 3.0 * num - 4.916666666666667 * a + 2.5;
      }
      if (!(a <= 3.0))
      {
        return 0.0;
      }
      return 0.08333333333333333 * num * a - 0.6666666666666666 * num + 1.75 * a - 1.5;
    }

    private double JinCatmull(double a)
    {
      double num = Math.Sqrt(1.0 / Math.PI);
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (!(a < Radius))
      {
        return 0.0;
      }
      return RemoveNearZero(Math.Exp(2.0 * a * a) * num * Hanning(a / Radius));
    }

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

    private double B8Sharp(double x)
    {
      double num = 40.0;
      double num2 = Math.Exp(Math.Log(0.58417 * (num - 20.96)) * 0.4) + 0.07886 * (num - 20.96);
      if (x < 0.0)
      {
        x = 0.0 - x;
      }
      if (x < Radius)
      {
        double num3 = x / Radius;
        return RemoveNearZero(Sinc(x) * (BesselJ0(num2 * Math.Sqrt(1.0 - num3 * num3)) / BesselJ0(num2)));
      }
      return 0.0;
    }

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

    private double KeysSmoothingSave(double a)
    {
      double num = a * a;
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.0)
      {
        return ((12.0 - 9.0 * B - 6.0 * C) * a * num + (-18.0 + 12.0 * B + 6.0 * C) * num + (6.0 - 2.0 * B)) / 6.0;
      }
      if (a < 2.0)
      {
        return ((0.0 - B - 6.0 * C) * a * num + (6.0 * B + 30.0 * C) * num + (-12.0 * B - 48.0 * C) * a + (8.0 * B + 24.0 * C)) / 6.0;
      }
      return 0.0;
    }

    private double KeysSharpenSave(double a)
    {
      if (a < 0.0)
      {
        a = 0.0 - a;
      }
      if (a < 1.5)
      {
        double num = a * a;
        if (!(a <= 0.5))
        {
          return R * num + (-2.0 * R + -0.5) * a + 0.75 * (R + 1.0);
        }
        return -2.0 * R * num + 0.5 * (R + 1.0);
      }
      return 0.0;
    }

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

    private double BesselJ0(double x)
    {
      double num = 0.5 * x;
      double num2 = 1.0;
      double num3 = 1.0;
      int num4 = 0;
      // Power series for the modified Bessel I0 (sum of ((x/2)^k / k!)^2). It stops when a term
      // falls below 1e-16 of the running sum, so every term is positive and the value is at least
      // 1.
      for (double num5 = 1.0; num5 > num2 * 1E-16; num2 += num5)
      {
        num4++;
        num3 *= num / (double)num4;
        num5 = num3 * num3;
      }
      return num2;
    }

    private double Hanning(double x)
    {
      return 0.42659071 + 0.49656062 * Math.Cos(Math.PI * x) + 0.07684867 * Math.Cos(Math.PI * 2.0 * x);
    }

    /// <summary>
    /// Kernel weights with magnitude below 1.25e-5 are snapped to zero, while the sign of larger
    /// values is kept.
    /// </summary>
    private double RemoveNearZero(double f)
    {
      double num = f;
      if (num < 0.0)
      {
        num = 0.0 - f;
      }
      if (!(num < 1.25E-05))
      {
        return f;
      }
      return 0.0;
    }

    private double Sinc(double x)
    {
      x *= Math.PI;
      // Near zero, sin(x)/x is replaced by its Taylor series to avoid dividing by zero; it gives 1
      // at x = 0.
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
    /// Builds one row of (2*ceil(radius)+1) weights per destination pixel, normalised to sum 1. It
    /// always uses the method's default radius, not Radius.
    /// </summary>
    public float[] CreateKernels(int srcX, int srcWidth, int dstX, int dstWidth, int borderInMemLeft, int borderInMemRight, float scale, int[] remap)
    {
      double radiusByMethod = DefaultRadiusByMethod(ResizeMethod);
      double num = 1.0;
      // When reducing, the filter is widened by 1/scale and its input is compressed by scale, so
      // each output pixel covers more source pixels. For example, scale 0.5 with radius 2 gives 4.
      if (scale < 1f)
      {
        radiusByMethod /= scale;
        num = scale;
      }
      Func<double, double> func = GetKernelFunction(ResizeMethod);
      int num2 = (int)Math.Ceiling(radiusByMethod);
      int num3 = num2 * 2 + 1;
      float[] array = new float[num3 * dstWidth];
      float num4 = 1f / scale;
      int num5 = srcX - borderInMemLeft;
      int num6 = srcX + srcWidth + borderInMemRight - 1;
      int i = 0;
      int num7 = dstX;
      for (; i < dstWidth; i++)
      {
        int num8 = remap[num7];
        float num9 = 0f;
        // Taps are clipped to the source range, including the in-memory borders. Slots outside
        // that range stay zero in the row.
        int val = Math.Max(-num2, num5 - num8);
        int val2 = Math.Min(num2, num6 - num8);
        float num10 = ((float)num7 + 0.5f) * num4;
        for (int j = val; j <= val2; j++)
        {
          // Source pixel centres sit at index + 0.5. The distance is measured from the destination
          // position mapped to source space.
          float num11 = (float)func((num10 - ((double)(num8 + j) + 0.5)) * num);
          num9 += num11;
          array[i * num3 + num2 + j] = num11;
        }
        // If every tap weighs zero, this division produces infinity or NaN.
        num9 = 1f / num9;
        for (int k = val; k <= val2; k++)
        {
          array[i * num3 + num2 + k] *= num9;
        }
        num7++;
      }
      return array;
    }

    private Func<double, double> GetKernelFunction(ResizeMethod a)
    {
      Func<double, double> func = null;
      switch (a)
      {
        case ResizeMethod.Box:
          func = Box;
          break;
        case ResizeMethod.Lanczos:
          func = Lanczos8;
          break;
        case ResizeMethod.Robidoux:
        case ResizeMethod.RobidouxSharp:
        case ResizeMethod.RobidouxSoft:
          func = KeysSmoothingSave;
          break;
        case ResizeMethod.Triangle:
          func = Triangle2;
          break;
        case ResizeMethod.SolneVo:
          {
            // For SolneVo, the radius picks the kernel shape: 1.0 and 1.8 select dedicated
            // variants, and any other value uses SolneVoLocal.
            if (Radius.IsClose(1.0))
            {
              func = SolneVoLocal2;
              break;
            }
            if (Radius.IsClose(1.8))
            {
              func = SolneVo_Old;
              break;
            }
            func = SolneVoLocal;
            break;
          }
        default:
          func = Box;
          break;
      }
      return func;
    }

    /// <summary>
    /// Fixed 5-tap rows built from an integral table. Each weight is the table difference across a
    /// source pixel's extent, in 1/16-pixel units, centred on the destination pixel.
    /// </summary>
    public float[] CreateSolneVoKernels(float[] kerITab, int srcX, int srcWidth, int dstX, int dstWidth, int borderInMemLeft, int borderInMemRight, float scale, int[] remap)
    {
      int num = kerITab.Length;
      int num2 = 2;
      int num3 = num2 * 2 + 1;
      float[] array = new float[num3 * dstWidth];
      float num4 = 1f / scale;
      int num5 = srcX - borderInMemLeft;
      int num6 = srcX + srcWidth + borderInMemRight - 1;
      int i = 0;
      int num7 = dstX;
      for (; i < dstWidth; i++)
      {
        int num8 = remap[num7];
        // Offset into the table, in sixteenths: the destination pixel centre (index*16 + 8) minus
        // half the table length.
        int num9 = (num7 << 4) + 8 - (num >> 1);
        float num10 = 0f;
        int val = Math.Max(-num2, num5 - num8);
        int val2 = Math.Min(num2, num6 - num8);
        ComputeScaleFactor(num7, num4);
        for (int j = val; j <= val2; j++)
        {
          int num11 = num8 + j;
          // Source pixel edges are scaled into the destination's 1/16 grid, then clamped so
          // lookups stay inside the table.
          int num12 = (int)((float)(num11 << 4) * scale) - num9;
          int num13 = (int)((float)(num11 + 1 << 4) * scale) - num9;
          num12 = IntHelper.Clamp(num12, 0, num - 1);
          num13 = IntHelper.Clamp(num13, 0, num - 1);
          float num14 = kerITab[num13] - kerITab[num12];
          num10 += num14;
          array[i * num3 + num2 + j] = num14;
        }
        // Rows whose weights sum to zero are left unnormalised, which avoids dividing by zero.
        if (num10 > 0f)
        {
          num10 = 1f / num10;
          for (int k = val; k <= val2; k++)
          {
            array[i * num3 + num2 + k] *= num10;
          }
        }
        num7++;
      }
      return array;
    }

    /// <summary>
    /// Same 5-tap integral-table weights, written both as jagged rows and flat into kerList2 at i*5
    /// + j. These weights are not normalised.
    /// </summary>
    public void CreateKernelsFromIntegralTab(float[][] kerList, float[] kerList2, float[] kerITab, float scaleF, int destX, int[] dstToSrc)
    {
      int num = kerList.Length;
      int num2 = kerITab.Length;
      int num3 = destX;
      for (int i = 0; i < num; i++)
      {
        kerList[i] = new float[5];
        int num4 = dstToSrc[num3];
        int num5 = (num3 << 4) + 8 - (num2 >> 1);
        for (int j = 0; j < 5; j++)
        {
          int num6 = num4 - 2 + j;
          int num7 = (int)((float)(num6 << 4) * scaleF) - num5;
          int num8 = (int)((float)(num6 + 1 << 4) * scaleF) - num5;
          num7 = IntHelper.Clamp(num7, 0, num2 - 1);
          num8 = IntHelper.Clamp(num8, 0, num2 - 1);
          float num9 = kerITab[num8] - kerITab[num7];
          kerList[i][j] = num9;
          kerList2[i * 5 + j] = num9;
        }
        num3++;
      }
    }

    public void CreateKernelsFromTab(float[][] kerList, float[] kerList2, float[] kerTab, float scaleF, int destX, int[] dstToSrc)
    {
      int num = kerList.Length;
      int num2 = kerTab.Length;
      // The 1/16 factor converts a sub-pixel table position back into whole source pixels.
      float num3 = 1f / scaleF * 0.0625f;
      int num4 = destX;
      for (int i = 0; i < num; i++)
      {
        kerList[i] = new float[5];
        for (int j = 0; j < 5; j++)
        {
          kerList[i][j] = 0f;
        }
        int num5 = dstToSrc[num4];
        for (int k = 0; k < num2; k++)
        {
          int num6 = (int)((float)((num4 << 4) + (k - (num2 >> 1)) + 8) * num3);
          // Each table sample is added into one of five slots relative to the mapped source pixel.
          // A sample landing more than two pixels away falls outside the row and is skipped.
          int num7 = 2 + num6 - num5;
          if (num7 < 0 || num7 > 4)
          {
            continue;
          }
          kerList[i][num7] += kerTab[k];
        }
        for (int l = 0; l < 5; l++)
        {
          kerList2[i * 5 + l] = kerList[i][l];
        }
        num4++;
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
