using System.Windows;

namespace Telranix.SolneVo.Imaging.Helpers
{
    /// <summary>
    /// Raised once a lock cycle that added dirty rectangles ends.
    /// </summary>
    public delegate void BitmapChangedEventHandler(object sender, BitmapChangedEventArgs e);

    /// <summary>
    /// A bitmap written between Lock and Unlock; the rectangles added in between are reported
    /// together through BitmapChanged when the last Unlock is called.
    /// </summary>
    public interface ILockableBitmap
    {
        void Lock();

        void Unlock();

        void AddDirtyRect(Int32Rect dirtyRect);

        event BitmapChangedEventHandler BitmapChanged;
    }
}
