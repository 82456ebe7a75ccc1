/*
 * Provides low-level pointer helpers for native containers, mostly one-line forwarders, casts and
 * identity returns. Array allocators check an element count against a per-type maximum, multiply
 * it by the element size and pick an allocation route by byte size. Iterator helpers keep a raw
 * address in the first 8 bytes of a small struct; they advance it by a fixed stride, compare it
 * and dereference it. Exchange helpers swap 8-byte slots. Per-type function sets in the
 * cvflann.anyimpl namespace keep small values inline in a void* slot. Teardown helpers run a
 * cleanup call and then free fixed-size storage only when bit 0 of a flag argument is set.
 */
using System;
using System.Runtime.InteropServices;


internal unsafe partial class Module1
{
/// <summary>
/// Returns 1 for any argument, because the condition is the constant true.
/// </summary>
internal static unsafe ulong hnc(cvflann.anyimpl.aag* a)
{
return (ulong)(true ? 1u : 0u);
}

/// <summary>
/// Passes the range from _First up to _Last and the destination to hsd, with the container
/// reinterpreted as std.tt; hni returns hsd's result, and hpg accepts an extra std.ge argument that
/// it never reads.
/// </summary>
internal static unsafe void hnh(std.np* a, GMTuple* _First, GMTuple* _Last, GMTuple* _Dest)
{
hsd(_First, _Last, _Dest, (std.tt* )a);
}

internal static unsafe GMTuple* hni(std.np* a, GMTuple* _First, GMTuple* _Last, GMTuple* _Dest)
{
return hsd(_First, _Last, _Dest, (std.tt* )a);
}

/// <summary>
/// This is the largest GMTuple count whose 16-byte size still fits in 64 bits: 1152921504606846975
/// is 2^60 − 1, and times 16 it gives 2^64 − 16, while 2^60 times 16 would wrap to zero.
/// </summary>
internal static unsafe ulong hnj(std.np* a)
{
return 1152921504606846975uL;
}

internal static unsafe GMTuple* hnk(std.tt* a, ulong _Count)
{
// The bound is checked before the multiply so that the 16× product below cannot wrap.
if (_Count > 1152921504606846975uL)
{
gsy();
}

ulong _Size = _Count * 16uL;
void* _Val;
if (_Size >= 4096uL)
{
_Val = hsb(_Size);
}
else
if (_Size != 0uL)
{
_Val = @new(_Size);
}
else
{
// An empty request yields null, so callers must accept a null buffer for a zero count.
_Val = null;
}

return (GMTuple* )_Val;
}

internal static unsafe std.tt* hnl(std.tt* a)
{
return a;
}

/// <summary>
/// Same forwarding pattern as hnh, but for IppiPoint ranges through hsf, with the container read as
/// std.tu.
/// </summary>
internal static unsafe void hnq(std.nq* a, IppiPoint* _First, IppiPoint* _Last, IppiPoint* _Dest)
{
hsf(_First, _Last, _Dest, (std.tu* )a);
}

internal static unsafe IppiPoint* hnr(std.nq* a, IppiPoint* _First, IppiPoint* _Last, IppiPoint* _Dest)
{
return hsf(_First, _Last, _Dest, (std.tu* )a);
}

/// <summary>
/// 2305843009213693951 is 2^61 − 1, the largest count of 8-byte elements whose byte size fits in 64
/// bits.
/// </summary>
internal static unsafe ulong hns(std.nq* a)
{
return 2305843009213693951uL;
}

internal static unsafe IppiPoint* hnt(std.tu* a, ulong _Count)
{
if (_Count > 2305843009213693951uL)
{
gsy();
}

ulong _Size = _Count * 8uL;
void* _Val;
if (_Size >= 4096uL)
{
_Val = hsb(_Size);
}
else
if (_Size != 0uL)
{
_Val = @new(_Size);
}
else
{
_Val = null;
}

return (IppiPoint* )_Val;
}

internal static unsafe std.tu* hnu(std.tu* a)
{
return a;
}

/// <summary>
/// Reads the first 8 bytes of a as the cv.iy pointer it holds.
/// </summary>
internal static unsafe cv.iy* hnv(std.en* a)
{
return (cv.iy* )*((long* )a);
}

internal static unsafe std.wv* hol(std.wv* a)
{
return a;
}

/// <summary>
/// Stores base + _Offset × 8 into b, where base is the pointer at the start of a: for base 0x1000
/// and offset 3 that gives 0x1018. It returns b so the call can be chained.
/// </summary>
internal static unsafe std.en* hon(std.oz* a, std.en* b, ulong _Offset)
{
*((long* )b) = (long)_Offset * 8L + *((long* )a);
return b;
}

/// <summary>
/// A capacity above 2^61 − 1 sends control to hoo before hpm is reached; this is a different
/// handler from the gsy used by the allocators.
/// </summary>
internal static unsafe void hoq(std.oz* a, ulong _Newcapacity)
{
if (_Newcapacity > 2305843009213693951uL)
{
hoo();
}

hpm(a, _Newcapacity);
}

/// <summary>
/// Both overloads forward a cv.iy range to hsi with the container reinterpreted as std.pa; hot
/// returns hsi's result.
/// </summary>
internal static unsafe void hos(std.oz* a, cv.iy* _First, cv.iy* _Last, cv.iy* _Dest)
{
hsi(_First, _Last, _Dest, (std.pa* )a);
}

internal static unsafe cv.iy* hot(std.oz* a, cv.iy* _First, cv.iy* _Last, cv.iy* _Dest)
{
return hsi(_First, _Last, _Dest, (std.pa* )a);
}

/// <summary>
/// Delegates value-initialising _Count elements at _Dest to hsk; the tag parameter only tells the
/// overloads apart and is never read.
/// </summary>
internal static unsafe cv.iy* hou(std.oz* a, cv.iy* _Dest, ulong _Count, std._Value_init_tag _)
{
return hsk(_Dest, _Count, (std.pa* )a);
}

internal static unsafe ulong hov(std.oz* a)
{
return 2305843009213693951uL;
}

/// <summary>
/// Same overflow guard and size routing as hnt, for 8-byte cv.iy elements.
/// </summary>
internal static unsafe cv.iy* how(std.pa* a, ulong _Count)
{
if (_Count > 2305843009213693951uL)
{
gsy();
}

ulong _Size = _Count * 8uL;
void* _Val;
if (_Size >= 4096uL)
{
_Val = hsb(_Size);
}
else
if (_Size != 0uL)
{
_Val = @new(_Size);
}
else
{
_Val = null;
}

return (cv.iy* )_Val;
}

internal static unsafe std.wd* hpf(std.wd* a)
{
return a;
}

/// <summary>
/// Reinterprets the container pointer as its allocator-side type without reading memory; nwc, nwf,
/// nwo, nwp, nws, nwu and nxb follow the same pattern.
/// </summary>
internal static unsafe std.tt* nwb(std.np* a)
{
return ((std.tt* )a);
}

internal static unsafe void hpg(std.np* a, GMTuple* _First, GMTuple* _Last, GMTuple* _Dest, std.ge __3)
{
hsd(_First, _Last, _Dest, (std.tt* )a);
}

internal static unsafe ulong hpi(std.tt* A_0)
{
return 1152921504606846975uL;
}

internal static unsafe std.tu* nwc(std.nq* a)
{
return ((std.tu* )a);
}

internal static unsafe void hpj(std.nq* a, IppiPoint* _First, IppiPoint* _Last, IppiPoint* _Dest, std.ge __3)
{
hsf(_First, _Last, _Dest, (std.tu* )a);
}

internal static unsafe ulong hpl(std.tu* A_0)
{
return 2305843009213693951uL;
}

internal static unsafe std.pa* nwf(std.oz* a)
{
return ((std.pa* )a);
}

internal static unsafe void hpn(std.oz* a, cv.iy* _First, cv.iy* _Last, cv.iy* _Dest, std.ge __3)
{
hsi(_First, _Last, _Dest, (std.pa* )a);
}

internal static unsafe ulong hpp(std.pa* A_0)
{
return 2305843009213693951uL;
}

/// <summary>
/// Zeroes the first 8 bytes of the buffer and returns it; hpr does the same for std.tg.
/// </summary>
internal static unsafe std.tf._Bxty* hpq(std.tf._Bxty* a)
{
*((long* )a) = 0L;
return a;
}

internal static unsafe std.tg._Bxty* hpr(std.tg._Bxty* a)
{
*((long* )a) = 0L;
return a;
}

internal static unsafe std.tt* nwo(std.wk* a)
{
return ((std.tt* )a);
}

internal static unsafe std.tu* nwp(std.wl* a)
{
return ((std.tu* )a);
}

internal static unsafe std.wr* nws(std.oc* a)
{
return ((std.wr* )a);
}

/// <summary>
/// Copies the node pointer stored at the start of container a into iterator b.
/// </summary>
internal static unsafe std.gf* hps(std.oc* a, std.gf* b)
{
*((long* )b) = *((long* )a);
return b;
}

internal static unsafe std.pa* nwu(std.ww* a)
{
return ((std.pa* )a);
}

/// <summary>
/// The iterator records only the node address; _Plist is accepted but not stored.
/// </summary>
internal static unsafe std.gf* hpu(std.gf* a, std.ws* _Pnode, std.aap* _Plist)
{
*((long* )a) = (long)_Pnode;
return a;
}

internal static unsafe std.wr* nxb(std.xs* a)
{
return ((std.wr* )a);
}

/// <summary>
/// Hands both objects to lah as cv.Mat together with roi, then returns a for chaining.
/// </summary>
internal static unsafe cv.nn* hhy(cv.nn* a, cv.nn* m, cv.ix* roi)
{
lah((cv.Mat* )a, (cv.Mat* )m, roi);
return a;
}

internal static unsafe int* hqg(int* _Arg)
{
return _Arg;
}

internal static unsafe float* hqh(float* _Arg)
{
return _Arg;
}

internal static unsafe double* hqi(double* _Arg)
{
return _Arg;
}

/// <summary>
/// Has an empty body, so the elements in the range get no cleanup step.
/// </summary>
internal static unsafe void hqk(std.en* _First, std.en* _Last)
{
}

internal static unsafe void* hqo(GMTuple* _It)
{
return (void* )_It;
}

internal static unsafe void* hqp(IppiPoint* _It)
{
return (void* )_It;
}

internal static unsafe std.tx* hqq(std.tx* _Arg)
{
return _Arg;
}

/// <summary>
/// These one-argument helpers read the 8-byte pointer that _It points at, which dereferences a
/// pointer-to-pointer iterator.
/// </summary>
internal static unsafe cv.detail.CameraParams* hqs(cv.detail.CameraParams** _It)
{
return (cv.detail.CameraParams* )*((long* )_It);
}

internal static unsafe std.ug* hqt(std.ug* _Arg)
{
return _Arg;
}

internal static unsafe cv.ja* hqv(cv.ja** _It)
{
return (cv.ja* )*((long* )_It);
}

internal static unsafe void* hqw(cv.iy* _It)
{
return (void* )_It;
}

internal static unsafe std.pa* hqx(std.pa* _Arg)
{
return _Arg;
}

internal static unsafe std.vv* hqy(std.vv* _Arg)
{
return _Arg;
}

internal static unsafe cv.KeyPoint* hra(cv.KeyPoint** _It)
{
return (cv.KeyPoint* )*((long* )_It);
}

internal static unsafe std.vx* hrb(std.vx* _Arg)
{
return _Arg;
}

internal static unsafe cv.DMatch* hrd(cv.DMatch** _It)
{
return (cv.DMatch* )*((long* )_It);
}

internal static unsafe std.vz* hre(std.vz* _Arg)
{
return _Arg;
}

internal static unsafe byte* hrg(byte** _It)
{
return (byte* )*((long* )_It);
}

internal static unsafe std.sk* hrh(std.sk* _Arg)
{
return _Arg;
}

internal static unsafe int** hri(int** _Arg)
{
return _Arg;
}

internal static unsafe int* hrk(int** _It)
{
return (int* )*((long* )_It);
}

internal static unsafe std.wc* hrl(std.wc* _Arg)
{
return _Arg;
}

internal static unsafe std.wd* hrm(std.wd* _Arg)
{
return _Arg;
}

internal static unsafe std.ws** hrn(std.ws** _Val)
{
return _Val;
}

internal static unsafe void* hro(std.ws** _It)
{
return (void* )_It;
}

internal static unsafe std.ws** hrp(std.ws** _Arg)
{
return _Arg;
}

/// <summary>
/// Frees the block at _Ptr with a fixed size of 32 bytes, so _Ptr must come from a 32-byte
/// allocation; _Al is not read.
/// </summary>
internal static unsafe void hrq(std.wr* _Al, std.ws* _Ptr)
{
void* a;
ulong _Count = 32uL;
a = (void* )_Ptr;
delete(a, _Count);
}

internal static unsafe void hrr(std.ws** _Obj)
{
}

internal static unsafe char** hrs(char** _Val)
{
return _Val;
}

internal static unsafe void* hrt(char** _It)
{
return (void* )_It;
}

internal static unsafe char** hru(char** _Arg)
{
return _Arg;
}

internal static unsafe sbyte** hrv(sbyte** _Val)
{
return _Val;
}

internal static unsafe void* hrw(sbyte** _It)
{
return (void* )_It;
}

internal static unsafe sbyte** hrx(sbyte** _Arg)
{
return _Arg;
}

internal static unsafe sbyte** hry(sbyte** _Arg)
{
return _Arg;
}

internal static unsafe cv.detail.CameraParams* hrz(cv.detail.CameraParams* _Ptr)
{
return _Ptr;
}

internal static unsafe char** hsc(char** _Arg)
{
return _Arg;
}

internal static unsafe GMTuple* hse(GMTuple** _It)
{
return (GMTuple* )*((long* )_It);
}

internal static unsafe IppiPoint* hsg(IppiPoint** _It)
{
return (IppiPoint* )*((long* )_It);
}

/// <summary>
/// Byte size for a count of 8-byte elements, behind the same 2^61 − 1 guard: 5 elements give 40.
/// </summary>
internal static ulong hsh(ulong _Count)
{
if (_Count > 2305843009213693951uL)
{
gsy();
}

return _Count * 8uL;
}

internal static unsafe cv.iy* hsj(cv.iy** _It)
{
return (cv.iy* )*((long* )_It);
}

internal static unsafe void hsx(std.acb* a)
{
}

internal static unsafe void hta(std.acd* a)
{
}

internal static unsafe void htd(std.ace* a)
{
}

internal static unsafe void htg(std.acf* a)
{
}

internal static unsafe void htj(std.acg* a)
{
}

internal static unsafe void htm(std.ach* a)
{
}

internal static unsafe void htp(std.aci* a)
{
}

internal static unsafe void hts(std.acj* a)
{
}

internal static unsafe void htx(cvflann.anyimpl.adk* a, std.ic* @out, void** src)
{
hid(@out, *((long* )src));
}

/// <summary>
/// Returns the slot's own address, not what it points to, because the stored value is the slot
/// content itself; nxq is identical.
/// </summary>
internal static unsafe void* hty(cvflann.anyimpl.adk* a, void** src)
{
return (void* )src;
}

internal static unsafe void* nxq(cvflann.anyimpl.adk* a, void** src)
{
return (void* )src;
}

/// <summary>
/// Both htz and hua copy the whole 8-byte slot from src to dest.
/// </summary>
internal static unsafe void htz(cvflann.anyimpl.adk* a, void** src, void** dest)
{
*((long* )dest) = *((long* )src);
}

internal static unsafe void hua(cvflann.anyimpl.adk* a, void** src, void** dest)
{
*((long* )dest) = *((long* )src);
}

/// <summary>
/// Unlike htz, src here is a plain pointer to the value, whose 8 bytes are copied into the slot.
/// </summary>
internal static unsafe void hub(cvflann.anyimpl.adk* a, void* src, void** dest)
{
*((long* )dest) = *((long* )src);
}

internal static unsafe void huc(cvflann.anyimpl.adk* a, void** _)
{
}

/// <summary>
/// Reports 8, the byte width used by the adk functions above.
/// </summary>
internal static unsafe ulong hue(cvflann.anyimpl.adl* a)
{
return 8uL;
}

internal static unsafe cv.iy* hui(std.oz* a, cv.iy* _First, cv.iy* _Last, cv.iy* _Dest)
{
return hxg(_First, _Last, _Dest, (std.pa* )a);
}

internal static unsafe byte* hut(byte* _Ptr)
{
return _Ptr;
}

internal static unsafe byte* huv(byte** _Val)
{
return (byte* )*((long* )_Val);
}

internal static unsafe int* hux(int* _Ptr)
{
return _Ptr;
}

internal static unsafe int* huz(int** _Val)
{
return (int* )*((long* )_Val);
}

internal static unsafe cv.detail.GraphEdge* hvb(cv.detail.GraphEdge* _Val)
{
return _Val;
}

internal static unsafe void hvc(std.wr* _2, cv.detail.GraphEdge* _Ptr)
{
}

internal static unsafe cv.DMatch* hvd(cv.DMatch* _Ptr)
{
return _Ptr;
}

internal static unsafe GMTuple* hve(GMTuple* _Arg)
{
return _Arg;
}

internal static unsafe GMTuple* hvg(GMTuple** _Val)
{
return (GMTuple* )*((long* )_Val);
}

internal static unsafe IppiPoint* hvj(IppiPoint** _Val)
{
return (IppiPoint* )*((long* )_Val);
}

/// <summary>
/// Only the first byte of the slot is examined, and any nonzero byte is passed to kzq as true.
/// </summary>
internal static unsafe void hvx(cvflann.anyimpl.aeb* a, std.ic* @out, void** src)
{
kzq(@out, *((sbyte* )src) != 0);
}

internal static unsafe void* hvy(cvflann.anyimpl.aeb* a, void** src)
{
return (void* )src;
}

internal static unsafe void* nxr(cvflann.anyimpl.aeb* a, void** src)
{
return (void* )src;
}

internal static unsafe void hvz(cvflann.anyimpl.aeb* a, void** src, void** dest)
{
*((long* )dest) = *((long* )src);
}

internal static unsafe void hwa(cvflann.anyimpl.aeb* a, void** src, void** dest)
{
*((long* )dest) = *((long* )src);
}

/// <summary>
/// Copies a single byte, so the other 7 bytes of the dest slot keep whatever they held before; hvz
/// and hwa still copy all 8 bytes.
/// </summary>
internal static unsafe void hwb(cvflann.anyimpl.aeb* a, void* src, void** dest)
{
*((sbyte* )dest) = *((sbyte* )src);
}

internal static unsafe void hwc(cvflann.anyimpl.aeb* a, void** _)
{
}

/// <summary>
/// Reports 1 byte, matching the single-byte copy in hwb.
/// </summary>
internal static unsafe ulong hwe(cvflann.anyimpl.aec* a)
{
return 1uL;
}

/// <summary>
/// Reads the first 4 bytes of the slot as a float; hwj below likewise copies only those 4 bytes.
/// </summary>
internal static unsafe void hwf(cvflann.anyimpl.aed* a, std.ic* @out, void** src)
{
kzq(@out, *((float* )src));
}

internal static unsafe void* hwg(cvflann.anyimpl.aed* a, void** src)
{
return (void* )src;
}

internal static unsafe void* nxs(cvflann.anyimpl.aed* a, void** src)
{
return (void* )src;
}

internal static unsafe void hwh(cvflann.anyimpl.aed* a, void** src, void** dest)
{
*((long* )dest) = *((long* )src);
}

internal static unsafe void hwi(cvflann.anyimpl.aed* a, void** src, void** dest)
{
*((long* )dest) = *((long* )src);
}

internal static unsafe void hwj(cvflann.anyimpl.aed* a, void* src, void** dest)
{
*((float* )dest) = *((float* )src);
}

internal static unsafe void hwk(cvflann.anyimpl.aed* a, void** _)
{
}

internal static unsafe ulong hwm(cvflann.anyimpl.aee* a)
{
return 4uL;
}

/// <summary>
/// Reads the first 4 bytes of the slot as an int; hwr copies 4 bytes, while hwp and hwq copy the
/// full slot.
/// </summary>
internal static unsafe void hwn(cvflann.anyimpl.aef* a, std.ic* @out, void** src)
{
kzq(@out, *((int* )src));
}

internal static unsafe void* hwo(cvflann.anyimpl.aef* a, void** src)
{
return (void* )src;
}

internal static unsafe void* nxt(cvflann.anyimpl.aef* a, void** src)
{
return (void* )src;
}

internal static unsafe void hwp(cvflann.anyimpl.aef* a, void** src, void** dest)
{
*((long* )dest) = *((long* )src);
}

internal static unsafe void hwq(cvflann.anyimpl.aef* a, void** src, void** dest)
{
*((long* )dest) = *((long* )src);
}

internal static unsafe void hwr(cvflann.anyimpl.aef* a, void* src, void** dest)
{
*((int* )dest) = *((int* )src);
}

internal static unsafe void hws(cvflann.anyimpl.aef* a, void** _)
{
}

internal static unsafe ulong hwu(cvflann.anyimpl.aeg* a)
{
return 4uL;
}

/// <summary>
/// Iterator equality compares only the stored node pointers; iae is the exact negation.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool hwv(std.gf* a, std.gf* _Right)
{
return *((long* )a) == *((long* )_Right);
}

/// <summary>
/// Treats the GraphEdge as starting 16 bytes into the node whose address the iterator holds.
/// </summary>
internal static unsafe cv.detail.GraphEdge* hwx(std.gf* a)
{
return (cv.detail.GraphEdge* )(*((long* )a) + 16L);
}

internal static unsafe std.wr* hwz(std.wr* a, std.wr* _Al)
{
return a;
}

internal static unsafe void hxm(cv.iy* _Left, cv.iy* _Right)
{
iak(_Left, _Right);
}

internal static unsafe cv.detail.CameraParams* hxo(cv.detail.CameraParams* _Arg)
{
return _Arg;
}

/// <summary>
/// The first argument is not read; lac receives the target address and the source.
/// </summary>
internal static unsafe void hxp(std.tx* _2, cv.detail.CameraParams* _Ptr, cv.detail.CameraParams* a)
{
lac(_Ptr, a);
}

internal static unsafe cv.ja* hxq(cv.ja* _Ptr)
{
return _Ptr;
}

internal static unsafe cv.ja* hxr(cv.ja* _Arg)
{
return _Arg;
}

internal static unsafe cv.KeyPoint* hxt(cv.KeyPoint* _Ptr)
{
return _Ptr;
}

internal static unsafe cv.KeyPoint* hxu(cv.KeyPoint* _Arg)
{
return _Arg;
}

internal static unsafe void hxv(std.vv* _2, cv.KeyPoint* _Ptr, cv.KeyPoint* a)
{
hzi(_Ptr, a);
}

internal static unsafe cv.DMatch* hxw(cv.DMatch* _Arg)
{
return _Arg;
}

internal static unsafe byte* hxy(byte* _Arg)
{
return _Arg;
}

/// <summary>
/// Copies one byte by assignment; hyb does the same for int, and ifx and ihd for float.
/// </summary>
internal static unsafe void hxz(std.vz* _2, byte* _Ptr, byte* a)
{
*_Ptr = *a;
}

internal static unsafe int* hya(int* _Arg)
{
return _Arg;
}

internal static unsafe void hyb(std.sk* _2, int* _Ptr, int* a)
{
*_Ptr = *a;
}

internal static unsafe GMTuple* hyc(GMTuple* _Arg)
{
return _Arg;
}

/// <summary>
/// Copies the 8-byte pointer from a into _Obj; ibc is identical.
/// </summary>
internal static unsafe void hyg(std.ws** _Obj, std.ws** a)
{
*((long* )_Obj) = *((long* )a);
}

/// <summary>
/// Exchange: the old value is read before it is overwritten. If _Val holds P and _New_val holds Q,
/// then _Val ends up holding Q and P is returned. iat, ibd and ibe work the same way.
/// </summary>
internal static unsafe std.ws* hyh(std.ws** _Val, std.ws** _New_val)
{
long _Result;
_Result = *((long* )_Val);
*((long* )_Val) = *((long* )_New_val);
return (std.ws* )_Result;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool iae(std.gf* a, std.gf* _Right)
{
return *((long* )a) != *((long* )_Right);
}

internal static unsafe cv.iy** ial(cv.iy** _Arg)
{
return _Arg;
}

internal static unsafe void* iam(cv.detail.CameraParams* _It)
{
return (void* )_It;
}

internal static unsafe void* ian(cv.ja* _It)
{
return (void* )_It;
}

internal static unsafe void* iao(cv.KeyPoint* _It)
{
return (void* )_It;
}

internal static unsafe void* iap(cv.DMatch* _It)
{
return (void* )_It;
}

internal static unsafe void* iaq(byte* _It)
{
return (void* )_It;
}

internal static unsafe void* iar(int* _It)
{
return (void* )_It;
}

internal static unsafe std.ws* iat(std.ws** _Val, std.ws** _New_val)
{
long _Result;
_Result = *((long* )_Val);
*((long* )_Val) = *((long* )_New_val);
return (std.ws* )_Result;
}

internal static unsafe std.ws** iau(std.ws** _Arg)
{
return _Arg;
}

internal static unsafe std.wr* iav(std.wr* _Arg)
{
return _Arg;
}

internal static unsafe cv.iy* iay(cv.iy* _Arg)
{
return _Arg;
}

internal static unsafe void* iba(cv.detail.GraphEdge* _It)
{
return (void* )_It;
}

internal static unsafe cv.detail.GraphEdge* ibb(cv.detail.GraphEdge* _Arg)
{
return _Arg;
}

internal static unsafe void ibc(std.ws** _Obj, std.ws** a)
{
*((long* )_Obj) = *((long* )a);
}

internal static unsafe ulong ibd(ulong* _Val, ulong* _New_val)
{
long _Result;
_Result = *((long* )_Val);
*((long* )_Val) = *((long* )_New_val);
return (ulong)_Result;
}

internal static unsafe std.ws* ibe(std.ws** _Val, void** _New_val)
{
long _Result;
_Result = *((long* )_Val);
*((long* )_Val) = *((long* )_New_val);
return (std.ws* )_Result;
}

internal static unsafe std.ws** ibf(std.ws** _Arg)
{
return _Arg;
}

/// <summary>
/// Returns _Where without allocating, so construction happens in memory the caller already owns;
/// the matching delete with the same tag type does nothing.
/// </summary>
internal static unsafe void* @new(ulong _0, void* _Where, ag.__clr_placement_new_t _2)
{
return _Where;
}

internal static unsafe void delete(void* _0, void* _1, ag.__clr_placement_new_t _2)
{
}

internal static unsafe void* @new(ulong _0, void* _Where, u.__clr_placement_new_t _2)
{
return _Where;
}

internal static unsafe void delete(void* _0, void* _1, u.__clr_placement_new_t _2)
{
}

/// <summary>
/// lat always runs. The 16 bytes are freed only when bit 0 of A_0 is set: 1 cleans up and frees, 0
/// cleans up and keeps the memory. a is returned either way and must not be dereferenced after a
/// freeing call.
/// </summary>
internal static unsafe void* iby(cv.CascadeClassifier* a, uint A_0)
{
lat(a);
if ((A_0 & 1u) != 0u)
{
delete(((void* )a), 16uL);
}

return ((void* )a);
}

/// <summary>
/// Frees with a size of 1 byte, while DeleteArray releases through lap instead.
/// </summary>
internal static unsafe void Delete(byte* ptr)
{
delete(((void* )ptr), 1uL);
}

internal static unsafe void DeleteArray(byte* ptr)
{
lap(((void* )ptr));
}

/// <summary>
/// Indexes with a 16-byte stride from the base pointer held in a: _Pos 3 gives base + 48. No bounds
/// check is made.
/// </summary>
internal static unsafe cv.alf* ica(std.ale* a, ulong _Pos)
{
return (cv.alf* )((long)(_Pos * 16uL) + *((long* )a));
}

internal static unsafe void icc(std.ale* a)
{
icz(a);
}

/// <summary>
/// ice and icf both read the first 8 bytes of a as the StructuredEdgeDetection pointer.
/// </summary>
internal static unsafe cv.ximgproc.StructuredEdgeDetection* ice(cv.ald* a)
{
return (cv.ximgproc.StructuredEdgeDetection* )*((long* )a);
}

internal static unsafe cv.ximgproc.StructuredEdgeDetection* icf(cv.ald* a)
{
return (cv.ximgproc.StructuredEdgeDetection* )*((long* )a);
}

/// <summary>
/// Advances the stored address by one 16-byte element in place and returns the same iterator; idd
/// does the same for std.ali.
/// </summary>
internal static unsafe std.alh* ich(std.alh* a)
{
*((long* )a) = *((long* )a) + 16L;
return a;
}

internal static unsafe cv.ix* ici(std.alh* a)
{
return (cv.ix* )*((long* )a);
}

/// <summary>
/// Compares the stored addresses only; idc is the equality counterpart.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool icj(std.ali* a, std.ali* _Right)
{
return *((long* )a) != *((long* )_Right);
}

/// <summary>
/// Uses a 24-byte stride: _Pos 2 gives base + 48, with no bounds check.
/// </summary>
internal static unsafe std.oz* ico(std.alj* a, ulong _Pos)
{
return (std.oz* )((long)(_Pos * 24uL) + *((long* )a));
}

internal static unsafe void icq(std.alj* a)
{
idi(a);
}

internal static unsafe std.alh* ict(std.ox* a, std.alh* b)
{
*((long* )b) = *((long* )a);
return b;
}

internal static unsafe void icu(std.ox* a)
{
idk(a);
}

/// <summary>
/// Stores _MPTR as the iterator position; the container argument is ignored, as it is in ide.
/// </summary>
internal static unsafe std.alh* icy(std.alh* a, cv.ix* _MPTR, std._Container_base0* _PVEC)
{
*((long* )a) = (long)_MPTR;
return a;
}

internal static unsafe cv.ximgproc.StructuredEdgeDetection* idb(std.alk* a)
{
return (cv.ximgproc.StructuredEdgeDetection* )*((long* )a);
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool idc(std.ali* a, std.ali* _Right)
{
return *((long* )a) == *((long* )_Right);
}

internal static unsafe std.ali* idd(std.ali* a)
{
*((long* )a) = *((long* )a) + 16L;
return a;
}

internal static unsafe std.ali* ide(std.ali* a, cv.ix* _Parg, std._Container_base0* _Pvector)
{
*((long* )a) = (long)_Parg;
return a;
}

internal static unsafe std.uy* idj(std.ox* a)
{
return ((std.uy* )a);
}

internal static unsafe std.all* idm(std.ale* a)
{
return ((std.all* )a);
}

/// <summary>
/// Has an empty body, so the range gets no per-element cleanup.
/// </summary>
internal static unsafe void idn(std.ale* a, cv.alf* _First, cv.alf* _Last)
{
}

internal static unsafe void idp(std.ali* a, std.ali* _Right)
{
}

internal static unsafe std.alm* idq(std.alj* a)
{
return ((std.alm* )a);
}

internal static unsafe std.uy* idt(std.wu* a)
{
return ((std.uy* )a);
}

internal static unsafe void idu(std.ox* a, cv.ix* _First, cv.ix* _Last)
{
}

internal static unsafe std.all* idw(std.aln* a)
{
return ((std.all* )a);
}

internal static unsafe std.alm* idy(std.alo* a)
{
return ((std.alm* )a);
}

internal static unsafe cv.age* ief(cv.age* _Arg)
{
return _Arg;
}

internal static unsafe std.aas* ieh(std.aas* _Val)
{
return _Val;
}

internal static unsafe std.ns* iej(std.ns* _Arg)
{
return _Arg;
}

internal static unsafe void iel(cv.alf* __0, cv.alf* __1, std.all* _2)
{
}

internal static unsafe void ien(cv.ix* __0, cv.ix* __1, std.uy* _2)
{
}

internal static unsafe std.all* iep(std.all* a)
{
return a;
}

internal static unsafe std.alm* ier(std.alm* a)
{
return a;
}

internal static unsafe std.uy* iet(std.uy* a)
{
return a;
}

internal static unsafe cv.ajz* iev(cv.ajz* _Arg)
{
return _Arg;
}

internal static unsafe std.oz* iex(std.oz* _Ptr)
{
return _Ptr;
}

/// <summary>
/// Applies hco to the element; the first argument is not read.
/// </summary>
internal static unsafe void iey(std.alm* _2, std.oz* _Ptr)
{
hco(_Ptr);
}

/// <summary>
/// Same pattern as iby: hco always runs, and the 24 bytes are freed only when bit 0 of A_0 is set.
/// </summary>
internal static unsafe void* ifa(std.oz* a, uint A_0)
{
hco(a);
if ((A_0 & 1u) != 0u)
{
delete(((void* )a), 24uL);
}

return ((void* )a);
}

internal static unsafe std.nt* ifc(std.nt* _Arg)
{
return _Arg;
}

internal static unsafe void* @new(ulong _0, void* _Where, ac.__clr_placement_new_t _2)
{
return _Where;
}

internal static unsafe void delete(void* _0, void* _1, ac.__clr_placement_new_t _2)
{
}

internal static unsafe void ifr(std.oy* a, float* _Val)
{
ifs(a, _Val);
}

internal static unsafe void ifu(std.oy* a, float* _0, float* _1)
{
}

internal static unsafe float* ifv(float* _Arg)
{
return _Arg;
}

internal static unsafe float* ifw(float* _Ptr)
{
return _Ptr;
}

internal static unsafe void ifx(std.wv* _2, float* _Ptr, float* a)
{
*_Ptr = *a;
}

internal static unsafe void igc(std.oy* a, float* _First, float* _Last, float* _Dest)
{
igl(_First, _Last, _Dest, (std.wv* )a);
}

internal static unsafe float* igd(std.oy* a, float* _First, float* _Last, float* _Dest)
{
return igl(_First, _Last, _Dest, (std.wv* )a);
}

/// <summary>
/// 4611686018427387903 is 2^62 − 1, the largest float count whose 4-byte size fits in 64 bits; igi
/// returns the same value.
/// </summary>
internal static unsafe ulong ige(std.oy* a)
{
return 4611686018427387903uL;
}

internal static unsafe float* igf(std.wv* a, ulong _Count)
{
if (_Count > 4611686018427387903uL)
{
gsy();
}

ulong _Size = _Count * 4uL;
void* _Val;
if (_Size >= 4096uL)
{
_Val = hsb(_Size);
}
else
if (_Size != 0uL)
{
_Val = @new(_Size);
}
else
{
_Val = null;
}

return (float* )_Val;
}

internal static unsafe std.wv* nwt(std.oy* a)
{
return ((std.wv* )a);
}

internal static unsafe void igg(std.oy* a, float* _First, float* _Last, float* _Dest, std.ge __3)
{
igl(_First, _Last, _Dest, (std.wv* )a);
}

internal static unsafe ulong igi(std.wv* A_0)
{
return 4611686018427387903uL;
}

internal static unsafe std.wv* nxc(std.xv* a)
{
return ((std.wv* )a);
}

internal static unsafe void* igk(float* _It)
{
return (void* )_It;
}

internal static unsafe float* igm(float** _It)
{
return (float* )*((long* )_It);
}

internal static unsafe void igp(std.amj* a)
{
}

internal static unsafe float* igt(float** _Val)
{
return (float* )*((long* )_Val);
}

internal static unsafe float* ihc(float* _Arg)
{
return _Arg;
}

internal static unsafe void ihd(std.wv* _2, float* _Ptr, float* a)
{
*_Ptr = *a;
}

internal static unsafe void* @new(ulong _0, void* _Where, q.__clr_placement_new_t _2)
{
return _Where;
}

internal static unsafe void delete(void* _0, void* _1, q.__clr_placement_new_t _2)
{
}

internal static unsafe void* @new(ulong _0, void* _Where, z.__clr_placement_new_t _2)
{
return _Where;
}

internal static unsafe void delete(void* _0, void* _1, z.__clr_placement_new_t _2)
{
}

/// <summary>
/// 1.1920929e-07 is 2^−23, the gap between 1.0f and the next float; iib returns 2^−52, the double
/// equivalent.
/// </summary>
internal static float iia()
{
return 1.1920929e-07f;
}

internal static double iib()
{
return 2.220446049250313e-16;
}

/// <summary>
/// Widening to double is exact and the absolute value narrows back exactly, so the result equals
/// the single-precision absolute value; NaN stays NaN.
/// </summary>
internal static float fabs(float _Xx)
{
return ((float)Math.Abs((double)_Xx));
}

/// <summary>
/// Keeps the low 12 bits of the Mat's leading int; in OpenCV's Mat flags those bits hold the
/// element type, meaning depth and channel count.
/// </summary>
internal static unsafe int iie(cv.Mat* a)
{
return *((int* )a) & 4095;
}

internal static unsafe void iif(cv._InputOutputArray* a)
{
}

/// <summary>
/// QueryPerformanceCounter writes the 64-bit tick count into the first 8 bytes of the Chrono; its
/// success result is discarded.
/// </summary>
internal static unsafe void iih(Chrono* a)
{
QueryPerformanceCounter(((_LARGE_INTEGER* )a));
}

internal static unsafe XMGMM8_2* iil(XMGMM8_2* a, float* model)
{
lbm(a, model);
return a;
}

/// <summary>
/// Edge elements use a 12-byte stride, so _Pos 4 gives base + 48; nxx is identical.
/// </summary>
internal static unsafe anp.Edge* iio(std.aoj* a, ulong _Pos)
{
return (anp.Edge* )((long)(_Pos * 12uL) + *((long* )a));
}

/// <summary>
/// Vtx elements use a 32-byte stride, so _Pos 2 gives base + 64; nxy is identical.
/// </summary>
internal static unsafe anp.Vtx* iiq(std.aok* a, ulong _Pos)
{
return (anp.Vtx* )((long)(_Pos * 32uL) + *((long* )a));
}

internal static unsafe void ijy(std.aol* a, anp.Vtx** _Val)
{
ijz(a, _Val);
}

internal static unsafe void ikb(std.aol* a)
{
iko(a);
}

internal static unsafe anp.Edge* nxx(std.aoj* a, ulong _Pos)
{
return (anp.Edge* )((long)(_Pos * 12uL) + *((long* )a));
}

internal static unsafe void ike(std.aoj* a, anp.Edge* _Val)
{
ikf(a, _Val);
}

internal static unsafe void ikh(std.aoj* a)
{
ikr(a);
}

internal static unsafe anp.Vtx* nxy(std.aok* a, ulong _Pos)
{
return (anp.Vtx* )((long)(_Pos * 32uL) + *((long* )a));
}

internal static unsafe void ikk(std.aok* a)
{
iks(a);
}

internal static unsafe std.aom* ikm(std.aol* a)
{
return ((std.aom* )a);
}

/// <summary>
/// Has an empty body, so the range gets no per-element cleanup; ikq behaves the same.
/// </summary>
internal static unsafe void ikn(std.aol* a, anp.Vtx** _0, anp.Vtx** _1)
{
}

internal static unsafe std.aon* ikp(std.aoj* a)
{
return ((std.aon* )a);
}

internal static unsafe void ikq(std.aoj* a, anp.Edge* _0, anp.Edge* _1)
{
}

internal static unsafe std.aom* ikt(std.aoo* a)
{
return ((std.aom* )a);
}


}
