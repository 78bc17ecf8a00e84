/*
 * Wraps one value shown as a list row with an enabled flag; the row text is the value's ToString,
 * and disabled rows are drawn greyed and ignore clicks.
 */
namespace Solrilor.Controls
{
    public class ListBoxItem
    {
        object _item;
        bool _isEnabled = true;

        public ListBoxItem(object item, bool isEnabled)
        {
            _item = item;
            _isEnabled = isEnabled;
		}

        /// <summary>
        /// Entries built without a flag start enabled.
        /// </summary>
        public ListBoxItem(object item)
            : this(item, true)
        {}

        public object Item
        {
            get { return _item; }
        }

        public virtual bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public ListBoxWithGroups ListBox { get; set; }

        public override string ToString()
        {
            return _item.ToString();
        }
    }

}
