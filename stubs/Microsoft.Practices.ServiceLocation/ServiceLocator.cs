// Stands in for CommonServiceLocator 1.x: the ambient service locator that SolrNet's Startup registers its container with.
namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// Only GetInstance here; the library interface has more lookups.
    /// </summary>
    public interface IServiceLocator
    {
        TService GetInstance<TService>();
    }

    public delegate IServiceLocator ServiceLocatorProvider();

    public static class ServiceLocator
    {
        static ServiceLocatorProvider currentProvider;

        public static IServiceLocator Current
        {
            get { return currentProvider(); }
        }

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            currentProvider = newProvider;
        }
    }
}
