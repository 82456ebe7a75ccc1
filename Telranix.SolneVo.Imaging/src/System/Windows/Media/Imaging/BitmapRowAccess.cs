/*
 * Read and Write are separate bits; ReadWrite sets both, giving value 3.
 */
using System;

namespace System.Windows.Media.Imaging
{
    [Flags]
    public enum BitmapRowAccess
    {
        Read = 1 << 0,
        Write = 1 << 1,
        ReadWrite = Read | Write
    }
}
