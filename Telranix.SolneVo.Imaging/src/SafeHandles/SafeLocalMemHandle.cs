using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging.SafeHandles
{
    /// <summary>
    /// Safe handle représentant un objet Win32 alloué dans la mémoire "locale".
    /// Utilisé lors du marshalling autonome du type BITMAPINFOHEADER sur plateformes Windows.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
    public sealed class SafeLocalMemHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Contructeur initial.
        /// </summary>
        internal SafeLocalMemHandle() : base(true) { }

        /// <summary>
        /// Constructeur à partir d'un handle existant.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        internal SafeLocalMemHandle(IntPtr existingHandle, Boolean ownsHandle) : base(ownsHandle) { this.SetHandle(existingHandle); }

        /// <summary>
        /// Libère la ressource non managée encapsulée.
        /// </summary>
        protected override Boolean ReleaseHandle()
        {
            // LocalFree returns null on success and the same handle on failure, so only a null
            // result reports the memory as released; returning false lets the runtime report a
            // failed release.
            return LocalFree(this.handle) == IntPtr.Zero;
        }

        #region OS PINVOKES

        /// <summary>
        /// Libère l'espace mémoire <paramref name="hMem"/>, alloué avec la fonction Win32 <a href="http://msdn.microsoft.com/en-us/library/windows/desktop/aa366730(v=vs.85).aspx">LocalAlloc</a>.
        /// </summary>
        /// <param name="hMem">Représente l'espace mémoire à libérer.</param>
        /// <returns>Nul en cas de succès, sinon représente l'objet hMem si la fonction échoue.</returns>
        [DllImport("kernel32", CharSet = CharSet.None)]
        private static extern IntPtr LocalFree(IntPtr hMem);

        #endregion
    } 
}
