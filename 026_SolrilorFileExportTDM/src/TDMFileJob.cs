/*
 * Writes a list of channels to TDM files. Each block index of the first channel gets its own file,
 * or several numbered part files if the estimated size is over two billion bytes. WriteFile picks
 * the names and any split and calls WriteTDMFilePart once per file. That method writes per-channel
 * header properties, then streams samples in chunks and converts raw integers to physical values.
 * After each part or chunk it checks the save job for an abort and throws AbortException. A failed
 * file is closed and deleted before the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solrilor.FileExport.Ifc;
using Solrilor.Utils;
namespace Solrilor.FileExport.TDM
{
	internal class TDMFileJob
	{
		private string filename;
		private readonly ISaveJob saveJob;
		private readonly List<IChannel> channels = new List<IChannel>();
		public TDMFileJob(ISaveJob saveJob)
		{
			this.saveJob = saveJob;
		}
		public string Filename
		{
			get
			{
				return this.filename;
			}
			set
			{
				this.filename = value;
			}
		}
		public List<IChannel> Channels
		{
			get
			{
				return this.channels;
			}
		}
		public void WriteFile(FileExportTDM fileExport)
		{
			if (this.Channels.Count == 0)
			{
				return;
			}
			// Block numbers in file names start at 1, or at 0 when the first channel is a
			// dual-mode hardware channel.
			int indexOffset = 1;
			IChannel firstChannel = this.channels[0];
			if (firstChannel.IsHardwareChannel && firstChannel.HardwareChannelInfo.IsDualMode)
			{
				indexOffset = 0;
			}
			for (int i = 0; i < this.Channels[0].Blocks.Count; i++)
			{
				// With prefix "P", filename "run", i=0 and offset 1, this gives "P_run_001".
				string path = string.Format("{0}_{1}_{2:D3}", fileExport.FilenamePrefix, this.filename, i + indexOffset);
				int count = this.Channels.Count;
				IBlock block = this.Channels[0].Blocks[i];
				// Allows 2 bytes per sample per channel, plus 64 bytes and 256 bytes per channel
				// for headers; 4 channels of 300,000,000 samples give 2,400,001,088, so the block
				// is split.
				long estimatedSize = block.ReducedBlockLength * count * 2L + 64L + count * 256;
				if (estimatedSize > 2000000000L)
				{
					// Caps sample data at one billion bytes per part; for 4 channels that is
					// 125,000,000 samples, so 300M samples become parts of 125M, 125M and 50M.
					long maxPartLength = 1000000000L / (count * 2);
					int partNumber = 1;
					long remaining = block.ReducedBlockLength;
					long offset = 0L;
					while (remaining > 0L)
					{
						string partFilename = Path.Combine(fileExport.Directory, path + "." + partNumber.ToString() + ".tdm");
						long partLength = remaining;
						if (partLength > maxPartLength)
						{
							partLength = maxPartLength;
						}
						this.WriteTDMFilePart(partFilename, fileExport.FilenamePrefix, this.Channels, i, offset, partLength);
						remaining -= partLength;
						offset += partLength;
						partNumber++;
						if (this.saveJob.CheckPendingAbort())
						{
							throw new AbortException();
						}
					}
				}
				else
				{
					string blockFilename = Path.Combine(fileExport.Directory, path + ".tdm");
					this.WriteTDMFilePart(blockFilename, fileExport.FilenamePrefix, this.Channels, i, 0L, block.ReducedBlockLength);
				}
			}
		}
		private void WriteTDMFilePart(string filename, string headerName, List<IChannel> channels, int blkIndex, long sampleOffset, long length)
		{
			this.saveJob.ShowProgress(filename, 0);
			TDMFile tdmFile = null;
			try
			{
				tdmFile = new TDMFile(filename, blkIndex);
				for (int i = 0; i < channels.Count; i++)
				{
					IChannel channel = channels[i];
					IBlock block = channel.Blocks[blkIndex];
					tdmFile.AddChannel(channel.Name, "", channel.PhysicalUnit);
					// Trigger time is the block start time plus the trigger offset in seconds.
					tdmFile.AddProperty(i, "Triggertime", (block.StartTime + TimeSpan.FromSeconds(block.TriggerTimeSeconds)).ToString());
					tdmFile.AddProperty(i, "Triggersample", block.ReducedTriggerSample.ToString());
					tdmFile.AddProperty(i, "Samplerate", block.ReducedSampleRateHertz.ToString() + " Hz");
					tdmFile.AddProperty(i, "Resolution", TDMFileJob.CountBits(channel.AnalogMask).ToString() + " Bit");
				}
				int chunkSize = 65536;
				long remaining = length;
				while (remaining > 0L)
				{
					// Reads at most 65536 samples per channel per pass.
					int sampleCount = (int)Math.Min(remaining, chunkSize);
					for (int j = 0; j < channels.Count; j++)
					{
						IChannel dataChannel = channels[j];
						if (dataChannel.HasRawData)
						{
							int[] rawData = dataChannel.Blocks[blkIndex].GetNextDataRaw(sampleCount);
							double[] values = new double[rawData.Length];
							// Merges the bin-to-volt and volt-to-physical linear maps into one
							// factor and constant.
							double factor = dataChannel.VoltToPhysicalFactor * dataChannel.BinToVoltFactor;
							double constant = dataChannel.VoltToPhysicalFactor * dataChannel.BinToVoltConstant + dataChannel.VoltToPhysicalConstant;
							for (int k = 0; k < rawData.Length; k++)
							{
								// Masking keeps only the analog bits of each raw word before
								// scaling.
								values[k] = (rawData[k] & dataChannel.AnalogMask) * factor + constant;
							}
							tdmFile.AppendData(j, values);
						}
						else
						{
							double[] data = dataChannel.Blocks[blkIndex].GetNextData(sampleCount);
							tdmFile.AppendData(j, data);
						}
					}
					remaining -= sampleCount;
					this.saveJob.ShowProgress(filename, sampleCount * channels.Count);
					if (this.saveJob.CheckPendingAbort())
					{
						throw new AbortException();
					}
				}
				tdmFile.Save();
				tdmFile.Close();
			}
			catch (Exception)
			{
				try
				{
					// Cleanup errors are swallowed so the original exception is the one rethrown.
					if (tdmFile != null)
					{
						tdmFile.Close();
					}
					File.Delete(filename);
				}
				catch (Exception)
				{
				}
				throw;
			}
		}
		/// <summary>
		/// Counts set bits among the low 32; a mask of 0x0FFF gives 12, reported as the resolution.
		/// </summary>
		private static int CountBits(int mask)
		{
			int count = 0;
			for (int i = 0; i < 32; i++)
			{
				if ((mask & 1 << i) != 0)
				{
					count++;
				}
			}
			return count;
		}
	}
}
