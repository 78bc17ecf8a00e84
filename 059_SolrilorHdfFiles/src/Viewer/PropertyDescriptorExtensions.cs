/*
 * Extension that replaces a property descriptor's ReadOnlyAttribute by rewriting its attribute
 * array through reflection.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Solrilor.HdfFiles.Viewer
{
  public static class PropertyDescriptorExtensions
  {
    public static void SetReadOnlyAttribute(this PropertyDescriptor p, bool value)
    {

      var attr = (from a in p.Attributes.Cast<System.Attribute>()
                  where !(a is ReadOnlyAttribute)
                  select a).ToList();
      attr.Add(new ReadOnlyAttribute(value));

      // Writes the filtered list plus the new ReadOnlyAttribute into MemberDescriptor's non-public
      // AttributeArray, so exactly one such attribute remains.
      typeof(MemberDescriptor).GetProperty("AttributeArray", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(
                     p, attr.ToArray());
    }
  }
}
