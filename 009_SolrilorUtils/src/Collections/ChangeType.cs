namespace Solrilor.Utils.Collections
{
    /// <summary>
    /// Kind of change reported by ListWithEvents, CollectionWithEvents and DictionaryWithEvents.
    /// The first members are the ones these collections raise; the names below them are other
    /// spellings that callers in many parts test for and have the value of the change they name
    /// (callers of rarer spellings use the first names).
    /// </summary>
    public enum ChangeType
    {
        None,
        AddItem,
        AddItemRange,
        InsertItem,
        InsertItemRange,
        RemoveItem,
        RemoveItemRange,
        RemoveAll,
        ClearItems,
        ChangedItem,
        MoveLeft,
        MoveRight,
        /// <summary>Not raised by the collections of this assembly.</summary>
        Initialized,
        /// <summary>Not raised by the collections of this assembly.</summary>
        Assigned,
        /// <summary>Not raised by the collections of this assembly.</summary>
        Reset,
        /// <summary>Not raised by the collections of this assembly.</summary>
        NewInstance,
        /// <summary>Not raised by the collections of this assembly.</summary>
        ItemRangeReplacement,
        /// <summary>Not raised by the collections of this assembly.</summary>
        ItemsAddedWhileLocked,
        /// <summary>Not raised by the collections of this assembly.</summary>
        ItemsRemovedWhileLocked,
        /// <summary>Not raised by the collections of this assembly.</summary>
        Import,

        Added = AddItem,
        ItemAdded = AddItem,
        ItemDeleted = RemoveItem,
        ItemUpdated = ChangedItem,
        AddedMany = AddItemRange,
        Removed = RemoveItem,
        Cleared = ClearItems,
        Add = AddItem,
        Append = AddItem,
        Insert = InsertItem,
        Inserted = InsertItem,
        ItemInserted = InsertItem,
        Remove = RemoveItem,
        RemoveAt = RemoveItem,
        ItemRemoved = RemoveItem,
        RemoveRange = RemoveItemRange,
        Clear = ClearItems,
        Set = ChangedItem,
        Changed = ChangedItem,
    }
}
