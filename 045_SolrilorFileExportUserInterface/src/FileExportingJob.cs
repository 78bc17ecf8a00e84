/*
 * Collects the channels a user selected for export into groups and writes them through an
 * exporter, keeping read handles to source files open until the job is disposed. Initialize builds
 * the groups in a fixed order: one group of device inputs, then file groups per file and
 * measurement, then the inputs and files held by reference objects. It finally sets the blocks of
 * every channel gathered so far, so the block step must come last. CheckBlock decides which part
 * of each block is exported and can be overridden. DoSave validates the job, then saves either
 * directly or behind a progress dialog depending on the sample count.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Solrilor.Controls.CrashReport;
using Solrilor.DataSources;
using Solrilor.FileExport.Ifc;
using Solrilor.HdfFiles;
using Solrilor.Interfaces.Application;
using Solrilor.MeasurementMetaData;
using Solrilor.TpcAccess;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;
using Solrilor.Experiment;
using WaveformDataSource=Solrilor.DataSources.WaveformDataSource;
using Tpc5FileDef = Solrilor.DataSources.Tpc5FileDef;
using RecordingLog = Solrilor.HdfFiles.RecordingLog;
using RecordingLogEntry = Solrilor.FileExport.Ifc.RecordingLogEntry;
using RecordingLogAttribute = Solrilor.FileExport.Ifc.RecordingLogAttribute;

#endregion

namespace Solrilor.FileExport.UserInterface
{
    public class FileExportingJob : SaveJob, IDisposable
    {
        #region fields

        /// <summary>
        /// All hdf structures references in export. We have to hold a reference while 
        /// exporting.
        /// </summary>
        private readonly List<Tpc5FileReadHandle> files = new List<Tpc5FileReadHandle>();

        #endregion

        #region constructors

        public FileExportingJob()  : base() {}

        #endregion

        #region public methods

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// When disposing, each handle opened by AddFile is released while holding
        /// Tpc5FileManager.LockObject, taking the lock once per file, and the list is cleared so a
        /// second call finds nothing to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach ( var file in files )
                {
                    lock (Solrilor.HdfFiles.Tpc5FileManager.LockObject)
                    {
                        file.Dispose();
                    }
                }
                files.Clear();
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Initialize groups. 
        /// </summary>
        /// <param name="selection">Selection containing devChannels, Blocks, Expressions etc...</param>
        public void Initialize(IList<object> selection, double tStart, double tEnd, DataReductionType type, int factor)
        {
            // Order matters: the three Add steps fill Groups, and SetBlocks then walks every
            // channel in every group, so channels added after it would get no blocks. Each Add
            // step appends its own groups, so inputs given directly and inputs given inside a
            // reference end up in separate groups.
            AddInputs(selection);
            AddFiles(selection);
            AddReferences(selection);
            SetBlocks(tStart, tEnd, type, factor);
        }

        #endregion

        #region utility methods

        private void SetBlocks(double tStart, double tEnd, DataReductionType type, int factor)
        {
            // One DataReductionInfo is built and shared by every block of every channel.
            var blkRed = new DataReductionInfo(type, factor);

            // Fill groups with channels and blocks      
            foreach (Group grIx in Groups)
            {
                foreach (Channel channel in grIx.Channels.Keys)
                {
                    // Add all blocks fitting channel
                    var src = channel.Src;
                    // Every block index from 0 to NrOfBlocks-1 is offered to CheckBlock, and only
                    // accepted blocks are added, with the sample range CheckBlock returned and the
                    // block's time metadata. These go to channel.Blocks, not to the block-job
                    // lists stored as the group's dictionary values.
                    for (var i = 0; i < src.NrOfBlocks; i++)
                    {
                        // Get Time metadata
                        var tMetaData = src.GetTimeMetaData(i);

                        // Find start and end sample index
                        long startSampleIx;
                        long endSampleIx;
                        bool isValidBlock = CheckBlock(tMetaData, tStart, tEnd, out startSampleIx, out endSampleIx);
                        
                        // Just save block in specified range of time
                        if (isValidBlock) 
                        {
                            var block = new Block(channel, i, startSampleIx, endSampleIx, blkRed, tMetaData);
                            channel.Blocks.Add(block);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds or creates the FileGroup for this path and measurement, with the path compared
        /// ignoring case, opens the file for reading and adds the channel to that group.
        /// </summary>
        private void AddFile(string filepath, int measurementIndex, int channelIndex, List<FileGroup> fileGrps)
        {
            // Group spec found?
            FileGroup exGroup = null;
            bool newGroup = false;
            for (var i = 0; i < fileGrps.Count; i++)
            {
                var gr = fileGrps[i];
                if (gr.FilePath.ToLower() == filepath.ToLower() && gr.MeasIx == measurementIndex)
                {
                    exGroup = gr;
                    break;
                }
            }

            // New group spec found
            if (exGroup == null)
            {
                exGroup = new FileGroup(filepath, measurementIndex);
                fileGrps.Add(exGroup);
                newGroup = true;
            }

            // Open file
            var fullPath = Tpc5FileManager.RootedPath(Solrilor.Experiment.ExperimentHandle.ExperimentPath, filepath);
            // The file path is resolved against the current experiment path before opening; the
            // handle is kept in files only when it is open, a handle that failed to open is
            // disposed at once, and the channel is still added either way.
            var file = Tpc5FileManager.OpenFileForRead(fullPath, false);
            if (file.IsOpen)
            {
                files.Add(file);
            }
            else
            {
                file.Dispose();
            }

            // Add find source
            var ch = new Channel(filepath, measurementIndex, channelIndex);
            exGroup.Channels.Add(ch, new List<BlockDescriptionJob>());

            // Set recording log
            if (newGroup)
            {
                var recLog = ch.Src.GetRecordingLog();
                foreach (var entry in recLog.RecordingLogEntries)
                {
                    exGroup.RecordingLogEntries.Add(
                        new RecordingLogEntry(entry.Time, entry.Text));
                }
                foreach (var entry in recLog.RecordingLogAttributes)
                {
                    exGroup.RecordingLogAttributes.Add(
                        new RecordingLogAttribute(entry.Name, entry.Text));
                }
            }
        }

        /// <summary>
        /// Both Tpc5FileDef and Tpc5FileDescription items go through AddFile with one shared group
        /// list, so channels of the same file and measurement join one group. The groups are
        /// appended to Groups only after the whole selection is scanned, in first-seen order, and
        /// other item types are ignored here.
        /// </summary>
        private void AddFiles(IList<object> selection)
        {
            // Expression files to File group
            var fileGroups = new List<FileGroup>();

            foreach (var sel in selection)
            {
                if (sel is Tpc5FileDef)
                {
                    var fd = (Tpc5FileDef)sel;
                    AddFile(fd.FilePath, fd.MeasurementIndex, fd.ChannelIndex, fileGroups);
                }
                else if (sel is Tpc5FileDescription)
                {
                    var fd = (Tpc5FileDescription)sel;
                    AddFile(fd.FilePath, fd.MeasurementNumber, fd.Channel, fileGroups);
                }
            }

            foreach (var fileGroup in fileGroups)
            {
                Groups.Add(fileGroup);
            }
        }

        /// <summary>
        /// Only reference objects whose Data is a List&lt;object&gt; contribute; its items go
        /// through AddInputs and AddFiles, so each such reference adds one more input group, even
        /// an empty one, plus its file groups. References nested inside that list are not expanded.
        /// </summary>
        private void AddReferences(IList<object> selection)
        {
            foreach (var sel in selection)
            {
                if (sel is IReferenceObject)
                {
                    var refObj = (IReferenceObject)sel;
                    if (refObj.Data is List<object>)
                    {
                        var lst = (List<object>)refObj.Data;
                        AddInputs(lst);
                        AddFiles(lst);
                    }

                }
            }
        }

        /// <summary>
        /// Builds one group from Input objects and from drag strings, and always appends it to
        /// Groups, even when nothing matched.
        /// </summary>
        private void AddInputs(IList<object> selection)
        {
            // Inputs to ADC group
            var group = new Group();
            RecordingLog recLog = null; 
            foreach (var sel in selection)
            {
                if (sel is Input)
                 {
                    var input = (Input)sel;

                    var ch = new Channel(input);
                      group.Channels.Add(ch, new List<BlockDescriptionJob>());

                    // Only the first channel's recording log is read; it is copied into the group
                    // once after the loop.
                    if (recLog == null)
                    {
                        recLog = ch.Src.GetRecordingLog();
                    }
                }
                else if (sel is string)
                {
                    var str = (string)sel;
                    // A string may name several channels separated by ';'; each piece is parsed by
                    // RegexPatterns.CheckDragString, and a piece that yields null is skipped.
                    var channels = str.Split(';');
                    foreach (var s in channels)
                    {
                        var channelInfo = RegexPatterns.CheckDragString(s);
                        if (channelInfo != null)
                        {
                            var src = new TpcInputDataSource(channelInfo.DeviceIndex, channelInfo.BoardAddress, channelInfo.InputNumber);
                            var ch = new Channel(src);
                            group.Channels.Add(ch, new List<BlockDescriptionJob>());
                            if (recLog == null)
                            {
                                recLog = src.GetRecordingLog();
                            }
                        }
                    }
                }
            }

            // With no matching channel, recLog stays null and the group gets no log entries or
            // attributes.
            if (recLog != null)
            {
                foreach (var entry in recLog.RecordingLogEntries)
                {
                    group.RecordingLogEntries.Add(
                        new RecordingLogEntry(entry.Time, entry.Text));
                }
                foreach (var entry in recLog.RecordingLogAttributes)
                {
                    group.RecordingLogAttributes.Add(
                        new RecordingLogAttribute(entry.Name, entry.Text));
                }
            }

            Groups.Add(group);
        }

        /// <summary>
        /// Returns true when block is valid inside given time
        /// </summary>
        protected virtual bool CheckBlock(TimeMetaData tMetaData, double tStart, double tEnd,
                                          out long startSample, out long endSample)
        {
            // The base check accepts every block and exports it whole, ignoring tStart and tEnd; a
            // block of length 1000 yields samples 0 to 999.
            startSample = 0;
            endSample = tMetaData.BlockLength - 1;
            return true;
        }

        #endregion

        #region save file

        /// <summary>
        /// Validates first and, if the exporter rejects the job, shows its error text in a message
        /// box and returns; the validation step is skipped when fileExport is null.
        /// </summary>
        public static void DoSave(Control parent, IFileExport fileExport, FileExportingJob fs)
        {
            if (fileExport != null)
            {
                string error;
                var canSave = fileExport.CheckDataToSave(fs, out error);
                if (!canSave)
                {
                    MsgBox.Show(parent, error, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // Check number of samples to write. If > 1 000 000 open progress bar
            var samples = fs.GetTotalSamplesToWrite();
            // Below 1,000,000 total samples the save runs on the calling thread with a wait
            // cursor; at or above that, it goes through ExportProgressDialog. For example, 999,999
            // samples save directly and 1,000,000 use the dialog.
            if (samples < 1000000)
            {
                // Save data without progress bar
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    fileExport.SaveData(fs);
                }
                catch (Exception ex)
                {
                    // Critical exceptions, as judged by UnhandledExceptionHandler, are rethrown;
                    // others are reported in a message box and the method returns normally.
                    if (UnhandledExceptionHandler.IsCriticalException(ex))
                    {
                        throw;
                    }

                    MsgBox.Show(string.Format(ResFileExport.ErrorSavingFileS0, ex.Message), ResFileExport.Error,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // The cursor is restored in finally, so it returns to the default whether the
                    // save succeeded or failed.
                    Cursor.Current = Cursors.Default;
                }
            }
            else
            {
                // Save data with progress bar
                using (ExportProgressDialog progForm = new ExportProgressDialog())
                {
                    // The dialog is centred on its parent and disposed by the using block when
                    // DoFileSave returns.
                    progForm.StartPosition = FormStartPosition.CenterParent;
                    progForm.DoFileSave(parent, fileExport, fs);
                }
            }
        }

        #endregion
    }
}
