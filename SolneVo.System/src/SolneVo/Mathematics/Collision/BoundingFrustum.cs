/*
 * An empty frustum type with only a parameterless constructor.
 */
namespace SolneVo.Mathematics.Collision;

public class BoundingFrustum
{
    public BoundingFrustum() { }
}
