/*
 * A WinForms button that draws an image on its left and, to the right of it, a vertically centered
 * stack of text rows. Each row is either a plain string drawn in the button's Font or a
 * DescritpionObject with its own font family, size and style. The constructors size the button
 * once from the image and the measured text. OnPaint measures again with MeasureText to center the
 * block, then draws it row by row. Segments of any other type are skipped both when measuring and
 * when drawing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Solrilor.Controls
{
    public class ImageButton : Button
    {
        Image _image;
        string _openingFilePath;
        private System.ComponentModel.IContainer components;
        public ImageButton(List<object> text, Image image)
        {
            InitializeConstructor(text, image);
        }
        public ImageButton(string Text, Image image)
        {
            List<object> list = new List<object>();
            list.Add(Text);
            InitializeConstructor(list,image);
        }

        /// <summary>
        /// Holds the caller's list itself, not a copy, so edits to that list change what is painted
        /// but not the size set in the constructor.
        /// </summary>
        List<object> _text = new List<object>();

        /// <summary>
        /// Font must be set before MeasureText runs, because plain strings are measured with it.
        /// The width is image width plus widest row plus 20, and the height is the taller of image
        /// and text block plus 5. For example, a 16x16 image with text measuring 80x36 gives
        /// 116x41.
        /// </summary>
        private void InitializeConstructor(List<object> text, Image image)
        {
            InitializeComponent();
            this._text = text;
            _image = image;
            Font = new Font("Arial", 11);
            Graphics g = this.CreateGraphics();
            SizeF stringsize = MeasureText(text);
            if (image.Size.Height > stringsize.Height)
            {
                Size = new Size(image.Size.Width + (int)stringsize.Width + 20, image.Size.Height + 5);
            }
            else
            {                
                Size = new Size(image.Size.Width + (int)stringsize.Width + 20, (int)stringsize.Height + 5);
            }
        }
        /// <summary>
        /// Rows are stacked, so the width is the widest row and the height is the sum of all row
        /// heights; an empty list gives 0x0.
        /// </summary>
        private SizeF MeasureText(List<object> list)
        {
            SizeF stringsize = new SizeF();
            Graphics g = this.CreateGraphics();
            foreach (object textSegment in list)
            {
                if (textSegment is string)
                {
                    string normalString = (string)textSegment;
                    SizeF tempsize = g.MeasureString(normalString, Font);
                    if (stringsize.Width < tempsize.Width)
                    {
                        stringsize.Width = tempsize.Width;
                    }
                    stringsize.Height += tempsize.Height;
                } 
                else if(textSegment is DescritpionObject)
                {
                    DescritpionObject description = (DescritpionObject)textSegment;
                    // A temporary Font is built from the description's family, size and style, and
                    // it is disposed right after measuring.
                    Font descriptionFont = new Font(description.Font, description.Size, description.Style);
                    SizeF tempsize = g.MeasureString(description.Name, descriptionFont);
                    descriptionFont.Dispose();
                    if (stringsize.Width < tempsize.Width)
                    {
                        stringsize.Width = tempsize.Width;
                    }
                    stringsize.Height += tempsize.Height;
                }
            }
            g.Dispose();
            return stringsize;
            
        }

        /// <summary>
        /// Stored and returned only; nothing in this class reads it.
        /// </summary>
        public string FilePath
        {
            get
            {
                return _openingFilePath;
            }
            set
            {
                _openingFilePath = value;
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Integer division centers the image: with a button height of 41 and an image 16
            // pixels tall, y1 = 20 - 8 = 12.
            int y1 = this.Height / 2 - (_image.Height / 2);
            e.Graphics.DrawImage(_image, 2, y1, _image.Width, _image.Height);
            Graphics g = this.CreateGraphics();
            SizeF stringSize = MeasureText(_text);

            // The top of the text block is centered the same way and truncated to whole pixels:
            // with height 41 and text 36 tall, rowY starts at 20 - 18 = 2.
            float rowY = this.Height / 2 - ((int)stringSize.Height / 2);
            foreach (object textSegment in _text)
            {
                if (textSegment is string)
                {
                    String normalString = (String) textSegment;
                    // Each plain string is drawn at the current row and advances it by its own
                    // height.
                    int y = (int)rowY;
                    // Text starts at x = image width + 15, which leaves 13 pixels after the image,
                    // since the image is drawn from x = 2.
                    e.Graphics.DrawString(normalString, Font, Brushes.Black, new PointF((_image.Size.Width) + 15, y));
                    // Advancing by the same measurement that MeasureText summed keeps the drawn
                    // rows inside the centered block.
                    rowY += g.MeasureString(normalString, Font).Height;
                } 
                else if(textSegment is DescritpionObject)
                {
                    DescritpionObject tempDescription = (DescritpionObject)textSegment;
                    Font tempFont = new Font(tempDescription.Font, tempDescription.Size, tempDescription.Style);
                    SizeF tempsize = g.MeasureString(tempDescription.Name, tempFont);
                    // The row offset is the sum of the heights of the segments drawn before this
                    // one, matching the measured stack.
                    e.Graphics.DrawString(tempDescription.Name, tempFont, Brushes.Black, new PointF((_image.Size.Width) + 15, (int)rowY));
                    tempFont.Dispose();
                    rowY += tempsize.Height;
                }
            }
            g.Dispose();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
    /// <summary>
    /// Describes one text row with its own font: Name is the text, Font is the family name, Size is
    /// the em size passed to the Font constructor, and Style is the font style. The constructor
    /// takes style before size.
    /// </summary>
    public class DescritpionObject
    {
        string _name;
        string _font;
        float _size;
        FontStyle _style;
        public DescritpionObject(string name, string font, FontStyle style, float size)
        {
            _name = name;
            _font = font;
            _style = style;
            _size = size;
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public string Font
        {
            get
            {
                return _font;
            }
            set
            {
                _font = value;
            }
        }
        public FontStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
            }
        }
        public float Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }
    }
}
