using System;

namespace Telranix.SolneVo.Core;

/// <summary>
///     Provides helper methods for disposing
/// </summary>
public static class DisposeHelper
{
    #region Public Methods

    /// <summary>
    ///     Disposes of the specified object if not already currently disposed and if it implements
    ///     IDisposable and sets the field to null
    /// </summary>
    /// <remarks>
    ///     Typically recommended for use from the DisposeManagedResources method
    /// </remarks>
    /// <param name="obj">Field to set to null if disposed</param>
    public static void SafeDispose(ref object obj) {
        // Objects that do not implement IDisposable are left alone and the reference is kept.
        if (obj != null && obj is IDisposable) {
            ((IDisposable)obj).Dispose();
            obj = null;
        }
    }

    /// <summary>
    ///     Disposes of the specified object if not already currently disposed and if it implements
    ///     IDisposable and sets the field to null
    /// </summary>
    /// <remarks>
    ///     Typically recommended for use from the DisposeManagedResources method
    /// </remarks>
    /// <param name="obj">Field to set to null if disposed</param>
    public static void SafeDispose<T>(ref T obj) where T : class, IDisposable {
        // The reference is cleared only after Dispose returns; if Dispose throws, it keeps its
        // value.
        if (obj != null) {
            obj.Dispose();
            obj = null;
        }
    }

    /// <summary>
    ///     Disposes of the specified lazy object if it has been created
    /// </summary>
    /// <param name="obj">Lazy object to dispose</param>
    public static void SafeDispose<T>(Lazy<T> obj) where T : class, IDisposable {
        // Never forces creation. obj must not be null, and the Lazy keeps returning the disposed
        // instance.
        if (obj.IsValueCreated)
            obj.Value.Dispose();
    }

    #endregion
    }
