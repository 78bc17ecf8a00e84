/*
 * Marks a numeric up-down control in a layout description, adding no members.
 */
namespace Solrilor.Devices.Layout
{
    public class NumericUpDown : Control { }
}
