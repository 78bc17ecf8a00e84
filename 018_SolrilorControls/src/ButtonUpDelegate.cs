/*
 * Delegate type for button-up handlers that take a CheckedItem and return nothing.
 */
namespace Solrilor.Controls
{
    public delegate void ButtonUp(CheckedItem nextItem);
}
