/*
 * Contract for opening a URL in the default browser, returning a Process.
 */
using System.Diagnostics;
namespace Telranix.SolneVo.Core.Services
{
    public interface IWebBrowserService
    {
        Process OpenInDefaultBrowser(string externalUrl, bool specialBehaviorForIE = false);
    }
}
