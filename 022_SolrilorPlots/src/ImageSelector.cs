/*
 * A user control that picks an image file and a display size, then writes an HTML img tag at the
 * selection of an attached TextBox. Setting Filepath reads the image's aspect ratio and proposes a
 * width of 150 with the matching height. While the ratio link is on, leaving the width or height
 * box recalculates the other one. On insert, the image can be copied into the experiment's image
 * folder, and the path is made relative to the experiment path.
 */
using Solrilor.Experiment;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Plots
{
    public partial class ImageSelector : UserControl
    {
		#region Constants

		private const int StandardWidth = 150;

		private const int StandardHeight = 150;
		
		/// <summary>
		/// The placeholders are, in order: path, width and height. For example, "img\a.png", 150
		/// and 100 produce an img tag with src "img\a.png", width "150" and height "100".
		/// </summary>
		private const string textCode = "<img src=\"{0}\" width=\"{1}\" height=\"{2}\">";
		
		#endregion

		#region Fields

		/// <summary>
		/// Width divided by height of the last image loaded. It stays -1 until an image loads
		/// successfully.
		/// </summary>
		private double _ratio = -1;

        private bool _ratioLink = false;

        /// <summary>
        /// Toggled by each Leave handler while the link is on, so that the two ratio methods
        /// alternate between recalculating and only clearing the flag.
        /// </summary>
        private bool _ratioChanged = false;
		
		#endregion

		#region Constructor

		public ImageSelector()
		{
			this.InitializeComponent();
			this.RatioLink = true;
			this.CopyImageToExperiment = true;
		}
		#endregion
		
		#region Properties

		public TextBox TextBox 
		{
			get; set;
		}
		
		public bool CopyImageToExperiment
		{
			get
			{
				return this.cbCopyPictureToExpr.Checked;
			}
			set
			{
				this.cbCopyPictureToExpr.Checked = value;
			}
		}
		
		public string Filepath
		{
			get
			{
				return this.tbFilepath.Text;
			}
			set
			{
				// The text is updated even if loading fails. A missing or unreadable file is
				// caught and ignored, so the previous ratio and sizes remain.
				this.tbFilepath.Text = value;
				try
				{
					using (Image image = Image.FromFile(value))
					{
						this._ratio = (image.Width / (double)image.Height);
					}
					this.ImageWidth = ImageSelector.StandardWidth;
					// Example: a 300×200 image gives a ratio of 1.5, a width of 150 and a height
					// of (int)(150 / 1.5) = 100.
					this.ImageHeight = (int) (this.ImageWidth / this._ratio);
				}
				catch (Exception)
				{		
				}
			}
		}
		
		public int ImageWidth
		{
			get
			{
				int result;
				bool convWork = int.TryParse(this.tbWidth.Text, out result);
				// Text that is not an integer gives -1, and InsertImage writes that value into the
				// tag unchanged.
				return convWork ? result : -1;
			}
			set
			{
				this.tbWidth.Text = value.ToString();
			}
		}
		
		public int ImageHeight
		{
			get
			{
				int result;
				bool convWork = int.TryParse(this.tbHeight.Text, out result);
				return convWork ? result : -1;
			}
			set
			{
				this.tbHeight.Text = value.ToString();
			}
		}
		#endregion

		#region Methods
		
		private void button1_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				int filterIndex;
				
				ofd.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndex, new string[]
					{
						"Picture (*.png)|*.png",
						"Picture (*.jpg)|*.jpg",
						"Picture (*.bmp)|*.bmp"
					});
				
				ofd.FilterIndex = filterIndex;
				
				string exprImagePath = ExperimentHandle.ExperimentImagePath;
				
				// The image folder is created if missing so that the dialog can open there.
				if (!System.IO.Directory.Exists(exprImagePath))
					System.IO.Directory.CreateDirectory(exprImagePath);
				
				ofd.InitialDirectory = exprImagePath;
				
				DialogResult result = ofd.ShowDialog(this);
				
				if (result == DialogResult.OK)
				{
					this.Filepath = ofd.FileName;	
				}
			}
		}

        private void btAddImage_Click(object sender, EventArgs e)
        {
            this.InsertImage();
        }
		
		public void InsertImage()
		{
			// Without an attached TextBox, insertion does nothing.
			if (this.TextBox != null)
            {
                string path = this.Filepath;

                if (this.CopyImageToExperiment)
                {
					ExperimentHandle.CopyImageToExperiment(path);
                    path = System.IO.Path.Combine(ExperimentHandle.ExperimentImagePath, System.IO.Path.GetFileName(path));
                }

                // Every occurrence of the experiment path followed by a backslash is removed,
                // which makes paths inside the experiment relative. Other paths stay absolute.
                path = path.Replace(ExperimentHandle.ExperimentPath + "\\", "");

                // flyttar texten till rätt ställe i Comment
                this.TextBox.SelectedText = string.Format(ImageSelector.textCode, path, this.ImageWidth, this.ImageHeight);
            }
        }
				
		public bool RatioLink 
		{
			get
			{
				return this._ratioLink;
			}
			set
			{
				this._ratioLink = value;
                this.btLink.Image = this._ratioLink ? ResUIPlot.LinkedChain : ResUIPlot.UnlinkedChain;
                if (!this._ratioLink)
                {
                    // Turning the link off clears the alternation flag, so the next edit after
                    // relinking recalculates.
                    this._ratioChanged = false;
                }
			}
		}
		
		private void button2_Click(object sender, EventArgs e)
		{
			this.RatioLink = !this.RatioLink;
		}
		
		#endregion
		
		/// <summary>
		/// Recalculates the height from the width, rounding up, when the link is on and the flag is
		/// clear. Example: width 200 at ratio 1.5 gives ceiling(133.3) = 134.
		/// </summary>
		private void RatioHeight()
		{
			if (this.RatioLink)
            {
                if (!this._ratioChanged)
                {
                    this._ratioChanged = true;
                    this.ImageHeight = (int)Math.Ceiling(this.ImageWidth / this._ratio);
                }
                else
                {
                    this._ratioChanged = false;
                }
            }
		}
		
		private void RatioWidth()
		{
			// Recomputes only while the flag is clear, then sets it. Otherwise it clears the
			// flag, as RatioHeight does.
			if (this.RatioLink)
			{
				if (!this._ratioChanged)
                {
                    this._ratioChanged = true;
                    this.ImageWidth = (int)Math.Ceiling(this.ImageHeight * this._ratio);
                }
                else
                {
                    this._ratioChanged = false;
                }
			}
		}
		
		private void tbWidth_Leave(object sender, EventArgs e)
		{
			this.RatioHeight();
		}
		
		private void tbHeight_Leave(object sender, EventArgs e)
		{
			this.RatioWidth();
		}		
    }
}
