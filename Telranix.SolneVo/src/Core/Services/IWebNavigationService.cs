/*
 * Contract that takes a URL to navigate to.
 */
namespace Telranix.SolneVo.Core.Services
{
    public interface IWebNavigationService
    {
        void NavigateToUrl(string url);
    }
}
