/*
 * Low-level helpers for native-style containers and module lifetime. Thin wrappers read, compare
 * or advance a 64-bit pointer kept in the first eight bytes of a small struct, stepping by fixed
 * strides: 12 for LabelPoint, 80 for Ftuple, 88 for Tuple and 8 for pointer slots. Allocators
 * check an element count against a limit, turn it into bytes and pick hsb, @new or null by size.
 * Numeric helpers pick a minimum, raise to an integer power and evaluate a range-reduced
 * polynomial. A reference-counted lock object, the exit-list setup and the load and unload
 * handlers share static flags and interlocked counters that decide which shutdown steps run and
 * how often.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using cv;
using cv.ximgproc;
using System.Threading;
using g;
using System.Runtime.ConstrainedExecution;
using System.Security;
using dcrf_cuda;
using std;

internal partial class Module1
{
    /// <summary>
    /// Compares the full 64-bit pointer values held in both wrappers and returns true when they
    /// differ; klt is the matching equality test.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kkp(bir* a, bir* _Right) => *(long*)a != *(long*)_Right;
    /// <summary>
    /// Stores a null pointer in the wrapper and returns the same wrapper so the call can be
    /// chained.
    /// </summary>
    internal static unsafe bir* kkq(bir* a)
    {
      *(long*)a = 0L;
      return a;
    }

    /// <summary>
    /// Copies the 8-byte pointer held by a into b and returns b; no pointed-to data is copied.
    /// </summary>
    internal static unsafe biq* kks(bis* a, biq* b)
    {
      *(long*) b = *(long*) a;
      return b;
    }

    internal static unsafe void kku(bis* a, LabelPoint* _Val) => kkv(a, _Val);
    internal static unsafe void kkx(bis* a) => klx(a);
    /// <summary>
    /// Reads the array base pointer from the first eight bytes of a and adds _Pos times 80, the
    /// same stride kqd allocates with. For example, _Pos 3 gives base + 240. No bounds check is
    /// made.
    /// </summary>
    internal static unsafe Ftuple* kkz(bit* a, ulong _Pos) => (Ftuple*)((long)(_Pos * 80UL) + *(long*)a);
    internal static unsafe void klc(bit* a) => klz(a);
    /// <summary>
    /// Same indexing as kkz but with an 88-byte stride, so _Pos 2 gives base + 176; kod uses the
    /// same element size.
    /// </summary>
    internal static unsafe Tuple* kle(biu* a, ulong _Pos) => (Tuple*)((long)(_Pos * 88UL) + *(long*)a);
    internal static unsafe void klg(biu* a, Tuple* _Val) => klh(a, _Val);
    internal static unsafe void klj(biu* a) => kmd(a);
    internal static unsafe void klm(alj* a, oz* _Val) => kln(a, _Val);
    /// <summary>
    /// Stores A_0 as the wrapper's pointer; the container argument is not read.
    /// </summary>
    internal static unsafe biq* kjo(biq* a, LabelPoint* A_0, _Container_base0* A_1)
    {
      *(long*) a = (long) A_0;
      return a;
    }

    /// <summary>
    /// Has no effect; neither argument is read.
    /// </summary>
    internal static unsafe void klp(eo* a, eo* _Right)
    {
    }

    /// <summary>
    /// Equality of the 8-byte pointers in two eo wrappers, the end test for loops that step with
    /// klr.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool klq(eo* a, eo* _Right) => *(long*)a == *(long*)_Right;
    /// <summary>
    /// Advances by 8 bytes, one pointer-sized slot, matching kls, which reads that slot as an iy
    /// pointer.
    /// </summary>
    internal static unsafe eo* klr(eo* a)
    {
      *(long*) a += 8L;
      return a;
    }

    internal static unsafe iy* kls(eo* a) => (iy*)*(long*)a;
    /// <summary>
    /// True when both wrappers hold the same address; klu is the step used between such tests.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool klt(bir* a, bir* _Right) => *(long*)a == *(long*)_Right;
    /// <summary>
    /// Steps forward 12 bytes, one LabelPoint, the same element size knq multiplies by.
    /// </summary>
    internal static unsafe bir* klu(bir* a)
    {
      *(long*) a += 12L;
      return a;
    }

    /// <summary>
    /// Overload that points the wrapper at _Parg; _Pvector is ignored.
    /// </summary>
    internal static unsafe bir* kkq(bir* a, LabelPoint* _Parg, _Container_base0* _Pvector)
    {
      *(long*) a = (long) _Parg;
      return a;
    }

    /// <summary>
    /// Reinterprets the same address as another wrapper type; nothing is copied or converted.
    /// </summary>
    internal static unsafe biv* klv(bis* a) => (biv*) a;
    internal static unsafe void klw(bis* a, LabelPoint* A_0, LabelPoint* A_1)
    {
    }

    internal static unsafe void kly(bis* a, LabelPoint* _First, LabelPoint* _Last)
    {
    }

    internal static unsafe void kma(bit* a, Ftuple* _First, Ftuple* _Last)
    {
    }

    internal static unsafe biw* kmb(biu* a) => (biw*) a;
    internal static unsafe void kmc(biu* a, Tuple* A_0, Tuple* A_1)
    {
    }

    internal static unsafe void kme(biu* a, Tuple* _First, Tuple* _Last)
    {
    }

    internal static unsafe void kmf(alj* a, oz* A_0, oz* A_1)
    {
    }

    internal static unsafe void kmg(bir* a, bir* _Right)
    {
    }

    internal static unsafe biv* kmh(bix* a) => (biv*) a;
    internal static unsafe biy* kmj(bit* a) => (biy*) a;
    internal static unsafe biw* kml(biz* a) => (biw*) a;
    internal static unsafe biy* kmn(bja* a) => (biy*) a;
    /// <summary>
    /// Returns a pointer to the smaller of two doubles by comparing the values, not the addresses.
    /// </summary>
    internal static unsafe double* kmo(double* _Left, double* _Right)
    {
      double* numPtr;
      // Strict less-than, so on a tie or when either value is NaN the left pointer is returned.
      if (*(double*) _Right < *(double*) _Left)
        numPtr = _Right;
      else
        numPtr = _Left;
      return numPtr;
    }

    /// <summary>
    /// The int exponent is widened to double for Math.Pow, so kmp(2.0, -1) gives 0.5.
    /// </summary>
    internal static double kmp(double _Left, int _Right)
    {
      return Math.Pow(_Left, (double) _Right);
    }

    internal static unsafe bjb* kmq(bjb* _Val) => _Val;
    internal static unsafe LabelPoint* kmr(LabelPoint* _Arg) => _Arg;
    internal static unsafe LabelPoint* kms(LabelPoint* _Ptr) => _Ptr;
    internal static unsafe Tuple* kmy(Tuple* _Arg) => _Arg;
    internal static unsafe Tuple* kmz(Tuple* _Ptr) => _Ptr;
    internal static unsafe void kna(biw* __unnamed000, Tuple* _Ptr, Tuple* a) => kjs(_Ptr, a);

    internal static unsafe oz* knd(oz* _Arg) => _Arg;

    internal static unsafe void kne(alm* __unnamed000, oz* _Ptr, oz* a) => gyx(_Ptr, a);
    internal static unsafe void kng(LabelPoint* _First, LabelPoint* _Last, biv* _Al)
    {
    }

    internal static unsafe void knh(Ftuple* _First, Ftuple* _Last, biy* _Al)
    {
    }

    internal static unsafe void kni(Tuple* _First, Tuple* _Last, biw* _Al)
    {
    }

    internal static unsafe void knn(bis* a, LabelPoint* _First, LabelPoint* _Last, LabelPoint* _Dest) => kpb(_First, _Last, _Dest, (biv*) a);

    internal static unsafe LabelPoint* kno(
      bis* a,
      LabelPoint* _First,
      LabelPoint* _Last,
      LabelPoint* _Dest)
    {
      return kpb(_First, _Last, _Dest, (biv*) a);
    }

    /// <summary>
    /// Returns the same limit knq checks, so callers can test a count before asking for memory.
    /// </summary>
    internal static unsafe ulong knp(bis* a) => 1537228672809129301UL;

    /// <summary>
    /// Allocates room for _Count LabelPoints without building them. Counts above the limit go to
    /// gsy before any multiplication.
    /// </summary>
    internal static unsafe LabelPoint* knq(biv* a, ulong _Count)
    {
      if (_Count > 1537228672809129301UL)
        gsy();
      // Twelve bytes per element. For example, 10 elements give 120 bytes and 400 elements give
      // 4800.
      ulong _Bytes = 12 * _Count;
      void* _Ptr;
      // Byte totals of 4096 or more go to hsb and smaller non-zero totals go to @new; a zero count
      // yields null, so 400 elements use hsb, 10 use @new and 0 returns null.
      if (_Bytes >= 4096UL)
        _Ptr = hsb(_Bytes);
      else if (_Bytes != 0UL)
        _Ptr = @new(_Bytes);
      else
        _Ptr = null;
      return (LabelPoint*) _Ptr;
    }

    internal static unsafe biv* knr(biv* a) => a;

    internal static unsafe void knt(bit* a, Ftuple* A_0, Ftuple* A_1)
    {
    }

    internal static unsafe Ftuple* knu(bit* a, Ftuple* _Dest, ulong _Count, _Value_init_tag __unnamed002) => kpd(_Dest, _Count, (biy*) a);

    internal static unsafe biy* knv(biy* a) => a;

    internal static unsafe void koa(
      biu* a,
      Tuple* _First,
      Tuple* _Last,
      Tuple* _Dest)
    {
      kpe(_First, _Last, _Dest, (biw*) a);
    }

    internal static unsafe Tuple* kob(
      biu* a,
      Tuple* _First,
      Tuple* _Last,
      Tuple* _Dest)
    {
      return kpe(_First, _Last, _Dest, (biw*) a);
    }

    /// <summary>
    /// The count limit that kod checks for 88-byte Tuple arrays.
    /// </summary>
    internal static unsafe ulong koc(biu* a) => 209622091746699450UL;

    internal static unsafe Tuple* kod(biw* a, ulong _Count)
    {
      if (_Count > 209622091746699450UL)
        gsy();
      ulong _Bytes = 88 * _Count;
      void* _Ptr;
      if (_Bytes >= 4096UL)
        _Ptr = hsb(_Bytes);
      else if (_Bytes != 0UL)
        _Ptr = @new(_Bytes);
      else
        _Ptr = null;
      return (Tuple*) _Ptr;
    }

    internal static unsafe biw* koe(biw* a) => a;

    internal static unsafe void koi(alj* a, oz* _First, oz* _Last, oz* _Dest) => kph(_First, _Last, _Dest, (alm*) a);

    internal static unsafe oz* koj(alj* a, oz* _First, oz* _Last, oz* _Dest) => kph(_First, _Last, _Dest, (alm*) a);

    internal static unsafe ulong kok(alj* a) => 768614336404564650UL;

    internal static unsafe oz* kol(alm* a, ulong _Count)
    {
      if (_Count > 768614336404564650UL)
        gsy();
      ulong _Bytes = 24 * _Count;
      void* _Ptr;
      if (_Bytes >= 4096UL)
        _Ptr = hsb(_Bytes);
      else if (_Bytes != 0UL)
        _Ptr = @new(_Bytes);
      else
        _Ptr = null;
      return (oz*) _Ptr;
    }

    internal static unsafe biv* nzs(bis* a) => (biv*) a;
    internal static unsafe void kom(bis* a, LabelPoint* _First, LabelPoint* _Last, LabelPoint* _Dest, ge __unnamed003) => kpb(_First, _Last, _Dest, (biv*) a);

    internal static unsafe ulong koo(biv* A_0) => 1537228672809129301UL;

    internal static unsafe biw* nzt(biu* a) => (biw*) a;

    internal static unsafe void kop(
      biu* a,
      Tuple* _First,
      Tuple* _Last,
      Tuple* _Dest,
      ge __unnamed003)
    {
      kpe(_First, _Last, _Dest, (biw*) a);
    }

    internal static unsafe ulong kor(biw* A_0) => 209622091746699450UL;

    internal static unsafe alm* nxu(alj* a) => (alm*) a;
    internal static unsafe void kos(alj* a, oz* _First, oz* _Last, oz* _Dest, ge __unnamed003) => kph(_First, _Last, _Dest, (alm*) a);

    internal static unsafe ulong kou(alm* A_0) => 768614336404564650UL;

    internal static unsafe pa* kov(pa* a, pa* _Al) => a;

    internal static unsafe biv* nzu(bix* a) => (biv*) a;

    internal static unsafe biw* nzw(biz* a) => (biw*) a;

    internal static unsafe alm* nxv(alo* a) => (alm*) a;

    internal static unsafe void* kox(LabelPoint* _It) => (void*) _It;

    internal static unsafe void* koz(Tuple* _It) => (void*) _It;

    internal static unsafe void* kpa(oz* _It) => (void*) _It;

    internal static unsafe LabelPoint* kpc(LabelPoint** _It) => (LabelPoint*)*(long*)_It;

    internal static unsafe Tuple* kpf(Tuple** _It) => (Tuple*)*(long*)_It;

    /// <summary>
    /// Gives only the byte size for a Tuple count, with the same limit check as kod, without
    /// allocating.
    /// </summary>
    internal static ulong kpg(ulong _Count)
    {
      if (_Count > 209622091746699450UL)
        gsy();
      return 88 * _Count;
    }

    internal static unsafe oz* kpi(oz** _It) => (oz*)*(long*)_It;

    /// <summary>
    /// Byte size for Ftuple counts, 80 per element, guarded by the same limit as kqd.
    /// </summary>
    internal static ulong kpk(ulong _Count)
    {
      if (_Count > 230584300921369395UL)
        gsy();
      return 80 * _Count;
    }

    internal static unsafe void kpq(bjh* a)
    {
    }

    internal static unsafe void kpt(bji* a)
    {
    }

    internal static unsafe void kpw(bjj* a)
    {
    }

    internal static unsafe void kqb(bit* a, Ftuple* _First, Ftuple* _Last, Ftuple* _Dest)
    {
      kqr(_First, _Last, _Dest, (biy*) a);
    }

    internal static unsafe ulong kqc(bit* a) => 230584300921369395UL;

    internal static unsafe Ftuple* kqd(biy* a, ulong _Count)
    {
      if (_Count > 230584300921369395UL)
        gsy();
      ulong _Bytes = 80 * _Count;
      void* _Ptr;
      if (_Bytes >= 4096UL)
        _Ptr = hsb(_Bytes);
      else if (_Bytes != 0UL)
        _Ptr = @new(_Bytes);
      else
        _Ptr = null;
      return (Ftuple*) _Ptr;
    }

    internal static unsafe biy* nzv(bit* a) => (biy*) a;
    internal static unsafe void kqe(bit* a, Ftuple* _First, Ftuple* _Last, Ftuple* _Dest, ge __unnamed003) => kqr(_First, _Last, _Dest, (biy*) a);

    internal static unsafe ulong kqg(biy* A_0) => 230584300921369395UL;

    internal static unsafe biy* nzx(bja* a) => (biy*) a;

    internal static unsafe LabelPoint* kqi(LabelPoint* _Arg) => _Arg;

    internal static unsafe LabelPoint* kqk(LabelPoint** _Val) => (LabelPoint*)*(long*)_Val;

    internal static unsafe Tuple* kqn(Tuple* _Arg) => _Arg;

    internal static unsafe oz* kqp(oz* _Arg) => _Arg;

    internal static unsafe Ftuple* kqs(Ftuple** _It) => (Ftuple*)*(long*)_It;

    internal static unsafe LabelPoint* kra(LabelPoint* _Arg) => _Arg;

    internal static unsafe Ftuple* krc(Ftuple* _Ptr) => _Ptr;

    internal static unsafe Tuple* kre(Tuple* _Arg) => _Arg;

    internal static unsafe void krf(biw* __unnamed000, Tuple* _Ptr, Tuple* a) => nzq(_Ptr, a);

    internal static unsafe oz* krg(oz* _Arg) => _Arg;

    internal static unsafe void krh(alm* __unnamed000, oz* _Ptr, oz* a) => nyn(_Ptr, a);

    internal static unsafe Ftuple* kri(Ftuple* _Arg) => _Arg;

    internal static unsafe void* krq(Ftuple* _It) => (void*) _It;

    internal static unsafe Ftuple* krr(Ftuple* _Arg) => _Arg;

    internal static unsafe void krs(biy* __unnamed000, Ftuple* _Ptr, Ftuple* a) => nzr(_Ptr, a);

    /// <summary>
    /// Placement form: returns _Where unchanged and allocates nothing, so construction happens in
    /// memory the caller already owns.
    /// </summary>
    internal static unsafe void* @new(
      ulong __unnamed000,
      void* _Where,
      bc.__clr_placement_new_t __unnamed002)
    {
      return _Where;
    }

    internal static unsafe void delete(
      void* A_0,
      void* A_1,
      bc.__clr_placement_new_t A_2)
    {
    }

    internal static unsafe void* @new(
      ulong __unnamed000,
      void* _Where,
      ah.__clr_placement_new_t __unnamed002)
    {
      return _Where;
    }

    internal static unsafe void delete(
      void* A_0,
      void* A_1,
      ah.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Forwards to roundf for a float result without widening to double.
    /// </summary>
    internal static float round(float _Xx)
    {
      return roundf(_Xx);
    }

    /// <summary>
    /// Calls jgb on the object with double.MaxValue and returns the same pointer.
    /// </summary>
    internal static unsafe ja* ksj(ja* a)
    {
      jgb(a, double.MaxValue);
      return a;
    }

    internal static unsafe void ksm(PairwisePotential* a)
    {
    }

    /// <summary>
    /// Evaluates a degree-7 polynomial in x in nested Horner form, using double arithmetic before
    /// narrowing to float; ksv(0) is exactly 1.
    /// </summary>
    internal static float ksv(float x)
    {
      return (float) (1.0 - (1.0 - (0.49999991059303284 - (0.16666530072689056 - (0.04165734723210335 - (0.008301359601318836 - (0.0013298819540068507 - (double) x * 0.00014131609350442886) * (double) x) * (double) x) * (double) x) * (double) x) * (double) x) * (double) x);
    }

    /// <summary>
    /// Folds the sign into a flag, shrinks the argument into the range where ksv is used, then
    /// undoes the shrinking by repeated squaring.
    /// </summary>
    internal static float ksw(float x)
    {
      bool flag = true;
      // Negative input clears the flag, so the final value is returned as is; non-negative input
      // returns its reciprocal.
      if ((double) x < 0.0)
      {
        flag = false;
        x = -x;
      }
      // Any magnitude above 20 returns 0 at once, before the reciprocal step, whatever the sign.
      if ((double) x > 20.0)
        return 0.0f;
      int num1 = 0;
      // Each division by 8 counts as three halvings, each division by 4 below as two, and each
      // halving as one, so num1 equals the number of halvings applied.
      if ((double) x > 5.52)
      {
        do
        {
          num1 += 3;
          x *= 0.125f;
        }
        while ((double) x > 5.52);
      }
      if ((double) x > 2.76)
      {
        do
        {
          num1 += 2;
          x *= 0.25f;
        }
        while ((double) x > 2.76);
      }
      // Worked case x = 3.0: the quarter step gives 0.75 with num1 = 2, then one halving gives
      // 0.375 with num1 = 3; ksv runs on 0.375 and its result is squared three times.
      if ((double) x > 0.69)
      {
        do
        {
          ++num1;
          x *= 0.5f;
        }
        while ((double) x > 0.69);
      }
      x = ksv(x);
      // One squaring per counted halving, so the result stands for the polynomial's value at the
      // unreduced argument raised through 2^num1.
      if (num1 != 0)
      {
        do
        {
          --num1;
          float num2 = x;
          x = (float) ((double) num2 * (double) num2);
        }
        while (num1 != 0);
      }
      return flag ? 1f / x : x;
    }

    /// <summary>
    /// Reads the first 8 bytes of the holder as a GuidedFilter pointer; kun does the same for blk.
    /// </summary>
    internal static unsafe GuidedFilter* ktr(ble* a) => (GuidedFilter*)*(long*)a;
    /// <summary>
    /// Indexes an array of PairwisePotential pointers stored at the holder's base, 8 bytes per
    /// slot, so _Pos 5 gives base + 40.
    /// </summary>
    internal static unsafe PairwisePotential** kua(blj* a, ulong _Pos) => (PairwisePotential**)((long)(_Pos * 8UL) + *(long*)a);

    internal static unsafe PairwisePotential** kud(blj* a) => (PairwisePotential**)*(long*)a;

    internal static unsafe void kue(blj* a, PairwisePotential** _Val) => kuf(a, _Val);

    internal static unsafe void kuh(blj* a) => kuq(a);

    internal static unsafe GuidedFilter* kun(blk* a) => (GuidedFilter*)*(long*)a;

    internal static unsafe bll* kuo(blj* a) => (bll*) a;

    internal static unsafe void kup(
      blj* a,
      PairwisePotential** A_0,
      PairwisePotential** A_1)
    {
    }

    internal static unsafe bll* kur(blm* a) => (bll*) a;

    internal static unsafe void kus(blj* a, PairwisePotential** _First, PairwisePotential** _Last)
    {
    }

    internal static unsafe PairwisePotential** kvf(PairwisePotential** _Arg) => _Arg;

    internal static unsafe PairwisePotential** kvg(PairwisePotential** _Ptr) => _Ptr;

    /// <summary>
    /// Copies the pointer value into the slot; the allocator argument is unused, and kxa does the
    /// same.
    /// </summary>
    internal static unsafe void kvh(bll* __unnamed000, PairwisePotential** _Ptr, PairwisePotential** a) => *(long*)_Ptr = *(long*)a;

    internal static unsafe void kvk(PairwisePotential** _First, PairwisePotential** _Last, bll* _Al)
    {
    }

    internal static unsafe void kvr(
      blj* a,
      PairwisePotential** _First,
      PairwisePotential** _Last,
      PairwisePotential** _Dest)
    {
      kwe(_First, _Last, _Dest, (bll*) a);
    }

    internal static unsafe PairwisePotential** kvs(
      blj* a,
      PairwisePotential** _First,
      PairwisePotential** _Last,
      PairwisePotential** _Dest)
    {
      return kwe(_First, _Last, _Dest, (bll*) a);
    }

    internal static unsafe ulong kvt(blj* a) => 2305843009213693951UL;

    internal static unsafe PairwisePotential** kvu(bll* a, ulong _Count)
    {
      if (_Count > 2305843009213693951UL)
        gsy();
      ulong _Bytes = 8 * _Count;
      void* _Ptr;
      if (_Bytes >= 4096UL)
        _Ptr = hsb(_Bytes);
      else if (_Bytes != 0UL)
        _Ptr = @new(_Bytes);
      else
        _Ptr = null;
      return (PairwisePotential**) _Ptr;
    }

    internal static unsafe bll* kvv(bll* a) => a;

    internal static unsafe bll* nzy(blj* a) => (bll*) a;

    internal static unsafe void kvw(
      blj* a,
      PairwisePotential** _First,
      PairwisePotential** _Last,
      PairwisePotential** _Dest,
      ge __unnamed003)
    {
      kwe(_First, _Last, _Dest, (bll*) a);
    }

    internal static unsafe ulong kvy(bll* A_0) => 2305843009213693951UL;

    internal static unsafe bll* nzz(blm* a) => (bll*) a;

    /// <summary>
    /// Widening conversions only; byte and float values convert to float and double exactly.
    /// </summary>
    internal static float kwa(byte v) => v;

    internal static double kwb(float v) => v;

    internal static double kwb(byte v) => v;

    internal static unsafe void* kwd(PairwisePotential** _It) => (void*) _It;

    internal static unsafe PairwisePotential** kwf(PairwisePotential*** _It) => (PairwisePotential**)*(long*)_It;

    internal static unsafe void kwi(blp* a)
    {
    }

    internal static unsafe void kwl(float** _First, float** _Last)
    {
    }

    internal static unsafe PairwisePotential** kwo(PairwisePotential** _Arg) => _Arg;

    internal static unsafe PairwisePotential** kwq(PairwisePotential*** _Val) => (PairwisePotential**)*(long*)_Val;

    internal static double kwb(double v) => v;

    internal static unsafe PairwisePotential** kwz(PairwisePotential** _Arg) => _Arg;

    internal static unsafe void kxa(bll* __unnamed000, PairwisePotential** _Ptr, PairwisePotential** a) => *(long*)_Ptr = *(long*)a;

    /// <summary>
    /// Widens the int count to ulong and forwards to the ulong overload of the vector destructor
    /// helper.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void __ehvec_dtor(
      void* ptr,
      ulong size,
      int count,
      delegate*<void*, void> destructor)
    {
      __ehvec_dtor(ptr, size, (ulong) count, destructor);
    }

    /// <summary>
    /// Same widening for the constructor helper, passing both the constructor and the destructor
    /// used if construction fails.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void __ehvec_ctor(
      void* ptr,
      ulong size,
      int count,
      delegate*<void*, void> constructor,
      delegate*<void*, void> destructor)
    {
      __ehvec_ctor(ptr, size, (ulong) count, constructor, destructor);
    }

    /// <summary>
    /// Turns the stored native pointer gox back into its GCHandle and returns it boxed; null is
    /// returned while gox is unset.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ValueType kxi()
    {
      if (gox != null)
      {
        IntPtr ptr = new IntPtr(gox);
        return GCHandle.FromIntPtr(ptr);
      }
      return null;
    }

    /// <summary>
    /// Clears gox before handing the value to kxk, so kxi returns null until kxk records a new
    /// handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void kxj(object value)
    {
      gox = (void*) 0;
      kxk(value);
    }

    /// <summary>
    /// Reports whether the lock object returned by kxl exists.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kxn() => kxl() != null;

    /// <summary>
    /// Takes a reference on the shared lock object: the first caller creates it and zeroes goy,
    /// then every call adds one.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void kxo()
    {
      if (!kxn())
      {
        kxj(new object());
        goy = 0;
      }
      ++goy;
    }

    /// <summary>
    /// Drops a reference; only the call that brings goy back to zero calls kxm.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void kxp()
    {
      --goy;
      if (goy != 0)
        return;
      kxm();
    }

    /// <summary>
    /// kxq and kxr enter and exit the monitor of the same kxl object and must be called in matched
    /// pairs on one thread.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void kxq() => Monitor.Enter(kxl());

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void kxr() => Monitor.Exit(kxl());

    /// <summary>
    /// Locks only when the lock object exists and returns whether it did, so a caller knows whether
    /// to call kxt later.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kxs()
    {
      bool flag = false;
      if (kxn())
      {
        kxq();
        flag = true;
      }
      return flag;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kxt()
    {
      bool flag = false;
      if (kxn())
      {
        kxr();
        flag = true;
      }
      return flag;
    }

    /// <summary>
    /// Takes a reference and reports whether the lock object is now present.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kxu()
    {
      kxo();
      return kxn();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void kxv()
    {
      kxp();
    }

    /// <summary>
    /// Sets up the exit callback list when kxu succeeds: returns 1 on success, 0 otherwise.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
      bool flag = true;
      int num = 0;
      if (kxu() == flag)
      {
        // 256 bytes hold 32 eight-byte entries, matching the capacity stored in gow below.
        IntPtr num1 = Marshal.AllocHGlobal(256);
        gov = (delegate*<void>*) EncodePointer(num1.ToPointer());
        // Begin and end start equal, which marks the list as empty; the stored pointer is encoded
        // with EncodePointer.
        goz = gov;
        gow = 32UL;
        num = 1;
      }
      return num;
    }

    /// <summary>
    /// Same setup for the per-appdomain list, but it returns 1 even when kxu fails and no list is
    /// made.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
      if (kxu() == true)
      {
        IntPtr num = Marshal.AllocHGlobal(256);
        __onexitbegin_app_domain = (delegate*<void>*) EncodePointer(num.ToPointer());
        __onexitend_app_domain = __onexitbegin_app_domain;
        __exit_list_size_app_domain = 32UL;
      }
      return 1;
    }

    /// <summary>
    /// Throws an exception carrying both the original load failure and the exception raised while
    /// handling it.
    /// </summary>
    internal static void kxw(Exception innerException, Exception nestedException)
    {
      throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Throws a ModuleLoadException carrying the given message; the next overload also attaches an
    /// inner exception.
    /// </summary>
    internal static void kxx(string errorMessage)
    {
      throw new ModuleLoadException(errorMessage);
    }

    internal static void kxx(string errorMessage, Exception innerException)
    {
      throw new ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Registers the handler with ModuleUninitializer so it runs at unload; kyu uses it for kyz.
    /// </summary>
    internal static void kxy(EventHandler handler)
    {
      ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Reasons 0 and 1 are process detach and attach in DllMain numbering; managed code is allowed
    /// only for other reasons.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
      switch (__scrt_native_dllmain_reason)
      {
        case 0:
        case 1:
          return false;
        default:
          return true;
      }
    }

    /// <summary>
    /// Keeps a boxed constant alive and always returns 0.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe int kyc(void* cookie)
    {
      GC.KeepAlive(int.MaxValue);
      return 0;
    }

    /// <summary>
    /// True when kyd holds and gqe is clear, or when kye holds, gqk is clear and native startup
    /// state is 0.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kyf() => kyd() && !gqe || kye() && !gqk && __scrt_current_native_startup_state == 0;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kyg() => gqc;

    /// <summary>
    /// kyi through kyo put single flags and progress states back to their starting values.
    /// </summary>
    internal static void kyi() => gqg = 0;

    internal static void kyj() => gpx = 0;

    internal static void kyk() => gqi = false;

    internal static void kyl() => gqj = Progress.NotStarted;

    internal static void kym() => gpz = Progress.NotStarted;

    internal static void kyn() => gql = Progress.NotStarted;

    internal static void kyo() => gqb = Progress.NotStarted;

    /// <summary>
    /// Sets the failure message through kzf before calling kyh, so a failure inside kyh reports
    /// this message.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe void kyq(LanguageSupport* a)
    {
      kzf((_LanguageSupport*) a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
      kyh();
    }

    /// <summary>
    /// Records the message for registration failures, then registers kyz to run on unload.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void kyu(LanguageSupport* a)
    {
      kzf((_LanguageSupport*) a, "The C++ module failed to load during registration for the unload events.\n");
      kxy(kyz);
    }

    [SecurityCritical]
    internal static void kyw()
    {
      _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callbacks, then clears gqe and gqk; _cexit runs, and native startup state is
    /// reset, only when gqh was set.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int kyx(void* cookie)
    {
      _exit_callback();
      gqe = false;
      if (gqh)
      {
        _cexit();
        __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
        gqh = false;
      }
      gqk = false;
      return 0;
    }

    /// <summary>
    /// Unload handler that acts only when gqg is set and only for the first caller, since
    /// Interlocked.Exchange sets gpx to 1 and later callers see 1.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [PrePrepareMethod]
    internal static void kyz(object A_0, EventArgs A_1)
    {
      if (gqg == 0 || Interlocked.Exchange(ref gpx, 1) != 0)
        return;
      // The app exit callback always runs, but kyy follows only when this decrement brings gqf to
      // zero.
      int num = Interlocked.Decrement(ref gqf) == 0 ? 1 : 0;
      kyw();
      if (num == 0)
        return;
      kyy();
    }

    /// <summary>
    /// Same decrement-and-callback sequence as kyz, without the gqg and gpx gate, used while a load
    /// failure is being handled.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void kza(
      LanguageSupport* a,
      Exception innerException)
    {
      try
      {
        int num = Interlocked.Decrement(ref gqf) == 0 ? 1 : 0;
        kyw();
        if (num == 0)
          return;
        kyy();
      }
      catch (Exception ex)
      {
        // Any exception here is wrapped with the original innerException by kxw and rethrown.
        kxw(innerException, ex);
      }
    }

    /// <summary>
    /// Initializes the wrapped _LanguageSupport through kzh and returns the same pointer.
    /// </summary>
    [SecurityCritical]
    internal static unsafe LanguageSupport* kzb(LanguageSupport* a)
    {
      kzh((_LanguageSupport*) a);
      return a;
    }

    /// <summary>
    /// Tears down the wrapped _LanguageSupport through kzg.
    /// </summary>
    [SecurityCritical]
    internal static unsafe void kzc(LanguageSupport* a)
    {
      kzg((_LanguageSupport*) a);
    }
}
