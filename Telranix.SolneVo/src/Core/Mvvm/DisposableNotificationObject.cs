using System;

namespace Telranix.SolneVo.Core.Mvvm;

/// <summary>
/// NotificationObject with the dispose pattern of <see cref="DisposableObject"/>.
/// </summary>
public abstract class DisposableNotificationObject : NotificationObject, IDisposableEx
{
    /// <summary>
    /// The finalizer passes false, so it releases only unmanaged resources.
    /// </summary>
    ~DisposableNotificationObject() => Dispose(false);

    public void Dispose()
    {
        try
        {
            Dispose(true);
        }
        finally
        {
            // The finalizer is suppressed even when disposal throws.
            GC.SuppressFinalize(this);
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (IsDisposed)
            return;

        // Runs on every call until IsDisposed is set, including the call from the finalizer.
        DisposeUnmanagedResources();

        // IsDisposing keeps a re-entrant Dispose from running DisposeManagedResources a second
        // time.
        if (disposing && !IsDisposing)
        {
            IsDisposing = true;
            try
            {
                DisposeManagedResources();
            }
            finally
            {
                IsDisposing = false;
                // The object is marked disposed and the event raised even when managed cleanup
                // throws.
                IsDisposed = true;
                Disposed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    protected virtual void DisposeUnmanagedResources()
    {
    }

    protected virtual void DisposeManagedResources()
    {
    }

    protected void ThrowIfDisposed()
    {
        if (IsDisposed)
            throw new ObjectDisposedException(GetType().Name);
    }

    public bool IsDisposing { get; private set; }

    public bool IsDisposed { get; private set; }

    public event EventHandler Disposed;
}
