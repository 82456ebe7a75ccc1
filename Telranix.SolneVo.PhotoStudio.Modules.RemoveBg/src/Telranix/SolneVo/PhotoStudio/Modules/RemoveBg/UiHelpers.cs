using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg;

public static class UiHelpers
{
    /// <summary>
    ///     Convert a UIElement to a Cursor by rendering the UIElement
    ///     into a PNG image and using that cursor file format information
    ///     to create a cursor.
    ///     HotSpot X and Y are used to set the hotspot/click point of
    ///     the cursor (where the actual click event occurs relative to
    ///     the actual rendered image).  So if we render a normal arrow
    ///     where the click point is the lower-left (2,30) and we display
    ///     that as our cursor, the user will expect that the cursors hotspot
    ///     is also the lower-left...
    /// </summary>
    public static Cursor ConvertToCursor(UIElement control, Point hotSpot, byte width, byte height)
    {
        // The PNG is rendered first because its byte length is needed for the directory entry
        // below; the control is measured unbounded, then arranged into exactly width by height.
        var msPNG = new MemoryStream();
        control.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        var arrangeSize = new Rect(0, 0, width, height);
        // 96 DPI keeps one device-independent unit equal to one cursor pixel.
        var rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        control.Arrange(arrangeSize);
        rtb.Render(control);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(rtb));
        encoder.Save(msPNG);
        //construct the .cur file (this could have 1 to many image streams 
        //we only have 1 in this case) see .cur file format for more info
        //http://en.wikipedia.org/wiki/ICO_(file_format)
        var msIco = new MemoryStream();
        msIco.Write(new byte[] { 0, 0 }, 0, 2); //Reserved. Must always be 0.
        msIco.Write(new byte[] { 2, 0 }, 0, 2); //2:cursor or 1:icon

        msIco.Write(new byte[] { 1, 0 }, 0, 2); //Specifies number of images in the cursor or icon file.
        // A width or height of 0 stands for 256 in this format, so a byte argument of 0 yields a
        // 256-pixel entry over a 0-pixel render.
        msIco.Write(new[] { width }, 0, 1); //Specifies image width in pixels. Can be any number between 0 and 255. Value 0 means image width is 256 pixels.
        msIco.Write(new[] { height }, 0, 1); //Specifies image height in pixels. Can be any number between 0 and 255. Value 0 means image height is 256 pixels.
        msIco.Write(new byte[] { 0 }, 0, 1); //Specifies number of colors in the color palette. Should be 0 if the image does not use a color palette.
        msIco.Write(new byte[] { 0 }, 0, 1); //Reserved. Should be 0.
        // Only the low byte of each hotspot coordinate is written; the cast wraps values above
        // 255, and the high byte is always 0.
        msIco.Write(new byte[] { (byte)hotSpot.X, 0 }, 0, 2); //x-coordinate of hotspot
        msIco.Write(new byte[] { (byte)hotSpot.Y, 0 }, 0, 2); //y-coordinate of hotspot
        // Stream length written little-endian over four bytes; bits above 32 are dropped.
        msIco.Write(new[] { (byte)(msPNG.Length & 0xFF), (byte)((msPNG.Length & 0xFF00) >> 8), (byte)((msPNG.Length & 0xFF0000) >> 16), (byte)((msPNG.Length & 0xFF000000) >> 24) }, 0, 4); //cursor data size in bytes
        // 22 is the 6-byte header plus one 16-byte directory entry, so the PNG must follow
        // immediately with no other entries.
        msIco.Write(new byte[] { 22, 0, 0, 0 }, 0, 4); //offset of BMP or PNG data from the beginning of the ICO/CUR file

        // Rewind so CopyTo copies the whole PNG instead of nothing from the end position.
        msPNG.Seek(0, SeekOrigin.Begin);
        msPNG.CopyTo(msIco);

        // The Cursor constructor reads from the current position, so the combined stream must
        // start at 0.
        msIco.Seek(0, SeekOrigin.Begin);

        var cursor = new Cursor(msIco); //create the cursor

        return cursor;
    }
}
