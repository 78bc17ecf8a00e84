/*
 * Turns export requests into a SaveJob and writes it with the file exporter that matches the
 * target file's extension. Each public Save overload builds one or more Group objects from its own
 * kind of input: a channel specification string, data-source jobs or waveform sources. It then
 * hands them to the group overload, which creates the SaveJob, merges path-derived settings and
 * option pairs into the exporter settings, validates the data and saves. Device channels form the
 * first group, and channels read from files are gathered into one FileGroup per file path and
 * measurement index. Most failures after the channel specification is parsed come back as a false
 * return.
 */
#region using

using System;
using System.Collections.Generic;
using System.IO;
using Solrilor.Controls.CrashReport;
using Solrilor.DataSources;
using Solrilor.FileExport.Ifc;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.MeasurementMetaData;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;
using JobDescr = Solrilor.DataSources.JobDescr;
using Tpc5FileDef = Solrilor.DataSources.Tpc5FileDef;
using WaveformDataSource = Solrilor.DataSources.WaveformDataSource;

#endregion

namespace Solrilor.FileExport.UserInterface
{
    public class ExportFunctions
    {
        #region public static methods

        /// <summary>
        /// Returns the first exporter in FileExportFormats.List whose key, prefixed with a dot,
        /// equals the extension ignoring case; when none matches, the result is null.
        /// </summary>
        public static IFileExport GetFileExport(string fileExtension)
        {
            // The ".asd" extension is served by the exporter keyed "ascii", so it is rewritten
            // before the lookup; for example ".ASD" lowercases to ".asd", becomes ".ascii" and
            // then matches a key "ascii" or "ASCII".
            if (fileExtension.ToLower() == ".asd")
            {
                fileExtension = ".ascii";
            }

            // Select fileExport with format extension
            IFileExport fileExport = null;
            foreach (IFileExport fe in FileExportFormats.List)
            {
                if ("." + fe.Info.Key.ToLower() == fileExtension.ToLower())
                {
                    fileExport = fe;
                    break;
                }
            }
            return fileExport;
        }

        /// <summary>
        /// Parses the channel specification into jobs, turns active device inputs into the main
        /// group with their requested block ranges, collects expression-file channels into file
        /// groups, and passes all groups to the group overload with no extra options.
        /// </summary>
        public static bool Save(string filepath, string channelSpec, string experimentPath, Dictionary<string, string> fileExportSettings, SaveJob.AbortCheck abortCheckDelegate)
        {
            var filepath1 = filepath;
            var ext = Path.GetExtension(filepath1);

            var deviceChannels = new List<Input>();

            //main-devChannels to IGroup/IChunnel
            var jobs = JobDescr.FromString(channelSpec, false);
            // An unparsable specification, or an input outside the device, board or input counts,
            // throws ArgumentException, because both checks run before the try block; only later
            // failures become a false return.
            if (jobs == null) throw new ArgumentException("Invalid channel list.", "channels");
            // MergeJobs runs before Inputs, Blocks and ExprFiles are read, so the loops below see
            // the merged job list.
            jobs.MergeJobs();
            var mainChannels = new Group();
            foreach (var ix in jobs.Inputs)
            {
                // Only plain inputs (CalculationType.None) are read from devices. Other calculation
                // types are skipped here.
                if (ix.MathType == CalculationType.None)
                {
                    if (TpcSystemHolder.TheTpcSystem.Devices.Count > ix.DevIx &&
                        TpcSystemHolder.TheTpcSystem.Devices[ix.DevIx].Boards.Count > ix.Board - 65 &&
                        TpcSystemHolder.TheTpcSystem.Devices[ix.DevIx].Boards[ix.Board].Inputs.Count >
                        ix.InputIx)
                    {
                        var input =
                            TpcSystemHolder.TheTpcSystem.Devices[ix.DevIx].Boards[ix.Board].Inputs[ix.InputIx];
                        var input2 = input.GetYMetaData();
                        // Inputs whose Y metadata is missing or marked inactive are left out of
                        // the main group rather than rejected.
                        if (input2 != null)
                            if (input2.InputActive)
                            {
                                var ch = new Channel(input);
                                List<BlockDescriptionJob> blocks = new List<BlockDescriptionJob>();
                                var id = new InputDesignation(input.Device.DeviceIndex, input.Board.BoardAddress,
                                    input.InputIndex, CalculationType.None);
                                // The lookup key is rebuilt from the resolved input with
                                // CalculationType.None, so block ranges only attach when they were
                                // given for that exact input.
                                if (jobs.Blocks.ContainsKey(id))
                                {
                                    var bloks = jobs.Blocks[id];
                                    foreach (var b in bloks)
                                    {
                                        // Each block range expands to one job per block number,
                                        // both ends inclusive, each covering samples 0 to
                                        // long.MaxValue with the range's reduction info; for
                                        // example BlkFrom 2 and BlkTo 4 give blocks 2, 3 and 4,
                                        // while BlkTo below BlkFrom gives none.
                                        for (var i = b.BlkFrom; i <= b.BlkTo; i++)
                                        {
                                            blocks.Add(new BlockDescriptionJob(i, 0, long.MaxValue,
                                                b.ReductionInfo));
                                        }
                                    }
                                }
                                // An active input with no block entry is still added, with an
                                // empty block list.
                                mainChannels.Channels.Add(ch, blocks);
                            }
                    }
                    else
                    {
                        throw new ArgumentException(ResFileExport.InvalidChannels);
                    }
                }
            }

            var fileGrps = new List<FileGroup>();
            try
            {
                foreach (var file in jobs.ExprFiles)
                {
                    FileGroup exGroup = null;

                    // Group spec found?
                    for (var i = 0; i < fileGrps.Count; i++)
                    {
                        var gr = fileGrps[i];
                        // Groups are matched on file path ignoring case plus measurement index, so
                        // two channels of the same file and measurement share one FileGroup, while
                        // a different measurement of the same file gets its own group.
                        if (gr.FilePath.ToLower() == file.FilePath.ToLower() && gr.MeasIx == file.MeasurementIndex)
                        {
                            exGroup = gr;
                            break;
                        }
                    }
                    // New group spec found
                    if (exGroup == null)
                    {
                        exGroup = new FileGroup(file.FilePath, file.MeasurementIndex);
                        fileGrps.Add(exGroup);
                    }

                    // Add channel to group
                    var ch = new Channel(file.FilePath, file.MeasurementIndex, file.ChannelIndex);
                    // File channels start with an empty block list; the group overload calls
                    // SetAllPossibleBlocks on the job before exporting.
                    exGroup.Channels.Add(ch, new List<BlockDescriptionJob>());
                } // foreach(Jobs[key])


                // Collect groups
                var groups = new List<Group>();
                // The device group always comes first, even when it holds no channels, followed by
                // the file groups in the order their file first appeared.
                groups.Add(mainChannels);
                foreach (var group in fileGrps)
                {
                    groups.Add(group);
                }

                // The options argument is null here, so only fileExportSettings plus the
                // path-derived Directory and FilenamePrefix reach the exporter.
                return Save(filepath1, null, groups, experimentPath, fileExportSettings, abortCheckDelegate);
            }
            catch (Exception)
            {
                // Any exception while grouping file channels or from the nested Save is reported
                // only as false.
                return false;
            }
        }

        /// <summary>
        /// Saves referenced hdf structures to wave file
        /// </summary>
        public static bool Save(string filepath, string[] options, List<string> channelNames, List<DataSourceJob> jobs, string experimentPath, Dictionary<string, string> fileExportSettings, SaveJob.AbortCheck abortCheckDelegate)
        {
            // Collect channels
            var mainChannels = new Group ();
            for (var i = 0; i < jobs.Count; i++)
            {
                var job = jobs[i];
                // Jobs whose HdfObj is not a WaveformDataSource are skipped, but channelNames
                // stays indexed by position in jobs; for example with a non-waveform job at index
                // 1, channelNames[1] is never used and channelNames[2] names the third job.
                if (job.HdfObj is Solrilor.DataSources.WaveformDataSource)
                {
                    var src = (Solrilor.DataSources.WaveformDataSource)job.HdfObj;
                    var ch = new Channel(src);
                    // A null or short name list leaves the channel's own name in place.
                    if (channelNames != null && i < channelNames.Count) 
                    {
                        ch.Name = channelNames[i];
                    }

                    List<BlockDescriptionJob> blocks = new List<BlockDescriptionJob>();
                    foreach (var b in job.Blocks)
                    {
                        // Each block keeps its own start sample, end sample and reduction info,
                        // unlike the channel-spec overload, which always spans 0 to long.MaxValue.
                        var block = new BlockDescriptionJob(b.BlockNr, b.StartSample, b.EndSample, 
                                                            b.ReductionInfo);
                        blocks.Add(block);
                    }

                    mainChannels.Channels.Add(ch, blocks);
                }
            }

            var groups = new List<Group>();
            groups.Add(mainChannels);
            return Save(filepath, options, groups, experimentPath, fileExportSettings, abortCheckDelegate);
        }

        /// <summary>
        /// Saves referenced hdf structures to file
        /// </summary>
        public static bool Save(string filepath, string[] options, List<string> channelNames, List<WaveformDataSource> sources, string experimentPath, Dictionary<string, string> fileExportSettings, SaveJob.AbortCheck abortCheckDelegate)
        {
            // Collect channels
            var mainChannels = new Group();
            for (var i = 0; i < sources.Count; i++)
            {
                var src = sources[i];
                var ch = new Channel(src);
                if (channelNames != null && i < channelNames.Count)
                {
                    ch.Name = channelNames[i];
                }

                // Every source becomes a channel in the single main group with an empty block
                // list; names follow the same positional rule as the job overload.
                mainChannels.Channels.Add(ch, new List<BlockDescriptionJob>());
            }

            var groups = new List<Group>();
            groups.Add(mainChannels);
            return Save(filepath, options, groups, experimentPath, fileExportSettings, abortCheckDelegate);
        }

        /// <summary>
        /// Saves referenced hdf structures to file
        /// </summary>
        public static bool Save(string filepath, string[] options, List<Group> groups, string experimentPath, Dictionary<string, string> fileExportSettings, SaveJob.AbortCheck abortCheckDelegate)
        {
            var ext = Path.GetExtension(filepath);

            // Create save job
            var fs = new SaveJob();
            if (abortCheckDelegate != null)
            {
                fs.SetAbortCheck(abortCheckDelegate);
            }

            foreach (var group in groups)
            {
                fs.AddGroup(group);
            }

            // Export
            try
            {
                // SetAllPossibleBlocks runs inside the try and after every group is added, so it
                // sees all channels, and any exception it raises becomes a false return.
                fs.SetAllPossibleBlocks();

                // Get fileExport from file extension
                var fileExport = GetFileExport(ext);

                // Set options 3rough FileExport
                if (fileExportSettings == null)
                {
                    // A caller-supplied dictionary is written into directly, so the Directory,
                    // FilenamePrefix and option entries remain in it after the call.
                    fileExportSettings = new Dictionary<string, string>();
                }
                // The target path is split into directory and file name without extension; for
                // example "out\run.csv" gives Directory "out" and FilenamePrefix "run". These keys
                // overwrite any caller values for them.
                fileExportSettings["Directory"] = Path.GetDirectoryName(filepath);
                fileExportSettings["FilenamePrefix"] = Path.GetFileNameWithoutExtension(filepath);

                // Use settings of var options
                if (options != null)
                {
                    // Options are read as key/value pairs and applied after the path keys, so they
                    // can override them; with {"Sep", ";", "Dec"} only Sep is set, and the
                    // unpaired trailing key is ignored.
                    for (var i = 0; i < options.Length; i += 2)
                    {
                        if (i + 1 < options.Length)
                        {
                            fileExportSettings[options[i]] = options[i + 1];
                        }
                    }
                }

                fileExport.SetSettings(fileExportSettings);

                string error;
                // When the exporter rejects the data, the method returns false and the error text
                // is discarded.
                var canSave = fileExport.CheckDataToSave(fs, out error);
                if (!canSave)
                {
                    return false;
                }

                fileExport.SaveData(fs);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
