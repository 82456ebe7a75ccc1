/*
 * Declares the native entry points that managed code in this imaging module calls, as static
 * extern methods with no managed bodies, plus a set of static fields pinned at fixed addresses.
 * The calls cover OpenCV matrices, matrix expressions, array proxies, cascade classifiers,
 * networks and super-resolution, as well as C runtime math, memory and multibyte helpers, OpenMP
 * queries, C++ exception and filesystem helpers from the MSVC runtime, and Win32 timing and
 * pointer encoding. Most data moves as raw pointers to native structures. The address passes
 * unchanged and native code reads and writes the caller's memory directly, so each pointed-to
 * object must stay alive and at a stable address until the call returns. Scalars, enums, a few
 * structs passed by value and one-byte booleans are the values the marshaller itself converts.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// Holds the address of a slot in a run of function pointers that take and return nothing. The
	/// [FixedAddressValueType] on this and every other static here keeps the field's storage at one
	/// address for its whole lifetime. Native code that has taken the field's address can therefore
	/// keep using it after garbage collections.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// An untyped native pointer. Any reader must cast it to the real type itself, and nothing at
	/// run time checks that the cast matches what was stored.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* gox;

	/// <summary>
	/// Static int state, so every thread in the process sees one slot. Concurrent read-modify-write
	/// on it needs outside locking or Interlocked operations.
	/// </summary>
	[FixedAddressValueType]
	internal static int goy;

	/// <summary>
	/// Unsigned 64-bit size. Arithmetic on a ulong never goes negative: subtracting past zero wraps
	/// to a value near 18.4 quintillion unless the code runs in a checked context, where it throws
	/// OverflowException instead.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Same pointer type as __onexitend_app_domain, so the two can be compared or subtracted
	/// directly. C# pointer subtraction yields elements, not bytes: if end lies three slots past
	/// begin, end minus begin is 3, while the byte gap in a 64-bit process is 24.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal static int gpx;

	/// <summary>
	/// gpz, gqb, gqj and gql are four static g.Progress fields, each pinned at a fixed address like
	/// the scalar statics around them.
	/// </summary>
	[FixedAddressValueType]
	internal static g.Progress gpz;

	[FixedAddressValueType]
	internal static g.Progress gqb;

	[FixedAddressValueType]
	internal static int gqg;

	/// <summary>
	/// A C# bool field occupies one byte. Native code reading it through its fixed address should
	/// treat it as a one-byte value, not a four-byte BOOL.
	/// </summary>
	[FixedAddressValueType]
	internal static bool gqi;

	[FixedAddressValueType]
	internal static g.Progress gqj;

	[FixedAddressValueType]
	internal static g.Progress gql;

	/// <summary>
	/// Reverses EncodePointer: DecodePointer(EncodePointer(p)) gives p back within the same
	/// process. The encoding mixes in a per-process secret, so a value encoded in one process
	/// cannot be decoded in another. The ReliabilityContract with Cer.Success allows the call
	/// inside constrained execution regions, such as cleanup code that must not fail.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* DecodePointer(void* _Ptr);

	/// <summary>
	/// Returns an encoded form of _Ptr that cannot be called or dereferenced until DecodePointer
	/// restores it. Storing only the encoded value means a stray overwrite of the stored word no
	/// longer yields a usable raw address.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	public unsafe static extern void* EncodePointer(void* _Ptr);

	/// <summary>
	/// Every DllImport declaration in this class uses Cdecl, which leaves stack cleanup to the
	/// caller. Each also sets SetLastError = true, so the marshaller saves the thread's last Win32
	/// error right after return. Marshal.GetLastWin32Error then reads this call's value, not one
	/// left behind by later runtime work.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern _Cvtvec* kzk(std._Locinfo* p0, _Cvtvec* p1);

	/// <summary>
	/// kzl and kzm share one signature, a std._Locinfo pointer in and a ushort pointer out. The
	/// result points into native memory that the marshaller does not copy, so reads through it must
	/// stay within that native data.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ushort* kzl(std._Locinfo* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ushort* kzm(std._Locinfo* p0);

	/// <summary>
	/// [return: MarshalAs(UnmanagedType.U1)] takes only the low byte of the native return as the
	/// bool, matching a one-byte C++ bool. With the default four-byte BOOL marshalling, leftover
	/// upper bytes in the return register could turn a false result into true.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool kzn(std.ios_base* p0);

	/// <summary>
	/// The std.ios_base object is passed by address only, so it must stay alive at that address for
	/// the length of the call.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int kzo(std.ios_base* p0);

	/// <summary>
	/// kzp has a one-argument form and a form with an extra long. C# picks between them by argument
	/// count, so adding or dropping the long switches which native entry runs.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern long kzp(std.ios_base* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern long kzp(std.ios_base* p0, long p1);

	/// <summary>
	/// Carries no DllImport. MethodImplOptions.Unmanaged marks the body as native code, and
	/// PreserveSig returns the native value as is, with no conversion of failure codes into
	/// exceptions. The four floats go by value, and XMUBYTE4 is the DirectXMath type of four packed
	/// unsigned bytes.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern DirectX.PackedVector.XMUBYTE4* gwb(DirectX.PackedVector.XMUBYTE4* p0, float p1, float p2, float p3, float p4);

	/// <summary>
	/// kzq has overloads taking std.ic* plus a float, an int, a bool, a ulong or a double, each
	/// bound to its own native entry. C# chooses by the static type of the second argument. kzq(s,
	/// 5) reaches the int overload, kzq(s, 5UL) the ulong one, kzq(s, 5.0f) the float one, kzq(s,
	/// 5.0) the double one and kzq(s, true) the bool one. A cast therefore changes which native
	/// code runs.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.ic* kzq(std.ic* p0, float p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.ic* kzq(std.ic* p0, int p1);

	/// <summary>
	/// The sbyte result is signed. Widening it to int keeps the sign, so a native byte of 0xFF
	/// arrives as -1, not 255; mask with 0xFF if the unsigned value is needed.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte kzr(std.rk* p0);

	/// <summary>
	/// A std.rk pointer in and a std.rs pointer out. The returned address points into native
	/// memory, not into a managed copy.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.rs* kzs(std.rk* p0);

	/// <summary>
	/// The trailing bool is marshalled as one byte by MarshalAs U1, so true reaches native code as
	/// 1 and false as 0, the layout of a C++ bool parameter.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void kzt(std.rk* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

	/// <summary>
	/// kzu, kzv and kzw each take one pointer and pass it as a plain address. The object behind it
	/// must stay valid and unmoved for the call.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.ic* kzu(std.ic* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void kzv(std.ic* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.ic* kzw(std.rk* p0);

	/// <summary>
	/// kzx, kzy and kzz each take an sbyte after the pointer. Passing a char needs an explicit
	/// cast, and characters above 127 do not fit in an sbyte without wrapping to a negative value.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int kzx(std.rs* p0, sbyte p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.ic* kzy(std.ic* p0, sbyte p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte kzz(std.rk* p0, sbyte p1);

	/// <summary>
	/// p1 is a raw byte pointer. If it addresses a managed sbyte array, that array must sit inside
	/// a fixed statement or be pinned for the call, because the marshaller passes the address
	/// without pinning anything.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern long laa(std.rs* p0, sbyte* p1, long p2);

	/// <summary>
	/// A literal true or false binds here and never to the numeric kzq overloads, because C# has no
	/// implicit conversion from bool to any number type.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.ic* kzq(std.ic* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

	/// <summary>
	/// A cv._InputArray pointer and a cv.MatExpr pointer in, a cv._InputArray pointer out. OpenCV's
	/// _InputArray usually refers to its source data rather than copying it, so the object behind
	/// p1 should outlive any use of the result.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv._InputArray* gud(cv._InputArray* p0, cv.MatExpr* p1);

	/// <summary>
	/// Every lab overload takes a cv.MatExpr* first and returns a cv.MatExpr*; the overloads differ
	/// only in the pointer types of the other two parameters. Typed pointers never convert
	/// implicitly into one another, so the argument types alone fix the overload without ambiguity.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lab(cv.MatExpr* p0, cv.ja* p1, cv.Mat* p2);

	/// <summary>
	/// Both parameters and the result are cv.detail.CameraParams pointers. Passing the same address
	/// twice is legal in C#, and whatever native code does with aliased arguments then applies.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.detail.CameraParams* lac(cv.detail.CameraParams* p0, cv.detail.CameraParams* p1);

	/// <summary>
	/// lad has a six-argument overload ending in three ints and a five-argument overload with two
	/// outputs fewer in the middle. Argument count and types choose the native entry, not default
	/// values.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lad(cv._InputArray* p0, cv._OutputArray* p1, cv._OutputArray* p2, int p3, int p4, int p5);

	/// <summary>
	/// cv.UMatUsageFlags goes by value as an enum. C# does not range-check enum casts, so a value
	/// that matches no named member still passes through unchanged.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.UMat* lae(cv.UMat* p0, cv.UMatUsageFlags p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void laf(cv.UMat* p0);

	/// <summary>
	/// Takes a cv.Exception pointer and returns nothing. The exception object lives in native
	/// memory, and any managed copy of its fields is up to the caller.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lag(cv.Exception* p0);

	/// <summary>
	/// lah has nine overloads, all taking cv.Mat* first and returning cv.Mat*. Where two differ
	/// only in trailing parameters, such as (Mat*, int, int, int) and the same with a void* and a
	/// ulong added, dropping those arguments reaches a different native function rather than
	/// filling in defaults.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lah(cv.Mat* p0, cv.Mat* p1, cv.ix* p2);

	/// <summary>
	/// void* p4 accepts any pointer type implicitly, so a float* or byte* compiles without a cast.
	/// Nothing here checks that the memory behind it suits what native code expects.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lah(cv.Mat* p0, int p1, int p2, int p3, void* p4, ulong p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lah(cv.Mat* p0);

	/// <summary>
	/// lai and lak both take a single cv.Mat* and return nothing. They are separate native entries,
	/// so using one in place of the other compiles without complaint.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lai(cv.Mat* p0);

	/// <summary>
	/// laj has two overloads, (Mat*, _OutputArray*) and the same with a trailing _InputArray*. The
	/// extra argument selects the second entry.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void laj(cv.Mat* p0, cv._OutputArray* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lak(cv.Mat* p0);

	/// <summary>
	/// Reports an invalid parameter through the C runtime and does not return to its caller, so
	/// code placed after a call to it never runs.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void _invalid_parameter_noinfo_noreturn();

	/// <summary>
	/// powf(2, 10) gives 1024. A negative base with a non-integer exponent, such as powf(-8, 1f/3),
	/// gives NaN rather than -2, because the exponent is not an integer.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern float powf(float p0, float p1);

	/// <summary>
	/// Writes the current tick count into *p0 and returns nonzero on success. Elapsed seconds come
	/// from dividing a tick difference by the value from QueryPerformanceFrequency. At 10,000,000
	/// ticks per second, readings of 5,000,000 and 35,000,000 are 3 seconds apart.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int QueryPerformanceCounter(_LARGE_INTEGER* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxQueryExceptionSize();

	/// <summary>
	/// Raises a native C++ exception: p0 is the thrown object and p1 the throw description the
	/// runtime uses to match catch clauses. The call does not return normally.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	/// <summary>
	/// Returns the number of processors available to the program when called. The result can change
	/// between calls if the process's processor availability changes.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int omp_get_num_procs();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* lal(ulong p0);

	/// <summary>
	/// Returns the calling thread's index in its current OpenMP team, from 0 to team size minus
	/// one. Outside any parallel region it returns 0.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int omp_get_thread_num();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxDetectRethrow(void* p0);

	/// <summary>
	/// Unregistering takes the int state that __CxxRegisterExceptionObject returned, so the two
	/// calls must be made as a pair on the same exception object.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	/// <summary>
	/// Writes ticks per second into *p0. The value is fixed once the system has started, so reading
	/// it once and reusing it for every timing division gives the same result as reading it each
	/// time.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int QueryPerformanceFrequency(_LARGE_INTEGER* p0);

	/// <summary>
	/// sqrtf of a negative number gives NaN, and sqrtf(-0.0f) gives -0.0f. sqrtf(2) is about
	/// 1.4142135 in single precision.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern float sqrtf(float p0);

	/// <summary>
	/// Destroys the exception-pointer storage at p0. Once called, p0 must not be copied from
	/// through __ExceptionPtrCopy again.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __ExceptionPtrDestroy(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* p0, ulong p1);

	/// <summary>
	/// Returns a value from 0 to RAND_MAX, which is 32767 in the MSVC runtime. Without an srand
	/// call the C runtime starts from seed 1, so each run yields the same sequence; the state is
	/// shared through that runtime rather than by System.Random.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int rand();

	/// <summary>
	/// Copies the exception data at p0 into p1. The copy must later go through
	/// __std_exception_destroy so that any message it owns is released.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lam(sbyte* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void lan();

	/// <summary>
	/// lan takes and returns nothing, and lao returns a one-byte bool marshalled with U1. Neither
	/// takes arguments, so both act only on state held on the native side.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool lao();

	/// <summary>
	/// Copies the exception pointer at p1 into the storage at p0. The destination must be storage
	/// that __ExceptionPtrDestroy can later release.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __ExceptionPtrCopy(void* p0, void* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* @new(ulong p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	/// <summary>
	/// expf(0) is 1. Inputs above roughly 88.72 overflow single precision and return positive
	/// infinity, while large negative inputs underflow toward 0.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern float expf(float p0);

	/// <summary>
	/// Copies p2 bytes from p1 to p0 and returns p0. Overlapping ranges are handled as if the bytes
	/// went through a temporary buffer: moving 8 bytes from buf to buf + 2 leaves buf[2..9] holding
	/// the original buf[0..7].
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* memmove(void* p0, void* p1, ulong p2);

	/// <summary>
	/// Allocates p0 * p1 bytes set to zero, so calloc(4, 16) gives 64 zero bytes. It returns null
	/// when the memory cannot be supplied or when the product would overflow. The C standard pairs
	/// the block with free.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* calloc(ulong p0, ulong p1);

	/// <summary>
	/// Converts one multibyte character from p1, reading at most p2 bytes, into *p0. The state in
	/// p3 carries a partial sequence from one call to the next, so it must persist across calls
	/// over the same string and be reset before a new one.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int _Mbrtowc(char* p0, sbyte* p1, ulong p2, _Mbstatet* p3, _Cvtvec* p4);

	/// <summary>
	/// lap has two native-implemented overloads, one taking a ulong after the pointer and one
	/// without it. Argument count alone selects the entry.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lap(void* p0, ulong p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lap(void* p0);

	/// <summary>
	/// Releases what __std_exception_copy placed into the exception data. Calling it twice on the
	/// same data would release the same storage twice.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __std_exception_destroy(__std_exception_data* p0);

	/// <summary>
	/// Like lad, laq takes an input and two outputs, but its last parameter is a cv.iy pointer
	/// instead of an int. Only that pointer type separates the two signatures.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void laq(cv._InputArray* p0, cv._OutputArray* p1, cv._OutputArray* p2, int p3, int p4, cv.iy* p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int lar();

	/// <summary>
	/// las returns a cv.CascadeClassifier pointer and lat takes one and returns nothing. The
	/// classifier object lives in memory the caller supplies at p0, which must remain valid between
	/// these calls.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.CascadeClassifier* las(cv.CascadeClassifier* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lat(cv.CascadeClassifier* p0);

	/// <summary>
	/// Returns a one-byte bool via MarshalAs U1 after taking the classifier and a std.hi pointer.
	/// Reading only the low byte keeps a false result from being misread as true.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool lau(cv.CascadeClassifier* p0, std.hi* p1);

	/// <summary>
	/// Takes eight arguments: a double by value at p3, two ints and two cv.hm pointers. Both cv.hm
	/// pointers must point at valid storage even if their contents are not meant to change
	/// anything.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lav(cv.CascadeClassifier* p0, cv._InputArray* p1, std.ox* p2, double p3, int p4, int p5, cv.hm* p6, cv.hm* p7);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.ald* law(cv.ald* p0, std.hi* p1, cv.age* p2);

	/// <summary>
	/// lax, lay, laz and lba, like lar, take nothing and return an int. They are distinct native
	/// functions with identical signatures, so the compiler cannot catch a mix-up between them.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int lax();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int lay();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int laz();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int lba();

	/// <summary>
	/// Two more lah overloads take a cv.hm pointer and an int, one also taking a void* and a ulong.
	/// Leaving off the last two arguments calls a different entry.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lah(cv.Mat* p0, cv.hm* p1, int p2, void* p3, ulong p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lah(cv.Mat* p0, cv.hm* p1, int p2);

	/// <summary>
	/// The bool p1 is marshalled as one byte by U1, and the result comes back as a double by value.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern double lbb(cv._InputArray* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbc(cv._InputArray* p0, cv._OutputArray* p1, float p2, float p3, int p4, int p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbd(cv._InputArray* p0, cv._OutputArray* p1, int p2, double p3, double p4, int p5, int p6);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbe(cv._InputArray* p0, cv._InputArray* p1, cv._OutputArray* p2, int p3, double p4, int p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbf(cv._InputArray* p0, cv._InputArray* p1, cv._OutputArray* p2, double p3, double p4, double p5, int p6);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbg(cv._InputArray* p0, cv._InputArray* p1, cv._OutputArray* p2, double p3, double p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbh(cv._InputArray* p0, cv._OutputArray* p1, double p2, double p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbi(cv._InputArray* p0, cv._OutputArray* p1, double p2, double p3, int p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv._InputOutputArray* lbj();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbk(cv._InputArray* p0, cv._OutputArray* p1, std.oy* p2, int p3, int p4, int p5);

	/// <summary>
	/// Thirteen positional parameters, with floats at p2 and p9 and ints elsewhere after the two
	/// arrays. Swapping two int arguments compiles and runs with the values silently exchanged,
	/// since nothing maps names across to the native side.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbl(cv._InputArray* p0, cv._OutputArray* p1, float p2, int p3, int p4, int p5, int p6, int p7, int p8, float p9, int p10, int p11, int p12);

	/// <summary>
	/// Native-implemented with a XMGMM8_2 pointer and a float pointer. A managed float array passed
	/// here must be fixed for the call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbm(XMGMM8_2* p0, float* p1);

	/// <summary>
	/// SetTermCapRF, SetTermCapClassic and SetTermCap share twelve leading parameters in one order:
	/// an anp pointer, two ints, a float, two byte buffers each followed by an int, and two float
	/// buffers each followed by an int. SetTermCapRF adds a trailing bool marshalled as one byte.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetTermCapRF(anp* p0, int p1, int p2, float p3, byte* p4, int p5, byte* p6, int p7, float* p8, int p9, float* p10, int p11, [MarshalAs(UnmanagedType.U1)] bool p12);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetTermCapClassic(anp* p0, int p1, int p2, float p3, byte* p4, int p5, byte* p6, int p7, float* p8, int p9, float* p10, int p11);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetTermCap(anp* p0, int p1, int p2, float p3, byte* p4, int p5, byte* p6, int p7, float* p8, int p9, float* p10, int p11);

	/// <summary>
	/// The ulong overload of kzq. An int argument does not reach it, because the int overload is an
	/// exact match; a negative value would need an explicit cast, which wraps it to a huge ulong.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.ic* kzq(std.ic* p0, ulong p1);

	/// <summary>
	/// Two sbyte pointers in one call. Each must address native memory, or a fixed managed buffer,
	/// that stays valid for the call.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbn(int p0, std.hi* p1, sbyte* p2, sbyte* p3, int p4);

	/// <summary>
	/// lbo has a seven-argument form and an eight-argument form that adds a leading
	/// cv._InputOutputArray pointer. The extra pointer selects the second native entry.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int lbo(cv._InputOutputArray* p0, cv.iy* p1, cv.ja* p2, cv.ix* p3, cv.ja* p4, cv.ja* p5, int p6);

	/// <summary>
	/// jbo has two overloads, (Mat*, Mat*) and (Mat*, cv.ja*). The pointer type of the second
	/// argument decides which runs.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* jbo(cv.Mat* p0, cv.Mat* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lbp(cv.Mat* p0, cv._InputArray* p1, cv._InputArray* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbq(cv.Mat* p0, int p1, int p2, int p3);

	/// <summary>
	/// Returns a one-byte bool through U1 for the cv.Mat at p0.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool lbr(cv.Mat* p0);

	/// <summary>
	/// Native-implemented float-to-byte conversion. Its handling of values outside 0 to 255 and of
	/// NaN is decided by the native code, not by C# cast rules.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern byte FloatToByte(float p0);

	/// <summary>
	/// IppiSize is passed by value, so its layout must match the native struct field for field. The
	/// byte* and XMFLOAT4* buffers are each followed by an int, and both buffers must stay fixed
	/// for the call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CalcNWeights_8u32f_C3C4R(byte* p0, int p1, DirectX.XMFLOAT4* p2, int p3, IppiSize p4, float p5, float p6);

	/// <summary>
	/// The double overload of kzq. A float argument binds to the float overload instead, as an
	/// exact match, so it needs a cast to double to reach this entry.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.ic* kzq(std.ic* p0, double p1);

	/// <summary>
	/// cv.TermCriteria is passed by value, so the managed struct's layout must match OpenCV's field
	/// for field. The call returns a double by value.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern double lbs(cv._InputArray* p0, int p1, cv._InputOutputArray* p2, cv.TermCriteria p3, int p4, int p5, cv._OutputArray* p6);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* jbo(cv.Mat* p0, cv.ja* p1);

	/// <summary>
	/// logf(1) is 0, logf(0) is negative infinity, and a negative input gives NaN.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern float logf(float p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lad(cv._InputArray* p0, cv._OutputArray* p1, int p2, int p3, int p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.art* lbt(cv.art* p0);

	/// <summary>
	/// lbu, lbv, lbw and lbx all take a cv.dnn_superres.DnnSuperResImpl pointer first. The object
	/// behind it lives in native memory and must stay valid across every call made on it.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.dnn_superres.DnnSuperResImpl* lbu(cv.dnn_superres.DnnSuperResImpl* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbv(cv.dnn_superres.DnnSuperResImpl* p0, std.hi* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbw(cv.dnn_superres.DnnSuperResImpl* p0, std.hi* p1, int p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbx(cv.dnn_superres.DnnSuperResImpl* p0, cv._InputArray* p1, cv._OutputArray* p2);

	/// <summary>
	/// Two bools, at p5 and p6, each marshalled as one byte, along with a double by value and two
	/// pointers to small structs. The eight arguments are positional, so keeping their order
	/// matters.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lby(cv.Mat* p0, cv._InputArray* p1, double p2, cv.hm* p3, cv.ja* p4, [MarshalAs(UnmanagedType.U1)] bool p5, [MarshalAs(UnmanagedType.U1)] bool p6, int p7);

	/// <summary>
	/// lbz, lca, lcb, lcc and lct each take a cv.dnn.dnn4_v20210301.Net pointer first. The network
	/// object must be the same live native instance for every call that works on it.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbz(cv.dnn.dnn4_v20210301.Net* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lca(cv.dnn.dnn4_v20210301.Net* p0, cv.Mat* p1, std.hi* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lcb(cv.dnn.dnn4_v20210301.Net* p0, cv._InputArray* p1, std.hi* p2, double p3, cv.ja* p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.dnn.dnn4_v20210301.Net* lcc(cv.dnn.dnn4_v20210301.Net* p0, std.hi* p1, std.hi* p2, std.hi* p3);

	/// <summary>
	/// lcd has two overloads, three ints or a cv.hm pointer and an int after the cv.MatExpr
	/// pointer. The argument types alone choose between them.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lcd(cv.MatExpr* p0, int p1, int p2, int p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lce(cv._InputOutputArray* p0, cv.iy* p1, int p2, cv.ja* p3, int p4, int p5, int p6);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lcf(cv._InputOutputArray* p0, cv.ix* p1, cv.ja* p2, int p3, int p4, int p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int lbo(cv._InputOutputArray* p0, cv._InputOutputArray* p1, cv.iy* p2, cv.ja* p3, cv.ix* p4, cv.ja* p5, cv.ja* p6, int p7);

	/// <summary>
	/// p1 is a pointer to pointers (cv.iy**), so each inner pointer must be valid as well as the
	/// outer block. The int* beside it must also stay fixed for the call.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lcg(cv._InputOutputArray* p0, cv.iy** p1, int* p2, int p3, cv.ja* p4, int p5, int p6, cv.iy* p7);

	/// <summary>
	/// Like lcg but with a one-byte bool at p4 and three trailing ints. The shared leading
	/// parameters make the two easy to confuse, so argument count is what separates them.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lch(cv._InputOutputArray* p0, cv.iy** p1, int* p2, int p3, [MarshalAs(UnmanagedType.U1)] bool p4, cv.ja* p5, int p6, int p7, int p8);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lah(cv.Mat* p0, cv.Mat* p1);

	/// <summary>
	/// lah(Mat*, Mat*), oab, oaa and lcp share the signature (cv.Mat*, cv.Mat*) returning cv.Mat*.
	/// They are different native entries, so only the method name decides which one runs.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* oab(cv.Mat* p0, cv.Mat* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lbq(cv.Mat* p0, cv.hm* p1, int p2);

	/// <summary>
	/// lci has overloads taking (_InputArray*, _OutputArray*) and (Mat*, Mat*). Since the pointer
	/// types differ, passing a Mat* where an _InputArray* is expected does not compile.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lci(cv._InputArray* p0, cv._OutputArray* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lcj(cv._InputArray* p0, cv._OutputArray* p1, cv.hm* p2, double p3, double p4, int p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lck(cv._InputArray* p0, cv._InputArray* p1, cv._OutputArray* p2, double p3, int p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lab(cv.MatExpr* p0, cv.MatExpr* p1, cv.MatExpr* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lab(cv.MatExpr* p0, cv.Mat* p1, cv.MatExpr* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lcl(cv.MatExpr* p0, cv.Mat* p1, cv.MatExpr* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lcm(cv._InputArray* p0, cv._OutputArray* p1);

	/// <summary>
	/// lcn has four overloads that vary only in whether the second and third operands are
	/// cv.MatExpr, cv.Mat or cv.ja pointers. The static pointer types fix the one chosen.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lcn(cv.MatExpr* p0, cv.MatExpr* p1, cv.MatExpr* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lcn(cv.MatExpr* p0, cv.MatExpr* p1, cv.ja* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lcn(cv.MatExpr* p0, cv.MatExpr* p1, cv.Mat* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lcn(cv.MatExpr* p0, cv.Mat* p1, cv.ja* p2);

	/// <summary>
	/// Carries a one-byte bool at p5 between a cv.iy pointer and a trailing int, with a cv.hm
	/// pointer at p3.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lco(cv._InputArray* p0, cv._OutputArray* p1, int p2, cv.hm* p3, cv.iy* p4, [MarshalAs(UnmanagedType.U1)] bool p5, int p6);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* oaa(cv.Mat* p0, cv.Mat* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lcp(cv.Mat* p0, cv.Mat* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lcq(cv.Mat* p0, cv._OutputArray* p1, int p2, double p3, double p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lcr(cv.Mat* p0, cv.MatExpr* p1, cv._InputArray* p2, double p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lcs(cv.Mat* p0, cv._OutputArray* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lct(cv.dnn.dnn4_v20210301.Net* p0, int p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lcu(cv._InputArray* p0, cv.Mat* p1, int p2);

	/// <summary>
	/// Returns cv._InputArray.KindFlag by value. Comparing it to enum members works, but a value
	/// outside the declared members still arrives unchanged.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv._InputArray.KindFlag lcv(cv._InputArray* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lcw(cv.Mat* p0, int p1, cv.hm* p2, cv.iy* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lcx(cv._OutputArray* p0, int p1);

	/// <summary>
	/// Another (Mat*, int, int, int) lah overload, without the void* and ulong of the longer form.
	/// Those two extra arguments pick a different native entry.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lah(cv.Mat* p0, int p1, int p2, int p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lcy(cv._InputArray* p0, cv._OutputArray* p1, cv._InputArray* p2, cv.iy* p3, int p4, int p5, cv.ja* p6);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lcz(cv._InputArray* p0, cv._InputOutputArray* p1, cv.ix* p2, cv._InputOutputArray* p3, cv._InputOutputArray* p4, int p5, int p6);

	/// <summary>
	/// lda and ldb are native-implemented and return pointers to std._Generic_error_category and
	/// std._System_error_category objects. Each result is an address, not a managed copy.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std._Generic_error_category* lda();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std._System_error_category* ldb();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ldc(cv._InputArray* p0, cv._OutputArray* p1, int p2, int p3, int p4, int p5, int p6, cv.ja* p7);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ldd(cv._InputArray* p0, cv._InputArray* p1, cv._InputArray* p2, cv._InputArray* p3, cv._OutputArray* p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lde(cv.MatExpr* p0, cv.Mat* p1, double p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* ldf(cv.MatExpr* p0, cv.MatExpr* p1, double p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ldg(cv._InputArray* p0, cv._OutputArray* p1, int p2, int p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void laj(cv.Mat* p0, cv._OutputArray* p1, cv._InputArray* p2);

	/// <summary>
	/// Both lengths are ints, so one call cannot describe a buffer longer than int.MaxValue units.
	/// The result struct comes back by value, with no exception thrown on failure.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern __std_fs_convert_result __std_fs_convert_wide_to_narrow_replace_chars(__std_code_page p0, char* p1, int p2, sbyte* p3, int p4);

	/// <summary>
	/// Returns the error as an __std_win_error value instead of throwing. The caller must inspect
	/// it before trusting anything written into *p1.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern __std_win_error __std_fs_get_stats(char* p0, __std_fs_stats* p1, __std_fs_stats_flags p2, __std_fs_file_attr p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern __std_code_page __std_fs_code_page();

	/// <summary>
	/// Native-implemented, taking a std.filesystem.path pointer and a std.hi pointer and returning
	/// a pointer into native memory.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Telranix.SolneVo.Imaging.AI.DnnModel* ldh(std.filesystem.path* p0, std.hi* p1);

	/// <summary>
	/// Returns a ulong. The message pointer written through p1 goes back to
	/// __std_system_error_deallocate_message to release it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ulong __std_system_error_allocate_message(uint p0, sbyte** p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* ldi(int p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int ldj(int p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ldk(sbyte* p0);

	/// <summary>
	/// The counterpart direction to the wide-to-narrow conversion, with the same int-sized lengths
	/// and a result returned by value.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern __std_fs_convert_result __std_fs_convert_narrow_to_wide(__std_code_page p0, sbyte* p1, int p2, char* p3, int p4);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __std_system_error_deallocate_message(sbyte* p0);

	/// <summary>
	/// Returns an int and fills three output arrays. Each _OutputArray pointer must address a live
	/// object for the call.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int ldl(cv._InputArray* p0, cv._OutputArray* p1, cv._OutputArray* p2, cv._OutputArray* p3, int p4, int p5);

	/// <summary>
	/// Returns a pointer to the calling thread's errno. The value is per thread, so it must be read
	/// on the thread that made the failing call, before another C runtime call overwrites it.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int* _errno();

	/// <summary>
	/// Invokes the C runtime invalid-parameter handler. If an installed handler returns, control
	/// comes back here, unlike _invalid_parameter_noinfo_noreturn.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _invalid_parameter_noinfo();

	/// <summary>
	/// Six doubles and two ints pass by value in a fixed order. Exchanging two of the doubles
	/// compiles and silently changes the result.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.bdb* ldm(cv.bdb* p0, int p1, double p2, double p3, double p4, double p5, double p6, double p7, int p8);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lci(cv.Mat* p0, cv.Mat* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ldn(cv._InputArray* p0, cv._OutputArray* p1, int p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ldo(cv._InputArray* p0, cv._OutputArray* p1, int p2, int p3, int p4, int p5, double p6, double p7, int p8);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ldp(cv._InputArray* p0, cv._InputOutputArray* p1, double p2, double p3, int p4, int p5, cv._InputArray* p6);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ldq(cv._InputArray* p0, cv._InputArray* p1, cv._OutputArray* p2, cv._InputArray* p3, int p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* ldr(cv.MatExpr* p0, cv.Mat* p1, cv.Mat* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.ja* lds(cv.ja* p0, cv._InputArray* p1, cv._InputArray* p2);

	/// <summary>
	/// Takes two cv.Range pointers. Each must point at a valid range object for the duration of the
	/// call.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lah(cv.Mat* p0, cv.Mat* p1, cv.Range* p2, cv.Range* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* ldt(cv.Mat* p0, cv.MatExpr* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lcd(cv.MatExpr* p0, cv.hm* p1, int p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* ldu(cv.MatExpr* p0, cv.Mat* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* ldv(cv.MatExpr* p0, cv.Mat* p1, double p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ldw(cv._InputArray* p0, cv._OutputArray* p1, cv._InputArray* p2, cv.iy* p3, int p4, int p5, cv.ja* p6);

	/// <summary>
	/// Native-implemented, taking one std.filesystem.path pointer and returning a pointer to a
	/// model object in native memory.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Telranix.SolneVo.Imaging.AI.PhaseTwoObjectDetectionModel* ldx(std.filesystem.path* p0);

	/// <summary>
	/// p1 and p2 are double pointers. Taking the address of a local double works directly because
	/// locals do not move, while a field or array element needs a fixed statement first.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ldy(cv._InputArray* p0, double* p1, double* p2, cv.iy* p3, cv.iy* p4, cv._InputArray* p5);

	/// <summary>
	/// ldf has four overloads: an expression or a Mat followed by a double, or a double followed by
	/// an expression or a Mat. Argument order matters, since ldf(e, m, 2.0) and ldf(e, 2.0, m)
	/// reach different entries.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* ldf(cv.MatExpr* p0, cv.Mat* p1, double p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ldz(cv._OutputArray* p0, cv._InputArray* p1, int p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern double lea(cv._InputArray* p0, cv._OutputArray* p1, double p2, double p3, int p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void leb(cv._InputArray* p0, cv._InputArray* p1, cv._InputArray* p2, cv.iy* p3, cv._OutputArray* p4, int p5);

	/// <summary>
	/// Returns a ulong from a cv.Mat and an int. A value above long.MaxValue would turn negative if
	/// cast to long.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ulong lec(cv.Mat* p0, int p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void led(cv.Mat* p0, cv.Mat* p1, cv.Mat* p2, int p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lab(cv.MatExpr* p0, cv.Mat* p1, cv.ja* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.ble* lee(cv.ble* p0, cv._InputArray* p1, int p2, double p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* lcl(cv.MatExpr* p0, cv.MatExpr* p1, double p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.ix* lef(cv.ix* p0, cv._InputArray* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* leg(cv.MatExpr* p0, cv.Mat* p1, double p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void leh(cv._InputArray* p0, cv._OutputArray* p1, cv.hm* p2, double p3, double p4, int p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lcm(cv.Mat* p0, ulong p1, cv._OutputArray* p2);

	/// <summary>
	/// ldr has two overloads, (MatExpr*, Mat*, Mat*) and (MatExpr*, Mat*, double). A Mat pointer or
	/// a double in the last position chooses which runs.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* ldr(cv.MatExpr* p0, cv.Mat* p1, double p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lei(cv._InputArray* p0, cv._InputArray* p1, cv._OutputArray* p2, double p3, int p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lej(cv._InputArray* p0, cv._OutputArray* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* ldf(cv.MatExpr* p0, double p1, cv.MatExpr* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* ldf(cv.MatExpr* p0, double p1, cv.Mat* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Mat* lah(cv.Mat* p0, cv.hm* p1, int p2, cv.ja* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lek(cv._InputArray* p0, cv._OutputArray* p1, cv.hm* p2, cv.iy* p3, int p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lel(cv._InputArray* p0, cv._OutputArray* p1, cv._OutputArray* p2, cv._InputArray* p3);

	/// <summary>
	/// Returns the magnitude of p0 with the sign of p1, and the sign of zero counts. copysign(3.0,
	/// -0.0) gives -3.0 and copysign(-2.5, 1.0) gives 2.5.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern double copysign(double p0, double p1);

	/// <summary>
	/// Halfway cases round away from zero: roundf(2.5f) is 3 and roundf(-2.5f) is -3.
	/// MathF.Round(2.5f) with its default midpoint rule gives 2.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern float roundf(float p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	/// <summary>
	/// __current_exception and __current_exception_context return addresses of slots describing the
	/// exception currently being handled on this thread. Their contents are valid only while that
	/// handling is in progress.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void** __current_exception_context();

	/// <summary>
	/// Ends the process through the C++ terminate handler and does not return.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void** __current_exception();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* _getFiberPtrId();

	/// <summary>
	/// Runs the C runtime's exit-time cleanup and returns without ending the process. Code that
	/// uses the C runtime afterwards finds it already torn down.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	/// <summary>
	/// Suspends the calling thread for at least p0 milliseconds. Sleep(0) gives up the rest of the
	/// time slice to other ready threads, and the real wait is rounded up to the system timer
	/// period.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	/// <summary>
	/// Ends the process abnormally at once, and the C runtime skips its atexit handlers on this
	/// path.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void abort();

	/// <summary>
	/// Native-implemented initialization of the stack-protection cookie. It has to run before any
	/// function that checks the cookie, or that check compares against an uninitialized value.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __security_init_cookie();
}
