internal partial class Module1
{
	/// <summary>
	/// Has no managed body. The Unmanaged implementation flag places its code outside the runtime.
	/// The destroy-then-free helpers below (iyv, jhp, jcy) call it with the object's byte size, 24
	/// or 96.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged), System.Security.SuppressUnmanagedCodeSecurity]
	internal extern unsafe static void delete(void* p0, ulong p1);

	/// <summary>
	/// Empty body: the range from _First to _Last is not read or written, so a call changes no
	/// memory.
	/// </summary>
	internal unsafe static void iku(std.aol* a, anp.Vtx** _First, anp.Vtx** _Last)
	{
	}

	/// <summary>
	/// Reinterprets the pointer without reading or moving anything. The same address comes back
	/// under another type, as in the other single-cast helpers here such as ikz, ilc, nyb to nyg,
	/// ixi and jfw.
	/// </summary>
	internal unsafe static std.aon* ikw(std.aop* a)
	{
		return (std.aon*)a;
	}

	internal unsafe static void ikx(std.aoj* a, anp.Edge* _First, anp.Edge* _Last)
	{
	}

	internal unsafe static std.aoq* ikz(std.aok* a)
	{
		return (std.aoq*)a;
	}

	internal unsafe static void ila(std.aok* a, anp.Vtx* _First, anp.Vtx* _Last)
	{
	}

	internal unsafe static std.aoq* ilc(std.aor* a)
	{
		return (std.aoq*)a;
	}

	/// <summary>
	/// Narrows to float, so extra precision is rounded away and doubles beyond float range become
	/// infinity. The byte overload below is exact for all 256 values.
	/// </summary>
	internal static float ilf(double v)
	{
		return (float)v;
	}

	internal static float ilf(byte v)
	{
		return (float)v;
	}

	/// <summary>
	/// Widens the byte through uint to double; every value from 0 to 255 converts exactly, for
	/// example 200 gives 200.0.
	/// </summary>
	internal static double ilh(byte v)
	{
		return (uint)v;
	}

	internal unsafe static anp.Vtx** ili(anp.Vtx** _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void ilj(std.aom* __unnamed000, anp.Vtx** _Ptr)
	{
	}

	internal unsafe static anp.Vtx** ilk(anp.Vtx** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Ignores its first argument and copies the 8-byte pointer stored at a into the slot at _Ptr.
	/// Afterwards both slots hold the same Vtx address, and nothing is allocated or released.
	/// </summary>
	internal unsafe static void ill(std.aom* __unnamed000, anp.Vtx** _Ptr, anp.Vtx** a)
	{
		*(long*)_Ptr = *(long*)a;
	}

	internal unsafe static anp.Edge* ilp(anp.Edge* _Arg)
	{
		return _Arg;
	}

	internal unsafe static anp.Edge* ilq(anp.Edge* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void ilw(anp.Vtx** _First, anp.Vtx** _Last, std.aom* _Al)
	{
	}

	internal unsafe static void ilx(anp.Edge* _First, anp.Edge* _Last, std.aon* _Al)
	{
	}

	internal unsafe static void ily(anp.Vtx* _First, anp.Vtx* _Last, std.aoq* _Al)
	{
	}

	/// <summary>
	/// Forwards the copy of the range into _Dest to inx, passing a reinterpreted as the std.aom
	/// pointer inx takes. imf makes the same call but returns inx's result, and ina adds a tag
	/// argument that is not read.
	/// </summary>
	internal unsafe static void ime(std.aol* a, anp.Vtx** _First, anp.Vtx** _Last, anp.Vtx** _Dest)
	{
		inx(_First, _Last, _Dest, (std.aom*)a);
	}

	internal unsafe static anp.Vtx** imf(std.aol* a, anp.Vtx** _First, anp.Vtx** _Last, anp.Vtx** _Dest)
	{
		return inx(_First, _Last, _Dest, (std.aom*)a);
	}

	/// <summary>
	/// Returns the fixed ceiling on element count that imi enforces; inc reports the same value.
	/// </summary>
	internal unsafe static ulong imh(std.aol* a)
	{
		return 2305843009213693951ul;
	}

	/// <summary>
	/// Allocates room for _Count Vtx pointers of 8 bytes each. At the ceiling checked first, _Count
	/// * 8 is 2^64 − 8, so the multiplication cannot wrap for any count that passes.
	/// </summary>
	internal unsafe static anp.Vtx** imi(std.aom* a, ulong _Count)
	{
		// Counts above the ceiling are passed to gsy before any size is computed.
		if (_Count > 2305843009213693951ul)
		{
			gsy();
		}

		ulong num = _Count * 8;
		void* result;
		// The byte size picks the route. 600 pointers need 4800 bytes and go to hsb, and 100
		// pointers need 800 bytes and go to @new. A count of zero yields null without calling
		// either.
		if (num >= 4096)
		{
			result = hsb(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}

		return (anp.Vtx**)result;
	}

	internal unsafe static std.aom* imj(std.aom* a)
	{
		return a;
	}

	internal unsafe static void imo(std.aoj* a, anp.Edge* _First, anp.Edge* _Last, anp.Edge* _Dest)
	{
		inz(_First, _Last, _Dest, (std.aon*)a);
	}

	internal unsafe static anp.Edge* imp(std.aoj* a, anp.Edge* _First, anp.Edge* _Last, anp.Edge* _Dest)
	{
		return inz(_First, _Last, _Dest, (std.aon*)a);
	}

	/// <summary>
	/// Hands the _Count slots at _Dest to iob with a reinterpreted; the tag argument is not read.
	/// </summary>
	internal unsafe static anp.Edge* imq(std.aoj* a, anp.Edge* _Dest, ulong _Count, std._Value_init_tag __unnamed002)
	{
		return iob(_Dest, _Count, (std.aon*)a);
	}

	/// <summary>
	/// Returns the same count ceiling that imt checks.
	/// </summary>
	internal unsafe static ulong imr(std.aoj* a)
	{
		return 1537228672809129301ul;
	}

	internal unsafe static anp.Edge* imt(std.aon* a, ulong _Count)
	{
		if (_Count > 1537228672809129301ul)
		{
			gsy();
		}

		ulong num = _Count * 12;
		void* result;
		if (num >= 4096)
		{
			result = hsb(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}

		return (anp.Edge*)result;
	}

	internal unsafe static std.aon* imu(std.aon* a)
	{
		return a;
	}

	/// <summary>
	/// Empty body; neither pointer is touched.
	/// </summary>
	internal unsafe static void imw(std.aok* a, anp.Vtx* A_0, anp.Vtx* A_1)
	{
	}

	internal unsafe static anp.Vtx* imx(std.aok* a, anp.Vtx* _Dest, ulong _Count, std._Value_init_tag __unnamed002)
	{
		return iod(_Dest, _Count, (std.aoq*)a);
	}

	internal unsafe static std.aoq* imz(std.aoq* a)
	{
		return a;
	}

	internal unsafe static std.aom* nyb(std.aol* a)
	{
		return (std.aom*)a;
	}

	internal unsafe static void ina(std.aol* a, anp.Vtx** _First, anp.Vtx** _Last, anp.Vtx** _Dest, std.ge __unnamed003)
	{
		inx(_First, _Last, _Dest, (std.aom*)a);
	}

	internal unsafe static ulong inc(std.aom* A_0)
	{
		return 2305843009213693951ul;
	}

	internal unsafe static std.aon* nyc(std.aoj* a)
	{
		return (std.aon*)a;
	}

	internal unsafe static void ind(std.aoj* a, anp.Edge* _First, anp.Edge* _Last, anp.Edge* _Dest, std.ge __unnamed003)
	{
		inz(_First, _Last, _Dest, (std.aon*)a);
	}

	internal unsafe static ulong ing(std.aon* A_0)
	{
		return 1537228672809129301ul;
	}

	/// <summary>
	/// Returns the ceiling that ino checks; inn reports the same value.
	/// </summary>
	internal unsafe static ulong inj(std.aok* a)
	{
		return 576460752303423487ul;
	}

	internal unsafe static std.aom* nyd(std.aoo* a)
	{
		return (std.aom*)a;
	}

	internal unsafe static std.aon* nye(std.aop* a)
	{
		return (std.aon*)a;
	}

	internal unsafe static std.aoq* nyf(std.aok* a)
	{
		return (std.aoq*)a;
	}

	internal unsafe static void inm(std.aok* a, anp.Vtx* _First, anp.Vtx* _Last, anp.Vtx* _Dest)
	{
		ioe(_First, _Last, _Dest, (std.aoq*)a);
	}

	internal unsafe static ulong inn(std.aoq* A_0)
	{
		return 576460752303423487ul;
	}

	internal unsafe static anp.Vtx* ino(std.aoq* a, ulong _Count)
	{
		if (_Count > 576460752303423487ul)
		{
			gsy();
		}

		ulong num = _Count * 32;
		void* result;
		if (num >= 4096)
		{
			result = hsb(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}

		return (anp.Vtx*)result;
	}

	internal unsafe static std.aoq* nyg(std.aor* a)
	{
		return (std.aoq*)a;
	}

	internal unsafe static void inp(std.aok* a, anp.Vtx* _First, anp.Vtx* _Last, anp.Vtx* _Dest, std.ge __unnamed003)
	{
		ioe(_First, _Last, _Dest, (std.aoq*)a);
	}

	internal unsafe static void* ins(anp.Vtx** _It)
	{
		return _It;
	}

	internal unsafe static void* inv(anp.Edge* _It)
	{
		return _It;
	}

	/// <summary>
	/// Reads the 8-byte pointer stored at _It and returns it as a Vtx**. ioa, iof, ioz, ipd, ipk,
	/// iso, izt, jbc and jbh use the same read.
	/// </summary>
	internal unsafe static anp.Vtx** iny(anp.Vtx*** _It)
	{
		return (anp.Vtx**)*(long*)_It;
	}

	internal unsafe static anp.Edge* ioa(anp.Edge** _It)
	{
		return (anp.Edge*)*(long*)_It;
	}

	/// <summary>
	/// Returns the byte size of _Count 12-byte elements, for example 5 gives 60, after the same
	/// guard as imt; it allocates nothing.
	/// </summary>
	internal static ulong ioc(ulong _Count)
	{
		if (_Count > 1537228672809129301ul)
		{
			gsy();
		}

		return _Count * 12;
	}

	internal unsafe static anp.Vtx* iof(anp.Vtx** _It)
	{
		return (anp.Vtx*)*(long*)_It;
	}

	/// <summary>
	/// Empty body; the object at a is left as it is, as in iol and ioo.
	/// </summary>
	internal unsafe static void ioi(std.apk* a)
	{
	}

	internal unsafe static void iol(std.apl* a)
	{
	}

	internal unsafe static void ioo(std.apm* a)
	{
	}

	internal unsafe static anp.Vtx** iox(anp.Vtx** _Arg)
	{
		return _Arg;
	}

	internal unsafe static anp.Vtx** ioz(anp.Vtx*** _Val)
	{
		return (anp.Vtx**)*(long*)_Val;
	}

	internal unsafe static anp.Edge* ipb(anp.Edge* _Arg)
	{
		return _Arg;
	}

	internal unsafe static anp.Edge* ipd(anp.Edge** _Val)
	{
		return (anp.Edge*)*(long*)_Val;
	}

	internal unsafe static anp.Vtx* iph(anp.Vtx* _Arg)
	{
		return _Arg;
	}

	internal unsafe static anp.Vtx* ipi(anp.Vtx* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static anp.Vtx* ipk(anp.Vtx** _Val)
	{
		return (anp.Vtx*)*(long*)_Val;
	}

	internal unsafe static anp.Vtx** ips(anp.Vtx** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ipt(std.aom* __unnamed000, anp.Vtx** _Ptr, anp.Vtx** a)
	{
		*(long*)_Ptr = *(long*)a;
	}

	internal unsafe static anp.Edge* ipu(anp.Edge* _Arg)
	{
		return _Arg;
	}

	internal unsafe static anp.Vtx* ipy(anp.Vtx* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void* iqa(anp.Vtx* _It)
	{
		return _It;
	}

	/// <summary>
	/// Allocates nothing: it returns _Where untouched, so construction happens in memory the caller
	/// already holds. The matching delete with the same tag type has an empty body.
	/// </summary>
	internal unsafe static void* @new(ulong __unnamed000, void* _Where, ae.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void delete(void* A_0, void* A_1, ae.__clr_placement_new_t A_2)
	{
	}

	internal static float log(float _Xx)
	{
		return logf(_Xx);
	}

	/// <summary>
	/// Counts neighbour pairs on a width × height grid. For N == 4 the formula reduces to 2·w·h − w
	/// − h, which equals (w−1)·h + w·(h−1). For w = 3 and h = 2 it gives (4+4−5)·3 − 2 = 7.
	/// Dividing by 1 leaves values unchanged.
	/// </summary>
	internal static int GetEdgeCount(int width, int height, int N)
	{
		if (N == 4)
		{
			return ((4 + height * 2 - 5) * width) / 1 - height;
		}

		// Any N other than 4 lands here. The formula reduces to 4·w·h − 3·w − 3·h + 2, the N == 4
		// total plus 2·(w−1)·(h−1). For w = 3 and h = 2 it gives (4+8−7)·3 − 6 + 2 = 11, that is 7
		// + 4. Zero width is not special-cased: width 0, height 5 and N = 4 return −5.
		return ((4 + height * 4 - 7) * width / 1) - height * 3 + 2;
	}

	/// <summary>
	/// The first 8 bytes of a hold the base pointer and elements are 12 bytes apart, so _Pos 3 is
	/// base + 36. _Pos is not compared with any size here.
	/// </summary>
	internal unsafe static cv.ye* iqh(std.aqg* a, ulong _Pos)
	{
		return (cv.ye*)((long)(_Pos * 12) + *(long*)a);
	}

	/// <summary>
	/// Copies only the base pointer stored at a into b and returns b, giving a position at element
	/// 0. isx does the same with an offset.
	/// </summary>
	internal unsafe static std.app* iql(std.aqg* a, std.app* b)
	{
		*(long*)b = *(long*)a;
		return b;
	}

	internal unsafe static cv.ye* iqm(std.aqg* a)
	{
		return (cv.ye*)*(long*)a;
	}

	internal unsafe static void iqo(std.aqg* a, cv.ye* _Val)
	{
		iqp(a, _Val);
	}

	internal unsafe static void iqr(std.aqg* a)
	{
		ira(a);
	}

	internal unsafe static cv.iy* iqu(std.oz* a)
	{
		return (cv.iy*)*(long*)a;
	}

	/// <summary>
	/// Stores A_0 into the first 8 bytes of a and returns a; the container argument is not read.
	/// iqw does the same for std.apq.
	/// </summary>
	internal unsafe static std.app* iqv(std.app* a, cv.ye* A_0, std._Container_base0* A_1)
	{
		*(long*)a = (long)A_0;
		return a;
	}

	internal unsafe static std.apq* iqw(std.apq* a, cv.ye* _Parg, std._Container_base0* _Pvector)
	{
		*(long*)a = (long)_Parg;
		return a;
	}

	internal unsafe static std.aqh* iqx(std.aqg* a)
	{
		return (std.aqh*)a;
	}

	internal unsafe static void iqy(std.aqg* a, cv.ye* A_0, cv.ye* A_1)
	{
	}

	/// <summary>
	/// Returns the ceiling that irj checks; iri reports the same value.
	/// </summary>
	internal unsafe static ulong irc(std.aqg* a)
	{
		return 1537228672809129301ul;
	}

	internal unsafe static std.aqh* ire(std.aqi* a)
	{
		return (std.aqh*)a;
	}

	internal unsafe static std.aqh* nyh(std.aqg* a)
	{
		return (std.aqh*)a;
	}

	internal unsafe static void irg(std.aqg* a, cv.ye* _First, cv.ye* _Last)
	{
	}

	internal unsafe static void irh(std.aqg* a, cv.ye* _First, cv.ye* _Last, cv.ye* _Dest)
	{
		isn(_First, _Last, _Dest, (std.aqh*)a);
	}

	internal unsafe static ulong iri(std.aqh* A_0)
	{
		return 1537228672809129301ul;
	}

	internal unsafe static cv.ye* irj(std.aqh* a, ulong _Count)
	{
		if (_Count > 1537228672809129301ul)
		{
			gsy();
		}

		ulong num = _Count * 12;
		void* result;
		if (num >= 4096)
		{
			result = hsb(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}

		return (cv.ye*)result;
	}

	internal unsafe static std.aqh* nyi(std.aqi* a)
	{
		return (std.aqh*)a;
	}

	internal unsafe static void irl(std.aqg* a, cv.ye* _First, cv.ye* _Last, cv.ye* _Dest, std.ew __unnamed003)
	{
		isn(_First, _Last, _Dest, (std.aqh*)a);
	}

	internal unsafe static cv.ye* irt(std.app* _It)
	{
		return (cv.ye*)*(long*)_It;
	}

	internal unsafe static std.aql* ise(std.aql* _Val)
	{
		return _Val;
	}

	internal unsafe static cv.ye* isf(cv.ye* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static cv.ye* isg(cv.ye* _Arg)
	{
		return _Arg;
	}

	internal unsafe static cv.ye* ish(cv.ye* _Arg)
	{
		return _Arg;
	}

	internal unsafe static cv.ye* isi(cv.ye* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void ism(cv.ye* _First, cv.ye* _Last, std.aqh* _Al)
	{
	}

	internal unsafe static cv.ye* iso(cv.ye** _It)
	{
		return (cv.ye*)*(long*)_It;
	}

	internal unsafe static void isq(std.aqm* a)
	{
	}

	internal unsafe static void iss(std.aok* a, anp.Vtx* _Val)
	{
		ist(a, _Val);
	}

	internal unsafe static cv.ye* isv(std.app* a)
	{
		return (cv.ye*)*(long*)a;
	}

	/// <summary>
	/// Writes base + _Offset × 12 into b and returns b. For example, offset 4 from base 1000 gives
	/// 1048, matching the addressing in iqh.
	/// </summary>
	internal unsafe static std.app* isx(std.aqg* a, std.app* b, ulong _Offset)
	{
		*(long*)b = ((long)_Offset * 12) + *(long*)a;
		return b;
	}

	internal unsafe static cv.ye* isz(std.aqg* a, cv.ye* _First, cv.ye* _Last, cv.ye* _Dest)
	{
		return ito(_First, _Last, _Dest, (std.aqh*)a);
	}

	internal unsafe static std.aqh* ita(std.aqh* a)
	{
		return a;
	}

	internal static float ite(double v)
	{
		return (float)v;
	}

	internal static float ite(byte v)
	{
		return (float)v;
	}

	internal unsafe static void itf(std.app* _First, std.app* _Last)
	{
	}

	internal static double iti(byte v)
	{
		return (uint)v;
	}

	internal unsafe static void* itj(cv.ye* _It)
	{
		return _It;
	}

	internal unsafe static anp.Vtx* itl(anp.Vtx* _Arg)
	{
		return _Arg;
	}

	internal unsafe static anp.Vtx* itq(std.aok* a, anp.Vtx* _First, anp.Vtx* _Last, anp.Vtx* _Dest)
	{
		return ioe(_First, _Last, _Dest, (std.aoq*)a);
	}

	internal unsafe static cv.ye* itt(std.aqg* a, cv.ye* _First, cv.ye* _Last, cv.ye* _Dest)
	{
		return isn(_First, _Last, _Dest, (std.aqh*)a);
	}

	internal unsafe static cv.ye* itw(cv.ye* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void* @new(ulong __unnamed000, void* _Where, ao.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void delete(void* A_0, void* A_1, ao.__clr_placement_new_t A_2)
	{
	}

	internal unsafe static void* @new(ulong __unnamed000, void* _Where, ap.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void delete(void* A_0, void* A_1, ap.__clr_placement_new_t A_2)
	{
	}

	/// <summary>
	/// Returns a pointer to the i-th int in the array whose address sits in the first 8 bytes of
	/// the MatSize; i = 2 gives that address + 8. i is widened to long before scaling, so a
	/// negative i points before the array.
	/// </summary>
	internal unsafe static int* ivc(cv.MatSize* a, int i)
	{
		return (int*)(i * 4L + *(long*)a);
	}

	internal unsafe static void* @new(ulong __unnamed000, void* _Where, bd.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void delete(void* A_0, void* A_1, bd.__clr_placement_new_t A_2)
	{
	}

	internal unsafe static void* @new(ulong __unnamed000, void* _Where, at.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void delete(void* A_0, void* A_1, at.__clr_placement_new_t A_2)
	{
	}

	/// <summary>
	/// Stores the image pointer in the first 8 bytes of the component and returns the component, so
	/// later reads through a see that image. jew does the same for IntensityComp.
	/// </summary>
	internal unsafe static _IntensityComp* iwp(_IntensityComp* a, cv.nm* image)
	{
		*(long*)a = (long)image;
		return a;
	}

	/// <summary>
	/// Maps 0 to 1 and 16 to 3; every other pixelType, negative ones included, also gives 1. jbn
	/// returns 1 and 3 for flags words 0 and 16, matching these results.
	/// </summary>
	internal static int _GetBytePerPixel(int pixelType)
	{
		if (pixelType == 0)
		{
			return 1;
		}

		int result;
		if (pixelType != 16)
		{
			result = 1;
		}
		else
		{
			result = 3;
		}

		return result;
	}

	/// <summary>
	/// _Sample elements are 24 bytes apart from the base read out of a, so _Pos 2 is base + 48. iww
	/// uses the same 24-byte stride for std.atd entries.
	/// </summary>
	internal unsafe static _Sample* iws(std.atd* a, ulong _Pos)
	{
		return (_Sample*)((long)(_Pos * 24) + *(long*)a);
	}

	internal unsafe static void iwt(std.atd* a)
	{
		ixa(a);
	}

	internal unsafe static std.ate* iwv(std.ate* a)
	{
		return a;
	}

	internal unsafe static std.atd* iww(std.atc* a, ulong _Pos)
	{
		return (std.atd*)((long)(_Pos * 24) + *(long*)a);
	}

	internal unsafe static void iwx(std.atc* a, ulong _Newsize, std.atd* _Val)
	{
		ixo(a, _Newsize, _Val);
	}

	internal unsafe static void iwy(std.atc* a)
	{
		ixb(a);
	}

	/// <summary>
	/// cv.iy entries are 8 bytes apart, so _Pos 5 addresses base + 40.
	/// </summary>
	internal unsafe static cv.iy* nvr(std.oz* a, ulong _Pos)
	{
		return (cv.iy*)((long)(_Pos * 8) + *(long*)a);
	}

	internal unsafe static std.ate* ixc(std.atd* a)
	{
		return (std.ate*)a;
	}

	internal unsafe static void ixd(std.atd* a, _Sample* _First, _Sample* _Last)
	{
	}

	internal unsafe static std.atf* ixf(std.atc* a)
	{
		return (std.atf*)a;
	}

	internal unsafe static std.ate* ixi(std.atg* a)
	{
		return (std.ate*)a;
	}

	internal unsafe static std.atf* ixj(std.ath* a)
	{
		return (std.atf*)a;
	}

	internal unsafe static std.pa* ixq(std.pa* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Saves the pointer stored at _Val, overwrites it with the one stored at _New_val, and returns
	/// the saved pointer. jbe does the same for _Sample.
	/// </summary>
	internal unsafe static cv.iy* ixr(cv.iy** _Val, void** _New_val)
	{
		long old = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (cv.iy*)old;
	}

	internal unsafe static void ixt(_Sample* _First, _Sample* _Last, std.ate* _Al)
	{
	}

	/// <summary>
	/// Reads the pointer held in the first 8 bytes of a and runs ixa on it only when it is
	/// non-null. jgn mirrors this with jfq.
	/// </summary>
	internal unsafe static void ixv(std.ati* a)
	{
		ulong num = (ulong)(*(long*)a);
		if (num != 0)
		{
			ixa((std.atd*)num);
		}
	}

	/// <summary>
	/// Capacities above 768614336404564650 go to iyd first; that is the largest count whose 24-byte
	/// size fits in 64 bits, since the product is 18446744073709551600. iye then receives a and the
	/// requested capacity.
	/// </summary>
	internal unsafe static void ixx(std.atd* a, ulong _Newcapacity)
	{
		if (_Newcapacity > 768614336404564650ul)
		{
			iyd();
		}

		iye(a, _Newcapacity);
	}

	internal unsafe static _Sample* ixy(std.atd* a, _Sample* _Dest, ulong _Count, std._Value_init_tag __unnamed002)
	{
		return iyr(_Dest, _Count, (std.ate*)a);
	}

	internal unsafe static void iya(std.atc* a, std.atd* A_0, std.atd* A_1)
	{
	}

	internal unsafe static std.atd* iyb(std.atc* a, std.atd* _Dest, ulong _Count, std.atd* _Val)
	{
		return iys(_Dest, _Count, _Val, (std.atf*)a);
	}

	internal unsafe static std.atf* iyc(std.atf* a)
	{
		return a;
	}

	internal unsafe static ulong iyf(std.atd* a)
	{
		return 768614336404564650ul;
	}

	internal unsafe static std.ate* nyo(std.atd* a)
	{
		return (std.ate*)a;
	}

	internal unsafe static ulong iyg(std.ate* A_0)
	{
		return 768614336404564650ul;
	}

	internal unsafe static _Sample* iyh(std.ate* a, ulong _Count)
	{
		if (_Count > 768614336404564650ul)
		{
			gsy();
		}

		ulong num = _Count * 24;
		void* result;
		if (num >= 4096)
		{
			result = hsb(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}

		return (_Sample*)result;
	}

	internal unsafe static std.ate* nyq(std.atg* a)
	{
		return (std.ate*)a;
	}

	internal unsafe static std.ate* iyl(std.ate* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.pa* iyn(std.pa* _Arg)
	{
		return _Arg;
	}

	internal unsafe static cv.iy** iyo(cv.iy** _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.atd* iyp(std.atd* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void iyq(std.atf* __unnamed000, std.atd* _Ptr)
	{
		ixa(_Ptr);
	}

	/// <summary>
	/// Returns the byte size for _Count 24-byte elements, for example 10 gives 240, after the same
	/// ceiling check.
	/// </summary>
	internal static ulong iyt(ulong _Count)
	{
		if (_Count > 768614336404564650ul)
		{
			gsy();
		}

		return _Count * 24;
	}

	/// <summary>
	/// Runs ixa on the object, then frees its 24 bytes through the extern delete only if bit 0 of
	/// A_0 is set. With A_0 = 0 the memory stays allocated. The same pointer is returned in both
	/// cases.
	/// </summary>
	internal unsafe static void* iyv(std.atd* a, uint A_0)
	{
		ixa(a);
		if ((A_0 & 1u) != 0u)
		{
			delete(a, 24ul);
		}

		return a;
	}

	internal unsafe static void iza(std.ato* a)
	{
	}

	internal unsafe static void izf(std.atc* a, std.atd* _First, std.atd* _Last, std.atd* _Dest)
	{
		izs(_First, _Last, _Dest, (std.atf*)a);
	}

	internal unsafe static ulong izg(std.atc* a)
	{
		return 768614336404564650ul;
	}

	/// <summary>
	/// Allocates 24-byte std.atd entries with the same ceiling and 4096-byte split as iyh; a count
	/// of zero gives null.
	/// </summary>
	internal unsafe static std.atd* izh(std.atf* a, ulong _Count)
	{
		if (_Count > 768614336404564650ul)
		{
			gsy();
		}

		ulong num = _Count * 24;
		void* result;
		if (num >= 4096)
		{
			result = hsb(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}

		return (std.atd*)result;
	}

	internal unsafe static std.atf* nyp(std.atc* a)
	{
		return (std.atf*)a;
	}

	internal unsafe static void izi(std.atc* a, std.atd* _First, std.atd* _Last, std.atd* _Dest, std.ge __unnamed003)
	{
		izs(_First, _Last, _Dest, (std.atf*)a);
	}

	internal unsafe static ulong izk(std.atf* A_0)
	{
		return 768614336404564650ul;
	}

	internal unsafe static std.atf* nyr(std.ath* a)
	{
		return (std.atf*)a;
	}

	internal unsafe static std.atd* izt(std.atd** _It)
	{
		return (std.atd*)*(long*)_It;
	}

	internal unsafe static _Sample* jae(_Sample* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static std.atd* jag(std.atd* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void jah(std.atf* __unnamed000, std.atd* _Ptr, std.atd* a)
	{
		iwu(_Ptr, a);
	}

	internal unsafe static std.atd* jai(std.atd* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.ate* jaq(std.ate* a, std.ate* _Al)
	{
		return a;
	}

	internal unsafe static void* jau(_Sample* _It)
	{
		return _It;
	}

	internal unsafe static void* jav(std.atd* _It)
	{
		return _It;
	}

	internal unsafe static std.atd* jaw(std.atd* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void jax(std.atf* __unnamed000, std.atd* _Ptr, std.atd* a)
	{
		nyt(_Ptr, a);
	}

	internal unsafe static _Sample* jaz(std.atd* a, _Sample* _First, _Sample* _Last, _Sample* _Dest)
	{
		return jbb(_First, _Last, _Dest, (std.ate*)a);
	}

	internal unsafe static std.ate* jba(std.ate* _Arg)
	{
		return _Arg;
	}

	internal unsafe static _Sample* jbc(_Sample** _It)
	{
		return (_Sample*)*(long*)_It;
	}

	internal unsafe static std.ate* jbd(std.ate* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Returns the old _Sample pointer after storing the new one in its place, the same exchange as
	/// ixr.
	/// </summary>
	internal unsafe static _Sample* jbe(_Sample** _Val, void** _New_val)
	{
		long old = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (_Sample*)old;
	}

	internal unsafe static _Sample* jbh(_Sample** _Val)
	{
		return (_Sample*)*(long*)_Val;
	}

	internal unsafe static _Sample** jbj(_Sample** _Arg)
	{
		return _Arg;
	}

	internal unsafe static _Sample* jbk(_Sample* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void* @new(ulong __unnamed000, void* _Where, ab.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void delete(void* A_0, void* A_1, ab.__clr_placement_new_t A_2)
	{
	}

	/// <summary>
	/// Reads the first int of the Mat, which in OpenCV's layout is the flags word, and keeps the
	/// low three bits, its depth code. Flags 16 give 16 &amp; 7 = 0.
	/// </summary>
	internal unsafe static int jbm(cv.Mat* a)
	{
		return *(int*)a & 7;
	}

	/// <summary>
	/// Takes bits 3 to 11 of the same int and adds 1, so the result runs from 1 to 512. Flags 16
	/// give ((16 &gt;&gt; 3) &amp; 511) + 1 = 3, and flags 0 give 1.
	/// </summary>
	internal unsafe static int jbn(cv.Mat* a)
	{
		return (*(int*)a >> 3 & 511) + 1;
	}

	/// <summary>
	/// cv.Mat elements are 96 bytes apart, so _Pos 2 is base + 192. nyu computes the same address.
	/// </summary>
	internal unsafe static cv.Mat* jch(std.km* a, ulong _Pos)
	{
		return (cv.Mat*)((long)(_Pos * 96) + *(long*)a);
	}

	internal unsafe static cv.Mat* nyu(std.km* a, ulong _Pos)
	{
		return (cv.Mat*)((long)(_Pos * 96) + *(long*)a);
	}

	internal unsafe static void jcj(std.km* a)
	{
		jcl(a);
	}

	internal unsafe static std.xg* jcn(std.km* a)
	{
		return (std.xg*)a;
	}

	internal unsafe static std.xg* jcp(std.xz* a)
	{
		return (std.xg*)a;
	}

	internal unsafe static std.xg* jct(std.xg* a)
	{
		return a;
	}

	internal unsafe static cv.Mat* jcv(cv.Mat* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void jcw(std.xg* __unnamed000, cv.Mat* _Ptr)
	{
		lai(_Ptr);
	}

	/// <summary>
	/// Runs lai on the Mat, then releases its 96 bytes only when bit 0 of A_0 is set, and returns a
	/// either way.
	/// </summary>
	internal unsafe static void* jcy(cv.Mat* a, uint A_0)
	{
		lai(a);
		if ((A_0 & 1u) != 0u)
		{
			delete(a, 96ul);
		}

		return a;
	}

	internal unsafe static void* @new(ulong __unnamed000, void* _Where, ai.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void delete(void* A_0, void* A_1, ai.__clr_placement_new_t A_2)
	{
	}

	internal unsafe static std.hi* jdv(std.hi* a, std.hi* _Right)
	{
		return jdu(a, _Right);
	}

	/// <summary>
	/// When a and _Right are the same object, nothing is done. Otherwise hdx runs on a before hed
	/// reads _Right; without the check, hdx would act on the very object hed then reads. jdy makes
	/// the same two calls without this check.
	/// </summary>
	internal unsafe static std.hi* nvz(std.hi* a, std.hi* _Right)
	{
		if (a != _Right)
		{
			hdx(a);
			hed(a, _Right);
		}

		return a;
	}

	internal unsafe static void jdy(std.hi* a, std.hi* _Right, std._Equal_allocators __unnamed001)
	{
		hdx(a);
		hed(a, _Right);
	}

	internal unsafe static std.hi* jea(std.hi* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.hi* jeb(std.hi* _Val)
	{
		return _Val;
	}

	internal unsafe static void jed(std.wd* _Left, std.wd* _Right)
	{
	}

	internal unsafe static void* @new(ulong __unnamed000, void* _Where, ar.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void delete(void* A_0, void* A_1, ar.__clr_placement_new_t A_2)
	{
	}

	/// <summary>
	/// Calls jgb with double.MaxValue and returns a, so the call can be chained.
	/// </summary>
	internal unsafe static cv.ja* jev(cv.ja* a)
	{
		jgb(a, double.MaxValue);
		return a;
	}

	internal unsafe static IntensityComp* jew(IntensityComp* a, cv.nm* image)
	{
		*(long*)a = (long)image;
		return a;
	}

	/// <summary>
	/// Same mapping as _GetBytePerPixel: 16 gives 3, and 0 and every other code give 1.
	/// </summary>
	internal static int GetBytePerPixel(int pixelType)
	{
		if (pixelType == 0)
		{
			return 1;
		}

		int result;
		if (pixelType != 16)
		{
			result = 1;
		}
		else
		{
			result = 3;
		}

		return result;
	}

	/// <summary>
	/// Sample elements are 24 bytes apart, so _Pos 3 is base + 72. jfl uses the same stride for
	/// std.avp entries.
	/// </summary>
	internal unsafe static Sample* jfh(std.avp* a, ulong _Pos)
	{
		return (Sample*)((long)(_Pos * 24) + *(long*)a);
	}

	internal unsafe static void jfi(std.avp* a)
	{
		jfq(a);
	}

	internal unsafe static std.avq* jfk(std.avq* a)
	{
		return a;
	}

	internal unsafe static std.avp* jfl(std.avn* a, ulong _Pos)
	{
		return (std.avp*)((long)(_Pos * 24) + *(long*)a);
	}

	internal unsafe static void jfm(std.avn* a, ulong _Newsize, std.avp* _Val)
	{
		jgj(a, _Newsize, _Val);
	}

	internal unsafe static void jfn(std.avn* a)
	{
		jfr(a);
	}

	internal unsafe static std.avq* jft(std.avp* a)
	{
		return (std.avq*)a;
	}

	internal unsafe static void jfu(std.avp* a, Sample* _First, Sample* _Last)
	{
	}

	internal unsafe static std.avs* jfw(std.avn* a)
	{
		return (std.avs*)a;
	}

	internal unsafe static std.avq* jfz(std.avt* a)
	{
		return (std.avq*)a;
	}

	internal unsafe static std.avs* jga(std.avu* a)
	{
		return (std.avs*)a;
	}

	/// <summary>
	/// Squares in double before narrowing, so 1.5f gives 2.25f; results beyond float range become
	/// infinity.
	/// </summary>
	internal static float jgc(float a)
	{
		double num = a;
		return (float)(num * num);
	}

	/// <summary>
	/// Plain int product. In an unchecked context, any value whose magnitude exceeds 46340 wraps,
	/// since 46341 squared passes int.MaxValue.
	/// </summary>
	internal static int jgd(int a)
	{
		return a * a;
	}

	/// <summary>
	/// Widens _Left to double and raises it to _Right with Math.Pow. (2f, 3) gives 8.0, and a
	/// negative exponent gives a fraction: (2f, −1) gives 0.5.
	/// </summary>
	internal static double jgf(float _Left, int _Right)
	{
		return System.Math.Pow(_Left, _Right);
	}

	internal unsafe static void jgl(Sample* _First, Sample* _Last, std.avq* _Al)
	{
	}

	/// <summary>
	/// Runs jfq on the pointer held in the first 8 bytes of a only when that pointer is non-null.
	/// </summary>
	internal unsafe static void jgn(std.avv* a)
	{
		ulong num = (ulong)(*(long*)a);
		if (num != 0)
		{
			jfq((std.avp*)num);
		}
	}

	/// <summary>
	/// Same check as ixx: capacities whose 24-byte size would exceed 64 bits go to jgy, then jgz
	/// receives the request.
	/// </summary>
	internal unsafe static void jgq(std.avp* a, ulong _Newcapacity)
	{
		if (_Newcapacity > 768614336404564650ul)
		{
			jgy();
		}

		jgz(a, _Newcapacity);
	}

	internal unsafe static Sample* jgr(std.avp* a, Sample* _Dest, ulong _Count, std._Value_init_tag __unnamed002)
	{
		return jhm(_Dest, _Count, (std.avq*)a);
	}

	internal unsafe static void jgt(std.avn* a, std.avp* A_0, std.avp* A_1)
	{
	}

	internal unsafe static std.avp* jgu(std.avn* a, std.avp* _Dest, ulong _Count, std.avp* _Val)
	{
		return jhn(_Dest, _Count, _Val, (std.avs*)a);
	}

	internal unsafe static std.avs* jgv(std.avs* a)
	{
		return a;
	}

	/// <summary>
	/// Returns 4294967295, the largest uint, while jgx returns 0.
	/// </summary>
	internal static uint jgw()
	{
		return uint.MaxValue;
	}

	internal static uint jgx()
	{
		return 0u;
	}

	internal unsafe static ulong jha(std.avp* a)
	{
		return 768614336404564650ul;
	}

	internal unsafe static std.avq* nyx(std.avp* a)
	{
		return (std.avq*)a;
	}

	internal unsafe static ulong jhb(std.avq* A_0)
	{
		return 768614336404564650ul;
	}

	/// <summary>
	/// Same allocation as iyh for 24-byte Sample records.
	/// </summary>
	internal unsafe static Sample* jhc(std.avq* a, ulong _Count)
	{
		if (_Count > 768614336404564650ul)
		{
			gsy();
		}

		ulong num = _Count * 24;
		void* result;
		if (num >= 4096)
		{
			result = hsb(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}

		return (Sample*)result;
	}

	internal unsafe static std.avq* nyz(std.avt* a)
	{
		return (std.avq*)a;
	}

	internal unsafe static std.avq* jhi(std.avq* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.avp* jhk(std.avp* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void jhl(std.avs* __unnamed000, std.avp* _Ptr)
	{
		jfq(_Ptr);
	}

	/// <summary>
	/// Runs jfq on the object, then releases its 24 bytes only if bit 0 of A_0 is set; the pointer
	/// is returned unchanged.
	/// </summary>
	internal unsafe static void* jhp(std.avp* a, uint A_0)
	{
		jfq(a);
		if ((A_0 & 1u) != 0u)
		{
			delete(a, 24ul);
		}

		return a;
	}

	internal unsafe static void jhu(std.awc* a)
	{
	}

	internal unsafe static void jia(std.avn* a, std.avp* _First, std.avp* _Last, std.avp* _Dest)
	{
		jir(_First, _Last, _Dest, (std.avs*)a);
	}

	internal unsafe static ulong jib(std.avn* a)
	{
		return 768614336404564650ul;
	}

	/// <summary>
	/// Allocates 24-byte std.avp entries. 200 entries are 4800 bytes and go to hsb, and a count of
	/// zero gives null.
	/// </summary>
	internal unsafe static std.avp* jic(std.avs* a, ulong _Count)
	{
		if (_Count > 768614336404564650ul)
		{
			gsy();
		}

		ulong num = _Count * 24;
		void* result;
		if (num >= 4096)
		{
			result = hsb(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}

		return (std.avp*)result;
	}
}
