/*
 * Delegate type for button-down handlers that take a CheckedItem and return nothing.
 */
namespace Solrilor.Controls
{
    public delegate void ButtonDown(CheckedItem nextItem);
}
