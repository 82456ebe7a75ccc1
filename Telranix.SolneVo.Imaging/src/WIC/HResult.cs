/*
 * Holds the property-not-found code as a signed int; unchecked lets 0x88982F40 wrap to a negative
 * number.
 */
namespace WIC
{
    public struct HResult
    {
        public const int WINCODEC_ERR_PROPERTYNOTFOUND = unchecked((int)0x88982F40);
    }
}
