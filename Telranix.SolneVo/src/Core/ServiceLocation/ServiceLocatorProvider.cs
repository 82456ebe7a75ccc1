namespace Telranix.SolneVo.Core.ServiceLocation
{
    /// <summary>
    /// Returns the service locator that ServiceLocator.Current hands out.
    /// </summary>
    public delegate IServiceLocator ServiceLocatorProvider();
}
