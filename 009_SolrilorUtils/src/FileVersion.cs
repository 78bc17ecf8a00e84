using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.Utils
{
    /// <summary>
    /// Provides a simple version management of a file. 
    /// </summary>
    [Serializable]
    public abstract class FileVersionDescription : IFileVersion
    {
        #region members

        /// <summary>
        /// member variables
        /// </summary>
        internal string _version;
        /// <summary>
        /// Version is rebuilt from these four numbers and never from _version.
        /// </summary>
        internal int    _major;
        internal int    _minor;
        internal int    _build;
        internal int    _revision;

        internal string _comment;
        internal string _author;
        internal string _revisionDate;
        #endregion

        #region default initializer

        /// <summary>
        /// This method initializes the FileDescription with default values
        /// </summary>
        public abstract void InitializeFileDescription();

        /// <summary>
        /// This method initializes the FileDescription with the parameter passed
        /// </summary>
        /// <param name="MajorNr">The major number of the file</param>
        /// <param name="MinorNr">The minor number of the file</param>
        /// <param name="BuildNr">The build number of the file</param>
        /// <param name="RevisionNr">The revision number of the file</param>
        /// <param name="Author">The author of the of the file</param>
        /// <param name="RevisionDate">Date of last revision</param>
        /// <param name="Comment">The comment for the file</param>
        public abstract void InitializeFileDescription(int MajorNr, int MinorNr, int BuildNr, int RevisionNr, string Author, string RevisionDate, string Comment);
        #endregion

        #region properties

        /// <summary>
        /// Major file version.
        /// </summary>
        public int MajorNumber
        {
            get { return _major; }
        }

        /// <summary>
        /// Minor file version.
        /// </summary>
        public int MinorNumber
        {
            get { return _minor; }
        }

        /// <summary>
        /// Build number.
        /// </summary>
        public int BuildNumber
        {
            get { return _build; }
        }

        /// <summary>
        /// Revision number.
        /// </summary>
        public int RevisionNumber
        {
            get { return _revision; }
        }

        /// <summary>
        /// Gets/Sets the version.
        /// </summary>
        public string Version
        {
            set
            {
                // This is stored before parsing, so when parsing fails _version already holds the
                // new string and only the numbers before the failing part have changed.
                _version = value;

                //explode value
                string[] temp = value.Split('.');
                _major    = Int32.Parse(temp[0]);
                _minor    = Int32.Parse(temp[1]);
                _build    = Int32.Parse(temp[2]);
                _revision = Int32.Parse(temp[3]);
            }
            get
            {
                return _major.ToString() + "." + _minor.ToString() + "." + _build.ToString() + "." + _revision.ToString();
            }
        }

        /// <summary>
        /// Gets/Sets the comment.
        /// </summary>
        public string Comment
        {
            set { _comment = value; }
            get { return _comment;  }
        }

        /// <summary>
        /// Gets/Sets the author of the file.
        /// </summary>
        public string Author
        {
            set { _author = value; }
            get { return _author;  }
        }
        #endregion
    }

    [Serializable]
    public abstract class FileAttachement<T> : FileVersionDescription
    {
        protected T _attachement;
        protected string _AttachementDescription;

        /// <summary>
        /// Constructor of class FileAttachement which is called when a new FileAttachement is instantiated
        /// this constructor will call the <see cref="InitializeFileDescription()"/> method to initialize 
        /// the FileDescription attributes with default values
        /// </summary>
        public FileAttachement()
        {
            // This virtual call runs before any subclass constructor body, so an override cannot
            // rely on fields that the subclass sets in its constructor.
            InitializeFileDescription();
        }

        public string AttachementDescription
        {
            set { _AttachementDescription = value; }
            get { return _AttachementDescription; }
        }

        /// <summary>
        /// This method initializes the FileDescription with the parameters passed
        /// </summary>
        /// <param name="MajorNr">The major number of the file</param>
        /// <param name="MinorNr">The minor number of the file</param>
        /// <param name="BuildNr">The build number of the file</param>
        /// <param name="RevisionNr">The revision number of the file</param>
        /// <param name="Author">The author of the file</param>
        /// <param name="RevisionDate">Date of file revision</param>
        /// <param name="Comment">The comment for the file</param>
        public override void InitializeFileDescription(int MajorNr, int MinorNr, int BuildNr, int RevisionNr
            , string Author, string RevisionDate, string Comment)
        {
            _major    = MajorNr;
            _minor    = MinorNr;
            _build    = BuildNr;
            _revision = RevisionNr;
            _author   = Author;
            _revisionDate = RevisionDate;
            _comment  = Comment;
        }

        /// <summary>
        /// This message initializes the FileDescription attributes with default values
        /// </summary>
        public override void InitializeFileDescription()
        {
            _major = 1;
            _minor = 0;
            _build = 0;
            _revision = 0;
            _author = "Solrilor AG";
            _revisionDate = "25.07.2011";
            _comment = "This color describes the mapping between a color and an input";
        }
    }

    public class VisibleItem<T>
    {
        private T _item;
        private bool _visible;

        public T Item { get => _item; set => _item = value; }
        public bool Visible { get => _visible; set => _visible = value; }

        public VisibleItem(T item) : this(item, true) { }

        public VisibleItem(T item, bool visible)
        {
            _item = item;
            _visible = visible;
        }

        public override string ToString()
        {
            // This throws when Item is null.
            return Item.ToString();
        }
    }


    /// <summary>
    /// List with fast remove function (doesn't delete an item from the list, it is just not visible).
    /// This class is no longer thread safe.
    /// </summary>
    public class VisibilityList<T> : IList<T>
    {
        /// <summary>
        /// The result is the position among visible items only, matching the indexer. It returns -1
        /// when there is no visible match.
        /// </summary>
        public int IndexOf(T item)
        {
            try
            {
                VisibleItem<T> tmp = _items.Where(p => object.Equals(p.Item, item) && p.Visible).ToArray()[0];
                int idx = -1;
                for (int i = 0; i < _items.Count; i++)
                {
                    if (_items[i].Visible) idx++;
                    // VisibleItem does not override Equals, so this is a reference match and
                    // resolves to the first visible wrapper found above.
                    if (_items[i].Equals(tmp))
                        return idx;
                }
            }
            catch (Exception) { }
            return -1;
        }

        public void Insert(int index, T item)
        {
            throw new NotImplementedException();
        }

        public void RemoveAt(int index)
        {
            // This index counts visible items only, like the indexer, and the item is removed
            // for good.
            _items.Remove(_items.Where(p => p.Visible).ElementAt(index));
        }

        public T this[int index]
        {
            get
            {
                // A negative index yields default(T). An index past the visible count makes
                // ElementAt throw.
                if (index < 0) return default(T);
                return _items.Where(p => p.Visible).ElementAt(index).Item;
            }
            set
            {
                if (index < 0) return;
                // Only the wrapped value is replaced, and the slot stays visible.
                _items.Where(p => p.Visible).ElementAt(index).Item = value;
            }
        }


        /// <summary>
        /// This holds every item, hidden or visible, in insertion order.
        /// </summary>
        private List<VisibleItem<T>> _items = new List<VisibleItem<T>>();

        public void Add(T item)
        {
            Add(item, true);
        }

        /// <summary>
        /// An item added with visible false leaves Count unchanged.
        /// </summary>
        public void Add(T item, bool visible)
        {
            VisibleItem<T> newItem = new VisibleItem<T>(item, visible);
            _items.Add(newItem);
        }

        public void SetVisibility(T item, bool visible)
        {
            // Only the first matching item changes, whether it was hidden or visible.
            VisibleItem<T> vItem = _items.Find(obj => object.Equals(obj.Item, item));
            if (vItem != null)
                vItem.Visible = visible;
        }

        /// <summary>
        /// The condition is applied to every item, hidden ones included, and replaces each earlier
        /// visibility.
        /// </summary>
        public void SetVisibility(ConditionDelegate<T> condition)
        {
            foreach (VisibleItem<T> item in _items)
            {
                item.Visible = condition(item.Item);
            }
        }

        public void Clear()
        {
            _items.Clear();
        }

        public bool Contains(T item)
        {
            // Hidden items count as contained.
            return _items.Find(obj => object.Equals(obj.Item, item)) != null;
        }

        public void CopyTo(T[] array, int startIndex)
        {
            // Visible items are written from array index startIndex in list order. Copying stops once the
            // array is full, so any further visible items are dropped.
            int c = startIndex;
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].Visible)
                {
                    array[c++] = _items[i].Item;
                    if (c == array.Length)
                        break;
                }
            }
        }

        public int Count
        {
            get
            {
                // This walks the whole list on every call and counts visible items only.
                int c = 0;
                for (int i = 0; i < _items.Count; i++)
                {
                    if (_items[i].Visible)
                        c++;
                }
                return c;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(T item)
        {
            // This matches hidden items too. When nothing matches, vItem is null, Remove(null)
            // finds nothing and false is returned.
            VisibleItem<T> vItem = _items.Find(obj => object.Equals(obj.Item, item));
            return _items.Remove(vItem);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The enumerator reads the live list, so changes made during enumeration are seen.
            return new VisibleItemEnumerator<T>(_items);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new VisibleItemEnumerator<T>(_items);
        }

    }

    public class VisibleItemEnumerator<T> : IEnumerator<T>
    {
        private List<VisibleItem<T>> _items;
        int position = -1;

        public VisibleItemEnumerator(List<VisibleItem<T>> items)
        {
            _items = items;
        }


        public T Current
        {
            get
            {
                try
                {
                    return _items[position].Item;
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public void Dispose()
        {
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// This moves to the next visible item. For example, with visibility [false, true], the
        /// first call lands on position 1. It returns false once past the end.
        /// </summary>
        public bool MoveNext()
        {
            position++;
            while (position < _items.Count)
            {
                if (_items[position].Visible) break;
                position++;
            }
            return position < _items.Count;
        }

        public void Reset()
        {
            // Starting again at -1 lets the next MoveNext examine the first item.
            position = -1;
        }
    }

}
