/*
 * Applies a distortion that is cubic in the radius, scaling each point by a·r³ + b·r² + c·r + d.
 * The constant d is derived from the other three coefficients.
 */
using System;

namespace Telranix.SolneVo.Imaging.Lensfun
{
  public sealed class PtLensDistortionCorrector : DistortionCorrector
  {
    private float a;
    private float b;
    private float c;
    private float d;
    public PtLensDistortionCorrector(float a, float b, float c) {
      this.a = a;
      this.b = b;
      this.c = c;
      // Setting d = 1 − a − b − c makes the scale exactly 1 at r = 1. Params omits d because it
      // follows from a, b and c.
      this.d = 1f - a - b - c;
    }

    public override void Undistort(ref float x, ref float y) {
      float radiusSquared = x * x + y * y;
      float radius = (float) Math.Sqrt((double) radiusSquared);
      float scale = this.a * radiusSquared * radius + this.b * radiusSquared + this.c * radius + this.d;
      x = x * scale;
      y = y * scale;
    }

    public override LfDistortionModel Model {
      get {
        return LfDistortionModel.PtLens;
      }
    }

    public override float[] Params {
      get {
        return new float[3] {this.a, this.b, this.c};
      }
    }
  }
}
