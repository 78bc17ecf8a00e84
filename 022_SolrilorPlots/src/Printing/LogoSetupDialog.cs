/*
 * A dialog for placing a logo image on a printed page. Choosing a file loads a copy of the image,
 * sizes it in millimetres from the printer resolution, and fills four text boxes with top, left,
 * width and height. Editing those boxes updates the stored rectangle, with width and height kept
 * in the image's aspect ratio. A picture box draws a scaled page outline with the logo inside it.
 * The _changedTextFromCode flag stops text written by code from being parsed again by the
 * TextChanged handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Experiment;
using Solrilor.Utils;
using Solrilor.Graph;

namespace Solrilor.Plots.Printing
{
    /// <summary>
    /// ''''' This class represents the dialog used to setup a logo.
    /// '
    /// '''''
    /// </summary>
    public partial class LogoSetupDialog : Form
    {
        /// <summary>
        /// Owned by the dialog; replacing it through Logo disposes the previous image.
        /// </summary>
        System.Drawing.Image _logo = null;
        /// <summary>
        /// Left, top, width and height of the logo on the page, in millimetres.
        /// </summary>
        RectangleF _logoDimensions;

        PrintPreviewForm _printPreviewForm = null;
        private bool _changedTextFromCode = false;
        /// <summary>
        /// Width divided by height of the current logo; stays 1 until a logo is loaded.
        /// </summary>
        private float _aspectRatio = 1f;
        /// <summary>
        /// ''''' Initializes a new instance of the LogoSetupDialog class.
        /// '
        /// ''''' <param name="printPreviewForm">The PrintPreviewForm with which the dialog is associated.</param>
        /// '''''
        /// </summary>
        public LogoSetupDialog(PrintPreviewForm printPreviewForm)
        {
            InitializeComponent();
            _printPreviewForm = printPreviewForm;
            _pageRect = printPreviewForm.PrintHelper.LastPageDimensions;
            _printerResolution = printPreviewForm.PrintHelper.LastResolution;
            // Placeholder rectangle until LogoDimensions is set or a file is loaded.
            _logoDimensions = new RectangleF(0.01f, 0.01f, 0.1f, 0.1f);
        }
        /// <summary>
        /// ''''' Gets or sets a value indicating whether the logo position can be modified.
        /// '
        /// ''''' <value>True, if the logo position can be modified; false, otherwise.</value>
        /// '''''
        /// </summary>
        public bool EnableLogoPosition
        {
            // Only the top box is read, because the setter always switches top and left together.
            get { return txtTop.Enabled; }
            set
            {
                txtTop.Enabled = value;
                txtLeft.Enabled = value;
            }
        }
        /// <summary>
        /// ''''' Gets or sets the logo dimensions, where x is the left position, y is the top position, width and height are the width and the height of the image in the page.
        /// '
        /// ''''' <value>The logo dimensions.</value>
        /// '''''
        /// </summary>
        public RectangleF LogoDimensions
        {
            get { return _logoDimensions; }
            set
            {
                _logoDimensions = value;
                // The aspect ratio is not changed here, so later width or height edits still
                // follow the loaded image's proportions.
                UpdateTextBoxes();
            }
        }
        /// <summary>
        /// ''''' Gets or sets the logo.
        /// '
        /// ''''' <value>The logo.</value>
        /// '''''
        /// </summary>
        public System.Drawing.Image Logo
        {
            get { return _logo; }
            private set 
            { 
                // Any image handed out earlier by the getter is disposed here, so callers must not
                // keep it. Setting null leaves _aspectRatio at its last value.
                if (_logo != null) _logo.Dispose();
                _logo = value;

                if (_logo != null) _aspectRatio = _logo.Width / (float)_logo.Height;
            }
        }

        string _logoFilepath;
        /// <summary>
        /// ''''' Gets or sets the logo filepath.
        /// '
        /// ''''' <value>The logo filepath.</value>
        /// '''''
        /// </summary>
        public string LogoFilepath
        {
            get { return _logoFilepath; }
            set
            {
                // The old logo is cleared before the new path is checked, so an empty path, a
                // missing file or a failed load all end with no logo.
                Logo = null;
                _logoFilepath = value;
                if (!string.IsNullOrEmpty(_logoFilepath) && System.IO.File.Exists(_logoFilepath))
                {
                    System.Drawing.Image image = System.Drawing.Image.FromFile(_logoFilepath);
                    // The image is copied into a new Bitmap and the original is disposed, which
                    // releases the lock Image.FromFile keeps on the file.
                    Logo = new Bitmap(image);

                    _logoDimensions = new RectangleF(10f, 10f, 10f, 10f);


                    _aspectRatio = Logo.Width / (float)Logo.Height;

                    // Pixels divided by dots per inch gives inches, and times 25.4 gives
                    // millimetres: a 300-pixel-wide logo at 600 dpi becomes 12.7 mm wide.
                    _logoDimensions.Width = Logo.Width / (float)_printerResolution * 25.4f;
                    _logoDimensions.Height = Logo.Height / (float)_printerResolution * 25.4f;
                    UpdateTextBoxes();

                    image.Dispose();

                    // Raised only after a file has actually been loaded.
                    RaiseLogoChangedEvent();
                }
            }
        }
        /// <summary>
        /// ''''' Occurs when the logo has changed.
        /// '''''
        /// </summary>
        public event EventHandler LogoChanged;

        private void RaiseLogoChangedEvent()
        {
            if (LogoChanged != null)
            {
                LogoChanged(this, EventArgs.Empty);
            }
        }
        private void txtTop_TextChanged(object sender, EventArgs e)
        {
            if (_changedTextFromCode) return;
            pBoxDrawing.Invalidate();
            // Invalid text leaves the stored value unchanged and shows an error next to the box.
            float v = CheckTextBox(sender as TextBox);
            if (!float.IsNaN(v))
            {
                _logoDimensions.Y = v;
            }
        }

        private void txtLeft_TextChanged(object sender, EventArgs e)
        {
            if (_changedTextFromCode) return;
            pBoxDrawing.Invalidate();
            float v = CheckTextBox(sender as TextBox);
            if (!float.IsNaN(v))
            {
                _logoDimensions.X = v;
            }
        }

        private void txtWidth_TextChanged(object sender, EventArgs e)
        {
            if (_changedTextFromCode) return;
            pBoxDrawing.Invalidate();
            float v = CheckTextBox(sender as TextBox);
            if (!float.IsNaN(v))
            {
                // Height follows width through the aspect ratio: with a ratio of 2, typing 40
                // gives a height of 20. The flag stops txtHeight_TextChanged from recomputing the
                // width from the rounded text.
                _logoDimensions.Width = v;
                _logoDimensions.Height = _logoDimensions.Width / _aspectRatio;
                _changedTextFromCode = true;
                txtHeight.Text = _logoDimensions.Height.ToString();
                _changedTextFromCode = false;
            }
        }

        private void txtHeight_TextChanged(object sender, EventArgs e)
        {
            if (_changedTextFromCode) return;
            pBoxDrawing.Invalidate();
            float v = CheckTextBox(sender as TextBox);
            if (!float.IsNaN(v))
            {
                _logoDimensions.Height = v;
                // Mirrors the width handler: with a ratio of 2, a height of 20 gives a width of
                // 40.
                _logoDimensions.Width = _logoDimensions.Height * _aspectRatio;
                _changedTextFromCode = true;
                txtWidth.Text = _logoDimensions.Width.ToString();
                _changedTextFromCode = false;
            }
        }

        private void btnChooseLogo_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog d = new OpenFileDialog())
            {
                d.Title = "Choose Logo";
                int filterIndex;                
                d.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndex, 
                    "Picture (*.bmp)|*.bmp" , "Picture (*.jpg)|*.jpg" , "Picture (*.gif)|*.gif" , "Picture (*.png)|*.png" );
                d.FilterIndex = filterIndex;
                FileHelper.ShowDialog(d, "logoSetupDialog", ExperimentHandle.ExperimentPath);
                // The dialog result is not checked; an empty file name is taken to mean no file
                // was chosen.
                if (string.IsNullOrEmpty(d.FileName)) return;

                // Exceptions from loading an unsupported or unreadable file are swallowed. The
                // previous logo has already been cleared by then.
                try
                {
                    LogoFilepath = d.FileName;
                }
                catch
                {
                    //wrong filetype etc
                }
            }
        }
        private void btnRemoveLogo_Click(object sender, EventArgs e)
        {
            LogoFilepath = null;
            pBoxDrawing.Invalidate();
        }
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The OK button has no DialogResult in the designer, so it is set here, which closes
            // the modal dialog.
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void pBoxDrawing_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Multiplying millimetres by 10/2.54 gives hundredths of an inch, the unit in which
            // these values are compared with the page width.
            const float mmInchMultiplier = 10f / 2.54f;
            float width = pBoxDrawing.ClientSize.Width - 1;
            // The preview height follows the page's proportions. The -1 keeps the outline's right
            // and bottom edges inside the box.
            float height = width * _pageRect.Height / _pageRect.Width - 1;

            // Example: a page 850 units wide in a box whose client width is 301 gives 850/300 ≈
            // 2.83, so a left edge of 10 mm is drawn at 10 × 3.937 / 2.83 ≈ 13.9 pixels.
            float widthMultiplyer = _pageRect.Width / width;

            float left = _logoDimensions.X * mmInchMultiplier / widthMultiplyer;
            float top = _logoDimensions.Y * mmInchMultiplier / widthMultiplyer;
            float w = _logoDimensions.Width * mmInchMultiplier / widthMultiplyer;
            float h = _logoDimensions.Height * mmInchMultiplier / widthMultiplyer;

            g.DrawRectangle(Pens.Black, 0, 0, width, height);
            if (Logo != null) g.DrawImage(Logo, left, top, w, h);
        }

        /// <summary>
        /// Returns NaN as the marker for text that does not parse. Parsing uses the current
        /// culture.
        /// </summary>
        private float CheckTextBox(TextBox textBox)
        {
            float f;
            if (!float.TryParse(textBox.Text, out f))
            {
                errorProvider1.SetError(textBox, "Invalid Number.");
                return float.NaN;
            }
            errorProvider1.SetError(textBox, "");
            return f;
        }

        /// <summary>
        /// Both are captured once in the constructor from the print helper's last page.
        /// </summary>
        int _printerResolution;
        RectangleF _pageRect;

        private void UpdateTextBoxes()
        {
            // The flag covers all four writes, so none of the handlers reparse them. The preview
            // is invalidated here because the handlers return before doing so.
            _changedTextFromCode = true;
            txtTop.Text = _logoDimensions.Y.ToString();
            txtLeft.Text = _logoDimensions.X.ToString();
            txtWidth.Text = _logoDimensions.Width.ToString();
            txtHeight.Text = _logoDimensions.Height.ToString();
            pBoxDrawing.Invalidate();
            _changedTextFromCode = false;
        }
    }
}
