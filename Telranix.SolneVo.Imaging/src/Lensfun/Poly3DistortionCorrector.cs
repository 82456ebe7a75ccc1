/*
 * Applies a one-term cubic radial distortion that scales each point by (1 − k1) + k1·r².
 */
namespace Telranix.SolneVo.Imaging.Lensfun
{
  public sealed class Poly3DistortionCorrector : DistortionCorrector
  {
    private float k1;
    private float oneMinusK1;

    public Poly3DistortionCorrector(float k1) {
      this.k1 = k1;
      // Precomputing 1 − k1 makes the scale exactly 1 at r² = 1, so the unit circle stays fixed.
      // With k1 = 0.1, r² = 0.25 gives 0.925.
      this.oneMinusK1 = 1f - k1;
    }

    public override void Undistort(ref float x, ref float y) {
      float scale = this.oneMinusK1 + this.k1 * (x * x + y * y);
      x = x * scale;
      y = y * scale;
    }

    public override LfDistortionModel Model {
      get {
        return LfDistortionModel.Poly3;
      }
    }

    public override float[] Params {
      get {
        return new float[1] {this.k1};
      }
    }
  }
}
