/*
 * Identifies one channel of one measurement in a file, together with a channel name and the
 * waveform data source it belongs to. All values are fixed at construction and exposed read-only.
 * Equality and hashing use only the path, measurement index and channel index, so two instances
 * that differ only in name or data source count as the same key in dictionaries and sets.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.TpcAccess;
using Solrilor.GlobalRecordingLogs;

namespace Solrilor.DataSources
{
	public class Tpc5FileDef : IEquatable<Tpc5FileDef>
	{
	    private readonly string _FilePath;
	    private readonly int _MeasurementIndex;
        private readonly int _ChannelIndex;
	    private readonly string _ChannelName;
	    private readonly WaveformDataSource _DataSource;

		public Tpc5FileDef(string filePath, int measurementIndex, int channelIndex, string channelName, WaveformDataSource dataSource)
		{
		    _FilePath = filePath;
		    _MeasurementIndex = measurementIndex;
		    _ChannelIndex = channelIndex;
		    _ChannelName = channelName;
		    _DataSource = dataSource;
		}

	    public string FilePath { get { return _FilePath; } }

        public int MeasurementIndex { get { return _MeasurementIndex; } }

        public int ChannelIndex { get { return _ChannelIndex; } }

	    public string ChannelName { get { return _ChannelName; } }

        public WaveformDataSource DataSource { get { return _DataSource; } }

		public override string ToString()
		{
            // With no channel name, a path ending in a.tpc5 with measurement 2 and channel 3
            // formats as "a.tpc5[2,3]". With the name "U1" it formats as "a.tpc5[2,3] (U1)".
            if (string.IsNullOrEmpty(_ChannelName))
				return string.Format("{0}[{1},{2}]", Path.GetFileName(_FilePath), this._MeasurementIndex, this._ChannelIndex);

			return string.Format("{0}[{1},{2}] ({3})", Path.GetFileName(_FilePath), this._MeasurementIndex, this._ChannelIndex, _ChannelName);
		}

	    public bool Equals(Tpc5FileDef def)
	    {
            // The path comparison is ordinal and case-sensitive, and the name and data source are
            // ignored.
            return def != null && _FilePath == def.FilePath && _MeasurementIndex == def.MeasurementIndex && _ChannelIndex == def.ChannelIndex;
	    }

	    public override bool Equals(object obj)
	    {
            // The `as` cast yields null for null or for any other type, so both cases return
            // false.
            return Equals(obj as Tpc5FileDef);
	    }

	    public override int GetHashCode()
	    {
            unchecked
            {
                // A null path contributes 0. For example, with a null path, measurement 2 and
                // channel 3: 0*31+2=2, then 2*31+3=65.
                int hash = _FilePath == null ? 0 : _FilePath.GetHashCode();
                hash = hash * 31 + _MeasurementIndex;
                hash = hash * 31 + _ChannelIndex;
                return hash;
            }
	    }
	}
}
