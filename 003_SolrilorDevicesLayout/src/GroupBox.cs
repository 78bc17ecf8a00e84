/*
 * Marks a group box in a layout description; its children nest inside it.
 */
namespace Solrilor.Devices.Layout
{
    public class GroupBox : Control { }
}
