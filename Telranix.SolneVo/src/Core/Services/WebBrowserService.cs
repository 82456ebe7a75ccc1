/*
 * Opens a URL, choosing how by the default browser path from the registry. If that path contains
 * iexplore and the caller asks for special handling, or it contains LaunchWinApp, Windows 10 or
 * later receives the URL through the microsoft-edge: scheme, while iexplore on older Windows is
 * started directly. In every other case, including when no path is found, the shell opens the URL.
 * A Process is returned only for the direct iexplore launch.
 */
using System;
using System.Diagnostics;

namespace Telranix.SolneVo.Core.Services;

public class WebBrowserService : IWebBrowserService
{
    #region private fields

    private readonly IWinOsRegistryService _registryService;

    #endregion private fields

    public WebBrowserService(IWinOsRegistryService registryService)
    {
        _registryService = registryService;
    }

    #region IWebBrowserService Members

    public Process? OpenInDefaultBrowser(string externalUrl, bool specialBehaviorForIE = false)
    {
        var browserExePath = _registryService.GetDefaultWebBrowserPath();
        if (browserExePath != null)
        {
            if (browserExePath.Contains("iexplore") & specialBehaviorForIE)
            {
                if (Environment.OSVersion.Version >= new Version("10.0.0.0"))
                {
                    Process.Start(new ProcessStartInfo("microsoft-edge:" + externalUrl) { UseShellExecute = true });
                    return null;
                }

                return Process.Start(new ProcessStartInfo(browserExePath, externalUrl + "& --new-window")
                {
                    UseShellExecute = true
                });
            }

            if (browserExePath.Contains("LaunchWinApp") && Environment.OSVersion.Version >= new Version("10.0.0.0"))
            {
                Process.Start(new ProcessStartInfo("microsoft-edge:" + externalUrl) { UseShellExecute = true });
                return null;
            }
        }

        Process.Start(new ProcessStartInfo(externalUrl) { UseShellExecute = true });
        return null;
    }

    #endregion IWebBrowserService Members
}
