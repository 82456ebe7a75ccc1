using SolneVo.Mathematics.Geolocation;
using Xunit;

namespace Program.Tests.Maths
{
    // LatLng reads the coordinates a user types or pastes for a photo's location.
    public class LatLngTests
    {
        [Fact]
        public void SpaceSeparatedDegreesAndMinutesParse()
        {
            Assert.True(LatLng.TryParse("12 30.75 S 5 10.5 W", out LatLng position));
            Assert.Equal(-12.5125, position.Latitude, 6);
            Assert.Equal(-5.175, position.Longitude, 6);

            Assert.True(LatLng.TryParse("49° 21' 13.95\" N 0° 57' 39.88\" E", out position));
            Assert.Equal(49.353875, position.Latitude, 6);
        }
    }
}
