/*
 * Passes the URL to the operating system shell, which opens it with its registered handler.
 */
using System.Diagnostics;

namespace Telranix.SolneVo.Core.Services;

public class WebNavigationService : IWebNavigationService
{
    #region IWebNavigationService Members

    public void NavigateToUrl(string url)
    {
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }

    #endregion IWebNavigationService Members
}
