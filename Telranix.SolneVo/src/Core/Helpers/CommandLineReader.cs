/*
 * Splits a command-line string into arguments with the Windows shell parser and copies them into
 * managed strings. The native array is released once the copy is done or has failed.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable CA1401

namespace Telranix.SolneVo.Core.Helpers
{
    [SuppressUnmanagedCodeSecurity]
    static class CommandLineReader
    {
        [DllImport(@"shell32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string lpCmdLine, out int pNumArgs);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr LocalFree(IntPtr hMem);

        public static string[] GetCommandLineArgs(string commandLine)
        {
            IntPtr ptrToSplitArgs = IntPtr.Zero;
            try
            {
                // The result is one native block holding an array of pointers to Unicode strings,
                // and numberOfArgs gives the number of entries.
                ptrToSplitArgs = CommandLineToArgvW(commandLine, out var numberOfArgs);
                if (ptrToSplitArgs == IntPtr.Zero)
                    throw new Win32Exception();
                string[] commandLineArgs = new string[numberOfArgs];

                for (int i = 0; i < numberOfArgs; i++)
                {
                    // Each entry is one pointer wide, so entry i is read at offset i times the
                    // pointer size.
                    var arg = Marshal.ReadIntPtr(ptrToSplitArgs, i * Marshal.SizeOf(typeof(IntPtr)));
                    commandLineArgs[i] = Marshal.PtrToStringUni(arg);
                }
                return commandLineArgs;
            }
            finally
            {
                // Runs on success and on the exception path, so the native array is released after
                // the strings are copied out.
                LocalFree(ptrToSplitArgs);
            }
        }

    }
}
