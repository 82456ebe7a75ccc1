/*
 * Applies a two-term radial distortion that scales each point by 1 + k1·r² + k2·r⁴, leaving the
 * centre fixed.
 */
namespace Telranix.SolneVo.Imaging.Lensfun
{
  public sealed class Poly5DistortionCorrector : DistortionCorrector
  {
    private float k1;
    private float k2;
    public Poly5DistortionCorrector(float k1, float k2) {
      this.k1 = k1;
      this.k2 = k2;
    }

    public override void Undistort(ref float x, ref float y) {
      float radiusSquared = x * x + y * y;
      // Example: with k1 = 0.1 and k2 = 0.01, r² = 1 gives a scale of 1.11.
      float scale = 1f + this.k1 * radiusSquared + this.k2 * radiusSquared * radiusSquared;
      x = x * scale;
      y = y * scale;
    }

    public override LfDistortionModel Model {
      get {
        return LfDistortionModel.Poly5;
      }
    }

    public override float[] Params {
      get {
        return new float[2] {this.k1, this.k2};
      }
    }
  }
}
