/*
 * Wraps one channel of a stored measurement file as a marker waveform. The constructor builds a
 * Tpc5FileDataSource from the path and the measurement and channel indexes, and the private
 * properties read those values back, falling back to "" or -1 when there is no source. A key
 * derived from the same three values links the waveform to GlobalBlockConf, which answers which
 * blocks are shown. Clone, GetDescription and GloballyReplaceFile rebuild or describe the waveform
 * from those values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;
using Solrilor.HdfFiles;
using Solrilor.MeasurementMetaData;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.Plots
{
	public class TpcMarkerFileWaveform : TpcMarkerWaveformBase
	{
		private string _key;
		public TpcMarkerFileWaveform(string filePath, int measurementIndex, int channelIndex)
		{
			// A negative index leaves the waveform without a source, so the accessors below return
			// "" or -1, File returns null, and LegendText falls back to ErrorText, which is then
			// "".
			if (measurementIndex < 0
				|| channelIndex < 0)
			{
				DataSource = null;
				return;
			}
			DataSource = new Tpc5FileDataSource(filePath, measurementIndex, channelIndex);
		}

		Tpc5FileDataSource FileDataSource
		{
			get
			{
				return (Tpc5FileDataSource)DataSource;
			}
		}

		public string Key
		{
			get
			{
				// The key is computed on first read; with no source it stays null and is
				// recomputed on every read.
				if (string.IsNullOrEmpty(_key))
				{
					OnDataSourceChanged();
				}
				return _key;
			}
		}

		internal Tpc5FileHandle File
		{
			get
			{
				if (FileDataSource == null)
				{
					return null;
				}
				return FileDataSource.File;
			}
		}

		private int MeasurementIndex
		{
			get
			{
				return FileDataSource == null ? -1 : FileDataSource.MeasurementIndex;
			}
		}

		private int ChannelIndex
		{
			get
			{
				return FileDataSource == null ? -1 : FileDataSource.ChannelIndex;
			}
		}

		string FilePath
		{
			get
			{
				if (FileDataSource == null)
				{
					return "";
				}
				return FileDataSource.FilePath;
			}
		}

		string ChannelName
		{
			get
			{
				if (FileDataSource == null)
				{
					return "";
				}
				return FileDataSource.ChannelName;
			}
		}

		string ErrorText
		{
			get
			{
				if (FileDataSource == null)
				{
					return "";
				}
				return FileDataSource.ErrorText;
			}
		}
		public override string LegendText
		{
			get
			{
				if (Disposed)
				{
					return "";
				}
				// Without a file handle, the legend shows the source's error text instead of a
				// name.
				if (File == null)
				{
					return ErrorText;
				}
				string inside;
				var fileString = Path.GetFileName(FilePath);
				// Example: file "run.tpc5", measurement 0, channel 2 and channel name "Ch3" give
				// "Ch3 (run.tpc5[0,2])"; a null channel name gives "run.tpc5[0,2]".
				if (ChannelName == null)
				{
					inside = string.Format("{0}[{1},{2}]", fileString, MeasurementIndex, ChannelIndex);
				}
				else
				{
					inside = string.Format("{3} ({0}[{1},{2}])", fileString, MeasurementIndex, ChannelIndex, ChannelName);
				}
				return inside;
			}
		}

		public override TpcWaveformBase Clone()
		{
			// The copy gets a new source built from path and indexes, and every other setting
			// comes across through the description.
			var newWf = new TpcMarkerFileWaveform(FilePath, MeasurementIndex, ChannelIndex);
			var desc = GetDescription();
			newWf.SetProperties(desc);

			return newWf;
		}

		public override bool GloballyReplaceFile(string sourceFile, string destFile)
		{
			// The paths are compared ignoring case. On a match, the waveform reads destFile with
			// the same measurement and channel indexes.
			if (sourceFile.ToLower() == FilePath.ToLower())
			{
				DataSource = new Tpc5FileDataSource(destFile, MeasurementIndex, ChannelIndex);
				return true;
			}
			return base.GloballyReplaceFile(sourceFile, destFile);
		}

		public Tpc5FileDef GetFileDef()
		{
			// A null channel name yields no file definition.
			if (ChannelName == null)
			{
				return null;
			}
			return new Tpc5FileDef(FilePath, MeasurementIndex, ChannelIndex, ChannelName, DataSource);
		}

		protected override void OnDataSourceChanged()
		{
			if (DataSource == null)
			{
				_key = null;
				return;
			}

			// Block visibility is then looked up by path, measurement and channel through this
			// key.
			_key = GlobalBlockConf.Key(FilePath, MeasurementIndex, ChannelIndex);
		}

		public override bool ShouldShowBlock(int blockNr)
		{
			return GlobalBlockConf.GetShowBlockForKey(Key, blockNr);
		}

		protected override void CheckVisibleBlocks(List<int> visibleBlks)
		{
			GlobalBlockConf.GetShowBlockForFile(FilePath, MeasurementIndex, ChannelIndex, visibleBlks);
		}

		public override WaveformDescription GetDescription()
		{
			if (Disposed)
			{
				return new WaveformDescription();
			}
			WaveformDescription desc = base.GetDescription();
			desc.FilePath = FilePath;
			desc.MeasurementIndex = MeasurementIndex;
			desc.ChannelIndex = ChannelIndex;

			desc.WaveformType = WaveformType.MarkerFile;

			// The description never asks for markers, whatever the base class set.
			desc.ShowMarker = false;
			return desc;
		}
	}
}
