/*
 * COM import of the MSHTML frames collection interface. Its default member, item, has dispatch id
 * 0 and takes a VARIANT index by reference and returns a VARIANT.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace mshtml
{
  [ComImport, DefaultMember("item"), Guid("332C4426-26CB-11D0-B483-00C04FD90119")]
  public interface IHTMLFramesCollection2
  {
    [DispId(0)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object item([In][MarshalAs(UnmanagedType.Struct)] ref object pvarIndex);
  }
}
