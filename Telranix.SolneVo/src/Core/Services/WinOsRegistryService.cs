/*
 * Reads and writes per-user settings under the application's registry key, using defaults when the
 * key or a value is missing. It also finds the default browser's executable through the user's
 * http association. It can watch a key for value changes on a background thread. Each read opens
 * its key afresh and closes it before returning, so nothing is cached.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Telranix.SolneVo.Core.Services;

public class WinOsRegistryService : IWinOsRegistryService
{
    private const string PhotoStudioRegistryKey = "SOFTWARE\\Telranix\\solneVo Photo Studio 12";

    /// <summary>
    /// Returns Production when the key or its "Development mode" value is missing. A present value
    /// is unboxed straight to ApplicationMode, so a value stored as a string throws
    /// InvalidCastException.
    /// </summary>
    public ApplicationMode GetSolneVoApplicationMode()
    {
        using (var myKey = Registry.CurrentUser.OpenSubKey(PhotoStudioRegistryKey))
        {
            if (myKey != null)
            {
                var value = myKey.GetValue("Development mode");
                if (value != null)
                    return (ApplicationMode)value;
            }

            return ApplicationMode.Production;
        }
    }

    /// <summary>
    /// A missing key or ToastEnabled value counts as enabled; otherwise any nonzero integer means
    /// enabled, so 0 gives false.
    /// </summary>
    public bool GetWindowsToastNotificationsEnabled()
    {
        using (var myKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\PushNotifications"))
        {
            if (myKey != null)
            {
                var value = myKey.GetValue("ToastEnabled");
                if (value != null)
                    return (int)value != 0;
            }

            return true;
        }
    }


    /// <summary>
    /// Falls back to "en" when the key is missing and also when Language is absent or not stored as
    /// a string.
    /// </summary>
    public string GetSolneVoApplicationTwoLetterISOLanguage()
    {
        using (var myKey = Registry.CurrentUser.OpenSubKey(PhotoStudioRegistryKey))
        {
            if (myKey != null) return myKey.GetValue("Language") as string ?? "en";

            return "en";
        }
    }

    public bool GetVerifyPeer()
    {
        using (var myKey = Registry.CurrentUser.OpenSubKey(PhotoStudioRegistryKey))
        {
            if (myKey != null)
            {
                var value = myKey.GetValue("Verify Peer");
                if (value != null)
                    return (int)value != 0;
            }

            return true;
        }
    }

    /// <summary>
    /// Reads the ProgId of the user's chosen http handler, using "http" itself when none is set,
    /// then returns the first double-quoted text in that class's open command. For the command
    /// "C:\Apps\b.exe" -- "%1" the result is C:\Apps\b.exe. An unquoted command, or a missing class
    /// or command, gives null.
    /// </summary>
    public string? GetDefaultWebBrowserPath()
    {
        using (var myKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\Shell\\Associations\\UrlAssociations\\http\\UserChoice",
                   false)) //get default browser (urlassociations\http\UserChoice)
        {
            var value = myKey?.GetValue("ProgId");
            var progId = value == null ? "http" : value.ToString();
            using (var shellKey =
                   Registry.ClassesRoot.OpenSubKey(progId + "\\shell\\open\\command", false)
                  ) //find application associated with this browser
            {
                if (shellKey?.GetValue("") is string key)
                {
                    // The lookarounds keep the quotes out of the match, and the lazy .*? stops at
                    // the next quote.
                    var pathRegexp = new Regex("(?<=\").*?(?=\")");
                    var m = pathRegexp.Match(key);
                    return m.Success ? m.Value : null;
                }
            }
        }

        return null;
    }

    public bool GetMiniMessageEnabled()
    {
        using (var myKey = Registry.CurrentUser.OpenSubKey(PhotoStudioRegistryKey))
        {
            if (myKey != null)
            {
                var value = myKey.GetValue("MiniMessageEnabled");
                if (value != null)
                    return (int)value != 0;
            }

            return true;
        }
    }

    /// <summary>
    /// If the key does not exist, nothing is written and no error is raised. The integer 1 or 0
    /// stored here is what GetMiniMessageEnabled reads back.
    /// </summary>
    public void SetMiniMessageEnabled(bool enabled)
    {
        using (var myKey = Registry.CurrentUser.OpenSubKey(PhotoStudioRegistryKey, true))
        {
            myKey?.SetValue("MiniMessageEnabled", enabled ? 1 : 0);
        }
    }


    public IDisposable ListenSolneVo12Changes(RegChangeNotifyFilter filters, Action onChangedAction)
    {
        return ListenKeyChanges(RegistryHive.CurrentUser, PhotoStudioRegistryKey, filters, onChangedAction);
    }

    /// <summary>
    /// onChangedAction runs on the background thread once per notified change. Dispose blocks until
    /// that thread ends, including any onChangedAction still running. It must therefore not be
    /// called from inside onChangedAction, where Join would wait on its own thread.
    /// </summary>
    public IDisposable ListenKeyChanges(RegistryHive registryHive, string subKey, RegChangeNotifyFilter filters,
        Action onChangedAction)
    {
        // Stop flag, waited on together with each change notification.
        var manualResetEvent = new ManualResetEvent(false);
        var registryKeyListeningThread = new Thread(() =>
        {
            var keyToListen = RegistryKey.OpenBaseKey(registryHive, RegistryView.Default).OpenSubKey(subKey, false);
            // If the key is missing, the thread ends at once and never notifies. Dispose still
            // returns, because Join finds the thread already finished.
            if (keyToListen == null) return;
            using var changedEvent = new AutoResetEvent(false);
            // A registration signals only once, so it is renewed on every pass before waiting.
            while (true)
            {
                // Asks for changedEvent to be signalled when this key's values change; subkeys
                // are not watched.
                RegNotifyChangeKeyValue(keyToListen.Handle.DangerousGetHandle(), false, filters,
                    changedEvent.SafeWaitHandle.DangerousGetHandle(), true);
                // Wakes on either a change or the stop flag, so Dispose does not wait for a change.
                if (WaitHandle.WaitAny(new WaitHandle[] { manualResetEvent, changedEvent }) == 0) break;
                onChangedAction();
            }
        })
        {
            IsBackground = true
        };

        var disposable = new RegistryListening(() =>
        {
            manualResetEvent.Set();
            registryKeyListeningThread.Join();
        });
        registryKeyListeningThread.Start();

        return disposable;
    }
    
    private static readonly IntPtr RegistryKeyHandleHklm = new(unchecked((int)0x80000002));
    private static readonly IntPtr RegistryKeyHandleHkcu = new(unchecked((int)0x80000001));
    private static readonly IntPtr RegistryKeyHandleHkcr = new(unchecked((int)0x80000000));
    private static readonly IntPtr RegistryKeyHandleHkusers = new(unchecked((int)0x80000003));
    private static readonly IntPtr RegistryKeyHandleHkpd = new(unchecked((int)0x80000004));
    private static readonly IntPtr RegistryKeyHandleHkcc = new(unchecked((int)0x80000005));

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern int RegOpenKeyEx(IntPtr hKey, string subKey, uint options, int sam, out IntPtr phkResult);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree,
        RegChangeNotifyFilter dwNotifyFilter, IntPtr hEvent, bool bAsynchronous);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern int RegCloseKey(IntPtr hKey);
}

/// <summary>
/// Runs the given action on each Dispose call; a repeat call for ListenKeyChanges just sets the
/// stop flag again and joins an ended thread.
/// </summary>
sealed class RegistryListening : IDisposable
{
    private readonly Action _whenDisposed;

    public RegistryListening(Action whenDisposed)
    {
        _whenDisposed = whenDisposed;
    }
    
    public void Dispose()
    {
        _whenDisposed();
    }
}
