using System;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Solrilor.Controls
{
    /// <summary>
    /// Web browser that zooms its pages to the screen's DPI, so HTML written for 96 DPI keeps its
    /// size on larger settings. Where no browser engine is present (Mono has none), Document stays
    /// null and the control shows the text of DocumentText itself, without the markup.
    /// </summary>
    public class ZoomWebBrowser : WebBrowser
    {
        /// <summary>OLECMDID_OPTICAL_ZOOM of the browser's ExecWB.</summary>
        private const int OpticalZoom = 63;
        /// <summary>OLECMDEXECOPT_DONTPROMPTUSER.</summary>
        private const int DontPromptUser = 2;

        private string _documentText = string.Empty;

        public ZoomWebBrowser()
        {
            DocumentCompleted += ZoomWebBrowser_DocumentCompleted;
        }

        public new string DocumentText
        {
            get { return Document != null ? base.DocumentText : _documentText; }
            set
            {
                _documentText = value ?? string.Empty;
                base.DocumentText = _documentText;
                Invalidate();
            }
        }

        /// <summary>
        /// The text shown without a browser engine: tags dropped, paragraph and line breaks kept,
        /// entities decoded. For example "&lt;p&gt;a&lt;br&gt;b&lt;/p&gt;" gives "a\nb".
        /// </summary>
        private string PlainText
        {
            get
            {
                string text = Regex.Replace(_documentText, @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                text = Regex.Replace(text, @"\s+", " ");
                text = Regex.Replace(text, @"<(br|/p|/h\d|/li|/tr|/div)[^>]*>", "\n", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, "<[^>]*>", "");
                text = Regex.Replace(text, @" *\n *", "\n");
                return System.Net.WebUtility.HtmlDecode(text).Trim();
            }
        }

        private void ZoomWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            mshtml.IHTMLWindow2 window = Document == null || Document.Window == null ? null : Document.Window.DomWindow as mshtml.IHTMLWindow2;
            mshtml.IHTMLScreen2 screen = window == null ? null : window.screen as mshtml.IHTMLScreen2;
            if (screen == null || ActiveXInstance == null)
                return;
            // For example 120 DPI gives a zoom of 125 percent.
            object zoom = screen.deviceXDPI * 100 / 96;
            ActiveXInstance.GetType().InvokeMember("ExecWB", BindingFlags.InvokeMethod, null, ActiveXInstance, new object[] { OpticalZoom, DontPromptUser, zoom, IntPtr.Zero });
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Document != null)
                return;
            e.Graphics.Clear(Color.White);
            Rectangle bounds = ClientRectangle;
            bounds.Inflate(-8, -8);
            TextRenderer.DrawText(e.Graphics, PlainText, Font, bounds, Color.Black, TextFormatFlags.WordBreak);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DocumentCompleted -= ZoomWebBrowser_DocumentCompleted;
            base.Dispose(disposing);
        }
    }
}
