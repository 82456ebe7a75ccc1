/*
 * Holds horizontal and vertical resolution values, each with its own resolution unit and a
 * separate width or height display unit, as a mutable value type. Every property passes straight
 * through to its field, with a readonly getter and an ordinary setter, and no value is checked or
 * converted.
 */
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using global::System;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// As a struct, a copy taken from a property or collection changes on its own; setting a
    /// property on such a copy leaves the stored original unchanged.
    /// </summary>
    public struct PsdResolutionInfo
    {
        private float horizontalResolution;

        private PsdDisplayUnit horizontalResolutionUnit;

        private PsdDisplayUnit widthUnit;

        private float verticalResolution;

        private PsdDisplayUnit verticalResolutionUnit;

        private PsdDisplayUnit heightUnit;

        public float HorizontalResolution
        {
            // The readonly getter can be called on a readonly instance or an in-parameter without
            // the compiler making a defensive copy.
            readonly get
            {
                return this.horizontalResolution;
            }
            set
            {
                this.horizontalResolution = value;
            }
        }

        public PsdDisplayUnit HorizontalResolutionUnit
        {
            readonly get
            {
                return this.horizontalResolutionUnit;
            }
            set
            {
                this.horizontalResolutionUnit = value;
            }
        }

        public PsdDisplayUnit WidthUnit
        {
            readonly get
            {
                return this.widthUnit;
            }
            set
            {
                this.widthUnit = value;
            }
        }

        public float VerticalResolution
        {
            readonly get
            {
                return this.verticalResolution;
            }
            set
            {
                this.verticalResolution = value;
            }
        }

        public PsdDisplayUnit VerticalResolutionUnit
        {
            readonly get
            {
                return this.verticalResolutionUnit;
            }
            set
            {
                this.verticalResolutionUnit = value;
            }
        }

        public PsdDisplayUnit HeightUnit
        {
            readonly get
            {
                return this.heightUnit;
            }
            set
            {
                this.heightUnit = value;
            }
        }
    }
}
