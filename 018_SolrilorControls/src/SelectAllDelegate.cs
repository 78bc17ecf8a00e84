/*
 * Delegate type for a select-all action that takes no arguments and returns nothing.
 */
namespace Solrilor.Controls
{
    public delegate void SelectAll();
}
