/*
 * Marks a check box in a layout description, adding nothing to Control.
 */
namespace Solrilor.Devices.Layout
{
    public class CheckBox : Control {}
}
