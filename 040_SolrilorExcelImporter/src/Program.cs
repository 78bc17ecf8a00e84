/*
 * Imports the measurement in a tpc5 file into a visible Excel workbook through COM. Main starts
 * Excel, adds a workbook and passes the file to OpenTpc5File. OpenTpc5File reads the file's first
 * measurement and lays it out in one of two ways: one sheet per channel, with its blocks side by
 * side, or one sheet per block index, with its channels side by side. Every data column is written
 * in chunks of at most 32768 rows. The x values are computed from the block's sample rate and
 * trigger data, and the y values come from IBlock.GetData in physical units.
 */
using Solrilor.ExcelOpenXML;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;

namespace Solrilor.ExcelImporter
{
	internal class Program
	{
		/// <summary>
		/// The first argument is the file path. With no arguments nothing happens; with one, Excel
		/// is started even if the file does not exist.
		/// </summary>
		private static void Main(string[] args)
		{
			string selectionRange = "A1";
			bool channelPerSheet = false;

			if (args.Length >= 1)
			{
				string fileName = args[0];

				// Starts Excel (its COM class). The workbook is made visible before the import
				// starts, so the user sees it fill.
				Application excelApp = new Application();
				// Adding a workbook gives the importer an ActiveWorkbook, which the
				// Workbooks.Count check in OpenTpc5File needs.
				excelApp.Workbooks.Add(Type.Missing);
				excelApp.Visible = true;

				if (System.IO.File.Exists(fileName))
				{
					Tpc5FileImporter importer = new Tpc5FileImporter();
					importer.OpenTpc5File(fileName, excelApp, selectionRange, channelPerSheet);
				}
			}
		}
	}

	public partial class Tpc5FileImporter
	{
		/// <summary>
		/// Returns silently if selectionRange is not a valid range. Any exception raised while
		/// reading or writing is shown on Excel's status bar rather than thrown.
		/// </summary>
		public void OpenTpc5File(string filepath, Application excelApp, string selectionRange, bool channelPerSheet)
		{ 
			try
			{
				ExcelRange startRange = new ExcelRange(selectionRange);
				if (!startRange.ValidRange)
				{
					return;
				}

				string extension = System.IO.Path.GetExtension(filepath);

				// The using block disposes the read handle on normal exit and when an exception
				// jumps to the catch.
				using (Tpc5FileReadHandle fileToRead = Tpc5FileManager.OpenFileForRead(filepath))
				{
					// A tpc5 file always has just one measurement
					IMeasurement measurement =
						fileToRead.Tpc5File.Measurements[0];

					if (excelApp.Workbooks.Count > 0)
					{
						Workbook wb = excelApp.ActiveWorkbook;

						if (channelPerSheet)
						{

						for (int chNr = 0; chNr < measurement.Channels.Count; chNr++)
						{
							IChannel ch = measurement.Channels[chNr];

							// A channel counts as FFT only when ChannelType equals "fft" ignoring
							// case, and empty or null types count as TPC5.
							bool isTpc5 = string.IsNullOrEmpty(ch.ChannelType) || !ch.ChannelType.ToLower().Equals("fft");

							object afterSheet = Type.Missing;

							// If we already have sheets - add it after the last existing one
							if (wb.Worksheets.Count > 0)
							{
								// Worksheets is 1-based, so Count indexes the last sheet and chNr
								// + 1 maps the zero-based channel to a sheet.
								Worksheet wsLast = wb.Worksheets[wb.Worksheets.Count];
								afterSheet = wsLast;
							}

							// If we already have enough sheets - add to the current position, else - add one and use it
							Worksheet ws = null;
							// Existing sheets are reused in order and renamed, so the workbook's
							// default sheets take the first channels and are not left empty.
							if (chNr < wb.Worksheets.Count)
							{
								ws = wb.Worksheets[chNr + 1];
							}
							else
							{
								ws = wb.Worksheets.Add(Type.Missing, afterSheet, Type.Missing, Type.Missing);
							}

							string sheetName = ch.Name;

							if (!isTpc5)
							{
								sheetName += " (FFT)";
							}

							ws.Name = sheetName;
							ws.Select(Type.Missing);

							// Integer division: with 3 blocks wholeHalf is 1, so block 0 keeps the
							// physical unit and blocks 1 and 2 get degrees.
							int wholeHalf = ch.Blocks.Count / 2;

							for (int blNr = 0; blNr < ch.Blocks.Count; blNr++)
							{
								IBlock block = ch.Blocks[blNr];

								// For TPC5 the unit is the same for all blocks, for FFT the second half of the blocks is in degrees
								string unit = ch.PhysicalUnit;
								if (!isTpc5)
								{
									unit =
										blNr < wholeHalf ?
										ch.PhysicalUnit :
										"°";
								}

								// Each block takes three columns: time or frequency, value, and
								// one empty column as a gap.
								WriteBlockHeader(ws, blNr, unit, startRange, isTpc5);
								WriteBlockData(ws, blNr, block, startRange, isTpc5);
							}
						}

						}
						else
						{
							// Channels may have different block counts, so the number of sheets is
							// the largest count. A channel is skipped on sheets past its own last
							// block.
							int mxNrOfBlocks = 0;
							for (int chNr = 0; chNr < measurement.Channels.Count; chNr++)
							{
								IChannel ch = measurement.Channels[chNr];
								if (mxNrOfBlocks < ch.Blocks.Count)
								{
									mxNrOfBlocks = ch.Blocks.Count;
								}
							}

							for (int blNr = 0; blNr < mxNrOfBlocks; blNr++)
							{
								// The flag is reset per sheet, but because writeTimePerChannel is
								// passed as true, the first branch of WriteBlockPerSheet runs for
								// every channel anyway.
								this._firstTime = true;
								object afterSheet = Type.Missing;

								// If we already have sheets - add it after the last existing one
								if (wb.Worksheets.Count > 0)
								{
									Worksheet wsLast = wb.Worksheets[wb.Worksheets.Count];
									afterSheet = wsLast;
								}

								// If we already have enough sheets - add to the current position, else - add one and use it
								Worksheet ws = null;
								if (blNr < wb.Worksheets.Count)
								{
									ws = wb.Worksheets[blNr + 1];
								}
								else
								{
									ws = wb.Worksheets.Add(Type.Missing, afterSheet, Type.Missing, Type.Missing);
								}


								ws.Name = "Block " + (blNr + 1).ToString();

								for (int chNr = 0; chNr < measurement.Channels.Count; chNr++)
								{
									IChannel ch = measurement.Channels[chNr];

									bool isTpc5 = string.IsNullOrEmpty(ch.ChannelType) || !ch.ChannelType.ToLower().Equals("fft");

									if (blNr < ch.Blocks.Count)
									{
										IBlock block = ch.Blocks[blNr];

										WriteBlockPerSheet(ws, ch, chNr, block, blNr, startRange, true, isTpc5);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The message includes the exception text, so the user sees why the import
				// stopped.
				excelApp.StatusBar = "Import of " + filepath + " failed: " + ex.Message;
			}
		}

		bool _firstTime = false;

		/// <summary>
		/// With writeTimePerChannel set, or on the first call after _firstTime is set, the channel
		/// gets its own x column at offset channelNr * 2 and y column next to it. Otherwise only a
		/// y column at offset channelNr + 1 is written, sharing an x column written earlier.
		/// </summary>
		private void WriteBlockPerSheet(Worksheet sheet, IChannel channel, int channelNr, IBlock block, int blockNr, ExcelRange startRange, bool writeTimePerChannel, bool isTpc5)
		{
			ExcelRange exrBlNr = startRange.Clone();

			if (this._firstTime || writeTimePerChannel)
			{
				this._firstTime = false;

				// TPC5 step is seconds per sample. The FFT step spreads 0 to half the sample rate
				// over BlockLength points; for example, 1000 Hz and 501 points give 500 / 500 = 1
				// Hz.
				double srFs = isTpc5 ? 1.0 / block.SampleRateHertz : block.SampleRateHertz / 2.0 / (block.BlockLength - 1);
				// Shifts time so the trigger sample lands at TriggerTimeSeconds; for example,
				// trigger sample 100 at 1000 Hz with trigger time 0 puts sample 0 at -0.1 s.
				double timeOrigin = -block.TriggerSample * srFs + block.TriggerTimeSeconds;

				ExcelRange exrXData = null;
				ExcelRange exrYData = null;

				if (writeTimePerChannel)
				{
					exrXData = startRange.Clone();
					exrXData.FromCell.ChangeColumn(channelNr * 2);
					this.WriteStringValue(sheet, exrXData.FromCell.ToString(), isTpc5 ? "Time [s]" : "Frequency [Hz]");
					exrXData.FromCell.ChangeRow(1);

					exrYData = startRange.Clone();
					exrYData.FromCell.ChangeColumn(channelNr * 2 + 1);
				}
				else
				{
					// Here every channel writes its x header in its own pair column, but the y
					// column stays at offset 1.
					exrXData = startRange.Clone();
					exrXData.FromCell.ChangeColumn(channelNr * 2);
					this.WriteStringValue(sheet, exrXData.FromCell.ToString(), isTpc5 ? "Time [s]" : "Frequency [Hz]");
					exrXData.FromCell.ChangeRow(1);

					exrYData = startRange.Clone();
					exrYData.FromCell.ChangeColumn(1);
				}

				// For TPC5 the unit is the same for all blocks, for FFT the second half of the blocks is in degrees
				if (isTpc5)
				{
					this.WriteStringValue(sheet, exrYData.FromCell.ToString(), channel.Name + " [" + channel.PhysicalUnit + "]");
				}
				else
				{
					int wholeHalf = channel.Blocks.Count / 2;

					string unit =
						blockNr < wholeHalf ?
						channel.PhysicalUnit :
						"°";

					this.WriteStringValue(sheet, exrYData.FromCell.ToString(), channel.Name + " [" + unit + "]");
				}

				exrYData.FromCell.ChangeRow(1);

				long cnt = block.BlockLength;
				// Caps the count so the data ends at the sheet's last row; rows beyond that are
				// dropped, not wrapped.
				cnt = Math.Min(sheet.Cells.Rows.Count - exrYData.FromCell.Row + 1, cnt);
				long st = 0;
				while (cnt > 0)
				{
					// Both columns are written as arrays of up to 32768 values. Both cursors move
					// down by the chunk length so the next chunk continues directly below.
					long l = Math.Min(32768, cnt);

					{
						double[] times = new double[l];

						if (isTpc5)
						{
							for (long i = st; i < st + l; i++)
							{
								times[(int)(i - st)] = timeOrigin + i * srFs;
							}
						}
						else
						{
							for (long i = st; i < st + l; i++)
							{
								times[(int)(i - st)] = i * srFs;
							}
						}

						this.WriteExcelArray(sheet, exrXData.FromCell.ToString(), true, times);
						cnt -= l;
					}

					{
						// st is the zero-based sample index shared by the x values and GetData,
						// which keeps each x value aligned with its sample.
						double[] samples = block.GetData(st, (int)l, DataType_File.PhysicalUnit);
						this.WriteExcelArray(sheet, exrYData.FromCell.ToString(), true, samples);
						st += l;
					}

					exrXData.FromCell.ChangeRow((int)l);
					exrYData.FromCell.ChangeRow((int)l);
				}

				return;
			}

			// Shared-time layout: the y column follows the x column at offset 0, so channel 0
			// lands at offset 1.
			ExcelRange exrYData_ = startRange.Clone();
			exrYData_.FromCell.ChangeColumn(channelNr + 1);

			if (isTpc5)
			{
				this.WriteStringValue(sheet, exrYData_.FromCell.ToString(), channel.Name + " [" + channel.PhysicalUnit + "]");
			}
			else
			{
				int wholeHalf = channel.Blocks.Count / 2;

				string unit =
					blockNr < wholeHalf ?
					channel.PhysicalUnit :
					"°";

				this.WriteStringValue(sheet, exrYData_.FromCell.ToString(), channel.Name + " [" + unit + "]");
			}

			exrYData_.FromCell.ChangeRow(1);

			long cnt_ = block.BlockLength;
			cnt_ = Math.Min(sheet.Cells.Rows.Count - exrYData_.FromCell.Row + 1, cnt_);
			long st_ = 0;
			while (cnt_ > 0)
			{
				long l = Math.Min(32768, cnt_);
				double[] samples = block.GetData(st_, (int)l, DataType_File.PhysicalUnit);
				this.WriteExcelArray(sheet, exrYData_.FromCell.ToString(), true, samples);
				cnt_ -= l;
				st_ += l;
				exrYData_.FromCell.ChangeRow((int)l);
			}
		}

		private void WriteStringValue(Worksheet sheet, string cellName, string value)
		{
			Range range1 = sheet.Range[cellName];
			range1.Value = value;
		}

		/// <summary>
		/// The header goes at the start row and the row below it. The block label uses the
		/// zero-based blockNr, unlike the 1-based sheet names in the per-block layout.
		/// </summary>
		private void WriteBlockHeader(Worksheet sheet, int blockNr, string unit, ExcelRange startRange, bool isTpc5)
		{
			// Block 2 starts 6 columns right of the start column; its value column is one further.
			string colName = ExcelUtils.GetColumnName(blockNr * 3 + startRange.FromCell.ColumnIndex);
			int row = startRange.FromCell.Row;
			string cellName = colName + row.ToString();

			this.WriteStringValue(sheet, cellName, "Block " + blockNr.ToString());

			cellName = colName + (row + 1).ToString();
			this.WriteStringValue(sheet, cellName, isTpc5 ? "Time [s]" : "Frequency [Hz]");

			cellName = ExcelUtils.GetColumnName(blockNr * 3 + 1 + startRange.FromCell.ColumnIndex) + (row + 1).ToString();
			this.WriteStringValue(sheet, cellName, "Value [" + unit + "]");
		}

		private void WriteBlockData(Worksheet sheet, int blockNr, IBlock block, ExcelRange startRange, bool isTpc5)
		{
			int timeCol = blockNr * 3 + startRange.FromCell.ColumnIndex;
			int dataCol = blockNr * 3 + 1 + startRange.FromCell.ColumnIndex;

			long cnt = block.BlockLength;
			// Data starts two rows below the start row (label and header above), so rows minus
			// start row minus 1 is the room left down to the last row.
			cnt = Math.Min(sheet.Cells.Rows.Count - startRange.FromCell.Row - 1, cnt);
			long st = 0;

			ExcelRange exrTimes = new ExcelRange(startRange.FromCell.Row + 2, timeCol);
			ExcelRange exrSamples = new ExcelRange(startRange.FromCell.Row + 2, dataCol);

			// Sample interval for TPC5, frequency step for FFT
			double srFs = isTpc5 ? 1.0 / block.SampleRateHertz : block.SampleRateHertz / 2.0 / (block.BlockLength - 1);

			// FFT x values ignore this origin and start at 0 Hz.
			double timeOrigin = -block.TriggerSample * srFs + block.TriggerTimeSeconds;

			while (cnt > 0)
			{
				int l = (int)Math.Min(32768, cnt);

				{
					double[] times = new double[l];

					if (isTpc5)
					{
						for (long i = st; i < st + l; i++)
						{
							times[i - st] = timeOrigin + i * srFs;
						}
					}
					else
					{
						for (long i = st; i < st + l; i++)
						{
							times[i - st] = i * srFs;
						}
					}

					this.WriteExcelArray(sheet, exrTimes.FromCell.ToString(), true, times);
				}

				double[] samples = block.GetData(st, l, DataType_File.PhysicalUnit);
				this.WriteExcelArray(sheet, exrSamples.FromCell.ToString(), true, samples);
				st += l;
				cnt -= l;

				exrTimes.FromCell.ChangeRow(l);
				exrSamples.FromCell.ChangeRow(l);
			}
		}
	}
}
