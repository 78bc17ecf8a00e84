/*
 * Marks a tab control; its children in a description must be TabPage entries.
 */
namespace Solrilor.Devices.Layout
{
    public class TabControl : Control { }
}
