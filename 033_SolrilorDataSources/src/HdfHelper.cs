using System;
using System.Collections.Generic;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.Interfaces.Application;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Utils.Collections;

namespace Solrilor.DataSources
{
    /// <summary>
    /// Turns what the user chose to save (data sources, file channels, recorder inputs, references,
    /// a channel selection) into save jobs with their blocks, and writes the jobs into a .tpc5 file.
    /// </summary>
    public static class HdfHelper
    {
        /// <summary>
        /// Whether a block of the source is saved and which samples (both ends inclusive) of it.
        /// </summary>
        public delegate bool CheckBlock(WaveformDataSource dataSource, int blockNr, double tStart, double tEnd, out long startSample, out long endSample, object metaData);

        /// <summary>
        /// One job per source that has a block to save. Sources opened here are added to
        /// openedSources for the caller to dispose after saving. Blocks after block 0 of an ECR
        /// recording with a continuous block 0 (block 0 with another sample rate) get the ECR event
        /// reduction, all others the general one.
        /// </summary>
        public static List<DataSourceJob> PrepareDataSourceJobs(IList<object> sources, List<IDisposable> openedSources, double tStart, double tEnd,
            DataReductionInfo reductionInfo, DataReductionInfo reductionInfoEcrEvents, CheckBlock checkBlock, MetaDataContainer metaData = null)
        {
            List<DataSourceJob> jobs = new List<DataSourceJob>();
            foreach (object item in sources)
            {
                foreach (WaveformDataSource source in GetDataSources(item, openedSources))
                {
                    WaveformDataSource ds = WaveformDataSource.GetLastDataSource(source);
                    DataSourceJob job = new DataSourceJob(ds);
                    job.ARGBColor = GetColor(ds);
                    bool dual = ds.HasDual();
                    for (int blockNr = 0; blockNr < GetNrOfBlocks(ds); blockNr++)
                    {
                        long startSample, endSample;
                        if (checkBlock(ds, blockNr, tStart, tEnd, out startSample, out endSample, metaData))
                        {
                            job.AddBlockSaveJob(new BlockSaveJob(blockNr, startSample, endSample, (dual && blockNr > 0) ? reductionInfoEcrEvents : reductionInfo));
                        }
                    }
                    if (job.Blocks.Count > 0)
                    {
                        jobs.Add(job);
                    }
                }
            }
            return jobs;
        }

        /// <summary>
        /// Jobs for a channel selection (JobDescr.FromString): each recorder input with the blocks
        /// and reduction its block specification gives, and the formula result files it names.
        /// </summary>
        public static List<DataSourceJob> PrepareDataSourceJobs(JobDescr jobDescr, List<IDisposable> openedSources)
        {
            List<DataSourceJob> jobs = new List<DataSourceJob>();
            foreach (InputDesignation designation in jobDescr.Inputs)
            {
                WaveformDataSource ds = GetInputSource(designation, openedSources);
                if (ds == null)
                {
                    continue;
                }
                DataSourceJob job = new DataSourceJob(ds);
                job.ARGBColor = GetColor(ds);
                for (int blockNr = 0; blockNr < GetNrOfBlocks(ds); blockNr++)
                {
                    RedInfo redInfo = jobDescr.CheckBlock(designation, blockNr);
                    if (redInfo.DataReductionFactor > 0)
                    {
                        job.AddBlockSaveJob(new BlockSaveJob(blockNr, 0, ds.BlockLength(blockNr) - 1, new DataReductionInfo(redInfo.DataReductionType, redInfo.DataReductionFactor)));
                    }
                }
                if (job.Blocks.Count > 0)
                {
                    jobs.Add(job);
                }
            }
            foreach (Tpc5FileDef def in jobDescr.ExprFiles)
            {
                Tpc5FileDataSource file = new Tpc5FileDataSource(def.FilePath, def.MeasurementIndex, def.ChannelIndex, false, false);
                openedSources.Add(file);
                if (file.IsValid)
                {
                    jobs.Add(PrepareDataSourceJob(file, openedSources));
                }
            }
            return jobs;
        }

        /// <summary>
        /// A job that saves every block of the source whole, without reduction; a spectrum saves
        /// its amplitude (block 0) and phase (block 1).
        /// </summary>
        public static DataSourceJob PrepareDataSourceJob(WaveformDataSource dataSource, List<IDisposable> openedSources)
        {
            DataSourceJob job = new DataSourceJob(dataSource);
            job.ARGBColor = GetColor(dataSource);
            for (int blockNr = 0; blockNr < GetNrOfBlocks(dataSource); blockNr++)
            {
                long length = dataSource.BlockLength(blockNr);
                if (length > 0)
                {
                    job.AddBlockSaveJob(new BlockSaveJob(blockNr, 0, length - 1));
                }
            }
            return job;
        }

        /// <summary>
        /// Writes the jobs into the file at path as one measurement, followed by the accompanying
        /// data (recording log of the first source, and the program settings the additional
        /// settings flags select; null builds it). With useSeparateFile the accompanying data goes
        /// into the .xml file beside it instead. A progress handler is given the HdfFileSaver to run
        /// (e.g. in a progress dialog); else it is saved here with the worker (may be null).
        /// </summary>
        public static void SaveFilesTPC5(List<DataSourceJob> jobs, string path, Tpc5FileAccompanyingData accompanyingData, bool useSeparateFile,
            HdfFormatVersion blockFormat, bool[] additionalSettings, EventHandler progress, IWorker worker)
        {
            HdfFileSaver.DataSourceCollection sources = new HdfFileSaver.DataSourceCollection();
            foreach (DataSourceJob job in jobs)
            {
                sources.AddDataSourceJob(job);
            }

            if (additionalSettings != null)
            {
                TPC5FileSetting.TheSettings.AdditionalSettings = additionalSettings;
            }
            if (accompanyingData == null)
            {
                accompanyingData = new Tpc5FileAccompanyingData();
                WaveformDataSource first = jobs.Count > 0 ? jobs[0].HdfObj as WaveformDataSource : null;
                RecordingLog log = first != null ? first.GetRecordingLog() : null;
                if (log != null)
                {
                    accompanyingData.RecordingLog.Measurements.Add(log);
                }
            }
            if (useSeparateFile)
            {
                accompanyingData.WriteToFile(Tpc5FileAccompanyingData.GetLogFilePath(path));
            }
            else
            {
                sources.AddDataSourceJob(new DataSourceJob(accompanyingData));
            }

            HdfFileSaver saver = new HdfFileSaver(path, sources, blockFormat);
            if (progress != null)
            {
                progress(saver, EventArgs.Empty);
            }
            else
            {
                saver.Save(worker);
            }
        }

        private static int GetNrOfBlocks(WaveformDataSource ds)
        {
            if (WaveformDataSource.IsFFTSource(ds) && !(ds is Tpc5FileDataSource))
            {
                return ds.BlockLength(1) > 0 ? 2 : 1;
            }
            return ds.NrOfBlocks;
        }

        private static int GetColor(WaveformDataSource ds)
        {
            return ds.Description != null && ds.Description.Color != null ? ((System.Drawing.Color)ds.Description.Color).ToArgb() : 0;
        }

        /// <summary>
        /// The data sources an item of the save selection stands for.
        /// </summary>
        private static IEnumerable<WaveformDataSource> GetDataSources(object item, List<IDisposable> openedSources)
        {
            if (item is WaveformDataSource)
            {
                yield return (WaveformDataSource)item;
            }
            else if (item is Tpc5FileDef)
            {
                Tpc5FileDef def = (Tpc5FileDef)item;
                if (def.DataSource != null)
                {
                    yield return def.DataSource;
                }
                else
                {
                    yield return Open(new Tpc5FileDataSource(def.FilePath, def.MeasurementIndex, def.ChannelIndex, false, false), openedSources);
                }
            }
            else if (item is Input)
            {
                yield return Open(new TpcInputDataSource((Input)item), openedSources);
            }
            else if (item is IReferenceObject)
            {
                IReferenceObject reference = (IReferenceObject)item;
                for (int i = 0; i < reference.Length; i++)
                {
                    if (reference.Index >= 0 && reference.Index != i)
                    {
                        continue;
                    }
                    WaveformDataSource ds = GetReferencedSource(reference.Data, i, openedSources);
                    if (ds != null)
                    {
                        yield return ds;
                    }
                }
            }
        }

        private static WaveformDataSource GetReferencedSource(object data, int index, List<IDisposable> openedSources)
        {
            if (data is List<Tpc5FileDescription>)
            {
                Tpc5FileDescription file = ((List<Tpc5FileDescription>)data)[index];
                return Open(new Tpc5FileDataSource(file.FilePath, file.MeasurementNumber, file.Channel, false, false), openedSources);
            }
            if (data is List<string>)
            {
                TpcChannelInfo info = RegexPatterns.CheckDragString(((List<string>)data)[index]);
                return info == null ? null : GetInputSource(new InputDesignation(info.DeviceIndex, info.BoardAddress, info.InputNumber, CalculationType.None), openedSources);
            }
            if (data is List<AveragingChannel>)
            {
                AveragingChannel channel = ((List<AveragingChannel>)data)[index];
                return GetInputSource(new InputDesignation(channel.DeviceIndex, channel.BoardIndex, channel.InputIndex, channel.MathType), openedSources);
            }
            return null;
        }

        /// <summary>
        /// A recorder input as the designation's calculation type has it: the input itself, its
        /// spectrum, or the averaging chain that is running on it (none: null).
        /// </summary>
        private static WaveformDataSource GetInputSource(InputDesignation designation, List<IDisposable> openedSources)
        {
            if (designation.MathType == CalculationType.AveragingYT || designation.MathType == CalculationType.AveragingFFT || designation.MathType == CalculationType.AvrgFFTListener)
            {
                return TpcDataSourceManager.Instance.SearchDataSource(designation.DevIx, designation.Board, designation.InputIx, designation.MathType);
            }
            TpcInputDataSource input = new TpcInputDataSource(designation.DevIx, designation.Board, designation.InputIx);
            Open(input, openedSources);
            if (!input.IsValid)
            {
                return null;
            }
            if (designation.MathType == CalculationType.FFT)
            {
                TpcFFTDataSource fft = new TpcFFTDataSource(designation.DevIx, designation.Board, designation.InputIx, null);
                fft.CalculateImmediately = true;
                input.SetLinkedDataDrain(fft);
                return Open(fft, openedSources);
            }
            return input;
        }

        private static WaveformDataSource Open(WaveformDataSource ds, List<IDisposable> openedSources)
        {
            openedSources.Add(ds);
            return ds;
        }
    }
}
