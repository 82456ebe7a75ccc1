/*
 * Holds the results of automatic object detection: each DetectedObject carries a bounding
 * rectangle, a type, a score, a colour and a 28×28 float mask, and the collection groups them with
 * a size set only from inside this assembly. The mask is indexed as [x, y], with x as the column.
 * The byte, bitmap and binary-bitmap views all round it to 0–255 the same way. Completion event
 * args hand the collection back and throw instead when the operation failed or was cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

public class DetectedObjectCollection : List<DetectedObject>
{
    public DetectedObjectCollection () { }
    public DetectedObjectCollection (int capacity) : base (capacity) { }
    public DetectedObjectCollection (IEnumerable<DetectedObject> collection) : base (collection) { }

    public Int32Size CoarseImageSize { get; internal set; }
}

[DebuggerDisplay( "{Type} ({Score})" )]
public class DetectedObject
{
    private readonly Rect _bounds;

    private readonly DetectedObjectType _type;

    private readonly float _score;

    // mask with values from 0.0 to 1.0
    private readonly float[,] _mask;

    private readonly Color color;

    public DetectedObject (Rect boxF, DetectedObjectType type, float score, float[,] mask, Color color)
    {
        _bounds = boxF;
        _type = type;
        _score = score;
        _mask = mask;
        this.color = color;
    }

    /// <summary>
    /// X and Y are truncated toward zero, and one is added to width and height before truncating,
    /// so X=3.7, Width=10.2 gives X=3, Width=11.
    /// </summary>
    public Int32Rect IntBounds => new Int32Rect (
        (int) _bounds.X ,
        (int) _bounds.Y ,
        (int) ( _bounds.Width + 1 ) ,
        (int) ( _bounds.Height + 1  ) );

    public Rect Bounds => _bounds;

    public DetectedObjectType Type => _type;

    public float Score => _score;

    public float[,] MaskF => _mask;

    /// <summary>
    /// MaskF must be at least 28×28, or the loops throw IndexOutOfRangeException.
    /// </summary>
    public byte[,] Mask
    {
        get
        {
            var mask = new byte [28 , 28];
            for ( int y = 0 ; y < 28 ; ++y )
                for ( int x = 0 ; x < 28 ; ++x )
                    mask [x , y] = (byte) ( MaskF [x , y] * 255 + 0.5f );
            return mask;
        }
    }

    public BitmapSource GetMaskBitmap ()
    {
        var bitmap = new byte [784];
        for ( int y = 0 ; y < 28 ; ++y )
            for ( int x = 0 ; x < 28 ; ++x )
                bitmap [x + 28 * y] = (byte) ( MaskF [x , y] * 255 + 0.5f );

        return BitmapSource.Create (
            28 , 28 ,
            96 , 96 ,
            PixelFormats.Gray8 ,
            null ,
            bitmap ,
            28 );
    }

    public BitmapSource GetMaskBitmapBin (byte threshold)
    {
        var bitmap = new byte [784];
        for ( int y = 0 ; y < 28 ; ++y )
            for ( int x = 0 ; x < 28 ; ++x )
            {
                var maskVal = (byte)( MaskF [x , y] * 255 + 0.5f );
                // With threshold 128, 0.5 rounds to 128 and becomes 255, while 0.49 rounds to 125
                // and becomes 0.
                bitmap [x + 28 * y] = maskVal >= threshold ? (byte)255 : (byte)0;
            }
        return BitmapSource.Create (
            28 , 28 ,
            96 , 96 ,
            PixelFormats.Gray8 ,
            null ,
            bitmap ,
            28 );
    }

    public BitmapSource GetMaskBitmapF ()
    {
        var bitmap = new float [784];
        for ( int y = 0 ; y < 28 ; ++y )
            for ( int x = 0 ; x < 28 ; ++x )
            {
                bitmap [x + 28 * y] = MaskF [x , y];
            }

        // The stride is 28*4 because each Gray32Float pixel is a four-byte float.
        return BitmapSource.Create (
            28 , 28 ,
            96 , 96 ,
            PixelFormats.Gray32Float ,
            null ,
            bitmap ,
            28 * 4 );
    }

    public Color Color => color;
}

public class AutoDetectCompletedEventArgs : AsyncCompletedEventArgs
{
    private readonly DetectedObjectCollection _result;

    public DetectedObjectCollection Result
    {
        get
        {
            // This throws if the operation reported an error or was cancelled, so reading Result
            // is only valid on success.
            RaiseExceptionIfNecessary ();
            return _result;
        }
    }

    public AutoDetectCompletedEventArgs (DetectedObjectCollection result , Exception exception , bool cancelled , object userToken)
        : base ( exception , cancelled , userToken )
    {
        _result = result;
    }
}
