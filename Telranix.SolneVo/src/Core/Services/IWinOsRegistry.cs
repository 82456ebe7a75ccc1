/*
 * Registry access contract: it reads the mode, language, notification, peer-verification and
 * browser settings, reads and writes the mini-message switch, and watches keys for changes. Each
 * Listen call takes RegChangeNotifyFilter flags and an Action to run on a change, and returns an
 * IDisposable.
 */
using Microsoft.Win32;
using System;
namespace Telranix.SolneVo.Core.Services
{
    public interface IWinOsRegistryService
    {
        ApplicationMode GetSolneVoApplicationMode();
        bool GetWindowsToastNotificationsEnabled();
        string GetSolneVoApplicationTwoLetterISOLanguage();
        bool GetVerifyPeer();
        string GetDefaultWebBrowserPath();
        bool GetMiniMessageEnabled();
        void SetMiniMessageEnabled(bool enabled);
        IDisposable ListenSolneVo12Changes(
            RegChangeNotifyFilter filters,
            Action onChangedAction);
        IDisposable ListenKeyChanges(
            RegistryHive registryHive, string subKey,
            RegChangeNotifyFilter filters,
            Action onChangedAction);
    }
    /// <summary>
    /// Each filter is its own bit, so Key | Value is 5 and selects both.
    /// </summary>
    [Flags]
    public enum RegChangeNotifyFilter
    {
        Key = 1,
        Attribute = 2,
        Value = 4,
        Security = 8
    }
}
