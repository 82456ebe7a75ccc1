/*
 * Reports a native allocation size as GC pressure when constructed, and withdraws it when the
 * reference count falls back to zero. Sizes above 8192 bytes go through MemoryPressure, and
 * smaller ones go straight to the GC. GC.AddMemoryPressure rejects sizes that are not positive.
 */
using System;
using System.Security;
using System.Threading;

namespace Telranix.SolneVo.Imaging;

/// <summary>Protected MIL memory pressure handle.</summary>
public class SafeMILHandleMemoryPressure
{
	private long _gcPressure;

	/// <summary>
	/// Starts at zero, so each Release must follow an AddRef; the pressure is withdrawn only when a
	/// decrement lands exactly on zero.
	/// </summary>
	private int _refCount;

	/// <summary>Constructor</summary>
	[SecurityCritical]
	public SafeMILHandleMemoryPressure(long gcPressure)
	{
		_gcPressure = gcPressure;
		_refCount = 0;
		if (_gcPressure > 8192L)
		{
			MemoryPressure.Add(_gcPressure);
		}
		else
		{
			GC.AddMemoryPressure(_gcPressure);
		}
	}

	/// <summary>Add a reference</summary>
	public void AddRef()
	{
		Interlocked.Increment(ref _refCount);
	}

	/// <summary>Release the reference</summary>
	[SecurityCritical]
	public void Release()
	{
		// The same 8192 threshold as in the constructor routes the removal back to wherever the
		// size was added.
		if (Interlocked.Decrement(ref _refCount) == 0)
		{
			if (_gcPressure > 8192L)
			{
				MemoryPressure.Remove(_gcPressure);
			}
			else
			{
				GC.RemoveMemoryPressure(_gcPressure);
			}
			_gcPressure = 0L;
		}
	}
}
