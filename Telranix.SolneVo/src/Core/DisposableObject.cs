using System;

namespace Telranix.SolneVo.Core;

/// <summary>
///     Responsible for implementing the standard Dispose behavior outlined in
///     http://msdn.microsoft.com/en-us/library/b1yfkh5e
/// </summary>
public abstract class DisposableObject : IDisposableEx
{
    #region Private Methods

    /// <summary>
    ///     Destructor. Called by the garbage collector if the object was not
    ///     previously disposed.
    /// </summary>
    ~DisposableObject() => Dispose(false);

    #endregion

    #region Public Methods

    /// <summary>
    ///     Public implementation of Dispose pattern.
    /// </summary>
    public void Dispose() {
        // The finally suppresses finalization even when Dispose(true) throws, so cleanup is not
        // retried on the finalizer thread.
        try {
            Dispose(true);
        }
        finally {
            GC.SuppressFinalize(this);
        }
    }

    #endregion

    #region Protected Virtual Methods

    /// <summary>
    ///     Implements the Dispose contract
    /// </summary>
    /// <param name="disposing">
    ///     True if called from IDisposable.Dispose(), otherwise will be false.
    /// </param>
    protected virtual void Dispose(bool disposing) {
        if (IsDisposed)
            return;

        // Runs on every call that passes the IsDisposed check, including the finalizer and a
        // re-entrant Dispose during managed cleanup, so overrides must tolerate repeated calls.
        DisposeUnmanagedResources();

        // IsDisposing blocks re-entry from DisposeManagedResources. The finalizer path never sets
        // IsDisposed or raises Disposed.
        if (disposing && !IsDisposing) {
            IsDisposing = true;
            try {
                DisposeManagedResources();
            }
            finally {
                // Set in finally so the object counts as disposed and Disposed fires even if
                // managed cleanup throws; the exception still propagates afterwards.
                IsDisposing = false;
                IsDisposed = true;
                // Handlers already see IsDisposed as true.
                if (Disposed != null)
                    Disposed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    ///     Clients may override this method to free unmanaged resources for the
    ///     type.  This method will be called regardless of whether the object
    ///     is currently being disposed.
    /// </summary>
    protected virtual void DisposeUnmanagedResources() {
    }

    /// <summary>
    ///     Clients may override this method to free managed resources for the type.
    ///     This method will only be called from Dispose() (not the finalizer).
    /// </summary>
    protected virtual void DisposeManagedResources() {
    }

    /// <summary>
    ///     Determines whether the current instance of the class has been
    ///     previously disposed and if so, throws an ObjectDisposedException
    ///     exception with the specified disposal message. Applications
    ///     should use this as appropriate to prevent the instance from being
    ///     used once it has been disposed.
    /// </summary>
    /// <param name="message">
    ///     Message to use in the ObjectDisposedException exception
    /// </param>
    protected void ThrowIfDisposed(string message) {
        // Checks only IsDisposed, so calls made during managed cleanup still pass.
        if (IsDisposed)
            throw new ObjectDisposedException(GetType().Name, message);
    }

    #endregion

    #region Public Virtual Properties

    /// <summary>
    ///     Indicates whether the instance is currently in the process of being disposed
    /// </summary>
    public bool IsDisposing { get; private set; }

    /// <summary>
    ///     Indicates whether the instance has been previously disposed
    /// </summary>
    public bool IsDisposed { get; private set; }

    #endregion

    #region Public Events

    /// <summary>
    ///     Notification of the object being disposed
    /// </summary>
    public event EventHandler Disposed;

    #endregion

    #region Protected Methods

    /// <summary>
    ///     Convenience overload. Throws an ObjectDisposedException if the instance has
    ///     previously been disposed.
    /// </summary>
    protected void ThrowIfDisposed() {
        if (IsDisposed)
            throw new ObjectDisposedException(GetType().Name);
    }

    #endregion
#pragma warning disable CS8618 // Un champ non-nullable doit contenir une valeur non-null lors de la fermeture du constructeur. Envisagez la possibilité de déclarer le champ comme nullable.
    protected DisposableObject() {
#pragma warning restore CS8618 // Un champ non-nullable doit contenir une valeur non-null lors de la fermeture du constructeur. Envisagez la possibilité de déclarer le champ comme nullable.
    }
}
