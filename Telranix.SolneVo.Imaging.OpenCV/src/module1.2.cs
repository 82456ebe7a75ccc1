/*
 * Provides small unsafe helpers that Module1's native container and policy code calls through raw
 * pointers: placement new and delete, allocator accessors, sized element allocation, element
 * moves, destroy and release hooks, and lerp and min/max helpers. Containers are handled as memory
 * whose first 8-byte word holds the element or node pointer, so heads, begin iterators and indexed
 * access read that word directly. Each element allocator checks that the count times the element
 * size fits in 64 bits and calls ThrowLengthError if it does not. It then sends requests of 4096
 * bytes or more to AllocateAligned and smaller ones to @new, and returns null for zero bytes.
 * Allocator and container-base hooks are empty or return their first argument, so the real work
 * happens in the Tidy*, EmplaceBack and UninitializedMove routines they forward to. The cvflann
 * any-policy functions keep each value behind a pointer in a slot: copying allocates it, and
 * deleting frees it with the matching size.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using cv;
using cv.detail;
using cvflann;
using cvflann.anyimpl;
using std;

internal partial class Module1
{
    /// <summary>
    /// Placement form: ignores the size and the tag and returns _Where unchanged, so the caller
    /// supplies the storage and nothing is allocated here.
    /// </summary>
    internal static unsafe void* @new(ulong __unnamed000, void* _Where, __clr_placement_new_t __unnamed002) => 
        _Where;

    internal static unsafe void delete(void* A_0, void* A_1, __clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Computed in double and narrowed back; the absolute value of a float is exactly
    /// representable, so the round trip does not change the result, and NaN stays NaN.
    /// </summary>
    internal static float fabsf(float _X) => 
        (float) Math.Abs((double) _X);

    internal static float abs(float _Xx) => 
        (float) Math.Abs((double) _Xx);

    /// <summary>
    /// Returns 2^63 - 1, the same value as long.MaxValue.
    /// </summary>
    internal static long NumericMaxInt64() => 
        0x7fffffffffffffffL;

    /// <summary>
    /// Two-argument placement form with the same behavior as the three-argument one: returns _Where
    /// and allocates nothing.
    /// </summary>
    internal static unsafe void* @new(ulong _Size, void* _Where) => 
        _Where;

    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* a)
    {
        // Hands the exception state that a refers to over to __ExceptionPtrDestroy; the storage of
        // a itself is not freed here.
        __ExceptionPtrDestroy(a);
    }

    [SpecialName]
    internal static unsafe std.exception_ptr* AssignExceptionPtr(std.exception_ptr* a, std.exception_ptr* _Rhs)
    {
        // Copies _Rhs into a and returns a, so assignments can be chained as with an assignment
        // operator.
        __ExceptionPtrCopy(a, _Rhs);
        return a;
    }

    internal static unsafe void* AllocateBytes(ulong _Bytes) => 
        @new(_Bytes);

    /// <summary>
    /// Empty hook: this container base carries no state, so construction, swap, proxy allocation
    /// and iterator adoption below all do nothing.
    /// </summary>
    internal static unsafe void ConstructContainerBase(std._Container_base0* a)
    {
    }

    internal static unsafe void SwapProxyAndIterators(std._Container_base0* a, std._Container_base0* A_0)
    {
    }

    internal static unsafe void AllocateProxy(std._Container_base0* a, std._Fake_allocator* A_0)
    {
    }

    internal static unsafe void AdoptIterator(std._Iterator_base0* a, void* A_0)
    {
    }

    /// <summary>
    /// Copies only the first 8-byte word of _Right into a, which is all of the state this iterator
    /// base holds, and returns a for chaining.
    /// </summary>
    internal static unsafe std._Iterator_base12* AssignIteratorBase(std._Iterator_base12* a, std._Iterator_base12* _Right)
    {
        *((long*) a) = *((long*) _Right);
        return a;
    }

    /// <summary>
    /// Returns a untouched; the allocator and container arguments are not used, because this proxy
    /// holds nothing.
    /// </summary>
    internal static unsafe std._Fake_proxy_ptr_impl* ConstructFakeProxy(std._Fake_proxy_ptr_impl* a, std._Fake_allocator* A_0, std._Container_base0* A_1) => 
        a;

    internal static unsafe void ReleaseFakeProxy(std._Fake_proxy_ptr_impl* a)
    {
    }

    /// <summary>
    /// The tag has no data, so assignment just returns the target.
    /// </summary>
    [SpecialName]
    internal static unsafe std.AllocatorTag* AssignAllocatorTag(std.AllocatorTag* a, std.AllocatorTag* A_0) => 
        a;

    /// <summary>
    /// The float overloads forward to expf and sqrtf, so the argument and result stay in float.
    /// </summary>
    internal static float exp(float _Xx) => 
        expf(_Xx);

    internal static float sqrt(float _Xx) => 
        sqrtf(_Xx);

    /// <summary>
    /// These operation tags carry no state, so each assignment helper below returns its left
    /// operand unchanged.
    /// </summary>
    [SpecialName]
    internal static unsafe cv.Matx_AddOp* AssignAddOp(cv.Matx_AddOp* a, cv.Matx_AddOp* A_0) => 
        a;

    [SpecialName]
    internal static unsafe cv.Matx_SubOp* AssignSubOp(cv.Matx_SubOp* a, cv.Matx_SubOp* A_0) => 
        a;

    [SpecialName]
    internal static unsafe cv.Matx_ScaleOp* AssignScaleOp(cv.Matx_ScaleOp* a, cv.Matx_ScaleOp* A_0) => 
        a;

    [SpecialName]
    internal static unsafe cv.Matx_MulOp* AssignMulOp(cv.Matx_MulOp* a, cv.Matx_MulOp* A_0) => 
        a;

    [SpecialName]
    internal static unsafe cv.Matx_DivOp* AssignDivOp(cv.Matx_DivOp* a, cv.Matx_DivOp* A_0) => 
        a;

    [SpecialName]
    internal static unsafe cv.Matx_MatMulOp* AssignMatMulOp(cv.Matx_MatMulOp* a, cv.Matx_MatMulOp* A_0) => 
        a;

    [SpecialName]
    internal static unsafe cv.Matx_TOp* AssignTOp(cv.Matx_TOp* a, cv.Matx_TOp* A_0) => 
        a;

    /// <summary>
    /// No-op destructors: the array wrappers hold nothing that is released here.
    /// </summary>
    internal static unsafe void DestroyInputArray(cv._InputArray* a)
    {
    }

    internal static unsafe void DestroyOutputArray(cv._OutputArray* a)
    {
    }

    internal static unsafe void DestroyRuntimeError(std.runtime_error* a)
    {
        // A runtime_error is torn down through its exception base; the pointer cast relies on the
        // object starting with that base.
        DestroyException((std.exception*) a);
    }

    internal static unsafe void DestroyFlannException(FLANNException* a)
    {
        // FLANNException is torn down through DestroyCvException, which relies on it starting with
        // a cv.Exception.
        DestroyCvException((cv.Exception*) a);
    }

    internal static float lerpf(float v0, float v1, float t)
    {
        // Interpolates as v0 + (v1 - v0) * t in double and narrows once. t is not clamped: with v0
        // = 2 and v1 = 6, t = 0.25 gives 3, while t = 1.5 gives 8, outside the range.
        return (float) ((((double) v1 - (double) v0) * t) + v0);
    }

    internal static unsafe void DestroyMat3b(cv.Mat3b* a)
    {
        // Mat3b, Mat1b and Mat1f are all destroyed through the shared DestroyMat, so each must
        // begin with a cv.Mat for the cast to be valid.
        DestroyMat((cv.Mat*) a);
    }

    internal static unsafe void DestroyMat1b(cv.Mat1b* a)
    {
        DestroyMat((cv.Mat*) a);
    }

    internal static float Lerp(float x, float y, float s)
    {
        // Same formula as lerpf with the arguments renamed; x = 10, y = 20, s = 0.3 gives 13.
        return (float) ((((double) y - (double) x) * s) + x);
    }

    internal static float Lerp(byte x, byte y, float s)
    {
        // The byte operands are promoted to int before subtracting, so y - x can be negative and
        // the checked block never trips. For example, x = 200, y = 100, s = 0.5 yields -100 * 0.5
        // + 200 = 150.
        checked
        {
            return (float) (((double) ((float) (y - x)) * s) + ((byte) x));
        }
    }

    /// <summary>
    /// Destructor wrapper: always runs DestroyGlobalMatting first, then frees the object itself
    /// only when bit 0 of A_0 is set, passing 0x120 as the size to delete.
    /// </summary>
    internal static unsafe void* DeleteGlobalMatting(CFasterGlobalMatting* a, uint A_0)
    {
        DestroyGlobalMatting(a);
        if ((A_0 & 1) != 0)
        {
            delete(a, 0x120L);
        }
        // a is returned whether or not it was freed, so after a call with bit 0 set the returned
        // pointer must not be dereferenced.
        return a;
    }

    /// <summary>
    /// Stores only the image pointer in the comparer's first word. The Mat3b is not copied, so the
    /// image must stay alive for as long as the comparer is used.
    /// </summary>
    internal static unsafe IntensityComparer* ConstructIntensityComparer(IntensityComparer* a, cv.Mat3b* image)
    {
        *((long*) a) = (long) image;
        return a;
    }

    internal static unsafe void DestroyMat1f(cv.Mat1f* a)
    {
        DestroyMat((cv.Mat*) a);
    }

    /// <summary>
    /// Reads the list's first word as the head node pointer; no list state is checked.
    /// </summary>
    internal static unsafe GMTuple* GMTupleListHead(std.GMTupleList* a) => 
        (GMTuple*) (*((long*) a));

    /// <summary>
    /// Push-back forwards to GMTupleListEmplaceBack, which does the allocation and linking.
    /// </summary>
    internal static unsafe void GMTupleListPushBack(std.GMTupleList* a, GMTuple* _Val)
    {
        GMTupleListEmplaceBack(a, _Val);
    }

    internal static unsafe void DestroyGMTupleList(std.GMTupleList* a)
    {
        // Destruction is delegated entirely to TidyGMTupleList.
        TidyGMTupleList(a);
    }

    /// <summary>
    /// Same head lookup as GMTupleListHead, here for the IppiPoint list.
    /// </summary>
    internal static unsafe IppiPoint* IppiPointListHead(std.IppiPointList* a) => 
        (IppiPoint*) (*((long*) a));

    internal static unsafe void IppiPointListPushBack(std.IppiPointList* a, IppiPoint* _Val)
    {
        IppiPointListEmplaceBack(a, _Val);
    }

    internal static unsafe void DestroyIppiPointList(std.IppiPointList* a)
    {
        TidyIppiPointList(a);
    }

    /// <summary>
    /// Vector destruction is delegated to TidyFloatVector.
    /// </summary>
    internal static unsafe void DestroyFloatVector(std.FloatVector* a)
    {
        TidyFloatVector(a);
    }

    /// <summary>
    /// The element address is the base pointer stored in the vector's first word plus _Pos * 8;
    /// base 0x1000 with _Pos 3 gives 0x1018. _Pos is not compared with the size, so the caller must
    /// keep it in range.
    /// </summary>
    internal static unsafe cv.Point* PointVectorAt(std.PointVector* a, ulong _Pos) => 
        (cv.Point*) ((long) (_Pos * 8UL) + *((long*) a));

    /// <summary>
    /// A begin iterator is just the vector's first pointer copied into b, which is returned for
    /// chaining.
    /// </summary>
    internal static unsafe std.PointVectorIterator* PointVectorBegin(std.PointVector* a, std.PointVectorIterator* b)
    {
        *((long*) b) = *((long*) a);
        return b;
    }

    internal static unsafe void PointVectorPushBack(std.PointVector* a, cv.Point* _Val)
    {
        PointVectorEmplaceBack(a, _Val);
    }

    /// <summary>
    /// The move variant forwards to PointVectorEmplaceBackMove rather than to the copying emplace.
    /// </summary>
    internal static unsafe void PointVectorPushBackMove(std.PointVector* a, cv.Point* _Val)
    {
        PointVectorEmplaceBackMove(a, _Val);
    }

    internal static unsafe void DestroyPointVector(std.PointVector* a)
    {
        TidyPointVector(a);
    }

    /// <summary>
    /// Stateless allocator: construction returns a untouched.
    /// </summary>
    internal static unsafe std.PointAllocator* ConstructPointAllocator(std.PointAllocator* a) => 
        a;

    /// <summary>
    /// Returns the pointer to the smaller value. Because the test is strict, a tie returns _Left.
    /// </summary>
    internal static unsafe ulong* MinUInt64(ulong* _Left, ulong* _Right) => 
        ((*((ulong*) _Right) < *((ulong*) _Left)) ? _Right : _Left);

    /// <summary>
    /// The any slot holds a pointer to the value, so both getters return that stored pointer and
    /// not the slot's own address.
    /// </summary>
    internal static unsafe void* TypedPolicyGetValue(cvflann.anyimpl.typed_policy* a, void** src) => 
        (void*) (*((long*) src));

    internal static unsafe void* TypedPolicyGetConstValue(cvflann.anyimpl.typed_policy* a, void** src) => 
        (void*) (*((long*) src));

    /// <summary>
    /// Fixed size reported for the string policy; the policy argument is unused.
    /// </summary>
    internal static unsafe ulong StringPolicyGetSize(cvflann.anyimpl.string_policy* a) => 
        0x20L;

    internal static unsafe void* AlgorithmPolicyGetValue(cvflann.anyimpl.algorithm_policy* a, void** src) => 
        (void*) (*((long*) src));

    internal static unsafe void* AlgorithmPolicyGetConstValue(cvflann.anyimpl.algorithm_policy* a, void** src) => 
        (void*) (*((long*) src));

    internal static unsafe void AlgorithmPolicyCopyFromValue(cvflann.anyimpl.algorithm_policy* a, void* src, void** dest)
    {
        flann_algorithm_t* t = (flann_algorithm_t*) @new(4L);
        flann_algorithm_t* t2 = null;
        if (t != null)
        {
            *((int*) t) = *((int*) src);
            t2 = t;
        }
        else
        {
            t2 = null;
        }
        *((long*) dest) = (long) t2;
    }

    /// <summary>
    /// Frees the 4-byte block stored in *x, using the same size the copy allocated. It then zeroes
    /// the slot, so a second call finds 0 and does nothing.
    /// </summary>
    internal static unsafe void AlgorithmPolicyStaticDelete(cvflann.anyimpl.algorithm_policy* a, void** x)
    {
        ulong num = (ulong) (*((long*) x));
        if (num != 0L)
        {
            delete((void*) num, 4L);
        }
        *((long*) x) = 0L;
    }

    /// <summary>
    /// Both the int policy and the float policy report 4 bytes.
    /// </summary>
    internal static unsafe ulong IntPolicyGetSize(cvflann.anyimpl.int_policy* a) => 
        4L;

    internal static unsafe void* CentersInitPolicyGetValue(cvflann.anyimpl.centers_init_policy* a, void** src) => 
        (void*) (*((long*) src));

    internal static unsafe void* CentersInitPolicyGetConstValue(cvflann.anyimpl.centers_init_policy* a, void** src) => 
        (void*) (*((long*) src));

    /// <summary>
    /// Same copy pattern as the algorithm policy: a 4-byte block is allocated, the int at src is
    /// copied into it, and null is stored if allocation returns null.
    /// </summary>
    internal static unsafe void CentersInitPolicyCopyFromValue(cvflann.anyimpl.centers_init_policy* a, void* src, void** dest)
    {
        flann_centers_init_t* t = (flann_centers_init_t*) @new(4L);
        flann_centers_init_t* t2 = null;
        if (t != null)
        {
            *((int*) t) = *((int*) src);
            t2 = t;
        }
        else
        {
            t2 = null;
        }
        *((long*) dest) = (long) t2;
    }

    /// <summary>
    /// Mirror of AlgorithmPolicyStaticDelete: frees the 4-byte block if present, then zeroes the
    /// slot.
    /// </summary>
    internal static unsafe void CentersInitPolicyStaticDelete(cvflann.anyimpl.centers_init_policy* a, void** x)
    {
        ulong num = (ulong) (*((long*) x));
        if (num != 0L)
        {
            delete((void*) num, 4L);
        }
        *((long*) x) = 0L;
    }

    internal static unsafe ulong FloatPolicyGetSize(cvflann.anyimpl.float_policy* a) => 
        4L;

    /// <summary>
    /// Forwards to DestroyException, the same teardown that DestroyRuntimeError reaches through its
    /// base cast.
    /// </summary>
    internal static unsafe void DestroyExceptionObject(std.exception* a)
    {
        DestroyException(a);
    }

    internal static unsafe void DestroyIntVector(std.IntVector* a)
    {
        TidyIntVector(a);
    }

    /// <summary>
    /// Only the element pointer is stored. The container argument is ignored, so the iterator is
    /// not tied to its vector.
    /// </summary>
    internal static unsafe std.PointVectorIterator* ConstructPointVectorIterator(std.PointVectorIterator* a, cv.Point* A_0, std._Container_base0* A_1)
    {
        *((long*) a) = (long) A_0;
        return a;
    }

    /// <summary>
    /// No-op destructors for the string pair and string value holders.
    /// </summary>
    internal static unsafe void DestroyWideStringPair(std.WideStringPair* a)
    {
    }

    internal static unsafe void DestroyNarrowStringPair(std.NarrowStringPair* a)
    {
    }

    internal static unsafe void DestroyWideStringVal(std.WideStringVal* a)
    {
    }

    internal static unsafe void DestroyNarrowStringVal(std.NarrowStringVal* a)
    {
    }

    /// <summary>
    /// Guard release reads the first word as a pointer to the guarded vector and tidies it only
    /// when that pointer is non-zero. A guard that was cleared or never set therefore releases
    /// nothing; the guards below follow the same rule.
    /// </summary>
    internal static unsafe void ReleaseIntVectorGuard(std.IntVectorGuard* a)
    {
        ulong num = (ulong) (*((long*) a));
        if (num != 0L)
        {
            TidyIntVector((std.IntVector*) num);
        }
    }

    internal static unsafe void ReleaseByteVectorGuard(std.ByteVectorGuard* a)
    {
        ulong num = (ulong) (*((long*) a));
        if (num != 0L)
        {
            TidyByteVector((std.ByteVector*) num);
        }
    }

    internal static unsafe void ReleaseDMatchVectorGuard(std.DMatchVectorGuard* a)
    {
        ulong num = (ulong) (*((long*) a));
        if (num != 0L)
        {
            TidyDMatchVector((std.DMatchVector*) num);
        }
    }

    internal static unsafe void ReleaseKeyPointVectorGuard(std.KeyPointVectorGuard* a)
    {
        ulong num = (ulong) (*((long*) a));
        if (num != 0L)
        {
            TidyKeyPointVector((std.KeyPointVector*) num);
        }
    }

    internal static unsafe void ReleaseScalarVectorGuard(std.ScalarVectorGuard* a)
    {
        ulong num = (ulong) (*((long*) a));
        if (num != 0L)
        {
            TidyScalarVector((std.ScalarVector*) num);
        }
    }

    internal static unsafe void ReleaseCameraParamsVectorGuard(std.CameraParamsVectorGuard* a)
    {
        ulong num = (ulong) (*((long*) a));
        if (num != 0L)
        {
            TidyCameraParamsVector((std.CameraParamsVector*) num);
        }
    }

    /// <summary>
    /// Returns the container's own address reinterpreted as its allocator; the allocator has no
    /// separate storage to locate.
    /// </summary>
    internal static unsafe std.GMTupleAllocator* GMTupleListGetAllocator(std.GMTupleList* a) => 
        ((std.GMTupleAllocator*) a);

    /// <summary>
    /// Empty: no per-element work is done for this range.
    /// </summary>
    internal static unsafe void GMTupleListOrphanRange(std.GMTupleList* a, GMTuple* A_0, GMTuple* A_1)
    {
    }

    internal static unsafe void GMTupleListDestroyRange(std.GMTupleList* a, GMTuple* _First, GMTuple* _Last)
    {
    }

    internal static unsafe std.IppiPointAllocator* IppiPointListGetAllocator(std.IppiPointList* a) => 
        ((std.IppiPointAllocator*) a);

    internal static unsafe void IppiPointListOrphanRange(std.IppiPointList* a, IppiPoint* A_0, IppiPoint* A_1)
    {
    }

    internal static unsafe std.PointVectorConstIterator* ConstructPointVectorConstIterator(std.PointVectorConstIterator* a, cv.Point* _Parg, std._Container_base0* _Pvector)
    {
        *((long*) a) = (long) _Parg;
        return a;
    }

    internal static unsafe std.CameraParamsAllocator* CameraParamsVectorGetAllocator(std.CameraParamsVector* a) => 
        ((std.CameraParamsAllocator*) a);

    /// <summary>
    /// Copying this allocator changes nothing, so the target is returned.
    /// </summary>
    internal static unsafe std.CameraParamsAllocator* CopyCameraParamsAllocator(std.CameraParamsAllocator* a, std.CameraParamsAllocator* _Al) => 
        a;

    internal static unsafe std.ScalarAllocator* ScalarVectorGetAllocator(std.ScalarVector* a) => 
        ((std.ScalarAllocator*) a);

    internal static unsafe std.ScalarAllocator* CopyScalarAllocator(std.ScalarAllocator* a, std.ScalarAllocator* _Al) => 
        a;

    internal static unsafe std.PointAllocator* PointVectorGetAllocator(std.PointVector* a) => 
        ((std.PointAllocator*) a);

    internal static unsafe void PointVectorOrphanRange(std.PointVector* a, cv.Point* A_0, cv.Point* A_1)
    {
    }

    internal static unsafe void PointVectorDestroyRange(std.PointVector* a, cv.Point* _First, cv.Point* _Last)
    {
    }

    internal static unsafe std.KeyPointAllocator* KeyPointVectorGetAllocator(std.KeyPointVector* a) => 
        ((std.KeyPointAllocator*) a);

    internal static unsafe std.KeyPointAllocator* CopyKeyPointAllocator(std.KeyPointAllocator* a, std.KeyPointAllocator* _Al) => 
        a;

    internal static unsafe std.DMatchAllocator* DMatchVectorGetAllocator(std.DMatchVector* a) => 
        ((std.DMatchAllocator*) a);

    internal static unsafe std.DMatchAllocator* CopyDMatchAllocator(std.DMatchAllocator* a, std.DMatchAllocator* _Al) => 
        a;

    internal static unsafe std.ByteAllocator* ByteVectorGetAllocator(std.ByteVector* a) => 
        ((std.ByteAllocator*) a);

    internal static unsafe std.ByteAllocator* CopyByteAllocator(std.ByteAllocator* a, std.ByteAllocator* _Al) => 
        a;

    internal static unsafe std.IntAllocator* IntVectorGetAllocator(std.IntVector* a) => 
        ((std.IntAllocator*) a);

    internal static unsafe std.IntAllocator* IntVectorGetConstAllocator(std.IntVector* a) => 
        ((std.IntAllocator*) a);

    internal static unsafe std.IntAllocator* CopyIntAllocator(std.IntAllocator* a, std.IntAllocator* _Al) => 
        a;

    internal static unsafe std.WideCharAllocator* WideStringGetAllocator(std.WideString* a) => 
        ((std.WideCharAllocator*) a);

    internal static unsafe void DestroyWideStringBuffer(std.WideStringVal._Bxty* a)
    {
    }

    internal static unsafe std.CharAllocator* NarrowStringGetAllocator(std.NarrowString* a) => 
        ((std.CharAllocator*) a);

    internal static unsafe std.CharAllocator* NarrowStringGetConstAllocator(std.NarrowString* a) => 
        ((std.CharAllocator*) a);

    internal static unsafe void DestroyNarrowStringBuffer(std.NarrowStringVal._Bxty* a)
    {
    }

    internal static unsafe std.CharAllocator* CopyCharAllocator(std.CharAllocator* a, std.CharAllocator* _Al) => 
        a;

    /// <summary>
    /// The end-of-file marker for character traits is -1.
    /// </summary>
    internal static int CharTraitsEof() => 
        -1;

    /// <summary>
    /// Compares the two ints pointed to; the result is marshaled as a one-byte bool.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IntEquals(int* _Left, int* _Right) => 
        *((int*) _Left) == *((int*) _Right);

    internal static unsafe std.GMTupleAllocator* GMTupleListPairGetAllocator(std.GMTupleListPair* a) => 
        ((std.GMTupleAllocator*) a);

    /// <summary>
    /// Returns the pointer to the larger value; on a tie _Left is returned because the comparison
    /// is strict.
    /// </summary>
    internal static unsafe ulong* MaxUInt64(ulong* _Left, ulong* _Right) => 
        ((*((ulong*) _Left) < *((ulong*) _Right)) ? _Right : _Left);

    internal static unsafe std.IppiPointAllocator* IppiPointListPairGetAllocator(std.IppiPointListPair* a) => 
        ((std.IppiPointAllocator*) a);

    internal static unsafe void IppiPointListDestroyRange(std.IppiPointList* a, IppiPoint* _First, IppiPoint* _Last)
    {
    }

    internal static unsafe std.CameraParamsAllocator* CameraParamsVectorPairGetAllocator(std.CameraParamsVectorPair* a) => 
        ((std.CameraParamsAllocator*) a);

    internal static unsafe std.CameraParamsAllocator* CameraParamsVectorGetConstAllocator(std.CameraParamsVector* a) => 
        ((std.CameraParamsAllocator*) a);

    /// <summary>
    /// Reserves raw storage for _Count CameraParams of 0xe0 (224) bytes each; no element is
    /// constructed here.
    /// </summary>
    internal static unsafe CameraParams* AllocateCameraParams(std.CameraParamsAllocator* a, ulong _Count)
    {
        // 82351536043346212 is ulong.MaxValue / 224 rounded down, the largest count whose byte
        // size fits in 64 bits. A larger count would wrap in the multiply, so ThrowLengthError is
        // raised instead.
        if (_Count > 82351536043346212UL)
        {
            ThrowLengthError();
        }
        CameraParams* paramsPtr = null;
        ulong num2 = _Count * 0xe0UL;
        // Blocks of 4096 bytes or more go to AllocateAligned, smaller non-zero blocks to @new, and
        // zero bytes yields null. For example, 10 elements (2240 bytes) take the @new path, while
        // 20 elements (4480 bytes) take the aligned path.
        if (num2 >= 0x1000L)
        {
            paramsPtr = (CameraParams*) AllocateAligned(num2);
        }
        else if (num2 != 0L)
        {
            paramsPtr = (CameraParams*) @new(num2);
        }
        else
        {
            paramsPtr = null;
        }
        return paramsPtr;
    }

    internal static unsafe std.ScalarAllocator* ScalarVectorPairGetAllocator(std.ScalarVectorPair* a) => 
        ((std.ScalarAllocator*) a);

    internal static unsafe std.ScalarAllocator* ScalarVectorGetConstAllocator(std.ScalarVector* a) => 
        ((std.ScalarAllocator*) a);

    internal static unsafe void ScalarVectorDestroyRange(std.ScalarVector* a, cv.Scalar* _First, cv.Scalar* _Last)
    {
    }

    internal static unsafe cv.Scalar* AllocateScalars(std.ScalarAllocator* a, ulong _Count)
    {
        long num;
        if (_Count > 576460752303423487UL)
        {
            ThrowLengthError();
        }
        cv.Scalar* scalarPtr = null;
        ulong num3 = _Count * 0x20UL;
        if (num3 < 0x1000L)
        {
            if (num3 != 0L)
            {
                num = (long) @new(num3);
            }
            else
            {
                num = 0L;
            }
        }
        else
        {
            num = (long) AllocateAligned(num3);
        }
        scalarPtr = (cv.Scalar*) num;
        return scalarPtr;
    }

    internal static unsafe std.QuadEntryAllocator* QuadEntryVectorGetAllocator(std.QuadEntryVector* a) => 
        ((std.QuadEntryAllocator*) a);

    /// <summary>
    /// Identical to AllocateScalars, but typed for 32-byte QuadEntry elements.
    /// </summary>
    internal static unsafe std.QuadEntry* AllocateQuadEntries(std.QuadEntryAllocator* a, ulong _Count)
    {
        long num;
        if (_Count > 576460752303423487UL)
        {
            ThrowLengthError();
        }
        std.QuadEntry* entryPtr = null;
        ulong num3 = _Count * 0x20UL;
        if (num3 < 0x1000L)
        {
            if (num3 != 0L)
            {
                num = (long) @new(num3);
            }
            else
            {
                num = 0L;
            }
        }
        else
        {
            num = (long) AllocateAligned(num3);
        }
        entryPtr = (std.QuadEntry*) num;
        return entryPtr;
    }

    internal static unsafe std.FloatAllocator* FloatVectorGetAllocator(std.FloatVector* a) => 
        ((std.FloatAllocator*) a);

    internal static unsafe void FloatVectorDestroyRange(std.FloatVector* a, float* _First, float* _Last)
    {
    }

    internal static unsafe std.PointAllocator* PointVectorPairGetAllocator(std.PointVectorPair* a) => 
        ((std.PointAllocator*) a);

    internal static unsafe std.KeyPointAllocator* KeyPointVectorPairGetAllocator(std.KeyPointVectorPair* a) => 
        ((std.KeyPointAllocator*) a);

    internal static unsafe std.KeyPointAllocator* KeyPointVectorGetConstAllocator(std.KeyPointVector* a) => 
        ((std.KeyPointAllocator*) a);

    internal static unsafe void KeyPointVectorDestroyRange(std.KeyPointVector* a, KeyPoint* _First, KeyPoint* _Last)
    {
    }

    internal static unsafe KeyPoint* AllocateKeyPoints(std.KeyPointAllocator* a, ulong _Count)
    {
        long num;
        if (_Count > 658812288346769700UL)
        {
            ThrowLengthError();
        }
        KeyPoint* pointPtr = null;
        ulong num3 = _Count * 0x1cUL;
        if (num3 < 0x1000L)
        {
            if (num3 != 0L)
            {
                num = (long) @new(num3);
            }
            else
            {
                num = 0L;
            }
        }
        else
        {
            num = (long) AllocateAligned(num3);
        }
        pointPtr = (KeyPoint*) num;
        return pointPtr;
    }

    internal static unsafe std.DMatchAllocator* DMatchVectorPairGetAllocator(std.DMatchVectorPair* a) => 
        ((std.DMatchAllocator*) a);

    internal static unsafe std.DMatchAllocator* DMatchVectorGetConstAllocator(std.DMatchVector* a) => 
        ((std.DMatchAllocator*) a);

    internal static unsafe void DMatchVectorDestroyRange(std.DMatchVector* a, DMatch* _First, DMatch* _Last)
    {
    }

    /// <summary>
    /// 16-byte DMatch elements, where the bound 2^60 - 1 keeps _Count * 16 within 64 bits. 256
    /// matches (4096 bytes) is the first aligned size.
    /// </summary>
    internal static unsafe DMatch* AllocateDMatches(std.DMatchAllocator* a, ulong _Count)
    {
        long num;
        if (_Count > 0xfffffffffffffffL)
        {
            ThrowLengthError();
        }
        DMatch* matchPtr = null;
        ulong num3 = _Count * 0x10UL;
        if (num3 < 0x1000L)
        {
            if (num3 != 0L)
            {
                num = (long) @new(num3);
            }
            else
            {
                num = 0L;
            }
        }
        else
        {
            num = (long) AllocateAligned(num3);
        }
        matchPtr = (DMatch*) num;
        return matchPtr;
    }

    internal static unsafe std.ByteAllocator* ByteVectorPairGetAllocator(std.ByteVectorPair* a) => 
        ((std.ByteAllocator*) a);

    internal static unsafe std.ByteAllocator* ByteVectorGetConstAllocator(std.ByteVector* a) => 
        ((std.ByteAllocator*) a);

    internal static unsafe void ByteVectorDestroyRange(std.ByteVector* a, byte* _First, byte* _Last)
    {
    }

    internal static unsafe byte* AllocateByteElements(std.ByteAllocator* a, ulong _Count)
    {
        long num;
        byte* numPtr = null;
        if (_Count < 0x1000L)
        {
            if (_Count != 0L)
            {
                num = (long) @new(_Count);
            }
            else
            {
                num = 0L;
            }
        }
        else
        {
            num = (long) AllocateAligned(_Count);
        }
        numPtr = (byte*) num;
        return numPtr;
    }

    internal static unsafe std.IntAllocator* IntVectorPairGetAllocator(std.IntVectorPair* a) => 
        ((std.IntAllocator*) a);

    internal static unsafe std.IntAllocator* IntVectorPairGetConstAllocator(std.IntVectorPair* a) => 
        ((std.IntAllocator*) a);

    internal static unsafe void IntVectorDestroyRange(std.IntVector* a, int* _First, int* _Last)
    {
    }

    /// <summary>
    /// 4-byte ints, where the bound 2^62 - 1 keeps _Count * 4 from wrapping. 1024 ints is exactly
    /// 4096 bytes and therefore takes the aligned path.
    /// </summary>
    internal static unsafe int* AllocateInts(std.IntAllocator* a, ulong _Count)
    {
        long num;
        if (_Count > 0x3fffffffffffffffL)
        {
            ThrowLengthError();
        }
        int* numPtr = null;
        ulong num3 = _Count * 4UL;
        if (num3 < 0x1000L)
        {
            if (num3 != 0L)
            {
                num = (long) @new(num3);
            }
            else
            {
                num = 0L;
            }
        }
        else
        {
            num = (long) AllocateAligned(num3);
        }
        numPtr = (int*) num;
        return numPtr;
    }

    internal static unsafe std.WideCharAllocator* WideStringPairGetAllocator(std.WideStringPair* a) => 
        ((std.WideCharAllocator*) a);

    internal static unsafe std.WideCharAllocator* WideStringGetConstAllocator(std.WideString* a) => 
        ((std.WideCharAllocator*) a);

    /// <summary>
    /// Copy-assigning this allocator has nothing to transfer.
    /// </summary>
    internal static unsafe void WideStringCopyAssignAllocator(std.WideString* a, std.WideString* _Right)
    {
    }

    internal static unsafe std.WideCharAllocator* CopyWideCharAllocator(std.WideCharAllocator* a, std.WideCharAllocator* _Al) => 
        a;

    internal static unsafe std.CharAllocator* NarrowStringPairGetAllocator(std.NarrowStringPair* a) => 
        ((std.CharAllocator*) a);

    internal static unsafe std.CharAllocator* NarrowStringPairGetConstAllocator(std.NarrowStringPair* a) => 
        ((std.CharAllocator*) a);

    internal static unsafe void NarrowStringCopyAssignAllocator(std.NarrowString* a, std.NarrowString* _Right)
    {
    }

    /// <summary>
    /// The reported maximum string length is long.MaxValue.
    /// </summary>
    internal static unsafe ulong NarrowStringMaxSize(std.NarrowString* a) => 
        0x7fffffffffffffffL;

    /// <summary>
    /// Same routing as AllocateByteElements, with one byte per char and no overflow check.
    /// </summary>
    internal static unsafe sbyte* AllocateChars(std.CharAllocator* a, ulong _Count)
    {
        long num;
        sbyte* numPtr = null;
        if (_Count < 0x1000L)
        {
            if (_Count != 0L)
            {
                num = (long) @new(_Count);
            }
            else
            {
                num = 0L;
            }
        }
        else
        {
            num = (long) AllocateAligned(_Count);
        }
        numPtr = (sbyte*) num;
        return numPtr;
    }

    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *((sbyte*) _Left) = *((sbyte*) _Right);
    }

    /// <summary>
    /// memmove allows overlapping ranges, so characters can shift within one buffer; _First1 is
    /// returned as the destination.
    /// </summary>
    internal static unsafe sbyte* MoveChars(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        memmove(_First1, _First2, _Count);
        return _First1;
    }

    /// <summary>
    /// Copies one 2-byte character through the pointers.
    /// </summary>
    internal static unsafe void AssignWideChar(char* _Left, char* _Right)
    {
        *((ushort*) _Left) = *((ushort*) _Right);
    }

    internal static unsafe std.CameraParamsAllocator* CameraParamsVectorPairGetConstAllocator(std.CameraParamsVectorPair* a) => 
        ((std.CameraParamsAllocator*) a);

    internal static unsafe std.ScalarAllocator* ScalarVectorPairGetConstAllocator(std.ScalarVectorPair* a) => 
        ((std.ScalarAllocator*) a);

    internal static unsafe std.QuadEntryAllocator* QuadEntryVectorPairGetAllocator(std.QuadEntryVectorPair* a) => 
        ((std.QuadEntryAllocator*) a);

    internal static unsafe std.FloatAllocator* FloatVectorPairGetAllocator(std.FloatVectorPair* a) => 
        ((std.FloatAllocator*) a);

    internal static unsafe std.KeyPointAllocator* KeyPointVectorPairGetConstAllocator(std.KeyPointVectorPair* a) => 
        ((std.KeyPointAllocator*) a);

    internal static unsafe std.DMatchAllocator* DMatchVectorPairGetConstAllocator(std.DMatchVectorPair* a) => 
        ((std.DMatchAllocator*) a);

    internal static unsafe std.ByteAllocator* ByteVectorPairGetConstAllocator(std.ByteVectorPair* a) => 
        ((std.ByteAllocator*) a);

    internal static unsafe std.WideCharAllocator* WideStringPairGetConstAllocator(std.WideStringPair* a) => 
        ((std.WideCharAllocator*) a);

    /// <summary>
    /// The wide string maximum is one below long.MaxValue, while the wide allocator below reports
    /// long.MaxValue itself.
    /// </summary>
    internal static unsafe ulong WideStringMaxSize(std.WideString* a) => 
        0x7ffffffffffffffeL;

    /// <summary>
    /// 2-byte characters, where the bound 2^63 - 1 is ulong.MaxValue / 2 rounded down. 2048
    /// characters (4096 bytes) is the first aligned request.
    /// </summary>
    internal static unsafe char* AllocateWideChars(std.WideCharAllocator* a, ulong _Count)
    {
        long num;
        if (_Count > 0x7fffffffffffffffL)
        {
            ThrowLengthError();
        }
        char* chPtr = null;
        ulong num3 = _Count * 2UL;
        if (num3 < 0x1000L)
        {
            if (num3 != 0L)
            {
                num = (long) @new(num3);
            }
            else
            {
                num = 0L;
            }
        }
        else
        {
            num = (long) AllocateAligned(num3);
        }
        chPtr = (char*) num;
        return chPtr;
    }

    /// <summary>
    /// The char allocator reports the full ulong range, which is larger than the string's own
    /// maximum.
    /// </summary>
    internal static unsafe ulong CharAllocatorMaxSize(std.CharAllocator* A_0) => 
        ulong.MaxValue;

    internal static unsafe ulong WideCharAllocatorMaxSize(std.WideCharAllocator* A_0) => 
        0x7fffffffffffffffL;

    /// <summary>
    /// Both MaxInt and MinInt use a strict less-than, so each keeps _Left when the values are
    /// equal.
    /// </summary>
    internal static unsafe int* MaxInt(int* _Left, int* _Right) => 
        ((*((int*) _Left) < *((int*) _Right)) ? _Right : _Left);

    internal static unsafe int* MinInt(int* _Left, int* _Right) => 
        ((*((int*) _Right) < *((int*) _Left)) ? _Right : _Left);

    /// <summary>
    /// Builds the Mat over the caller-supplied _data with _rows by _cols elements and row stride
    /// _step through ConstructMatFromData, passing type code 0; ConstructMat3b below passes 0x10.
    /// </summary>
    internal static unsafe cv.Mat1b* ConstructMat1b(cv.Mat1b* a, int _rows, int _cols, byte* _data, ulong _step)
    {
        ConstructMatFromData((cv.Mat*) a, _rows, _cols, 0, _data, _step);
        return a;
    }

    internal static unsafe cv.Mat3b* ConstructMat3b(cv.Mat3b* a, int _rows, int _cols, cv.Vec3b* _data, ulong _step)
    {
        ConstructMatFromData((cv.Mat*) a, _rows, _cols, 0x10, _data, _step);
        return a;
    }

    /// <summary>
    /// Compared in double. If either value is NaN the comparison is false and _Left is returned,
    /// for both MaxFloat and MinFloat.
    /// </summary>
    internal static unsafe float* MaxFloat(float* _Left, float* _Right) => 
        (((double) (*((float*) _Left))) < ((double) (*((float*) _Right)))) ? _Right : _Left;

    internal static unsafe float* MinFloat(float* _Left, float* _Right) => 
        (((double) (*((float*) _Right))) < ((double) (*((float*) _Left)))) ? _Right : _Left;

    /// <summary>
    /// Unwrapping an iterator yields the raw element pointer stored in its first word.
    /// </summary>
    internal static unsafe cv.Point* PointIteratorGetUnwrappedConst(std.PointVectorIterator* _It) => 
        (cv.Point*) (*((long*) _It));

    internal static unsafe cv.Point* PointIteratorGetUnwrapped(std.PointVectorIterator* _It) => 
        (cv.Point*) (*((long*) _It));

    /// <summary>
    /// The int is widened to double before Math.Sqrt; a negative input yields NaN.
    /// </summary>
    internal static double SqrtInt(int _Left) => 
        Math.Sqrt((double) _Left);

    /// <summary>
    /// Identity helpers: each returns its argument, because a raw pointer needs no unwrapping,
    /// forwarding or address-of adjustment.
    /// </summary>
    internal static unsafe GMTuple* GMTupleUnfancy(GMTuple* _Ptr) => 
        _Ptr;

    internal static unsafe GMTuple* ForwardGMTuple(GMTuple* _Arg) => 
        _Arg;

    internal static unsafe GMTuple* GMTupleAddressOf(GMTuple* _Ptr) => 
        _Ptr;

    internal static unsafe IppiPoint* IppiPointUnfancy(IppiPoint* _Ptr) => 
        _Ptr;

    internal static unsafe IppiPoint* ForwardIppiPoint(IppiPoint* _Arg) => 
        _Arg;

    internal static unsafe IppiPoint* MoveIppiPoint(IppiPoint* _Arg) => 
        _Arg;

    internal static unsafe IppiPoint* IppiPointAddressOf(IppiPoint* _Ptr) => 
        _Ptr;

    /// <summary>
    /// Moves [_First, _Last) into uninitialized storage at _Dest through UninitializedMove, passing
    /// the vector's address as its allocator. The result is whatever that call returns.
    /// </summary>
    internal static unsafe CameraParams* CameraParamsVectorMove(std.CameraParamsVector* a, CameraParams* _First, CameraParams* _Last, CameraParams* _Dest) => 
        UninitializedMove(_First, _Last, _Dest, (std.CameraParamsAllocator*) a);

    internal static unsafe cv.Scalar* ScalarVectorMove(std.ScalarVector* a, cv.Scalar* _First, cv.Scalar* _Last, cv.Scalar* _Dest) => 
        UninitializedMove(_First, _Last, _Dest, (std.ScalarAllocator*) a);

    internal static unsafe std.PairValue* ForwardPairValue(std.PairValue* _Val) => 
        _Val;

    internal static unsafe cv.Point* ForwardPoint(cv.Point* _Arg) => 
        _Arg;

    internal static unsafe cv.Point* MovePoint(cv.Point* _Arg) => 
        _Arg;

    internal static unsafe cv.Point* PointUnfancy(cv.Point* _Ptr) => 
        _Ptr;

    internal static unsafe cv.Point* PointAddressOf(cv.Point* _Arg) => 
        _Arg;

    internal static unsafe std.runtime_error* ForwardRuntimeError(std.runtime_error* _Arg) => 
        _Arg;

    internal static unsafe cv.Size* ForwardSize(cv.Size* _Arg) => 
        _Arg;

    internal static unsafe KeyPoint* KeyPointVectorMove(std.KeyPointVector* a, KeyPoint* _First, KeyPoint* _Last, KeyPoint* _Dest) => 
        UninitializedMove(_First, _Last, _Dest, (std.KeyPointAllocator*) a);

    internal static unsafe DMatch* DMatchVectorMove(std.DMatchVector* a, DMatch* _First, DMatch* _Last, DMatch* _Dest) => 
        UninitializedMove(_First, _Last, _Dest, (std.DMatchAllocator*) a);

    internal static unsafe byte* ByteVectorMove(std.ByteVector* a, byte* _First, byte* _Last, byte* _Dest) => 
        UninitializedMove(_First, _Last, _Dest, (std.ByteAllocator*) a);

    internal static unsafe std.IntAllocator* ForwardIntAllocator(std.IntAllocator* _Arg) => 
        _Arg;

    /// <summary>
    /// Replaces the pointer in *_Val with the one in *_New_val and returns the pointer that was
    /// there before.
    /// </summary>
    internal static unsafe int* ExchangeIntPointer(int** _Val, void** _New_val)
    {
        int* numPtr = (int*) (*((long*) _Val));
        *((long*) _Val) = *((long*) _New_val);
        return numPtr;
    }

    internal static unsafe int* IntVectorMove(std.IntVector* a, int* _First, int* _Last, int* _Dest) => 
        UninitializedMove(_First, _Last, _Dest, (std.IntAllocator*) a);

    internal static unsafe std.WideCharAllocator* ForwardWideCharAllocator(std.WideCharAllocator* _Arg) => 
        _Arg;

    internal static unsafe std.NarrowStringVal* ForwardNarrowStringVal(std.NarrowStringVal* _Val) => 
        _Val;

    /// <summary>
    /// Lengths pass through unchanged.
    /// </summary>
    internal static ulong ConvertLength(ulong _Len) => 
        _Len;

    internal static unsafe std.NarrowString* ForwardNarrowString(std.NarrowString* _Val) => 
        _Val;

    internal static unsafe std.CharAllocator* ForwardCharAllocator(std.CharAllocator* _Arg) => 
        _Arg;

    internal static unsafe void DestroyGMTupleRange(GMTuple* _First, GMTuple* _Last, std.GMTupleAllocator* _Al)
    {
    }

    /// <summary>
    /// Copies the 8-byte pointer value at a into _Obj.
    /// </summary>
    internal static unsafe void AssignQuadEntryPointer(std.QuadEntry** _Obj, std.QuadEntry** a)
    {
        *((long*) _Obj) = *((long*) a);
    }

    /// <summary>
    /// Frees one QuadEntry block, passing its 32-byte size to delete; the allocator argument is
    /// unused.
    /// </summary>
    internal static unsafe void DeallocateQuadEntry(std.QuadEntryAllocator* _Al, std.QuadEntry* _Ptr)
    {
        delete(_Ptr, 0x20L);
    }

    internal static unsafe void DestroyPointRange(cv.Point* _First, cv.Point* _Last, std.PointAllocator* _Al)
    {
    }

    internal static unsafe std.ProxyValue* ForwardProxyValue(std.ProxyValue* _Arg) => 
        _Arg;

    /// <summary>
    /// Destroying a raw pointer slot needs no work.
    /// </summary>
    internal static unsafe void DestroyWideCharPointer(char** _Obj)
    {
    }

    internal static unsafe void AssignWideCharPointer(char** _Obj, char** a)
    {
        *((long*) _Obj) = *((long*) a);
    }

    internal static unsafe char* UnfancyWideChar(char* _Ptr) => 
        _Ptr;

    internal static unsafe void DestroyCharPointer(sbyte** _Obj)
    {
    }

    /// <summary>
    /// Swapping these allocators is a no-op.
    /// </summary>
    internal static unsafe void SwapCharAllocators(std.CharAllocator* _Left, std.CharAllocator* _Right)
    {
    }

    internal static unsafe void AssignCharPointer(sbyte** _Obj, sbyte** a)
    {
        *((long*) _Obj) = *((long*) a);
    }

    internal static unsafe sbyte* UnfancyChar(sbyte* _Ptr) => 
        _Ptr;

    /// <summary>
    /// Constructs the pointer slot by copying the 8-byte value at a.
    /// </summary>
    internal static unsafe void ConstructCharPointer(sbyte** _Obj, sbyte** a)
    {
        *((long*) _Obj) = *((long*) a);
    }

    internal static unsafe void DestroyIppiPointRange(IppiPoint* _First, IppiPoint* _Last, std.IppiPointAllocator* _Al)
    {
    }

    /// <summary>
    /// Repeats the overflow check of AllocateCameraParams before the multiply; for example, 3
    /// CameraParams give 672 bytes.
    /// </summary>
    internal static ulong CameraParamsByteCount(ulong _Count)
    {
        if (_Count > 82351536043346212UL)
        {
            ThrowLengthError();
        }
        return _Count * 0xe0UL;
    }

    internal static unsafe void* AllocateStorage(ulong _Bytes)
    {
        if (_Bytes >= 0x1000L)
        {
            return AllocateAligned(_Bytes);
        }
        if (_Bytes != 0L)
        {
            return @new(_Bytes);
        }
        return null;
    }

    internal static unsafe void DestroyScalarRange(cv.Scalar* _First, cv.Scalar* _Last, std.ScalarAllocator* _Al)
    {
    }

    /// <summary>
    /// 32 bytes per Scalar with the same 2^59 - 1 limit; 10 Scalars give 320 bytes.
    /// </summary>
    internal static ulong ScalarByteCount(ulong _Count)
    {
        if (_Count > 576460752303423487UL)
        {
            ThrowLengthError();
        }
        return _Count * 0x20UL;
    }

    internal static unsafe void DestroyFloatRange(float* _First, float* _Last, std.FloatAllocator* _Al)
    {
    }

    internal static unsafe void DestroyKeyPointRange(KeyPoint* _First, KeyPoint* _Last, std.KeyPointAllocator* _Al)
    {
    }

    /// <summary>
    /// 28 bytes per KeyPoint; 5 KeyPoints give 140 bytes.
    /// </summary>
    internal static ulong KeyPointByteCount(ulong _Count)
    {
        if (_Count > 658812288346769700UL)
        {
            ThrowLengthError();
        }
        return _Count * 0x1cUL;
    }

    internal static unsafe void DestroyDMatchRange(DMatch* _First, DMatch* _Last, std.DMatchAllocator* _Al)
    {
    }

    /// <summary>
    /// 16 bytes per DMatch; 4 matches give 64 bytes.
    /// </summary>
    internal static ulong DMatchByteCount(ulong _Count)
    {
        if (_Count > 0xfffffffffffffffL)
        {
            ThrowLengthError();
        }
        return _Count * 0x10UL;
    }

    internal static unsafe void DestroyByteRange(byte* _First, byte* _Last, std.ByteAllocator* _Al)
    {
    }

    /// <summary>
    /// Byte elements are one byte each, so the count is returned as is.
    /// </summary>
    internal static ulong ByteCount(ulong _Count) => 
        _Count;

    internal static unsafe void DestroyIntRange(int* _First, int* _Last, std.IntAllocator* _Al)
    {
    }

    /// <summary>
    /// 4 bytes per int; 6 ints give 24 bytes.
    /// </summary>
    internal static ulong IntByteCount(ulong _Count)
    {
        if (_Count > 0x3fffffffffffffffL)
        {
            ThrowLengthError();
        }
        return _Count * 4UL;
    }

    internal static unsafe std.WideStringVal* ForwardWideStringVal(std.WideStringVal* _Val) => 
        _Val;

    internal static unsafe void ConstructWideCharPointer(char** _Obj, char** a)
    {
        *((long*) _Obj) = *((long*) a);
    }

    internal static unsafe std.WideStringVal* MoveWideStringVal(std.WideStringVal* _Val) => 
        _Val;

    internal static unsafe std.NarrowStringVal* MoveNarrowStringVal(std.NarrowStringVal* _Val) => 
        _Val;

    /// <summary>
    /// 2 bytes per wide character; 3 characters give 6 bytes.
    /// </summary>
    internal static ulong WideCharByteCount(ulong _Count)
    {
        if (_Count > 0x7fffffffffffffffL)
        {
            ThrowLengthError();
        }
        return _Count * 2UL;
    }

    /// <summary>
    /// Same release pattern as the vector guards: the held vector is tidied only when the stored
    /// pointer is non-zero.
    /// </summary>
    internal static unsafe void ReleasePointVectorHolder(std.PointVectorHolder* a)
    {
        ulong num = (ulong) (*((long*) a));
        if (num != 0L)
        {
            TidyPointVector((std.PointVector*) num);
        }
    }

    /// <summary>
    /// The empty policy still returns the pointer stored in the slot.
    /// </summary>
    internal static unsafe void* EmptyPolicyGetValue(cvflann.anyimpl.empty_policy* a, void** src) => 
        (void*) (*((long*) src));

    internal static unsafe void* EmptyPolicyGetConstValue(cvflann.anyimpl.empty_policy* a, void** src) => 
        (void*) (*((long*) src));

    /// <summary>
    /// Move does nothing, so the destination slot is left as it was.
    /// </summary>
    internal static unsafe void EmptyPolicyMove(cvflann.anyimpl.empty_policy* a, void** src, void** dest)
    {
    }

    /// <summary>
    /// Clone allocates a fresh 1-byte empty_any and stores its address in *dest; src is never read.
    /// </summary>
    internal static unsafe void EmptyPolicyClone(cvflann.anyimpl.empty_policy* a, void** src, void** dest)
    {
        empty_any* any = (empty_any*) @new(1L);
        *((long*) dest) = (long) any;
    }

    /// <summary>
    /// Same as EmptyPolicyClone: a new 1-byte placeholder is stored in *dest, and the value at src
    /// is ignored.
    /// </summary>
    internal static unsafe void EmptyPolicyCopyFromValue(cvflann.anyimpl.empty_policy* a, void* src, void** dest)
    {
        empty_any* any = (empty_any*) @new(1L);
        *((long*) dest) = (long) any;
    }

    /// <summary>
    /// Frees the 1-byte placeholder if present, then zeroes the slot so repeated deletes do
    /// nothing.
    /// </summary>
    internal static unsafe void EmptyPolicyStaticDelete(cvflann.anyimpl.empty_policy* a, void** x)
    {
        ulong num = (ulong) (*((long*) x));
        if (num != 0L)
        {
            delete((void*) num, 1L);
        }
        *((long*) x) = 0L;
    }
}
