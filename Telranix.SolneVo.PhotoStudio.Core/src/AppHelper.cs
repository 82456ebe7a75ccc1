/*
 * Starts multicore JIT profiling, storing the profile in the app cache directory under a name
 * built from the executable name and a caller-given suffix.
 */
using System;
using System.IO;
using System.Runtime;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.PhotoStudio.Core;

public static class AppHelper
{
    // Multi-Core Just-In-Time compilation
    // https://learn.microsoft.com/en-us/dotnet/framework/performance/multicore-jit
    public static void ActivateMultiCoreJit(string profileName)
    {
        ProfileOptimization.SetProfileRoot(DirectoryHelper.AppCacheDirectory);
        // Example: with a friendly name of App.exe and a profileName of Startup, the profile is
        // named App.Startup.
        ProfileOptimization.StartProfile($"{Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName)}.{profileName}");
    }
}
