/*
 * Disposable contract that also exposes a Disposed event and IsDisposing and IsDisposed flags.
 */
using System;
namespace Telranix.SolneVo.Core
{
    public interface IDisposableEx : IDisposable
    {
        event EventHandler Disposed;
        bool IsDisposing { get; }
        bool IsDisposed { get; }
    }
}
