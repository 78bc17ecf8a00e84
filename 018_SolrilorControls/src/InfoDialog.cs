/*
 * Shows a list of HTML pages in an embedded browser one at a time, with Next and Previous buttons
 * to step between them. SetHtml replaces the list, resets the position to the first page and shows
 * it. NextHtml and PreviousHtml move that position within the list's bounds, re-enable the buttons
 * and show the page. NavigateTo loads a path directly and leaves the list alone. ShowThisInfo
 * reads and writes the checkbox.
 */
using System;
using System.Collections.Generic;
using Solrilor.Utils.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Solrilor.Controls
{
	/// <summary>
	/// InfoDialog is a form containing web browser.
	/// It can be used for displaying HTML content.
	/// </summary>
	public class InfoDialog : Form
	{
		/// <summary>
		/// Position in _htmlContent of the page being shown; it stays between 0 and Count - 1 while
		/// the list has pages.
		/// </summary>
		private int _currentIndex = 0;
		private List<string> _htmlContent = new List<string>();

		public InfoDialog()
		{
			InitializeComponent();

			this.wbContent.Navigate("about:blank");
		}

		/// <summary>
		/// Whether to show this info on next start
		/// </summary>
		public bool ShowThisInfo {
			get { return cbShowTips.Checked; }
			set { cbShowTips.Checked = value; }
		}

		#region Navigation between Tips

		private void btNextQuickTip_Click(object sender, EventArgs e)
		{
			this.NextHtml();
		}

		private void btPreviousQuickTip_Click(object sender, EventArgs e)
		{
			this.PreviousHtml();
		}

		#endregion

		private void wbContent_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
		}

		private void btClose_Click(object sender, EventArgs e)
		{
			// Setting DialogResult closes a modal dialog; btClose is also the CancelButton, so
			// Escape closes it the same way.
			this.DialogResult = DialogResult.Cancel;
		}

		#region Set HTML

		public void NavigateTo(string filepath)
		{
			wbContent.Navigate(filepath);
		}

		public void SetHtml(params string[] html)
		{
			_htmlContent.Clear();
			_htmlContent.AddRange(html);

			// Both buttons appear only with two or more pages; Previous starts disabled because
			// the position is reset to 0.
			btNextQuickTip.Visible = _htmlContent.Count > 1;
			btPreviousQuickTip.Visible = _htmlContent.Count > 1;
			btNextQuickTip.Enabled = _htmlContent.Count > 1;
			btPreviousQuickTip.Enabled = false;

			_currentIndex = 0;

			// Without a browser engine (Mono) there is no Document; the browser then shows the
			// text itself.
			if (wbContent.Document != null)
				wbContent.Document.OpenNew(true).Encoding = "utf-8";

			// Guards an empty call: SetHtml() with no arguments leaves the list empty, and no page
			// is assigned.
			if (CollectionHelper.WithinRange(_htmlContent, _currentIndex))
			{
				wbContent.DocumentText = _htmlContent[_currentIndex];
			}
		}

		public void NextHtml()
		{
			// Moves only if a later page exists, so with 3 pages the position stays at 2 on the
			// last one.
			if (_currentIndex + 1 < _htmlContent.Count)
				_currentIndex++;

			// With 3 pages at position 1, Next (1 < 2) and Previous (1 > 0) are both enabled.
			btNextQuickTip.Enabled = _currentIndex < _htmlContent.Count - 1;
			btPreviousQuickTip.Enabled = _currentIndex > 0;

			if (CollectionHelper.WithinRange(_htmlContent, _currentIndex))
			{
				wbContent.DocumentText = _htmlContent[_currentIndex];
			}
		}

		public void PreviousHtml()
		{
			// Stops at the first page; the position never goes below 0.
			if (_currentIndex > 0)
				_currentIndex--;

			btNextQuickTip.Enabled = _currentIndex < _htmlContent.Count - 1;
			btPreviousQuickTip.Enabled = _currentIndex > 0;

			if (CollectionHelper.WithinRange(_htmlContent, _currentIndex))
			{
				wbContent.DocumentText = _htmlContent[_currentIndex];
			}
		}

		#endregion //Set Html

		#region Clean up

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The designer code never assigns components, so it may still be null here.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btClose;
		private Solrilor.Controls.PictureHolder pictureHolder1;
		private Solrilor.Controls.ZoomWebBrowser wbContent;
		private System.Windows.Forms.CheckBox cbShowTips;
		private System.Windows.Forms.Button btNextQuickTip;
		private System.Windows.Forms.Button btPreviousQuickTip;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoDialog));
			this.panel1 = new System.Windows.Forms.Panel();
			this.wbContent = new Solrilor.Controls.ZoomWebBrowser();
			this.panel2 = new System.Windows.Forms.Panel();
			this.pictureHolder1 = new Solrilor.Controls.PictureHolder();
			this.btClose = new System.Windows.Forms.Button();
			this.cbShowTips = new System.Windows.Forms.CheckBox();
			this.btNextQuickTip = new System.Windows.Forms.Button();
			this.btPreviousQuickTip = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureHolder1)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.wbContent);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Name = "panel1";
			// 
			// wbContent
			// 
			resources.ApplyResources(this.wbContent, "wbContent");
			this.wbContent.Name = "wbContent";
			this.wbContent.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.wbContent_DocumentCompleted);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.BackColor = System.Drawing.Color.LightGray;
			this.panel2.Controls.Add(this.pictureHolder1);
			this.panel2.Name = "panel2";
			// 
			// pictureHolder1
			// 
			resources.ApplyResources(this.pictureHolder1, "pictureHolder1");
			this.pictureHolder1.Name = "pictureHolder1";
			this.pictureHolder1.TabStop = false;
			// 
			// btClose
			// 
			resources.ApplyResources(this.btClose, "btClose");
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btClose.Name = "btClose";
			this.btClose.UseVisualStyleBackColor = true;
			this.btClose.Click += new System.EventHandler(this.btClose_Click);
			// 
			// cbShowTips
			// 
			resources.ApplyResources(this.cbShowTips, "cbShowTips");
			this.cbShowTips.Checked = true;
			this.cbShowTips.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbShowTips.Name = "cbShowTips";
			this.cbShowTips.UseVisualStyleBackColor = true;
			// 
			// btNextQuickTip
			// 
			resources.ApplyResources(this.btNextQuickTip, "btNextQuickTip");
			this.btNextQuickTip.Name = "btNextQuickTip";
			this.btNextQuickTip.UseVisualStyleBackColor = true;
			this.btNextQuickTip.Click += new System.EventHandler(this.btNextQuickTip_Click);
			// 
			// btPreviousQuickTip
			// 
			resources.ApplyResources(this.btPreviousQuickTip, "btPreviousQuickTip");
			this.btPreviousQuickTip.Name = "btPreviousQuickTip";
			this.btPreviousQuickTip.UseVisualStyleBackColor = true;
			this.btPreviousQuickTip.Click += new System.EventHandler(this.btPreviousQuickTip_Click);
			// 
			// InfoDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btClose;
			this.Controls.Add(this.btPreviousQuickTip);
			this.Controls.Add(this.btNextQuickTip);
			this.Controls.Add(this.cbShowTips);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.panel1);
			this.Name = "InfoDialog";
			this.ShowInTaskbar = false;
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureHolder1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
