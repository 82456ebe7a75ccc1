/*
 * Three marshalling choices numbered 0 to 2; Automatic is 0 and is therefore the default.
 */
using System.Text;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    public enum PropVariantMarshalType
    {
        Automatic,
        Ascii,
        Blob
    }
}
