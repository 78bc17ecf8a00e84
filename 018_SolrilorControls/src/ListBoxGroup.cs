/*
 * Holds a titled set of entries and an expanded flag; the grouped list box inserts these entries
 * as rows under the group's header when expanding and removes them when collapsing.
 */
using System.Collections.Generic;

namespace Solrilor.Controls
{
    public class ListBoxGroup
    {
        string _text;
        bool _isExpanded;
        List<ListBoxItem> _items;

        public ListBoxGroup(string text)
        {
            _text = text;
            _items = new List<ListBoxItem>();

		}

        /// <summary>
        /// Copies the given entries into a new list, replacing the empty one the chained
        /// constructor created.
        /// </summary>
        public ListBoxGroup(string text, IEnumerable<ListBoxItem> items)
            : this(text)
        {
            _items = new List<ListBoxItem>(items);
		}

	
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; }
        }

        public List<ListBoxItem> Items
        {
            get { return _items; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
