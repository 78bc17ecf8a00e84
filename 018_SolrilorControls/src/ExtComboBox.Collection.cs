/*
 * Item collection for ExtComboBox that keeps the owner's auto-size in step with its contents. Each
 * member that changes the items calls the base operation first and then UpdateAutoSizeComboBox, so
 * the measuring sees the new items. Read-only members only forward to the base. These members hide
 * the base ones rather than override them. The resize therefore happens only when the collection
 * is used through an ExtObjectCollection reference, such as ExtComboBox.Items; calls made through
 * ComboBox.ObjectCollection or IList go straight to the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Solrilor.Controls
{
    public class ExtObjectCollection : ComboBox.ObjectCollection
    {
        private ExtComboBox _owner;

        public ExtObjectCollection(ExtComboBox owner)
            : base(owner)
        {
            _owner = owner;
        }

        new public int Add(object item)
        {
            // The returned index comes from the base, so it reflects the sorted position when the
            // combo box sorts its items.
            int result = base.Add(item);
            _owner.UpdateAutoSizeComboBox();
            return result;
        }

        new public void AddRange(object[] items)
        {
            base.AddRange(items);
            _owner.UpdateAutoSizeComboBox();
        }

        new public void Clear()
        {
            base.Clear();
            _owner.UpdateAutoSizeComboBox();
        }

        new public void Insert(int index, object item)
        {
            base.Insert(index, item);
            _owner.UpdateAutoSizeComboBox();
        }

        new public int IndexOf(object value)
        {
            return base.IndexOf(value);
        }

        new public void Remove(object value)
        {
            base.Remove(value);
            _owner.UpdateAutoSizeComboBox();
        }

        new public void RemoveAt(int index)
        {
            base.RemoveAt(index);
            _owner.UpdateAutoSizeComboBox();
        }

        new public bool Contains(object value)
        {
            return base.Contains(value);
        }

        new public void CopyTo(object[] destination, int arrayIndex)
        {
            base.CopyTo(destination, arrayIndex);
        }

        new public IEnumerator GetEnumerator()
        {
            return base.GetEnumerator();
        }

        new public object this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                base[index] = value;
                _owner.UpdateAutoSizeComboBox();
            }
        }

        new public int Count
        {
            get
            {
                return base.Count;
            }
        }

        new public bool IsReadOnly
        {
            get
            {
                return base.IsReadOnly;
            }
        }
    }
}
