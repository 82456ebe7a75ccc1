/*
 * Reports whether a WPF key is held by converting it to a Win32 virtual-key code and asking
 * GetKeyState.
 */
using Telranix.SolneVo.Controls;
using System.Runtime.InteropServices;
using System.Windows.Input;
namespace App.Metadata
{
    internal sealed class StaAccessService2 : IStaAccessService
    {
        [DllImport("user32.dll", EntryPoint = "GetKeyState", SetLastError=true)]
        public static extern ushort GetKeyState(int virtualKey);

        public bool IsKeyDown(Key key)
        {
            // Only the high bit (32768) counts, since it is set while the key is down; low bits
            // such as the toggle state are ignored.
            return (GetKeyState(KeyInterop.VirtualKeyFromKey(key)) & 32768) == 32768;
        }
    }
}
