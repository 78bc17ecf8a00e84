using System.Collections.Generic;

namespace Solrilor.Utils
{
    /// <summary>
    /// Collects strings and joins them with a separator, e.g. "Advanced, Power".
    /// </summary>
    public class JoinedStrings
    {
        private readonly string _separator;
        private readonly List<string> _items = new List<string>();

        public JoinedStrings(string separator)
        {
            _separator = separator;
        }

        /// <summary>
        /// Number of strings appended so far.
        /// </summary>
        public int Count
        {
            get { return _items.Count; }
        }

        public void Append(string text)
        {
            _items.Add(text);
        }

        public override string ToString()
        {
            return string.Join(_separator, _items);
        }
    }
}
