/*
 * Maps string identifiers to communicator types and creates instances on demand. A lazily built
 * singleton scans PluginDeviceCommunicators.CommunicatorTypes once and registers each type whose
 * CommunicatorAttribute has a non-empty identifier. CreateCommunicator looks up the connection's
 * Identifier and builds the type through reflection, passing the connection to its constructor. It
 * returns null when no type is registered for that identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.Devices
{
    public class CommunicatorAttribute : Attribute
    {
        public CommunicatorAttribute(string identifier)
        {
            Identifer = identifier;
        }

        public string Identifer { get; set; }
    }

    public class CommunicatorSelector
    {
        private CommunicatorSelector()
        {
            PluginDeviceCommunicators.InitList();

            foreach (var communicatorClass in PluginDeviceCommunicators.CommunicatorTypes)
            {
                // Only the first CommunicatorAttribute found is used, and inherited attributes are
                // included.
                var attribute = communicatorClass.GetCustomAttributes(typeof(CommunicatorAttribute), true).FirstOrDefault()
                    as CommunicatorAttribute;
                if (attribute != null && !string.IsNullOrEmpty(attribute.Identifer))
                {
                    // Add throws on a duplicate identifier, so two types declaring the same
                    // identifier make creation of Instance fail.
                    Communicators.Add(attribute.Identifer, communicatorClass);
                }
            }
        }

        private static readonly Lazy<CommunicatorSelector> _instance
            = new Lazy<CommunicatorSelector>(() =>
            {
                return new CommunicatorSelector();
            });

        public static CommunicatorSelector Instance => _instance.Value;
        public Dictionary<string, Type> Communicators { get; } 
            = new Dictionary<string, Type>();

        public IDeviceCommunicator CreateCommunicator(Finder.ConnectionInfo connection)
        {
            if(!Communicators.ContainsKey(connection.Identifier))
            {
                return null;
            }

            var type = Communicators[connection.Identifier];
            return (IDeviceCommunicator)(Activator.CreateInstance(type, new object[] { connection }));
        }
    }
}
