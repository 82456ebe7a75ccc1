/*
 * Wraps a native bitmap-source pointer in a SafeMILHandle subtype. Its shared interface identifier
 * is set once from MILGuidData.IID_IWICBitmapSource when the type is first used. A pointer is
 * either stored at construction or, with the parameterless constructor, left to be set later. One
 * constructor also copies memory pressure from another handle, and CalculateSize turns the current
 * pointer into an estimated size through EstimateBitmapSize and UpdateEstimatedSize.
 */
#pragma warning disable 1591, 1573, 0419, 1570, 1584, 1658
namespace Telranix.SolneVo.Imaging
{
    #region Usings

    using System;
    using System.Runtime;
    using System.Security;

    #endregion

    public partial class BitmapSourceSafeMILHandle : SafeMILHandle
    {
        #region Static Fields

        [SecurityCritical]
        private static Guid _iID;

        #endregion

        #region Constructors and Destructors

        [SecurityCritical]
        static BitmapSourceSafeMILHandle()
        {
            _iID = MILGuidData.IID_IWICBitmapSource;
        }

        [SecurityCritical, TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public BitmapSourceSafeMILHandle()
        {
        }

        [SecurityCritical]
        public BitmapSourceSafeMILHandle(IntPtr handle)
        {
            this.SetHandle(handle);
        }

        [SecurityCritical]
        public BitmapSourceSafeMILHandle(IntPtr handle, SafeMILHandle copyMemoryPressureFrom)
            : this(handle)
        {
            // Runs after the chained constructor has already stored the pointer.
            this.CopyMemoryPressure(copyMemoryPressureFrom);
        }

        #endregion

        #region Public Methods and Operators

        [SecurityCritical]
        public void CalculateSize()
        {
            UpdateEstimatedSize(EstimateBitmapSize(handle));
        }

        #endregion

        #region Methods

        [SecurityCritical]
        protected override bool ReleaseHandle()
        {
            return (base.ReleaseHandle());
        }

        #endregion
    }
}
