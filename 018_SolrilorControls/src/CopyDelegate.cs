/*
 * Delegate type for a copy action that takes no arguments and returns nothing.
 */
namespace Solrilor.Controls
{
    public delegate void Copy();
}
