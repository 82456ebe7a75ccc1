using Microsoft.Win32.SafeHandles;

namespace ColorManagement
{
    /// <summary>
    /// An lcms2 profile (cmsHPROFILE), closed with cmsCloseProfile.
    /// </summary>
    internal sealed class ProfileHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private ProfileHandle()
            : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return LittleCms.cmsCloseProfile(handle);
        }
    }

    /// <summary>
    /// An lcms2 transform (cmsHTRANSFORM), deleted with cmsDeleteTransform.
    /// </summary>
    internal sealed class TransformHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private TransformHandle()
            : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            // lcms2's cmsDeleteTransform returns nothing, so its result is not read.
            LittleCms.cmsDeleteTransform(handle);
            return true;
        }
    }
}
