/*
 * Delegate type for shift-selection handlers that receive the CheckedItem involved.
 */
namespace Solrilor.Controls
{
    public delegate void ShiftSelect(CheckedItem item);
}
