/*
 * Names the sensor and image-circle format codes that RawProcessor gets by casting the format
 * fields of the lens makernotes.
 */
namespace SolneVo.Imaging
{
    /// <summary>
    /// Sensor / image circle formats (enum LibRaw_camera_formats).
    /// </summary>
    public enum LibRawCameraFormats
    {
        /// <summary>
        /// Zero is the default, so an unset code reads as Unknown; each later member takes the next
        /// integer, so reordering the list changes which code each name matches.
        /// </summary>
        Unknown = 0,
        APS_C,
        FF_35mm,
        MF_Medium_Format,
        APS_H,
        One_Inch,
        Half_1_2_3_Inch,
        Type_1_2_Inch,
        R1_MFT_4_3_in,
        MF_645_crop_44x33mm,
        MF_Leica_S_45x30mm,
        MF_6_4_5,
        MF_6x6,
        MF_6x9,
        MF_Large_Format,
        Leica_DMR,
        MF_6x7,
        LF_Sigma_APS_C,
        LF_Sigma_Merrill,
        LF_Sigma_APS_H,
        MF_48x36mm,
        MF_6x8
    }
}
