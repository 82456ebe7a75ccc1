using System;
using System.Numerics;
using SolneVo.Mathematics.Collision;
using Xunit;

namespace Program.Tests.Maths
{
    public class BoundingBoxTests
    {
        [Fact]
        public void OrientedBoxRotationIsHonoured()
        {
            // A 1x1 square turned 45° about Z at (1.4, 1.4) clears the corner of the unit cube,
            // though its unrotated extents would overlap it.
            BoundingBox cube = new BoundingBox(Vector3.Zero, Vector3.One);
            Quaternion turn = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathF.PI / 4);

            Assert.False(cube.Intersects(new BoundingOrientedBox(new Vector3(1.4f, 1.4f, 0f), new Vector3(0.5f, 0.5f, 1f), turn)));
            Assert.True(cube.Intersects(new BoundingOrientedBox(new Vector3(1.2f, 1.2f, 0f), new Vector3(0.5f, 0.5f, 1f), turn)));
        }
    }
}
