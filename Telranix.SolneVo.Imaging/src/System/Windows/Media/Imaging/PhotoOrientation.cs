namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Values of System.Photo.Orientation (PHOTO_ORIENTATION_* of propkey.h); stored as a ushort.
    /// </summary>
    public enum PhotoOrientation : ushort
    {
        PHOTO_ORIENTATION_NORMAL = 1,
        PHOTO_ORIENTATION_FLIPHORIZONTAL = 2,
        PHOTO_ORIENTATION_ROTATE180 = 3,
        PHOTO_ORIENTATION_FLIPVERTICAL = 4,
        PHOTO_ORIENTATION_TRANSPOSE = 5,
        PHOTO_ORIENTATION_ROTATE270 = 6,
        PHOTO_ORIENTATION_TRANSVERSE = 7,
        PHOTO_ORIENTATION_ROTATE90 = 8
    }
}
