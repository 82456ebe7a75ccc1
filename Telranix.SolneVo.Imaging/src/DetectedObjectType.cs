/*
 * Members take implicit values from 0 in declaration order, so a model's class index casts
 * straight to this type. Each full line below holds ten classes, which makes a value easy to count
 * off.
 */
namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Class index of the object detection models (the COCO panoptic classes: 80 things, then 53
    /// stuff classes), Undefined last.
    /// </summary>
    public enum DetectedObjectType
    {
        /// <summary>
        /// Things run from Person = 0 to Toothbrush = 79.
        /// </summary>
        Person, Bicycle, Car, Motorcycle, Airplane, Bus, Train, Truck, Boat, TrafficLight,
        FireHydrant, StopSign, ParkingMeter, Bench, Bird, Cat, Dog, Horse, Sheep, Cow,
        Elephant, Bear, Zebra, Giraffe, Backpack, Umbrella, Handbag, Tie, Suitcase, Frisbee,
        Skis, Snowboard, SportsBall, Kite, BaseballBat, BaseballGlove, Skateboard, Surfboard, TennisRacket, Bottle,
        Wineglass, Cup, Fork, Knife, Spoon, Bowl, Banana, Apple, Sandwich, Orange,
        Broccoli, Carrot, HotDog, Pizza, Donut, Cake, Chair, Couch, PottedPlant, Bed,
        DiningTable, Toilet, Tv, Laptop, Mouse, Remote, Keyboard, Cellphone, Microwave, Oven,
        Toaster, Sink, Refrigerator, Book, Clock, Vase, Scissors, TeddyBear, HairDrier, Toothbrush,
        /// <summary>
        /// Stuff classes run from Banner = 80 to Rug = 132.
        /// </summary>
        Banner, Blanket, Bridge, Cardboard, Counter, Curtain, Door, FloorWood, Flower, Fruit,
        Gravel, House, Light, Mirror, Net, Pillow, Platform, PlayingField, Railroad, River,
        Road, Roof, Sand, Sea, Shelf, Snow, Stairs, Tent, Towel, WallBrick,
        WallStone, WallTile, WallWood, Water, WindowBlind, Window, Tree, Fence, Ceiling, Sky,
        Cabinet, Table, Floor, Pavement, Mountain, Grass, Dirt, Paper, Food, Building,
        Rock, Wall, Rug,
        /// <summary>
        /// Undefined = 133, one past the last class index.
        /// </summary>
        Undefined
    }
}
