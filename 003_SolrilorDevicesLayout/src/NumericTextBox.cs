/*
 * Marks the numeric text box control in a layout description, without extra members.
 */
namespace Solrilor.Devices.Layout
{
    public class NumericTextBox : Control { }
}
