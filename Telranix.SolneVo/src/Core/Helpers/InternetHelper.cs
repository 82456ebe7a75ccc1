/*
 * Asks WinINet whether the machine has an internet connection and returns the raw state bits cast
 * to InternetConnectionFlags.
 */
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Core.Helpers
{
    public static class InternetHelper
    {
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int description, int reservedValue);

        public static bool GetConnectedState(out InternetConnectionFlags description)
        {
            int flags;
            var res = InternetGetConnectedState(out flags, 0);
            description = (InternetConnectionFlags)flags;
            return res;
        }
    }
}
