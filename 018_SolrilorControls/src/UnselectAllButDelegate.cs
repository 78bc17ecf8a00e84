/*
 * Delegate type named for unselecting all but one item; it receives a CheckedItem.
 */
namespace Solrilor.Controls
{
    public delegate void UnselectAllBut(CheckedItem item);
}
