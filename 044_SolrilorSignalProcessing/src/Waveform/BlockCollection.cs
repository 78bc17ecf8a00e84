/*
 * List of waveform blocks that works in one of two modes. Without a data source it owns an
 * in-memory list, and Add, Insert, RemoveAt and the indexer setter keep each block's Index equal
 * to its position and its Parent equal to the owning waveform. With an IBlockCollectionDataSource
 * it is read-only: the indexer fetches each block from the source and sets Index and Parent on
 * every read, and Count and IsGrowing come from the source. In that mode the setter does nothing,
 * and the other list operations, enumeration included, throw InvalidOperationException.
 */
namespace Solrilor.SignalProcessing.Waveform
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class BlockCollection : IList<Block>, IList
    {
        /// <summary>
        /// Returned by SyncRoot and excluded from serialization; IsSynchronized is false, so
        /// callers lock on it themselves.
        /// </summary>
        [NonSerialized] private object _syncRoot = new object();
        private readonly List<Block> _blocks = new List<Block>();
        /// <summary>
        /// Null selects the in-memory mode; only the two-argument constructor sets it, and it does
        /// not change afterwards.
        /// </summary>
        private readonly IBlockCollectionDataSource _dataSource;

        public BlockCollection(Waveform parent)
        {
            this.Parent = parent;
        }

        public BlockCollection(Waveform parent, IBlockCollectionDataSource dataSource) : this(parent)
        {
            this._dataSource = dataSource;
        }

        public Waveform Parent { get; }

        public Block this[int index]
        {
            get
            {
                if (this._dataSource != null)
                {
                    // Index and Parent are assigned on every read, so a block from the source
                    // reports its position and waveform just as an in-memory block does.
                    var block = this._dataSource[index];
                    block.Index = index;
                    block.Parent = this.Parent;
                    return block;
                }

                return this._blocks[index];
            }

            set
            {
                // In data-source mode the assignment is ignored without an error; in list mode the
                // new block takes the slot's Index and Parent, and the replaced block keeps its
                // old values.
                if (this._dataSource == null)
                {
                    value.Index = index;
                    value.Parent = this.Parent;
                    this._blocks[index] = value;
                }
            }
        }

        object IList.this[int index]
        {
            get => this[index];

            set => this[index] = (Block) value;
        }


        public int Count
        {
            get
            {
                if (this._dataSource != null)
                {
                    return this._dataSource.Count;
                }

                return this._blocks.Count;
            }
        }

        public bool IsReadOnly => this._dataSource != null;

        public bool IsFixedSize => false;

        public object SyncRoot => this._syncRoot;

        public bool IsSynchronized => false;

        /// <summary>
        /// False for the in-memory list; otherwise whatever the source reports.
        /// </summary>
        public bool IsGrowing
        {
            get
            {
                if (this._dataSource == null)
                {
                    return false;
                }

                return this._dataSource.IsGrowing;
            }
        }

        /// <summary>
        /// In list mode each appended block gets the next position as its Index and this
        /// collection's Parent.
        /// </summary>
        public void Add(Block item)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            item.Index = this._blocks.Count;
            item.Parent = this.Parent;
            this._blocks.Add(item);
        }

        /// <summary>
        /// Untyped add is refused in both modes: InvalidOperationException with a data source,
        /// NotSupportedException otherwise, so only Add(Block) appends.
        /// </summary>
        public int Add(object value)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            throw new NotSupportedException();
        }

        public void Clear()
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            // Cleared blocks keep their Index and Parent values.
            this._blocks.Clear();
        }

        public bool Contains(Block item)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            return this._blocks.Contains(item);
        }

        public bool Contains(object value)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            return this._blocks.Cast<object>().Contains(value);
        }

        public void CopyTo(Block[] array, int arrayIndex)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            this._blocks.CopyTo(array, arrayIndex);
        }

        public void CopyTo(Array array, int index)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            // Copies through a temporary array so the target can be any compatible Array type.
            Array.Copy(this._blocks.ToArray(), 0, array, index, this._blocks.Count);
        }

        public IEnumerator<Block> GetEnumerator()
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            return this._blocks.GetEnumerator();
        }

        public int IndexOf(Block item)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            return this._blocks.IndexOf(item);
        }

        public int IndexOf(object value)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            // The cast throws InvalidCastException for a non-null value that is not a Block.
            return this._blocks.IndexOf((Block) value);
        }

        public void Insert(int index, Block item)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            // Positions from index on move up by one, so the loop renumbers the blocks that
            // follow. Example: inserting X at 1 into A, B, C gives A 0, X 1, B 2, C 3.
            item.Index = index;
            item.Parent = this.Parent;
            this._blocks.Insert(index, item);
            for (var i = index + 1; i < this._blocks.Count; ++i)
            {
                this._blocks[i].Index = i;
            }
        }

        public void Insert(int index, object value)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            this.Insert(index, (Block) value);
        }

        public bool Remove(Block item)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            // Blocks after the removed one move down by one, so their Index is renumbered to stay
            // equal to their list position.
            var index = this._blocks.IndexOf(item);
            if (index < 0)
            {
                return false;
            }

            this.RemoveAt(index);
            return true;
        }

        public void Remove(object value)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            this.Remove((Block) value);
        }

        public void RemoveAt(int index)
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            // Renumbering starts at index, because the block that followed the removed one now
            // sits there.
            this._blocks.RemoveAt(index);
            for (var i = index; i < this._blocks.Count; ++i)
            {
                this._blocks[i].Index = i;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (this._dataSource != null)
            {
                throw new InvalidOperationException();
            }

            return this._blocks.GetEnumerator();
        }
    }
}
