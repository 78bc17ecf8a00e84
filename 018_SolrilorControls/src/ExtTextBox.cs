using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Solrilor.Controls
{
	/// <summary>
	/// The most important property is MinText. That's the "imaginary" text that should fit to the TextBox width
	/// besides the text that is normally written in the Text property.
	/// If we have the search box "Search:" along with a TextBox -> we can set "Search" as MinText and than
	/// AutoSize will ensure that this minimum text (Search) + a character will always be inside the TextBox.
	/// 
	/// However, Text should be short for autosize to work properly.
	/// </summary>
	public class ExtTextBox : TextBox
	{
		private string _minText;

		private bool _isSuspended;

		public ExtTextBox()
		{
		}

		[Browsable(true)]
		[DefaultValue("")]
		public string MinText
		{
			get => this._minText;
			set {
				this._minText = value;
				this.UpdateAutoSizeLayout();
			}
		}

		[Browsable(false)]
		public bool IsSuspended
		{
			get => this._isSuspended;
			private set => this._isSuspended = value;
		}

		public new Size Size
		{
			get => base.Size;
			set {
				// While AutoSize is on, the assigned size is ignored and the width is recomputed
				// from MinText instead.
				if (this.AutoSize)
				{
					this.UpdateAutoSizeLayout();
				}
				else
				{
					base.Size = value;
				}
			}
		}

		public override bool AutoSize
		{
			get => base.AutoSize;
			set {
				base.AutoSize = value;
				if (value)
				{
					this.UpdateAutoSizeLayout();
				}
			}
		}

		#region Layout

		public new void SuspendLayout()
		{
			this.IsSuspended = true;
			base.SuspendLayout();
		}

		public new void ResumeLayout()
		{
			// The flag must be cleared before the update, otherwise UpdateAutoSizeLayout would
			// still see the control as suspended and skip the resize.
			this.IsSuspended = false;
			this.UpdateAutoSizeLayout();
			base.ResumeLayout();
		}

		public new void ResumeLayout(bool performLayout)
		{
			this.IsSuspended = false;
			this.UpdateAutoSizeLayout();
			base.ResumeLayout(performLayout);
		}

		/// <summary>
		/// Does nothing while AutoSize is off or layout is suspended; ResumeLayout calls it again
		/// to apply pending changes.
		/// </summary>
		private void UpdateAutoSizeLayout()
		{
			if (this.AutoSize && !this.IsSuspended)
			{
				this.Width = this.MeasureTextBoxWidth();
			}
		}

		private int MeasureTextBoxWidth()
		{
			// Without MinText the current width is kept unchanged.
			var textBoxWidth = this.Width;

			if (!string.IsNullOrEmpty(this.MinText))
			{
				using (var g = this.CreateGraphics())
				{
					var sizeOfText = g.MeasureString(this.MinText, this.Font);

					//based on TextBox.PreferredSize from existing .NET
					textBoxWidth = (int)Math.Ceiling(sizeOfText.Width);

					// One extra character of room. Example: MinText measures 40.3 px and "A" 7.2
					// px, giving 41 + 8 = 49 px.
					var widthOfCharacter = g.MeasureString("A", this.Font);
					textBoxWidth += (int)Math.Ceiling(widthOfCharacter.Width);
				}
			}

			return textBoxWidth;
		}

		#endregion //Layout
	}
}
