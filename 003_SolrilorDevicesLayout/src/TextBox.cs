/*
 * Marks a plain text box in a layout description, adding no members.
 */
namespace Solrilor.Devices.Layout
{
    public class TextBox : Control { }
}
