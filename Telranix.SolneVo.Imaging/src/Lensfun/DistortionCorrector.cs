/*
 * Base for distortion models that move a coordinate in place and report their model and
 * coefficients.
 */
namespace Telranix.SolneVo.Imaging.Lensfun
{
  public abstract class DistortionCorrector
  {
    protected DistortionCorrector() {
    }

    public abstract void Undistort(ref float x, ref float y);

    public abstract LfDistortionModel Model { get; }

    public abstract float[] Params { get; }
  }
}
