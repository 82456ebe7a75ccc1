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
    /// <param name="field">Field to set to null if disposed</param>
    public static void SafeDispose(ref object field) {
        // Objects that do not implement IDisposable are left alone and the reference is kept.
        if (field != null && field is IDisposable) {
            ((IDisposable)field).Dispose();
            field = null;
        }
    }

    /// <summary>
    ///     Disposes of the specified object if not already currently disposed and if it implements
    ///     IDisposable and sets the field to null
    /// </summary>
    /// <remarks>
    ///     Typically recommended for use from the DisposeManagedResources method
    /// </remarks>
    /// <param name="field">Field to set to null if disposed</param>
    public static void SafeDispose<T>(ref T field) where T : class, IDisposable {
        // The reference is cleared only after Dispose returns; if Dispose throws, it keeps its
        // value.
        if (field != null) {
            field.Dispose();
            field = null;
        }
    }

    /// <summary>
    ///     Disposes of the specified lazy object if it has been created
    /// </summary>
    /// <param name="lazy">Lazy object to dispose</param>
    public static void SafeDispose<T>(Lazy<T> lazy) where T : class, IDisposable {
        // Never forces creation. lazy must not be null, and the Lazy keeps returning the disposed
        // instance.
        if (lazy.IsValueCreated)
            lazy.Value.Dispose();
    }

    #endregion
    }
