/*
 * Seven color model choices; RGB is zero and is the default value.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public enum InpaintColorModel
    {
        RGB,
        YUV,
        YCbCr,
        HLS,
        HSV,
        LUV,
        Lab
    }
}
