/*
 * Masks the low address bits to test alignment; bytes must be a power of two.
 */
namespace System.Extensions
{
    public static class IntPtrExtensions
    {
        public static bool IsAligned(this IntPtr p, int bytes)
        {
            return (p.ToInt64() & (bytes - 1)) == 0;
        }
    }
}
