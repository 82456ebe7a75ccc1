/*
 * Backed by a 16-bit integer: 0 means no correction, 1 means correction applied.
 */
using System;

namespace System.Windows.Media.Imaging
{
    public enum GPSDifferential : Int16
    {
        NoCorrection = 0,
        CorrectionApplied = 1
    }
}
