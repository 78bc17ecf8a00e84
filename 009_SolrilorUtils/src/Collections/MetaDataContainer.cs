using System.Collections.Generic;
using System.Dynamic;

namespace Solrilor.Utils.Collections
{
    /// <summary>
    /// A bag of named values used through dynamic: container.ChannelInfo = info sets a value,
    /// container.ChannelInfo reads it. Reading a name that was never set throws, so readers ask
    /// Contains first.
    /// </summary>
    public class MetaDataContainer : DynamicObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// True when a value of that name was set (it may be null).
        /// </summary>
        public bool Contains(string name)
        {
            return _values.ContainsKey(name);
        }

        /// <summary>
        /// With notNull, true only when the value of that name is set and not null.
        /// </summary>
        public bool Contains(string name, bool notNull)
        {
            object value;
            return _values.TryGetValue(name, out value) && (!notNull || value != null);
        }

        /// <summary>
        /// Takes over all values of the other container; values of the same name are replaced.
        /// </summary>
        public void Copy(MetaDataContainer other)
        {
            foreach (KeyValuePair<string, object> pair in other._values)
                _values[pair.Key] = pair.Value;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return _values.TryGetValue(binder.Name, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            _values[binder.Name] = value;
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return _values.Keys;
        }
    }
}
