/*
 * Turns a tpc file opened through TpcFileReader into channel descriptions and streams its samples
 * to the import's process-data event. ReadTpcFile first reads every header to total the sample
 * count. Then, for each channel, it builds time and amplitude metadata, reads samples in blocks,
 * widens the channel's min/max range and reports progress. The static FirstRun,
 * _FirstBlockDateTime and _FirstTriggerDelta are shared by all instances and persist between
 * files, so FirstRun must be set true before a new batch.
 */
using System;
using System.Collections.Generic;
using Solrilor.FileImport.Ifc;
using Solrilor.MeasurementMetaData;
using Solrilor.TpcFiles;
using Solrilor.Utils;
using System.Diagnostics;

namespace Solrilor.FileImport.Tpc
{
	public class TpcImport
	{
		private static DateTime _FirstBlockDateTime;
		private static double _FirstTriggerDelta;
		private List<ImportChannelDescription> _ChannelDescriptionList;
		private readonly IFileImport _import;
		public static bool FirstRun = true;
		public delegate void SetProgress(int progressInPercent, string filePath);
		public SetProgress NotifyProgress;
		
		public TpcImport(IFileImport import)
		{
			_import = import;
		}
		
		/// <summary>
		/// Fills channels, the list the importer hands on with FinishedDataImporting.
		/// </summary>
		public void ReadTpcFile(string filePath, List<ImportChannelDescription> channels, IWorker worker)
		{
			_ChannelDescriptionList = channels;
			using (var tpc = new TpcFileReader(filePath))
			{
				tpc.FireProgress += GetProgress;
				
				var stopwatch = new Stopwatch();
				stopwatch.Start();
				
				var headers = new List<TpcChannelHeader>();
				ulong numSamples = 0;
				// Headers are collected first so that numSamples, the progress denominator, covers
				// all channels before any data is read.
				for (var ch = 0; ch < tpc.NumberOfTraces; ++ch)
				{
					var header = tpc.GetHeader(ch);
					numSamples += (ulong)header.NrOfSamples;
					headers.Add(header);
				}

				for (var ch = 0; ch < headers.Count; ++ch)
				{
					if (worker.IsCancellationRequested)
						break;

					var header = headers[ch];
					var channel = new ImportChannelDescription();
					var duration = header.EorTime;
					double time_first_trigger = header.TriggerSample * header.SamplePeriod;
					// Span from the trigger sample to the last sample in 100 ns ticks. With 1001
					// samples, trigger 100 and a 1 ms period this gives 900 ms, or 9,000,000
					// ticks, which start steps back from EorTime.
					var duration_after_first_trigger = new TimeSpan((long)((header.NrOfSamples - 1 - header.TriggerSample) * header.SamplePeriod / 1E-7));
					double sampleDur = (header.NrOfSamples - 1 - header.TriggerSample) * header.SamplePeriod;
					var start = duration.Subtract(duration_after_first_trigger);
					if (!FirstRun)
					{
						// For later channels, time_first_trigger becomes the trigger time relative
						// to the first channel's trigger: the start difference plus this channel's
						// own trigger offset, minus the first channel's trigger offset.
						var begin_block_delta = start.Subtract(_FirstBlockDateTime);
						begin_block_delta = begin_block_delta.Add(new TimeSpan((long)(time_first_trigger / 1E-7)));
						
						time_first_trigger = begin_block_delta.TotalSeconds - _FirstTriggerDelta;
					}
					else
					{
						time_first_trigger = 0.0;
					}


					if (FirstRun)
					{
						// The first channel processed sets the shared reference, and its own
						// time_first_trigger equals its trigger offset.
						FirstRun = false;
						_FirstBlockDateTime = new DateTime(start.Ticks);
						_FirstTriggerDelta = header.TriggerSample * header.SamplePeriod;
						time_first_trigger = _FirstTriggerDelta;
					}

					var sampleRate = 1.0 / header.SamplePeriod;
					var tmeta = new TimeMetaData(header.NrOfSamples, sampleRate, header.TriggerSample, 0, start);
					channel.ChannelName = header.ChannelName;
					var meta = new AmplitudeMetaData(header.ChannelName);
					meta.PhysicalUnit = header.YUnit;
					channel.YMetaData = meta;
					channel.TMetaData = tmeta;
					_ChannelDescriptionList.Add(channel);

					long n = header.NrOfSamples;
					long start_index = 0;
					while (n > 0)
					{
						// Each block holds at most 20480 samples, so 50000 samples are read as
						// 20480, 20480 and 9040.
						var blocklength = Math.Min(20 * 1024L, n);
						var buffer = new double[blocklength];
						tpc.ReadData(ch, (int)start_index, buffer, worker);
						
						_import.RaiseProcessDataChangeEvent(
							new ImportPayload(_import.GetConvertingFilePath(), 
											  _ChannelDescriptionList, 
											  ch, 
											  0, 
											  buffer, 
											  worker)
							);

						// Sorting a copy leaves buffer, already handed to the payload, in sample
						// order; the copy's first and last elements give the block's min and max.
						var merglist = new List<double>(buffer);
						merglist.Sort();

						if (merglist.Count > 0)
						{
							if (channel.MinRange > merglist[0])
								channel.MinRange = merglist[0];
							if (channel.MaxRange < merglist[merglist.Count - 1])
								channel.MaxRange = merglist[merglist.Count - 1];
						}
						start_index += blocklength;
						n -= blocklength;
						if ((worker != null) && stopwatch.ElapsedMilliseconds >= 100)
						{
							// Percent of numSamples, so 40960 of 204800 gives 20; the stopwatch
							// limits reports to at most one per 100 ms.
							var progressPercent = (int)(100.0 / numSamples * start_index);
							worker.ReportProgress(progressPercent);
							stopwatch.Restart();
						}

					}
				}

				tpc.FireProgress -= GetProgress;
			}
		}

		/// <summary>
		/// Relays the reader's FireProgress to NotifyProgress when a handler is set.
		/// </summary>
		private void GetProgress(int progressInPercent, string filePath)
		{
			if (NotifyProgress != null)
				NotifyProgress(progressInPercent, filePath);
		}
	}
}
