/*
 * Base for vignetting models that give a brightness factor at a coordinate.
 */
namespace Telranix.SolneVo.Imaging.Lensfun
{
  public abstract class VignettingCorrector
  {
    protected VignettingCorrector() {
    }

    public abstract float GetBrightness(float x, float y);
  }
}
