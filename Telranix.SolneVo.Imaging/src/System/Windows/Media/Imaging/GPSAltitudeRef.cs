/*
 * Backed by one byte: 0 means above sea level and 1 means below.
 */
using System;

namespace System.Windows.Media.Imaging
{
    public enum GPSAltitudeRef : Byte
    {
        AboveSeaLevel = 0x00,
        BelowSeaLevel = 0x01
    }
}
