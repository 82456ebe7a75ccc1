namespace Telranix.SolneVo.Core;

using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

/// <summary>
/// A utility class to force usage of DispatcherSynchronization.
/// </summary>
public static class SynchronizationContextWrapper
{
	/// <summary>
	/// Allow to await usage with DispatcherSynchronizationContext instead of default ThreadPool usage.
	/// </summary>
	/// <param name="func">Async method to call.</param>
	public static void Run(Func<Task> func)
	{
		var prevCtx = SynchronizationContext.Current;
		try
		{
			// Install a new DispatcherSynchronizationContext and use it.
			SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
			// Awaits inside func resume on this thread's dispatcher, which the nested frame below
			// pumps. A null task throws.
			var task = func();

			if (task is null)
				throw new InvalidOperationException();

			var frame = new DispatcherFrame();

			// This implies that Dispatcher thread will be suspended.
			task.ContinueWith(_ => frame.Continue = false,
				TaskScheduler.Default);
			Dispatcher.PushFrame(frame);

			// Rethrows the task's exception once the frame exits.
			task.GetAwaiter().GetResult();
		}
		finally
		{
			SynchronizationContext.SetSynchronizationContext(prevCtx);
		}
	}
}
