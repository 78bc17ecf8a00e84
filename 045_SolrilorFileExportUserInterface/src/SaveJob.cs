using System;
using System.Collections.Generic;
using Solrilor.FileExport.Ifc;
using Solrilor.Utils;

namespace Solrilor.FileExport.UserInterface
{
    /// <summary>
    /// The groups of channels an export writes. Blocks are either set by the caller or, for
    /// channels given without, all blocks of their source (SetAllPossibleBlocks). Progress is
    /// handed on through the Progress event, cancelling is asked from the abort check.
    /// </summary>
    public class SaveJob : ISaveJob
    {
        /// <summary>
        /// True asks the running export to stop.
        /// </summary>
        public delegate bool AbortCheck();

        private readonly List<IGroup> _groups = new List<IGroup>();
        private AbortCheck _abortCheck;

        /// <summary>
        /// Raised with the file written and the samples just written (0 when a file starts).
        /// </summary>
        public event Action<string, int> Progress;

        public IList<IGroup> Groups
        {
            get { return _groups; }
        }

        public void SetAbortCheck(AbortCheck abortCheck)
        {
            _abortCheck = abortCheck;
        }

        public void AddGroup(IGroup group)
        {
            _groups.Add(group);
        }

        public void ShowProgress(string file, int count)
        {
            var progress = Progress;
            if (progress != null)
            {
                progress(file, count);
            }
        }

        public bool CheckPendingAbort()
        {
            return _abortCheck != null && _abortCheck();
        }

        /// <summary>
        /// Gives each channel the blocks of its block list (block numbers its source has, the
        /// sample range cut to the block), or every block of its source when the list is empty.
        /// </summary>
        public void SetAllPossibleBlocks()
        {
            foreach (var group in _groups)
            {
                foreach (var pair in group.Channels)
                {
                    var channel = (Channel)pair.Key;
                    var src = channel.Src;
                    if (pair.Value.Count == 0)
                    {
                        for (int i = 0; i < src.NrOfBlocks; i++)
                        {
                            var tMetaData = src.GetTimeMetaData(i);
                            channel.Blocks.Add(new Block(channel, i, 0, tMetaData.BlockLength - 1, DataReductionInfo.None, tMetaData));
                        }
                        continue;
                    }
                    foreach (var job in pair.Value)
                    {
                        if (job.BlockNr < 0 || job.BlockNr >= src.NrOfBlocks)
                        {
                            continue;
                        }
                        var tMetaData = src.GetTimeMetaData(job.BlockNr);
                        long start = Math.Max(0, job.StartSample);
                        long end = Math.Min(tMetaData.BlockLength - 1, job.EndSample);
                        if (start <= end)
                        {
                            channel.Blocks.Add(new Block(channel, job.BlockNr, start, end, job.ReductionInfo ?? DataReductionInfo.None, tMetaData));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Samples of all blocks of all channels after data reduction.
        /// </summary>
        public long GetTotalSamplesToWrite()
        {
            long total = 0;
            foreach (var group in _groups)
            {
                foreach (var channel in group.Channels.Keys)
                {
                    foreach (var block in channel.Blocks)
                    {
                        total += block.ReducedBlockLength;
                    }
                }
            }
            return total;
        }
    }

    /// <summary>
    /// Channels of one origin with the blocks asked for each, and the recording log of that origin.
    /// </summary>
    public class Group : IGroup
    {
        private readonly Dictionary<IChannel, List<BlockDescriptionJob>> _channels = new Dictionary<IChannel, List<BlockDescriptionJob>>();
        private readonly List<RecordingLogEntry> _recordingLogEntries = new List<RecordingLogEntry>();
        private readonly List<RecordingLogAttribute> _recordingLogAttributes = new List<RecordingLogAttribute>();

        /// <summary>
        /// In the order the channels were added.
        /// </summary>
        public IDictionary<IChannel, List<BlockDescriptionJob>> Channels
        {
            get { return _channels; }
        }

        public List<RecordingLogEntry> RecordingLogEntries
        {
            get { return _recordingLogEntries; }
        }

        public List<RecordingLogAttribute> RecordingLogAttributes
        {
            get { return _recordingLogAttributes; }
        }
    }

    /// <summary>
    /// The channels of one measurement of a file.
    /// </summary>
    public class FileGroup : Group
    {
        public FileGroup(string filePath, int measIx)
        {
            FilePath = filePath;
            MeasIx = measIx;
        }

        public string FilePath { get; private set; }
        public int MeasIx { get; private set; }
    }
}
