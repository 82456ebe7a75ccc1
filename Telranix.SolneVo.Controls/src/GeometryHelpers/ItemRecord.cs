using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO.Packaging;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Windows.Interop;
using App.Metadata;

namespace GeometryHelpers
{
    /// <summary>
    /// Works around casting an IntPtr to a struct.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential)]
    internal struct ItemRecord
    {
        /// <summary>
        /// Field order and sequential layout must match the native record for marshalling.
        /// </summary>
        public InterfaceIdentity InterfaceId;
        public IntPtr Data;
        public int Flags;
    }
}
