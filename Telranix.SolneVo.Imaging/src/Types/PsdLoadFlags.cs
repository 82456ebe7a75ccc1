using System;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Which sections <see cref="PsdImage.Load"/> reads.
    /// </summary>
    [Flags]
    public enum PsdLoadFlags
    {
        None = 0,
        Image = 1,
        Thumbnail = 2,
        Metadata = 4,
        IgnoreColorProfile = 8
    }
}
