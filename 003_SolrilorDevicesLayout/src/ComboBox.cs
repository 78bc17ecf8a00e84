/*
 * Marks a combo box in a layout description; loading turns it into a drop-down list.
 */
namespace Solrilor.Devices.Layout
{
    public class ComboBox : Control { }
}
