/*
 * COM import of the MSHTML window interface, extending the frames collection and exposing screen,
 * dispatch id 1156, as an IHTMLScreen interface pointer.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace mshtml
{
  [ComImport, Guid("332C4427-26CB-11D0-B483-00C04FD90119"), DefaultMember("item")]
  public interface IHTMLWindow2 : IHTMLFramesCollection2
  {
    /// <summary>
    /// Redeclared with new because a ComImport interface takes its vtable only from its own
    /// members, so inherited methods must be repeated in order.
    /// </summary>
    [DispId(0)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Struct)]
    new object item([In][MarshalAs(UnmanagedType.Struct)] ref object pvarIndex);
    [DispId(1156)]
    IHTMLScreen screen
    {
      [DispId(1156)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [return: MarshalAs(UnmanagedType.Interface)]
      get;
    }
  }
}
