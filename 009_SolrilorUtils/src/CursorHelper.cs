using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Solrilor.Utils
{
	/// <summary>
	/// Cursors made from icons.
	/// </summary>
	public static class CursorHelper
	{
		/// <summary>
		/// A cursor with the icon's own image and size and the given hot spot.
		/// </summary>
		public static Cursor CreateCursorNoResize(Icon icon, int hotSpotX, int hotSpotY)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				icon.Save(stream);
				byte[] data = stream.ToArray();
				// An icon file becomes a cursor file: type 2, and each directory entry holds the hot
				// spot where the icon has planes and bit count.
				data[2] = 2;
				int count = data[4] | (data[5] << 8);
				for (int i = 0; i < count; i++)
				{
					int entry = 6 + 16 * i;
					data[entry + 4] = (byte)hotSpotX;
					data[entry + 5] = (byte)(hotSpotX >> 8);
					data[entry + 6] = (byte)hotSpotY;
					data[entry + 7] = (byte)(hotSpotY >> 8);
				}
				using (MemoryStream cursorFile = new MemoryStream(data))
					return new Cursor(cursorFile);
			}
		}
	}
}
