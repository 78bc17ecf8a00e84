/*
 * Callback signatures through which each row checkbox asks its panel to change selection across
 * the whole list.
 */
namespace Solrilor.Controls
{
	public delegate void SelectAll();
	public delegate void UnselectAllBut(CheckedItem item);
	public delegate void ShiftSelect(CheckedItem item);
	public delegate void Copy();
	public delegate void ButtonUp(CheckedItem item);
	public delegate void ButtonDown(CheckedItem item);
}
