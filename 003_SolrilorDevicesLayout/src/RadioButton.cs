/*
 * Marks a radio button in a layout description, adding no members to Control.
 */
namespace Solrilor.Devices.Layout
{
    public class RadioButton : Control { }
}
