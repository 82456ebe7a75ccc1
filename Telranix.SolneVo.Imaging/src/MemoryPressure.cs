/*
 * Keeps a process-wide byte total updated without locks, and when an addition leaves it at 1 MiB
 * or more, forces a generation-2 collection. That collection happens if at least 850 ms passed
 * since the previous such Add, or more than 30 s passed since the last forced collection. Both
 * stopwatches start idle at zero, so the first forced collection can come only from the 850 ms
 * gap.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Telranix.SolneVo.Imaging;

/// <summary>Provides the method to add and remove memory pressure.</summary>
public static class MemoryPressure
{
	private static readonly object _syncRoot = new object();

	/// <summary>
	/// Changed only through the compare-and-swap loop in AddToTotal; ProcessAdd reads it without
	/// the lock.
	/// </summary>
	private static long _totalPressure;

	private static Stopwatch _collectionTimer = new Stopwatch();

	private static Stopwatch _allocationTimer = new Stopwatch();

	/// <summary>Adds memory pressure.</summary>
	public static void Add(long bytesAllocated)
	{
		if (bytesAllocated < 0)
		{
			throw new ArgumentOutOfRangeException("bytesAllocated");
		}
		AddToTotal(bytesAllocated);
		ProcessAdd();
	}

	/// <summary>Remove memory pressure.</summary>
	public static void Remove(long bytesRemoved)
	{
		if (bytesRemoved < 0)
		{
			throw new ArgumentOutOfRangeException("bytesRemoved");
		}
		AddToTotal(-bytesRemoved);
	}

	private static void ProcessAdd()
	{
		bool shouldCollect = false;
		// Below 1048576 bytes the timers are left untouched, so small totals never restart the 850
		// ms window.
		if (_totalPressure < 1048576)
		{
			return;
		}
		lock (_syncRoot)
		{
			// Any call past the threshold restarts the allocation timer, so a steady stream of
			// Adds under 850 ms apart collects only after the 30 s timer expires.
			if (_allocationTimer.ElapsedMilliseconds >= 850 || _collectionTimer.ElapsedMilliseconds > 30000)
			{
				_collectionTimer.Reset();
				_collectionTimer.Start();
				shouldCollect = true;
			}
			_allocationTimer.Reset();
			_allocationTimer.Start();
		}
		if (shouldCollect)
		{
			Collect();
		}
	}

	private static void Collect()
	{
		GC.Collect(2);
	}

	private static void AddToTotal(long delta)
	{
		while (true)
		{
			long current = _totalPressure;
			long updated = current + delta;
			// Retries when another thread changed the total between the read and the exchange, so
			// concurrent deltas are never lost.
			if (current == Interlocked.CompareExchange(ref _totalPressure, updated, current))
			{
				break;
			}
		}
	}
}
