/*
 * Wraps a native colour transform handle in a value type. Setup must be called before anything
 * else. Until then the handle is null, IsInvalid is true, and every accessor throws
 * InvalidOperationException. Each accessor forwards to a ColorInterop.WindowsApi call on the
 * stored handle. Because this is a struct, copying it copies the handle reference, not the
 * underlying native transform.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Telranix.SolneVo.Core;
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging.ColorProfiles
{    
    internal struct WindowsColorSystem
    {
        [System.Security.SecurityCritical]
        SafeTransform transform;
        [System.Security.SecurityCritical]
        internal void Setup(ref ColorInterop.CMSTransform transform)
        {
            this.transform = ColorInterop.WindowsApi.IM_OpenColorTransform(ref transform, 1, 1, 3);
        }
        [System.Security.SecurityCritical]
        internal bool GetCMSTransform(out ColorInterop.CMSTransformInfo value)
        {
            if (IsInvalid)
                throw new InvalidOperationException("Image_ColorContextInvalid");
            return ColorInterop.WindowsApi.IM_GetCMSTransform(transform, out value);
        }
        internal bool GetTagCount(out uint value)
        {
            if (IsInvalid)
                throw new InvalidOperationException("Image_ColorContextInvalid");
            return ColorInterop.WindowsApi.IM_GetTagCount(transform, out value);
        }
        internal bool GetTagSignature(uint n, out uint value)
        {
            if (IsInvalid)
                throw new InvalidOperationException("Image_ColorContextInvalid");
            // Callers pass a zero-based n; one is added before the native call, so n = 0 requests
            // signature 1.
            return ColorInterop.WindowsApi.IM_GetTagSignature(transform, n + 1, out value);
        }
        internal bool GetProfileElement(uint signature, out uint size, out bool notSupported, out byte[] data)
        {
            if (IsInvalid)
                throw new InvalidOperationException("Image_ColorContextInvalid");
            size = 0;
            // This is a two-call sizing pattern. The first call passes a null buffer only to learn
            // the size, and its return value is ignored. The second call fills an array of exactly
            // that size and supplies the result.
            ColorInterop.WindowsApi.IM_GetProfileElement(transform, signature, 0, ref size, null, out notSupported);
            data = new byte[size];
            return ColorInterop.WindowsApi.IM_GetProfileElement(transform, signature, 0, ref size, data, out notSupported);
        }
        [System.Security.SecurityCritical]
        internal void GetProfileBytes(byte[] data, ref uint size)
        {
            if (IsInvalid)
                throw new InvalidOperationException("Image_ColorContextInvalid");
            // The failure is turned into an exception only when a buffer was supplied. A sizing
            // call with null data can therefore return false without throwing, while still
            // updating size.
            if (!ColorInterop.WindowsApi.IM_GetProfileBytes(transform, data, ref size) && data != null)
                HRESULT.Check(Marshal.GetHRForLastWin32Error());
        }

        internal bool IsInvalid { [System.Security.SecurityCritical] get => transform == null || transform.IsInvalid; }
        internal SafeTransform Transform { [System.Security.SecurityCritical] get => transform; }
    }
}
