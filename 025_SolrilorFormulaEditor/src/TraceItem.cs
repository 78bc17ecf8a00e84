/*
 * List view entry for a trace, backed either by a file path or by an FFT data source; the shown
 * text is the name, with " (FFT Memory)" appended for an FFT source, so Ch1 appears as "Ch1 (FFT
 * Memory)".
 */
using System;
using System.Windows.Forms;
using Solrilor.DataSources;

namespace Solrilor.FormulaEditor
{
    public class TraceItem : ListViewItem
    {
        private readonly string _name;
        private readonly string _filePath;
        readonly TpcFFTDataSource _fftSource;

        private TraceItem(string name)
        {
            _name = name;

            // The source field is assigned only after this chained constructor returns, so here
            // Text is set to the plain name.
            if (FFTSource != null)
            {
                Text = string.Format("{0} (FFT Memory)", Name);
            }
            else
            {
                Text = Name;
            }
        }

        public TraceItem(string name, string filePath)
            : this (name)
        {
            _filePath = filePath;
        }

        public TraceItem(string name, TpcFFTDataSource FFTSource)
            : this(name)
        {
            _filePath = null;
            _fftSource = FFTSource;
            // Sets the label again now that the source is known, which gives the suffixed text.
            Text = ToString();
        }

        public string Name
        {
            get { return _name; }
            set { }
        }

        public string FilePath
        {
            get { return _filePath; }
        }

        public TpcFFTDataSource FFTSource
        {
            get { return _fftSource; }
        }

        public override string ToString()
        {
            if (FFTSource != null)
            {
                return string.Format("{0} (FFT Memory)", Name);
            }
            else
            {
                return Name;
            }
        }
    }
}
