using System;

namespace Solrilor.Utils.Services
{
    /// <summary>
    /// Service provider that holds one object per service type. A later registration of a type
    /// replaces the earlier one.
    /// </summary>
    public class ServiceLocator : IServiceProvider
    {
        private readonly ServiceDictionary _services = new ServiceDictionary();

        public void RegisterService(Type serviceType, object service)
        {
            lock (_services)
            {
                _services[serviceType] = service;
            }
        }

        /// <summary>
        /// Registers every entry of services; null registers nothing.
        /// </summary>
        public void RegisterServices(ServiceDictionary services)
        {
            if (services == null)
                return;
            foreach (var entry in services)
            {
                RegisterService(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// The service registered for serviceType, or null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            lock (_services)
            {
                object service;
                return _services.TryGetValue(serviceType, out service) ? service : null;
            }
        }

        /// <summary>
        /// A copy of the registered services, so that services a receiver registers do not reach
        /// this locator.
        /// </summary>
        public ServiceDictionary CopyServiceDictionary()
        {
            lock (_services)
            {
                return new ServiceDictionary(_services);
            }
        }
    }
}
