/*
 * Models vignetting as a radial polynomial. Brightness at (x, y) is 1 + k1·r² + k2·r⁴ + k3·r⁶, so
 * the centre is always 1.
 */
namespace Telranix.SolneVo.Imaging.Lensfun
{
  public sealed class PAVignettingCorrector : VignettingCorrector
  {
    private float k1;
    private float k2;
    private float k3;
    public PAVignettingCorrector(float k1, float k2, float k3) {
      this.k1 = k1;
      this.k2 = k2;
      this.k3 = k3;
    }

    public float K1 {
      get {
        return this.k1;
      }
    }

    public float K2 {
      get {
        return this.k2;
      }
    }

    public float K3 {
      get {
        return this.k3;
      }
    }

    public override float GetBrightness(float x, float y) {
      float r2 = x * x + y * y;
      float r4 = r2 * r2;
      float r6 = r4 * r2;
      // Example: with k1 = -0.3 and k2 = k3 = 0, r² = 0.5 gives 0.85.
      return 1f + this.k1 * r2 + this.k2 * r4 + this.k3 * r6;
    }
  }
}
