using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Telranix.SolneVo.Imaging.SafeHandles;

namespace Telranix.SolneVo.Imaging.Memory;

/// <summary>
/// kernel32 memory, heap, status and file-mapping functions used by the memory helpers.
/// </summary>
internal static class SafeNativeMethods
{
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class MEMORYSTATUSEX
    {
        /// <summary>
        /// GlobalMemoryStatusEx fails unless dwLength holds the structure size before the call.
        /// </summary>
        public uint dwLength = (uint)Marshal.SizeOf<MEMORYSTATUSEX>();
        /// <summary>
        /// This is the percentage of physical memory in use, from 0 to 100.
        /// </summary>
        public int dwMemoryLoad;
        public ulong ullTotalPhys;
        public ulong ullAvailPhys;
        public ulong ullTotalPageFile;
        public ulong ullAvailPageFile;
        public ulong ullTotalVirtual;
        public ulong ullAvailVirtual;
        public ulong ullAvailExtendedVirtual;
    }

    /// <summary>
    /// Field order and widths must match Win32 SYSTEM_INFO. The processor mask is pointer-sized,
    /// hence IntPtr.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SYSTEM_INFO
    {
        public ushort wProcessorArchitecture;
        public ushort wReserved;
        public int dwPageSize;
        public IntPtr lpMinimumApplicationAddress;
        public IntPtr lpMaximumApplicationAddress;
        public IntPtr dwActiveProcessorMask;
        public int dwNumberOfProcessors;
        public int dwProcessorType;
        /// <summary>
        /// File-view offsets must be multiples of this value, not of dwPageSize.
        /// </summary>
        public int dwAllocationGranularity;
        public short wProcessorLevel;
        public short wProcessorRevision;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal sealed unsafe class SecurityAttributes
    {
        public int nLength;
        public byte* pSecurityDescriptor;
        public int bInheritHandle;
    }

    [DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory")]
    internal static extern void ZeroMemory(IntPtr destination, UIntPtr length);

    /// <summary>
    /// The move handles overlapping source and destination ranges.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
    internal static extern void RtlMoveMemory(IntPtr destination, IntPtr source, UIntPtr length);

    /// <summary>
    /// The argument order is destination, length, then fill, with length before the byte.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "RtlFillMemory")]
    internal static extern void FillMemory(IntPtr destination, UIntPtr length, byte fill);

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX buffer);

    [DllImport("kernel32.dll")]
    internal static extern void GetSystemInfo(out SYSTEM_INFO info);

    /// <summary>
    /// The maximum size is split into high and low 32-bit halves.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern SafeFileMappingHandle CreateFileMapping(SafeFileHandle file, SecurityAttributes attributes, FileMapProtection protection, uint maximumSizeHigh, uint maximumSizeLow, string name);

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern SafeFileMapViewHandle MapViewOfFile(SafeFileMappingHandle fileMapping, FileMapAccess desiredAccess, uint fileOffsetHigh, uint fileOffsetLow, UIntPtr numberOfBytesToMap);

    /// <summary>
    /// This returns IntPtr.Zero on failure. A maximumSize of zero makes the heap growable.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern IntPtr HeapCreate(uint options, IntPtr initialSize, IntPtr maximumSize);

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern unsafe bool HeapSetInformation(IntPtr heap, int heapInformationClass, void* heapInformation, uint heapInformationLength);

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool HeapDestroy(IntPtr heap);

    /// <summary>
    /// This returns IntPtr.Zero on failure unless flags request exceptions.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern IntPtr HeapAlloc(IntPtr heap, uint flags, UIntPtr bytes);

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool HeapFree(IntPtr heap, uint flags, IntPtr memory);

    /// <summary>
    /// Size in bytes of a block allocated from the heap (HeapSize).
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "HeapSize", SetLastError = true)]
    internal static extern uint VirtualQueryHeap(IntPtr heap, uint flags, IntPtr memory);
}
