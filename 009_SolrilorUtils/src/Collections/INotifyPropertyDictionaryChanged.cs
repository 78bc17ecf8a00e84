using System.ComponentModel;

namespace Solrilor.Utils.Collections
{
    /// <summary>
    /// An item of a dictionary that reports its property changes together with its key.
    /// </summary>
    public interface INotifyPropertyDictionaryChanged : INotifyPropertyChanged
    {
        object Key { get; set; }
    }
}
