using System.Runtime.InteropServices;
namespace mshtml
{
  /// <summary>
  /// COM view of the browser's screen object; cast to IHTMLScreen2 to read its DPI.
  /// </summary>
  [ComImport, Guid("3050F35C-98B5-11CF-BB82-00AA00BDCE0B")]
  public interface IHTMLScreen
  {
  }
}
