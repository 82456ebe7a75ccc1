using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Throws the exception matching a failed HRESULT (negative value); other values pass.
    /// </summary>
    internal static class HRESULT
    {
        internal static void Check(int hr)
        {
            if (hr < 0)
                Marshal.ThrowExceptionForHR(hr);
        }
    }
}
