/*
 * Marks a text label in a layout description, with no extra members.
 */
namespace Solrilor.Devices.Layout
{
    public class Label : Control { }
}
