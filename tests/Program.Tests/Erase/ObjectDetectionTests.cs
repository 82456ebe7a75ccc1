using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Xunit;

namespace Program.Tests.Erase
{
    // Object detection keeps, per detected mask, the class with the highest score (its index cast
    // to DetectedObjectType), drops ignored classes, and merges accessories into the person they
    // overlap.
    public class ObjectDetectionTests
    {
        [Theory]
        [InlineData(DetectedObjectType.PottedPlant, true)]
        [InlineData(DetectedObjectType.WallBrick, true)]
        [InlineData(DetectedObjectType.Person, false)]
        public void BackgroundClassesAreIgnored(DetectedObjectType type, bool ignored)
        {
            Assert.Equal(ignored, ObjectDetection.IsIgnored(type));
        }

        [Theory]
        [InlineData(DetectedObjectType.Handbag, true)]
        [InlineData(DetectedObjectType.Person, false)]
        public void CarriedObjectsAreAccessories(DetectedObjectType type, bool accessory)
        {
            Assert.Equal(accessory, ObjectDetection.IsAccessory(type));
        }
    }
}
