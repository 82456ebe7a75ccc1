/*
 * COM enumerator interface bound to the IEnumUnknown IID; its method order must match the native
 * vtable order.
 */
using System.Runtime.InteropServices;


namespace WIC
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000100-0000-0000-C000-000000000046")]
    public interface IEnumUnknown
    {
        /// <summary>
        /// SizeParamIndex 0 ties the marshalled length of rgelt to celt, and pceltFetched reports
        /// how many objects were actually written.
        /// </summary>
        int Next([In] int celt, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Interface, SizeParamIndex = 0)] object[] rgelt, out int pceltFetched);
        void Skip([In] int celt);
        void Reset();
        IEnumUnknown Clone();
    }
}
