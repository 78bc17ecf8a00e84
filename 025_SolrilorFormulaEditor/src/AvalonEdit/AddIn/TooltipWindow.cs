/*
 * A borderless window that does not take activation and hosts a WebBrowser filling a grid, showing
 * HTML passed in as a string. Setting BrowserContent turns the string into a UTF-8 memory stream
 * and navigates the browser to it. Closing the window detaches the load handler attached in the
 * constructor.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using ICSharpCode.AvalonEdit.Utils;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    public class TooltipWindow : Window
    {
        private Grid grid;
        private WebBrowser browser;

        /// <summary>
        /// These overrides apply to every instance: no window chrome, no activation when shown, so
        /// focus stays where it was, and no taskbar entry.
        /// </summary>
        static TooltipWindow()
        {
            WindowStyleProperty.OverrideMetadata(typeof(TooltipWindow),
                                                 new FrameworkPropertyMetadata(WindowStyle.None));
            ShowActivatedProperty.OverrideMetadata(typeof(TooltipWindow), new FrameworkPropertyMetadata(Boxes.False));
            ShowInTaskbarProperty.OverrideMetadata(typeof(TooltipWindow), new FrameworkPropertyMetadata(Boxes.False));
        }

        public TooltipWindow() : base()
        {
            this.grid = new Grid();

            Content = grid;

            this.browser = new WebBrowser();
            this.browser.LoadCompleted += Browser_LoadCompleted;

            this.grid.Children.Add(this.browser);
            this.Width = 300;
            this.Height = 175;
            this.MinHeight = 15;
            this.MinWidth = 30;
        }

        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
        }

        protected override void OnClosed(EventArgs e)
        {
            this.browser.LoadCompleted -= Browser_LoadCompleted;
            base.OnClosed(e);
        }

        public WebBrowser Browser
        {
            get { return this.browser; }
        }

        public string BrowserContent
        {
            set
            {
                // Null or empty content is ignored, so the page already shown stays in place.
                if (!string.IsNullOrEmpty(value))
                {
                    this.browser.NavigateToStream(GenerateStreamFromString(value));
                }
            }
        }

        public Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream, Encoding.UTF8);
            writer.Write(s);
            writer.Flush();
            // The stream is rewound so the browser reads from the first byte; the writer is not
            // disposed, because disposing a StreamWriter also closes the stream it wraps.
            stream.Position = 0;
            return stream;
        }
    }
}
