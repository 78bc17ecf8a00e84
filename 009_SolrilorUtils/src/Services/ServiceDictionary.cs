using System;
using System.Collections.Generic;

namespace Solrilor.Utils.Services
{
    /// <summary>
    /// Services by the type they are asked for. It is handed from one calculation to the next and
    /// registered into a ServiceLocator there.
    /// </summary>
    public class ServiceDictionary : Dictionary<Type, object>
    {
        public ServiceDictionary()
        {
        }

        public ServiceDictionary(IDictionary<Type, object> services) : base(services)
        {
        }
    }
}
