using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Solrilor.Utils
{
	/// <summary>
	/// Puts a vector image on the clipboard, so that other programs paste it as a metafile.
	/// </summary>
	public static class ClipboardMetafileHelper
	{
		private const uint CF_ENHMETAFILE = 14;

		[DllImport("user32.dll")]
		private static extern bool OpenClipboard(IntPtr hWndNewOwner);
		[DllImport("user32.dll")]
		private static extern bool EmptyClipboard();
		[DllImport("user32.dll")]
		private static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);
		[DllImport("user32.dll")]
		private static extern bool CloseClipboard();
		[DllImport("gdi32.dll")]
		private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, string lpszFile);
		[DllImport("gdi32.dll")]
		private static extern bool DeleteEnhMetaFile(IntPtr hemf);

		/// <summary>
		/// On Windows the clipboard gets a copy of the metafile as CF_ENHMETAFILE, owned by the
		/// window hWnd; elsewhere (Mono) a bitmap of it. On Windows GDI+ hands the metafile's handle
		/// over, so the Metafile cannot be drawn afterwards; the caller still disposes it.
		/// </summary>
		public static bool PutEnhMetafileOnClipboard(IntPtr hWnd, Metafile metafile)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				// Not disposed: Mono's clipboard reads the image when another program asks for it.
				Clipboard.SetImage(new Bitmap(metafile));
				return true;
			}
			bool result = false;
			IntPtr hEmf = metafile.GetHenhmetafile();
			if (hEmf != IntPtr.Zero)
			{
				IntPtr hEmfCopy = CopyEnhMetaFile(hEmf, null);
				if (hEmfCopy != IntPtr.Zero && OpenClipboard(hWnd))
				{
					if (EmptyClipboard())
						result = SetClipboardData(CF_ENHMETAFILE, hEmfCopy) == hEmfCopy;
					CloseClipboard();
				}
				DeleteEnhMetaFile(hEmf);
			}
			return result;
		}
	}
}
