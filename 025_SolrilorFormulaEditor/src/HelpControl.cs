using System;
using System.Windows.Forms;
using Solrilor.Help.Formula;
using Solrilor.Utils;
using Solrilor.Help;

namespace Solrilor.FormulaEditor
{
    public partial class HelpControl : UserControl
    {
        public HelpControl()
        {
            InitializeComponent();

			// Loading a blank page first creates the Document, so the encoding can be set on the
			// next line; without a browser engine (Mono) there is no Document to set it on.
			WebBrowser.Navigate("about:blank");
            if (WebBrowser.Document != null)
                WebBrowser.Document.Encoding = "utf-8";
		}

        public WebBrowser WebBrowser
		{
            get { return webBrowser1; }
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }

		/// <summary>
		/// This Handler is necessary to start the standard browser for Links starting with http or https
		/// (it would not work in the internal WebBrowser)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param> 
		private void WebBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			string url = e.Url.ToString();

			// Only absolute web links go to the external browser; local help pages and about:blank
			// still load in the embedded control.
			if (url.StartsWith ("http://") || url.StartsWith("https://"))
			{
				try
				{
					// Cancel is set only after Process.Start succeeds, so if no external browser
					// can be started the link still opens in the embedded control.
					System.Diagnostics.Process.Start(url);
					// cancel the current event
					e.Cancel = true;
				}
				catch (Exception)
				{ 
				} 
			}
		}
	}
}
