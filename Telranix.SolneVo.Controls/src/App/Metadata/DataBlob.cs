/*
 * Pairs an IntPtr to data with an int length and a ThreadKey attribute.
 */
using System;

namespace App.Metadata;

internal struct DataBlob
{
    public ThreadKey Attribute;
    
    public IntPtr Data;
    
    public int Length;
}
