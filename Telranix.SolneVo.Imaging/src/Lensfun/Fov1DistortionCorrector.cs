/*
 * Corrects field-of-view distortion by rescaling a point along its radius. The factor is
 * tan(r·omega)·scale/r, where scale = 0.5/tan(omega/2) is fixed at construction.
 */
using System;

namespace Telranix.SolneVo.Imaging.Lensfun
{
  public sealed class Fov1DistortionCorrector : DistortionCorrector
  {
    private float omega;
    private float scale;
    public Fov1DistortionCorrector(float omega) {
      this.omega = omega;
      this.scale = 0.5f / (float) Math.Tan((double) (omega / 2f));
    }

    public override void Undistort(ref float x, ref float y) {
      // Omega at or below 0.001 leaves points unchanged, so the very large scale that a tiny omega
      // produces is never applied.
      if (this.omega <= 0.001f)
        return;
      float r = (float) Math.Sqrt((double) (x * x + y * y));
      // The centre is returned unchanged, which avoids dividing by r = 0.
      if (r == 0f)
        return;
      float k = (float) Math.Tan((double) (r * this.omega)) * this.scale / r;
      x *= k;
      y *= k;
    }

    public override LfDistortionModel Model {
      get {
        return LfDistortionModel.Fov1;
      }
    }

    public override float[] Params {
      get {
        return new float[1] {this.omega};
      }
    }
  }
}
