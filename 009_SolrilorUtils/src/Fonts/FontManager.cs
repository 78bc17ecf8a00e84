/*
 * Loads one TrueType font embedded in this assembly into a GDI+ private font collection and hands
 * out its family through an indexer. Loading happens once, on first use of the lazily created
 * shared instance: the constructor runs LoadFonts, which reads the resource bytes, copies them
 * into unmanaged memory and adds them to the collection.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Markup;
using System.Windows;
using System.Reflection;


namespace Solrilor.Utils.Fonts
{
    public class FontManager
    {
        #region Singleton Pattern
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode runs the constructor only once, even
        /// when several threads read Instance together.
        /// </summary>
        private static readonly Lazy<FontManager> _instance = new Lazy<FontManager>(() => new FontManager());
        public static FontManager Instance { get { return _instance.Value; } }
        #endregion

        #region Private Fields
        PrivateFontCollection _privateFontCollection = new PrivateFontCollection();
        #endregion

        #region Constructors
        private FontManager()
        {
            LoadFonts();
        }
        #endregion

        #region Private Methods
        private void LoadFonts()
        {
            AddFontFromResource(_privateFontCollection, "Solrilor.Utils.Fonts.pf_tempesta_five.ttf");
        }

        private void AddFontFromResource(PrivateFontCollection privateFontCollection, string fontResourceName)
        {
            // Any failure, such as a missing resource, is swallowed and leaves the collection
            // without this font.
            try
            {
                byte[] fontBytes = GetFontResourceBytes(typeof(FontManager).Assembly, fontResourceName);
                // AddMemoryFont takes a pointer, so the managed bytes are first copied into a
                // CoTaskMem block of the same length.
                IntPtr fontPtr = Marshal.AllocCoTaskMem(fontBytes.Length);
                Marshal.Copy(fontBytes, 0, fontPtr, fontBytes.Length);
                privateFontCollection.AddMemoryFont(fontPtr, fontBytes.Length);
            }
            catch (Exception)
            {
            }
        }
        private byte[] GetFontResourceBytes(Assembly assembly, string fontResourceName)
        {
            byte[] fontBytes = null;

            Stream fontStream = assembly.GetManifestResourceStream(fontResourceName);
            if (fontStream == null)
            {
                throw new Exception(string.Format("Unable to find font '{0}' in embedded resources.", fontResourceName));
            }

            // The buffer is sized from the stream's Length, and the whole resource is read with a
            // single Read call.
            fontBytes = new byte[fontStream.Length];
            fontStream.Read(fontBytes, 0, (int)fontStream.Length);
            fontStream.Close();

            return fontBytes;
        }
        #endregion

        public FontFamily this[string familyName]
        {
            get
            {
                // Returns the first family in the collection, or null when loading added none.
                foreach( FontFamily fontFamily in _privateFontCollection.Families )
                {
                    return fontFamily;
                }
                return null;
            }
        }
    }
}
