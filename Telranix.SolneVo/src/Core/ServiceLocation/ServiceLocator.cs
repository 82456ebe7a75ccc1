/*
 * Exposes a global locator by invoking the stored provider delegate on each read of Current.
 */
namespace Telranix.SolneVo.Core.ServiceLocation
{
    public static class ServiceLocator
    {
        private static ServiceLocatorProvider s_serviceLocatorProvider;

        public static IServiceLocator Current
        {
            get
            { 
                // SetLocatorProvider must run first, since invoking a null delegate throws here.
                return s_serviceLocatorProvider();
            }
        }

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            s_serviceLocatorProvider = newProvider;
        }
    }
}
