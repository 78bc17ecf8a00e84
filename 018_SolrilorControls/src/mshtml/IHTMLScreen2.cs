/*
 * COM import of an MSHTML screen interface that exposes only the read-only deviceXDPI property,
 * with dispatch id 1011.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace mshtml
{
  [ComImport, Guid("3050F84A-98B5-11CF-BB82-00AA00BDCE0B")]
  public interface IHTMLScreen2
  {
    [DispId(1011)]
    int deviceXDPI
    {
      [DispId(1011)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
    }
  }
}
