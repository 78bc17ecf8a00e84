using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Solrilor.Interfaces.Gdi;
using Solrilor.TextEditor;
using Solrilor.TextEditor.Elements;
using Xunit;

namespace Solrilor.Tests
{
    public class TextEditorTests
    {
        /// <summary>An editor set up the way 015's TextEditorElement sets it up.</summary>
        static TextEditor.TextEditor NewEditor()
        {
            var editor = new TextEditor.TextEditor { Width = 400, Height = 200 };
            editor.LineTransformers.Add(new ColorizeTextStyleDocument());
            editor.DocumentContainer = new ReadWriteXmlDocument(editor);
            return editor;
        }

        /// <summary>Key presses as the text area receives them from the keyboard.</summary>
        static void Type(TextEditor.TextEditor editor, string text)
        {
            MethodInfo onKeyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (char c in text)
                onKeyPress.Invoke(editor.TextArea, new object[] { new KeyPressEventArgs(c) });
        }

        static Bitmap Filled(Color color)
        {
            var bitmap = new Bitmap(20, 20);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(color);
            return bitmap;
        }

        static Bitmap Draw(TextEditor.TextEditor editor)
        {
            var bitmap = new Bitmap(400, 100);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                editor.DrawOn(new GdiDrawingContext(g), new RectangleF(0, 0, 400, 100));
            }
            return bitmap;
        }

        static int CountPixels(Bitmap bitmap, Color color)
        {
            int count = 0;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                        count++;
            return count;
        }

        [Fact]
        public void StyledTextWithImageAndLink_SavedLoadedAndDrawn() => ControlsTests.Ui(() =>
        {
            using (var editor = NewEditor())
            using (var loaded = NewEditor())
            {
                Type(editor, "Hello World ");
                Assert.Equal("Hello World ", editor.Text);
                editor.Selection.SetOffsetAndLength(0, 5);
                editor.BoldSelection = true;
                editor.Selection.SetOffsetAndLength(editor.Text.Length, 0);
                editor.InsertImageAtSelection(Filled(Color.Red));
                editor.InsertLinkAtSelection("site", "http://example.org");

                loaded.DocumentContainer.SetXml(editor.DocumentContainer.GetXml());

                Assert.Equal(editor.Text, loaded.Text);
                Assert.True(loaded.CharacterStyleList[0].Bold);
                Assert.False(loaded.CharacterStyleList[6].Bold);
                var elements = loaded.TextArea.GetOrBuildVisualLine(1).Elements;
                Assert.Contains(elements, e => e is VisualImageElement);
                Assert.Equal("site", elements.OfType<VisualLinkElement>().Single().ToString());
                Assert.Equal(400, CountPixels(Draw(loaded), Color.Red));
            }
        });

        [Fact]
        public void LineAlignments_SurviveSaving() => ControlsTests.Ui(() =>
        {
            using (var editor = NewEditor())
            using (var loaded = NewEditor())
            {
                Type(editor, "left");
                editor.TextArea.Selection.InsertNewLine();
                Type(editor, "right");
                editor.SetAlignmentAtSelection(LineAlignment.Right);

                loaded.DocumentContainer.SetXml(editor.DocumentContainer.GetXml());

                Assert.Equal(new[] { LineAlignment.Left, LineAlignment.Right }, loaded.LineAlignmentList.ToArray());
                Assert.Equal(editor.Text, loaded.Text);
            }
        });

        [Fact]
        public void PastedAndTypedText_SurvivesSaving() => ControlsTests.Ui(() =>
        {
            using (var editor = NewEditor())
            using (var loaded = NewEditor())
            {
                Type(editor, "a  X");
                editor.Selection.SetOffsetAndLength(2, 0);
                Type(editor, "&lt;");
                // Insert over the selection is what Paste does with the clipboard text.
                editor.Selection.SetOffsetAndLength(7, 1);
                editor.Selection.Insert("bc");
                Type(editor, "!");
                Assert.Equal("a &lt; bc!", editor.Text);

                loaded.DocumentContainer.SetXml(editor.DocumentContainer.GetXml());

                Assert.Equal(editor.Text, loaded.Text);
            }
        });
    }
}
