/*
 * Reaches Windows Runtime storage APIs through reflection instead of compile-time references.
 * WinRtStorageApi loads the StorageFile, file-property, thumbnail and stream types by
 * assembly-qualified name and binds their methods to delegates. WinRtStorage holds one lazily
 * built instance of it. Its wrappers call a WinRT async method, turn the returned operation into a
 * Task through a generic AsTask delegate, and unwrap the result as object. Callers pass and
 * receive WinRT objects as object and finally turn streams into .NET Stream values. Two owning
 * safe handles, one for file mappings and one for mapped views, are defined alongside.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using Telranix.SolneVo.Imaging.Interop;

namespace Telranix.SolneVo.Imaging.Interop
{
    /// <summary>
    /// Every member goes through Api.Value, so the first call to any member, IsSupported included,
    /// builds the reflection bindings, and later calls reuse them.
    /// </summary>
    internal static class WinRtStorage
    {
        /// <summary>
        /// Built on first use by CreateApi. Lazy&lt;T&gt; with a factory runs it once even under
        /// concurrent access, and if the constructor throws, later reads rethrow that same
        /// exception.
        /// </summary>
        private static Lazy<WinRtStorageApi> Api;

        /// <summary>
        /// Derived from Api, so reading it also forces the bindings to load.
        /// </summary>
        private static Lazy<bool> isSupported;

        /// <summary>
        /// True only when the path lookup, open and stream-conversion delegates are all non-null.
        /// The wrappers below invoke their delegates without checking for null.
        /// </summary>
        internal static bool IsSupported
        {
            get
            {
                return isSupported.Value;
            }
        }

        private static WinRtStorageApi CreateApi()
        {
            return new WinRtStorageApi();
        }

        private static bool CheckSupported()
        {
            return Api.Value.GetFileFromPath != null && Api.Value.Open != null && Api.Value.AsStream != null;
        }

        /// <summary>
        /// Passes the async operation returned by GetFileFromPathAsync to the AsTask delegate built
        /// for StorageFile, then maps the typed Task to Task&lt;object&gt; by reading Result
        /// through dynamic in a continuation. The continuation runs only after completion, so
        /// Result does not block. If the source task faulted, reading Result throws, and that
        /// faults the returned task.
        /// </summary>
        internal static Task<object> GetFileFromPathAsync(string path)
        {
            object operation = Api.Value.GetFileFromPath(path);
            return ((Task)Api.Value.StorageFileAsTask.DynamicInvoke(operation)).ContinueWith<object>(t => ((dynamic)t).Result);
        }

        /// <summary>
        /// storageFile is the target instance and winRtMode is passed as the FileAccessMode
        /// argument. The result is an IRandomAccessStream object, ready for AsStream.
        /// </summary>
        internal static Task<object> OpenAsync(object storageFile, int winRtMode)
        {
            object operation = Api.Value.Open.DynamicInvoke(storageFile, winRtMode);
            return ((Task)Api.Value.RandomAccessStreamAsTask.DynamicInvoke(operation)).ContinueWith<object>(t => ((dynamic)t).Result);
        }

        /// <summary>
        /// Image properties belong to the file's content-properties object. The Properties property
        /// is therefore read by name first, and GetImagePropertiesAsync is invoked on that object
        /// rather than on the file.
        /// </summary>
        internal static Task<object> GetImagePropertiesAsync(object storageFile)
        {
            object contentProperties = storageFile.GetType().GetProperty("Properties").GetValue(storageFile, null);
            object operation = Api.Value.GetImageProperties.DynamicInvoke(contentProperties);
            return ((Task)Api.Value.ImagePropertiesAsTask.DynamicInvoke(operation)).ContinueWith<object>(t => ((dynamic)t).Result);
        }

        internal static Task<object> GetBasicPropertiesAsync(object storageFile)
        {
            object operation = Api.Value.GetBasicProperties.DynamicInvoke(storageFile);
            return ((Task)Api.Value.BasicPropertiesAsTask.DynamicInvoke(operation)).ContinueWith<object>(t => ((dynamic)t).Result);
        }

        /// <summary>
        /// Both overloads share ThumbnailAsTask and differ only in the bound method; the sized one
        /// also passes requestedSize as a uint.
        /// </summary>
        internal static Task<object> GetThumbnailAsync(object storageFile, int thumbnailMode)
        {
            object operation = Api.Value.GetThumbnail.DynamicInvoke(storageFile, thumbnailMode);
            return ((Task)Api.Value.ThumbnailAsTask.DynamicInvoke(operation)).ContinueWith<object>(t => ((dynamic)t).Result);
        }

        internal static Task<object> GetThumbnailAsync(object storageFile, int thumbnailMode, uint requestedSize)
        {
            object operation = Api.Value.GetThumbnailWithSize.DynamicInvoke(storageFile, thumbnailMode, requestedSize);
            return ((Task)Api.Value.ThumbnailAsTask.DynamicInvoke(operation)).ContinueWith<object>(t => ((dynamic)t).Result);
        }

        /// <summary>
        /// Wraps a WinRT random-access stream as a .NET Stream through
        /// WindowsRuntimeStreamExtensions.AsStream; the call is synchronous.
        /// </summary>
        internal static Stream AsStream(object randomAccessStream)
        {
            return (Stream)Api.Value.AsStream.DynamicInvoke(randomAccessStream);
        }

        /// <summary>
        /// Uses the same delegate as AsStream, so the argument must be acceptable as an
        /// IRandomAccessStream.
        /// </summary>
        internal static Stream ToStream(object stream)
        {
            return (Stream)Api.Value.AsStream.DynamicInvoke(stream);
        }

        /// <summary>
        /// Only stores the factories; no WinRT type is touched until the first Value read.
        /// </summary>
        static WinRtStorage()
        {
            Api = new Lazy<WinRtStorageApi>(CreateApi);
            isSupported = new Lazy<bool>(CheckSupported);
        }
    }

    /// <summary>
    /// Holds delegates bound by reflection to WinRT storage methods, plus one AsTask instantiation
    /// per result type that the wrappers convert.
    /// </summary>
    internal class WinRtStorageApi : WinRtReflectionBase
    {
        /// <summary>
        /// Typed as Func&lt;string, object&gt; so it can be called directly; every other delegate
        /// here is called through DynamicInvoke.
        /// </summary>
        internal readonly Func<string, object> GetFileFromPath;

        internal readonly Delegate Open;

        internal readonly Delegate AsStream;

        internal readonly Delegate StorageFileAsTask;

        internal readonly Delegate GetImageProperties;

        internal readonly Delegate RandomAccessStreamAsTask;

        internal readonly Delegate GetThumbnail;

        internal readonly Delegate GetThumbnailWithSize;

        internal readonly Delegate ThumbnailAsTask;

        internal readonly Delegate GetBasicProperties;

        internal readonly Delegate BasicPropertiesAsTask;

        internal readonly Delegate ContentPropertiesAsTask;

        internal readonly Delegate ImagePropertiesAsTask;

        /// <summary>
        /// These type fields are assigned in the instance constructor, and the Create methods read
        /// them. Each type must therefore be loaded before the delegate that uses it is created.
        /// </summary>
        private static Type storageFileType;

        private Type fileAccessModeType;

        private static Type contentPropertiesType;

        private static Type imagePropertiesType;

        private static Type randomAccessStreamType;

        private static Type thumbnailType;

        private static Type thumbnailModeType;

        private static Type basicPropertiesType;

        private static Type storageItemContentPropertiesType;

        /// <summary>
        /// Loads all types first and then binds the storage methods. The AsTask delegates are bound
        /// only when the AsTask extensions type is available; otherwise those fields stay null.
        /// </summary>
        public WinRtStorageApi()
        {
            storageFileType = WinRtReflectionBase.LoadType("Windows.Storage.StorageFile, Windows, ContentType=WindowsRuntime");
            imagePropertiesType = WinRtReflectionBase.LoadType("Windows.Storage.FileProperties.ImageProperties, Windows, ContentType=WindowsRuntime");
            contentPropertiesType = WinRtReflectionBase.LoadType("Windows.Storage.FileProperties.StorageItemContentProperties, Windows, ContentType=WindowsRuntime");
            randomAccessStreamType = WinRtReflectionBase.LoadType("Windows.Storage.Streams.IRandomAccessStream, Windows, ContentType=WindowsRuntime");
            thumbnailType = WinRtReflectionBase.LoadType("Windows.Storage.FileProperties.StorageItemThumbnail, Windows, ContentType=WindowsRuntime");
            fileAccessModeType = WinRtReflectionBase.LoadType("Windows.Storage.FileAccessMode, Windows, ContentType=WindowsRuntime");
            basicPropertiesType = WinRtReflectionBase.LoadType("Windows.Storage.FileProperties.BasicProperties, Windows, ContentType=WindowsRuntime");
            storageItemContentPropertiesType = WinRtReflectionBase.LoadType("Windows.Storage.StorageItemContentProperties, Windows, ContentType=WindowsRuntime");
            thumbnailModeType = WinRtReflectionBase.LoadType("Windows.Storage.FileProperties.ThumbnailMode, Windows, ContentType=WindowsRuntime");
            GetFileFromPath = (Func<string, object>)(object)CreateGetFileFromPath();
            Open = CreateOpen();
            GetImageProperties = CreateGetImageProperties();
            AsStream = CreateAsStream();
            GetThumbnail = CreateGetThumbnail();
            GetThumbnailWithSize = CreateGetThumbnailWithSize();
            GetBasicProperties = CreateGetBasicProperties();
            // Each AsTask delegate is the shared generic AsTask method closed over one result
            // type, for example StorageFile for StorageFileAsTask, because every WinRT operation
            // type needs its own instantiation.
            if (WinRtReflectionBase.AsTaskExtensionsType != null)
            {
                StorageFileAsTask = CreateStorageFileAsTask();
                ThumbnailAsTask = CreateThumbnailAsTask();
                BasicPropertiesAsTask = CreateBasicPropertiesAsTask();
                RandomAccessStreamAsTask = CreateRandomAccessStreamAsTask();
                ContentPropertiesAsTask = CreateContentPropertiesAsTask();
                ImagePropertiesAsTask = CreateImagePropertiesAsTask();
            }
        }

        private static Delegate CreateGetFileFromPath()
        {
            // The parameter list selects the overload that takes a single string.
            MethodInfo method = WinRtReflectionBase.FindMethod(storageFileType, "GetFileFromPathAsync", new Type[1]
            {
                typeof(string)
            });
            return WinRtReflectionBase.CreateDelegate(storageFileType, method);
        }

        private Delegate CreateOpen()
        {
            MethodInfo method = WinRtReflectionBase.FindMethod(storageFileType, "OpenAsync", new Type[1]
            {
                fileAccessModeType
            });
            return WinRtReflectionBase.CreateDelegate(storageFileType, method);
        }

        private Delegate CreateGetThumbnail()
        {
            // GetThumbnailAsync is overloaded. This parameter array picks the overload taking only
            // a ThumbnailMode, and CreateGetThumbnailWithSize picks the one that adds a uint size.
            MethodInfo method = WinRtReflectionBase.FindMethod(storageFileType, "GetThumbnailAsync", new Type[1]
            {
                thumbnailModeType
            });
            return WinRtReflectionBase.CreateDelegate(storageFileType, method);
        }

        private Delegate CreateGetImageProperties()
        {
            // Bound on the content-properties type, not on StorageFile, which is why
            // GetImagePropertiesAsync in WinRtStorage reads Properties first.
            MethodInfo method = WinRtReflectionBase.FindMethod(contentPropertiesType, "GetImagePropertiesAsync", new Type[0]);
            return WinRtReflectionBase.CreateDelegate(contentPropertiesType, method);
        }

        private Delegate CreateGetThumbnailWithSize()
        {
            MethodInfo method = WinRtReflectionBase.FindMethod(storageFileType, "GetThumbnailAsync", new Type[2]
            {
                thumbnailModeType,
                typeof(uint)
            });
            return WinRtReflectionBase.CreateDelegate(storageFileType, method);
        }

        private Delegate CreateGetBasicProperties()
        {
            MethodInfo method = WinRtReflectionBase.FindMethod(storageFileType, "GetBasicPropertiesAsync", new Type[0]);
            return WinRtReflectionBase.CreateDelegate(storageFileType, method);
        }

        private static Delegate CreateAsStream()
        {
            // The stream extensions live in System.Runtime.WindowsRuntime, not in the Windows
            // metadata, so the type is loaded by its strong assembly name. The overload taking
            // IRandomAccessStream is then selected.
            Type type = WinRtReflectionBase.LoadType("System.IO.WindowsRuntimeStreamExtensions, System.Runtime.WindowsRuntime, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
            MethodInfo method = WinRtReflectionBase.FindMethod(type, "AsStream", new Type[1]
            {
                randomAccessStreamType
            });
            return WinRtReflectionBase.CreateDelegate(type, method);
        }

        private static Delegate CreateThumbnailAsTask()
        {
            return WinRtReflectionBase.CreateDelegate(WinRtReflectionBase.AsTaskExtensionsType, WinRtReflectionBase.AsTaskMethod.MakeGenericMethod(thumbnailType));
        }

        private static Delegate CreateBasicPropertiesAsTask()
        {
            return WinRtReflectionBase.CreateDelegate(WinRtReflectionBase.AsTaskExtensionsType, WinRtReflectionBase.AsTaskMethod.MakeGenericMethod(basicPropertiesType));
        }

        private static Delegate CreateStorageFileAsTask()
        {
            return WinRtReflectionBase.CreateDelegate(WinRtReflectionBase.AsTaskExtensionsType, WinRtReflectionBase.AsTaskMethod.MakeGenericMethod(storageFileType));
        }

        private static Delegate CreateRandomAccessStreamAsTask()
        {
            return WinRtReflectionBase.CreateDelegate(WinRtReflectionBase.AsTaskExtensionsType, WinRtReflectionBase.AsTaskMethod.MakeGenericMethod(randomAccessStreamType));
        }

        private static Delegate CreateContentPropertiesAsTask()
        {
            return WinRtReflectionBase.CreateDelegate(WinRtReflectionBase.AsTaskExtensionsType, WinRtReflectionBase.AsTaskMethod.MakeGenericMethod(contentPropertiesType));
        }

        private static Delegate CreateImagePropertiesAsTask()
        {
            return WinRtReflectionBase.CreateDelegate(WinRtReflectionBase.AsTaskExtensionsType, WinRtReflectionBase.AsTaskMethod.MakeGenericMethod(imagePropertiesType));
        }
    }
}

namespace Telranix.SolneVo.Imaging.SafeHandles
{
    /// <summary>
    /// Owns a file-mapping handle. The SafeHandleZeroOrMinusOneIsInvalid base treats 0 and -1 as
    /// invalid, so ReleaseHandle runs only for a real handle.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
    public sealed class SafeFileMappingHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// The interop marshaler uses a parameterless constructor to create a SafeHandle for a
        /// handle returned by a native call. ownsHandle set to true makes Dispose or finalization
        /// call ReleaseHandle.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        internal SafeFileMappingHandle()
            : base(ownsHandle: true)
        {
        }

        /// <summary>
        /// The boolean result of NativeMethods.CloseHandle is reported as the release outcome.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NativeMethods.CloseHandle(handle);
        }
    }
}

namespace Telranix.SolneVo.Imaging.SafeHandles
{
    /// <summary>
    /// Owns the address of a mapped view. It is released by unmapping rather than closing, hence a
    /// type separate from the mapping handle.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
    public sealed class SafeFileMapViewHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        internal SafeFileMapViewHandle()
            : base(ownsHandle: true)
        {
        }

        /// <summary>
        /// Reports the result of NativeMethods.UnmapViewOfFile on the stored address as the release
        /// outcome.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NativeMethods.UnmapViewOfFile(handle);
        }
    }
}
