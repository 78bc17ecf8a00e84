namespace Solrilor.Utils.Collections
{
    /// <summary>
    /// Kind of change reported by ListWithEvents, CollectionWithEvents and DictionaryWithEvents.
    /// The first members are the ones these collections raise; the names below them are other
    /// spellings that callers test for and have the value of the change they name.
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

        Added = AddItem,
        ItemAdded = AddItem,
        ItemDeleted = RemoveItem,
        ItemUpdated = ChangedItem,
        AddedMany = AddItemRange,
        Removed = RemoveItem,
        Cleared = ClearItems,
    }
}
