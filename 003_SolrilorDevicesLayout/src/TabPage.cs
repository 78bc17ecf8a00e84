/*
 * Marks one page of a tab control; its Text holds the tab caption.
 */
namespace Solrilor.Devices.Layout
{
    public class TabPage : Control { }
}
