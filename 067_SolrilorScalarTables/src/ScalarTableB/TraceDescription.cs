using System.IO;
using System.Xml.Serialization;
using Solrilor.DataSources;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.ScalarTableB {
	/// <summary>
	/// The trace a scalar function works on: the saved waveform description with its baseline and
	/// hysteresis (NaN means automatic), and the waveform found for it in the display.
	/// </summary>
	public class TraceDescription {
		public TraceDescription() : this(null, double.NaN, double.NaN) {
		}

		public TraceDescription(WaveformDescription traceDesc, double baseLine, double hysteresis) {
			TraceDesc = traceDesc;
			BaseLine = baseLine;
			Hysteresis = hysteresis;
		}

		public WaveformDescription TraceDesc { get; set; }

		public double BaseLine { get; set; }

		public double Hysteresis { get; set; }

		/// <summary>
		/// The waveform last found for TraceDesc; set on each calculation, null when none matched.
		/// </summary>
		[XmlIgnore]
		public TpcWaveformBase Trace { get; set; }

		/// <summary>
		/// Adds the recorder input (e.g. "0A1") to the name of a hardware trace.
		/// </summary>
		[XmlIgnore]
		public bool ShowBNCSource { get; set; }

		/// <summary>
		/// Adds the file name to the name of a trace read from a file.
		/// </summary>
		[XmlIgnore]
		public bool ShowFileName { get; set; }

		/// <summary>
		/// The legend text of the found waveform, else the saved description (input or file name);
		/// "" without either.
		/// </summary>
		public override string ToString() {
			if(Trace == null)
				return TraceDesc != null ? TraceDesc.ToString() : "";
			string text = Trace.LegendText;
			if(TraceDesc == null)
				return text;
			if(ShowBNCSource && TraceDesc.IsHardwareChannel)
				text += " (" + TraceDesc.GetInputName() + ")";
			if(ShowFileName && TraceDesc.IsFile && !text.Contains(Path.GetFileName(TraceDesc.FilePath)))
				text += " (" + Path.GetFileName(TraceDesc.FilePath) + ")";
			return text;
		}
	}
}
