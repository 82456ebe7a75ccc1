/*
 * Supplies the a + b × s blending step; the nullable form keeps a when b is null and treats a null
 * a as zero.
 */
namespace Telranix.SolneVo.Imaging
{
    public class ModelBase
    {
        protected double MultiplyAdd(double a, double b, double s)
        {
            return a + b * s;
        }

        protected double? MultiplyAdd(double? a, double? b, double s)
        {
            if (!b.HasValue)
                return a;
            else
                return a.HasValue ? (a.Value + b.Value * s) : b * s;
        }
    }
}
