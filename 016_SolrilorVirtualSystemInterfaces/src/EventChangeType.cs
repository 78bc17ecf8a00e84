/*
 * Names the kinds of change a collection event can report; None is the enum's default value, zero.
 */
namespace Solrilor.VirtualSystem.Interfaces
{
    public enum EventChangeType
    {
        None,
        AddItem,
        AddItemRange,
        InsertItem,
        ChangedItem,
        RemoveItem,
        RemoveItemRange,
        RemoveAll,
        ClearItems,
        MoveLeft,
        MoveRight,
    }
}
