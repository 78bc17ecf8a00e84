/*
 * Swaps a variable's file path for the opened data object, but only while the interpreter is not
 * evaluating parameters. Trace files open as waveforms. Spectrum files open as FFT waveforms,
 * using scaling read from the value. Channel info carried in the value's metadata is copied onto
 * the opened object, which is returned inside a clone of the value.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Solrilor.Utils;
using Solrilor.Interfaces;
using Solrilor.Mathematic;
using Solrilor.HdfFiles;
using Solrilor.Experiment;
using Solrilor.MeasurementMetaData;
using Solrilor.FormulaInterface;
using Solrilor.ScalarTables;
using Solrilor.SignalProcessing;
using Solrilor.SignalProcessing.Waveform;

namespace Solrilor.FormulaEditor
{
	public partial class IpContext : MarshalByRefObject, IIpContext, IDisposable
	{
		private IpValue OpenVariableValue(TIpTreeNode n, IpValue value)
		{
			Interfaces.Application.IReferenceObject lReferenceObject = value.Reference;

			if (!this.IsEvaluatingParameters && value.Type == TDataType.dtTraceFile)
			{
				Waveform w = this.OpenFile(value.StringValue, 0, 0, 0, -1);
				// A null result means the file could not be opened, and it is reported as an
				// evaluation error at the node's source position.
				if (w == null)
					throw new Parser.EEvalError(FormulaEditor.CouldNotOpenDataFileForVariable, n.LineNr, n.NodeStart, n.NodeLength, n.SourcePath);

				// The key must be present and its value non-null before it overrides the
				// waveform's channel info.
				if (value.MetaData.Contains("ChannelInfo") && value.MetaData.ChannelInfo != null)
					w.MetaData.ChannelInfo = value.MetaData.ChannelInfo;

				if (value.MetaData.Contains("ChannelInfoFile") && value.MetaData.ChannelInfoFile != null)
					w.MetaData.ChannelInfoFile = value.MetaData.ChannelInfoFile;

				// The clone, not the incoming value, receives the opened waveform and is returned.
				IpValue result = value.Clone();
				result.Value = w;

				value = result;
			}
			else if (!this.IsEvaluatingParameters && value.Type == TDataType.dtTraceSpecFile)
			{
				// GetFFTInfo derives the amplitude scaling and the dB flag from the value.
				WaveformFFTInfo info = this.GetFFTInfo(value);
				Solrilor.SignalProcessing.Waveform.WaveformFFT w = this.OpenFFTFile(value.StringValue, info.AmplitudeScaling, info.IsDBScaled);
				if (w == null)
					throw new Parser.EEvalError(FormulaEditor.CouldNotOpenDataFileForVariable, n.LineNr, n.NodeStart, n.NodeLength, n.SourcePath);

				if (value.MetaData.Contains("ChannelInfo") && value.MetaData.ChannelInfo != null)
					w.MetaData.ChannelInfo = value.MetaData.ChannelInfo;

				if (value.MetaData.Contains("ChannelInfoFile") && value.MetaData.ChannelInfoFile != null)
					w.MetaData.ChannelInfoFile = value.MetaData.ChannelInfoFile;

				IpValue result = value.Clone();
				result.Value = w;

				value = result;
			}
			// Values of other types, and all values during parameter evaluation, come back
			// unchanged.
			return value;
		}
	}
}
