/*
 * Wraps native memory, system status and file-mapping calls behind overloads that take managed
 * integer sizes and security options. Sizes and offsets are converted to UIntPtr or split into
 * high and low 32-bit halves before they reach the native calls. The private GetNativeAttributes
 * helpers turn sharing and security choices into a SecurityAttributes structure. When a
 * FileSecurity is supplied, its descriptor bytes stay pinned for the whole CreateFileMapping call
 * and are released afterwards.
 */
using System;
using System.Runtime.InteropServices;

using Telranix.SolneVo.Imaging.SafeHandles;

using Microsoft.Win32.SafeHandles;
using System.Security.AccessControl;
using System.IO;
using static Telranix.SolneVo.Imaging.Memory.SafeNativeMethods;

namespace Telranix.SolneVo.Imaging.Memory;

public static class MemoryUtil
{
    // One-Liners
    public static void ZeroMemory(IntPtr destination, ulong length) { SafeNativeMethods.ZeroMemory(destination, (UIntPtr)length); }
    public static void ZeroMemory(IntPtr destination,  long length) { SafeNativeMethods.ZeroMemory(destination, (UIntPtr)length); }
    public static void ZeroMemory(IntPtr destination, uint length)  { SafeNativeMethods.ZeroMemory(destination, (UIntPtr)length); }
    /// <summary>
    /// The int is reinterpreted as uint before widening, so a negative length becomes a very large
    /// size.
    /// </summary>
    public static void ZeroMemory(IntPtr destination,  int length)  { SafeNativeMethods.ZeroMemory(destination, (UIntPtr)(uint)length); }

    /// <summary>
    /// The arguments are reordered because RtlMoveMemory takes the destination first; it also
    /// handles overlapping source and destination ranges.
    /// </summary>
    public static void CopyUnmanagedMemory(IntPtr source, IntPtr destination, ulong length) { SafeNativeMethods.RtlMoveMemory(destination, source, (UIntPtr)length); }
    public static void CopyUnmanagedMemory(IntPtr source, IntPtr destination,  long length) { SafeNativeMethods.RtlMoveMemory(destination, source, (UIntPtr)length); }
    public static void CopyUnmanagedMemory(IntPtr source, IntPtr destination, uint length)  { SafeNativeMethods.RtlMoveMemory(destination, source, (UIntPtr)length); }
    public static void CopyUnmanagedMemory(IntPtr source, IntPtr destination,  int length)  { SafeNativeMethods.RtlMoveMemory(destination, source, (UIntPtr)(uint)length); }

    public static void FillMemory(IntPtr destination, ulong length, byte fill) { SafeNativeMethods.FillMemory(destination, (UIntPtr)length, fill); }
    public static void FillMemory(IntPtr destination, uint length, byte fill)  { SafeNativeMethods.FillMemory(destination, (UIntPtr)length, fill); }
    public static void FillMemory(IntPtr destination,  int length, byte fill)  { SafeNativeMethods.FillMemory(destination, (UIntPtr)(uint)length, fill); }

    /// <summary>
    /// Frees memory obtained from Marshal.AllocHGlobal.
    /// </summary>
    public static void FreeUnmanagedMemory(IntPtr memory) { Marshal.FreeHGlobal(memory); }

    /// <summary>
    /// Returns null when GlobalMemoryStatusEx fails; TryGetMemoryStatus gives the same result as a
    /// bool plus an out value.
    /// </summary>
    public static MemoryStatus? GetMemoryStatus()
    {
        MEMORYSTATUSEX status = new();
        if (GlobalMemoryStatusEx(status))
            return new MemoryStatus(status);

        return null;
    }

    public static bool TryGetMemoryStatus(out MemoryStatus? status)
    {
        MEMORYSTATUSEX newstatus = new();
        if (GlobalMemoryStatusEx(newstatus))
        {
            status = new MemoryStatus(newstatus);
            return true;
        }

        status = null;
        return false;
    }

    public static SafeFileMappingHandle? CreateFileMapping(SafeFileHandle handle, FileMapProtection protection, ulong maxSize, string? name)
    {
        // FileShare.Read lacks the Inheritable flag, so the helper returns null and the mapping
        // handle is not inheritable.
        SecurityAttributes securityAttributeStruct = GetNativeAttributes(FileShare.Read);
        // The 64-bit maximum size is split for the native call; for example, 0x1_0000_0010 becomes
        // high 0x1 and low 0x10.
        return SafeNativeMethods.CreateFileMapping(handle, securityAttributeStruct, protection, (uint)(maxSize >> 32), (uint)maxSize, name);
    }

    public static SafeFileMappingHandle? CreateFileMapping(SafeFileHandle handle, FileShare share, FileMapProtection protection, ulong maxSize, string? name)
    {
        SecurityAttributes securityAttributeStruct = GetNativeAttributes(share);
        return SafeNativeMethods.CreateFileMapping(handle, securityAttributeStruct, protection, (uint)(maxSize >> 32), (uint)maxSize, name);
    }

    public static SafeFileMappingHandle? CreateFileMapping(SafeFileHandle handle, FileShare share, FileSecurity? fileSecurity, FileMapProtection protection, ulong maxSize, string? name)
    {
        SecurityAttributes securityAttributeStruct = GetNativeAttributes(share, fileSecurity, out GCHandle? securityDescriptorHandle);
        try
        {
            return SafeNativeMethods.CreateFileMapping(handle, securityAttributeStruct, protection, (uint)(maxSize >> 32), (uint)maxSize, name);
        }
        finally
        {
            // The pinned descriptor must outlive the native call, so it is freed only here, after
            // CreateFileMapping has returned or thrown.
            securityDescriptorHandle?.Free();
        }
    }

    public static SafeFileMapViewHandle? MapViewOfFile(SafeFileMappingHandle handle, FileMapAccess desiredAccess, ulong fileOffset, ulong dwNumerOfBytesToMap)
    {
        // The offset is split into high and low 32-bit halves the same way as the mapping size.
        return SafeNativeMethods.MapViewOfFile(handle, desiredAccess, (uint)(fileOffset >> 32), (uint)fileOffset, (UIntPtr)dwNumerOfBytesToMap);
    }

    [System.Security.SecuritySafeCritical]
    private static SecurityAttributes GetNativeAttributes(FileShare share)
    {
        SecurityAttributes? securityAttributeStruct = null;
        if ((share & FileShare.Inheritable) != 0)
        {
            securityAttributeStruct = new SecurityAttributes();
            securityAttributeStruct.nLength = Marshal.SizeOf(securityAttributeStruct);
            securityAttributeStruct.bInheritHandle = 1;
        }

        return securityAttributeStruct;
    }

    [System.Security.SecuritySafeCritical]
    private static unsafe SecurityAttributes GetNativeAttributes(FileShare share, FileSecurity? secObject, out GCHandle? securityDescriptorHandle)
    {
        securityDescriptorHandle = null;
        SecurityAttributes? securityAttributeStruct = null;

        // Attributes are needed if either inheritance or a security descriptor is requested; with
        // neither, null is returned and the out handle stays null.
        if ((share & FileShare.Inheritable) != 0 || secObject != null)
        {
            securityAttributeStruct = new SecurityAttributes();
            securityAttributeStruct.nLength = Marshal.SizeOf(securityAttributeStruct);

            if ((share & FileShare.Inheritable) != 0)
                securityAttributeStruct.bInheritHandle = 1;

            if (secObject != null)
            {
                byte[] securityDescriptor = secObject.GetSecurityDescriptorBinaryForm();
                // Pinning keeps the array at a fixed address after the fixed block ends, so the
                // pointer stored below stays valid until the caller frees the handle.
                securityDescriptorHandle = GCHandle.Alloc(securityDescriptor, GCHandleType.Pinned);
                fixed (byte* pSecurityDescriptor = securityDescriptor)
                {
                    securityAttributeStruct.pSecurityDescriptor = pSecurityDescriptor;
                }
            }
        }

        return securityAttributeStruct;
    }
}
