/*
 * Defines two small colour value types with components in [0;1]. Each property setter clamps its
 * input to that range, so out-of-range writes are pinned to 0 or 1 rather than stored as given.
 */
namespace Telranix.SolneVo.Imaging.Helpers {
  using System;

  /// <summary>
  /// HSB color structure.
  /// The ranges are [0;1], not the traditional [0;255].
  /// </summary>
  public struct HSBColor {
    private float _h;
    private float _s;
    private float _b;

    public float B {
      get {
        return (_b);
      }
      set {
        // For example, setting B to 1.4 stores 1, and setting it to -0.2 stores 0.
        _b = Math.Max(0.0f, Math.Min(1.0f, value));
      }
    }
    public float H {
      get {
        return (_h);
      }
      set {
        _h = Math.Max(0.0f, Math.Min(1.0f, value));
      }
    }
    public float S {
      get {
        return (_s);
      }
      set {
        _s = Math.Max(0.0f, Math.Min(1.0f, value));
      }
    }
  }

  /// <summary>
  /// RGB color structure.
  /// The ranges are [0;1], not the traditional [0;255].
  /// </summary>
  public struct ColorRGB {
    private float _r;
    private float _g;
    private float _b;
    /// <summary>
    /// The constructor stores r, g and b as given, without the clamping that the property setters
    /// apply.
    /// </summary>
    public ColorRGB(float r, float g, float b) {
      _r = r;
      _g = g;
      _b = b;
    }
    public float B {
      get {
        return (_b);
      }
      set {
        _b = Math.Max(0.0f, Math.Min(1.0f, value));
      }
    }
    public float R {
      get {
        return (_r);
      }
      set {
        _r = Math.Max(0.0f, Math.Min(1.0f, value));
      }
    }
    public float G {
      get {
        return (_g);
      }
      set {
        _g = Math.Max(0.0f, Math.Min(1.0f, value));
      }
    }
  }
}
