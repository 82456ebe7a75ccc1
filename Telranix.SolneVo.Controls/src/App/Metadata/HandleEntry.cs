/*
 * Associates an int id and a Color32 value with a native handle.
 */
using System;
using System.Runtime.Versioning;

namespace App.Metadata;

internal struct HandleEntry
{
    public int Id;

    public Color32 Owner;

    public IntPtr Handle;
}
