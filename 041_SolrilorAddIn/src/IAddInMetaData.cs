/*
 * Read-only add-in metadata: a name, a product name, and minimum and maximum version strings with
 * declared defaults.
 */
using System.ComponentModel;

namespace Solrilor.AddIn
{
    public interface IAddInMetaData
    {
        string Name { get; }

        string ProductName { get; }

        [DefaultValue("4.0.0.0")]
        string MinVersion { get; }

        [DefaultValue(null)]
        string MaxVersion { get; }
    }
}
