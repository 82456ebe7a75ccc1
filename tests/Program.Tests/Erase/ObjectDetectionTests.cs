using System;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Modules.Erase;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Xunit;

namespace Program.Tests.Erase
{
    // Object detection keeps, per detected mask, the class with the highest score (its index cast
    // to DetectedObjectType), drops ignored classes, and merges accessories into the person they
    // overlap.
    public class ObjectDetectionTests
    {
        [Fact]
        public void ModelClassIndexesMapOntoTheEnum()
        {
            // The phase-two head writes MaxClasses logits; the last one is the "no object" class.
            Assert.Equal(ObjectDetection.MaxClasses, Enum.GetValues(typeof(DetectedObjectType)).Length);
            Assert.Equal(DetectedObjectType.Person, (DetectedObjectType)0);
            Assert.Equal(DetectedObjectType.Undefined, (DetectedObjectType)(ObjectDetection.MaxClasses - 1));
        }

        [Theory]
        [InlineData(DetectedObjectType.PottedPlant, true)]
        [InlineData(DetectedObjectType.DiningTable, true)]
        [InlineData(DetectedObjectType.WallBrick, true)]
        [InlineData(DetectedObjectType.Sky, true)]
        [InlineData(DetectedObjectType.Undefined, true)]
        [InlineData(DetectedObjectType.Towel, false)]
        [InlineData(DetectedObjectType.Person, false)]
        [InlineData(DetectedObjectType.Car, false)]
        public void BackgroundClassesAreIgnored(DetectedObjectType type, bool ignored)
        {
            Assert.Equal(ignored, ObjectDetection.IsIgnored(type));
        }

        [Theory]
        [InlineData(DetectedObjectType.Handbag, true)]
        [InlineData(DetectedObjectType.Bicycle, true)]
        [InlineData(DetectedObjectType.Chair, true)]
        [InlineData(DetectedObjectType.Scissors, true)]
        [InlineData(DetectedObjectType.Person, false)]
        [InlineData(DetectedObjectType.Couch, false)]
        [InlineData(DetectedObjectType.Dog, false)]
        public void CarriedObjectsAreAccessories(DetectedObjectType type, bool accessory)
        {
            Assert.Equal(accessory, ObjectDetection.IsAccessory(type));
        }

        [Fact]
        public void CombineModesKeepTheGeometryCombineModeValues()
        {
            // SelectionModel casts Add, Intersect and Exclude to GeometryCombineMode (Union 0,
            // Intersect 1, Exclude 3); Union and Remove are the same modes under other names.
            Assert.Equal(0, (int)SelectionCombineMode.Add);
            Assert.Equal(1, (int)SelectionCombineMode.Intersect);
            Assert.Equal(3, (int)SelectionCombineMode.Exclude);
            Assert.Equal(SelectionCombineMode.Add, SelectionCombineMode.Union);
            Assert.Equal(SelectionCombineMode.Exclude, SelectionCombineMode.Remove);
            Assert.NotEqual(SelectionCombineMode.Replace, SelectionCombineMode.New);
        }
    }
}
