/*
 * Shared static helpers for the scalar functions: unit text for power results built from two
 * channel units, a Goertzel search that picks the strongest of 20 candidate frequencies around an
 * assumed fundamental, and the cursor support chain. FindWaveform locates the displayed waveform
 * matching a description and writes its data source ID back into it. GetScaling turns a block's
 * time metadata into an x offset and step for the display's plot type. GetCursorInfo and
 * GetBestBlock both rely on that scaling, the first to build one entry per cursor from
 * formula-scaled block data, the second to pick a block for a cursor pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;
using Solrilor.MeasurementMetaData;
using Solrilor.Plots;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Solrilor;
using Solrilor.Utils;
using Solrilor.Mathematic;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.ScalarTables.Common
{
	public class ScalarUtils
	{
		#region static methods

		/// <summary>
		/// Only the last letter of each unit, upper-cased, decides whether the pair is voltage and
		/// current in either order, so "mV" with "A" qualifies and so does "a" with "kv"; the full
		/// strings are then parsed with a leading "1" to get their scale factors. For the power IDs
		/// a pair that does not qualify yields "", every other ID returns yUnitCh1 unchanged, and
		/// any exception, such as an empty unit making the index -1, also falls back to yUnitCh1.
		/// </summary>
		public static string GetMixedYUnit(SFuncID sfID, string yUnitCh1, string yUnitCh2)
		{
			try
			{
				char lastChar = yUnitCh1.ToUpper()[yUnitCh1.Length - 1];
				char lastChar2 = yUnitCh2.ToUpper()[yUnitCh2.Length - 1];

				bool shouldProduceMixedUnit = ((lastChar == 'V') && (lastChar2 == 'A') || ((lastChar == 'A') && (lastChar2 == 'V')));
				PhysicalUnit phyUnit1 = PhysicalUnit.SIUnit(lastChar.ToString(), 1e-15,
																			1e+15);
				PhysicalUnit phyUnit2 = PhysicalUnit.SIUnit(lastChar2.ToString(), 1e-15,
																			1e+15);
				PhysicalUnit phyUnitResult = null;

				double val1 = 0;
				double val2 = 0;

				shouldProduceMixedUnit = shouldProduceMixedUnit && phyUnit1.TryParse("1" + yUnitCh1, out val1);
				shouldProduceMixedUnit = shouldProduceMixedUnit && phyUnit2.TryParse("1" + yUnitCh2, out val2);

				switch (sfID)
				{
					case SFuncID.ApparentPower:
						{
							if (!shouldProduceMixedUnit)
							{
								return "";
							}

							phyUnitResult = PhysicalUnit.SIUnit("VA", 1e-15, 1e+15);
							break;
						}
					case SFuncID.ReactivePower:
						{
							if (!shouldProduceMixedUnit)
							{
								return "";
							}

							phyUnitResult = PhysicalUnit.SIUnit("var", 1e-15, 1e+15);
							break;
						}
					case SFuncID.FundamentalPower:
					case SFuncID.RealPower:
						{
							if (!shouldProduceMixedUnit)
							{
								return "";
							}

							phyUnitResult = PhysicalUnit.SIUnit("W", 1e-15, 1e+15);
							break;
						}
					default:
						{
							return yUnitCh1;
						}
				}

				// The product of both scale factors is formatted in the result unit and only the
				// token after the first space is returned; a formatted text without a space throws
				// and ends in the fallback.
				string res = phyUnitResult.NumberToString(val1 * val2);
				return res.Split(' ')[1];
			}
			catch
			{
			}

			return yUnitCh1;
		}

		/// <summary>
		/// The 20 candidates are spaced by step percent of assumedBaseFreq, with the assumed value
		/// at index 10. Example: 50 Hz and step 1 give a spacing of 0.5 and candidates 45.0, 45.5,
		/// ..., 54.5.
		/// </summary>
		public static double FindBaseFrequency(double assumedBaseFreq, double step, double sampleRate,
			VirtualArray<double> data, long lb, long ub)
		{
			double frqStep = assumedBaseFreq * (step / 100.0);

			// auto find proper base frequency
			double[] frequencies = new double[20];
			for (int i = 0; i < 20; i++)
			{
				frequencies[i] = assumedBaseFreq - 10 * frqStep + i * frqStep;
			}

			Goertzel gSpec = new Goertzel(data, lb, ub, frequencies, sampleRate);
			double[] magnitudes = gSpec.GetMagnitudes();
			int maxInd = 0;
			List<int> foundMax = new List<int>();
			// Index 0 is the initial maximum. foundMax collects later indices whose magnitude
			// equals the current maximum and is cleared whenever a strictly larger one appears;
			// the maximum's own index is never added to it.
			for (int i = 1; i < magnitudes.Length; i++)
			{
				if (magnitudes[i] == magnitudes[maxInd])
				{
					foundMax.Add(i);
				}

				if (magnitudes[i] > magnitudes[maxInd])
				{
					maxInd = i;
					foundMax = new List<int>();
				}
			}

			// With no ties the single maximum wins; otherwise the rounded mean of the collected
			// indices is used, and Math.Round rounds halves to even, so collected indices 4 and 5
			// give 4.5 and index 4.
			if (foundMax.Count == 0)
			{
				return frequencies[maxInd];
			}

			int s = 0;
			foreach (int x in foundMax)
			{
				s += x;
			}

			maxInd = (int)Math.Round((double)s / foundMax.Count);
			return frequencies[maxInd];
		}

		#region Functions for Cursor-Functions

		/// <summary>
		/// Set the given referencedescription to an empty Reference.
		/// </summary>
		/// <param name="desc"></param>
        public static void SetEmptyReference(WaveformDescription desc)
		{
			desc.FilePath = null;
			desc.DeviceIndex = -1;
			desc.Board = 0;
			desc.Input = -1;
			desc.MathType = CalculationType.None;
		}

		/// <summary>
		/// Search the waveform in the display for this description
		/// </summary>
		/// <param name="display">The waveform display</param>
		/// <param name="description">The WaveformDescription to find</param>
		/// <returns>The found waveform</returns>
		public static TpcWaveformBase FindWaveform(WaveformDisplay display, WaveformDescription description)
		{
			// Returns null when either argument is null, when nothing matches, or when any
			// exception is thrown during the search.
			if (description == null)
			{
				return null;
			}

			if (display == null)
			{
				return null;
			}

			try
			{
				List<TpcWaveformBase> waveforms = display.GetWaveforms();
				//Implicit that will search always the first fft
				if (description.WaveformType == WaveformType.None)
				{
                    // This changes the caller's description: a missing waveform type becomes FFT,
                    // and every match stores the found data source's ID in
                    // description.ReferenceID.
                    description.WaveformType = WaveformType.FFT;
				}

				// Every display but an FFT one shows time (YT) waveforms.
				if (display.Mode != WaveformDisplay.WfmSlaveMode.FFT)
				{
					// First pass requires an exact match: same hardware or file identity, same
					// formula name and same reference name. The first match in display order wins.
					foreach (TpcWaveformBase wb in waveforms)
					{
						WaveformDescription refDesc = wb.GetDescription();
                        
						// search for a specific description
						if (description.IsHardwareChannel == true)
						{
							if (description.EqualsYTHardware(refDesc) &&
								StringHelper.CompareString(description.FormulaName, refDesc.FormulaName) &&
								StringHelper.CompareString(description.ReferenceName, refDesc.ReferenceName))
							{
								description.ReferenceID = wb.LastLinkedDataSource.UniqueDataSourceID;
								return wb;
							}
						}
						else
						{
							if (description.EqualsYTFile(refDesc) &&
								StringHelper.CompareString(description.FormulaName, refDesc.FormulaName) &&
								StringHelper.CompareString(description.ReferenceName, refDesc.ReferenceName))
							{
								description.ReferenceID = wb.LastLinkedDataSource.UniqueDataSourceID;
								return wb;
							}
						}
					}

					// Reached only without an exact match: a waveform with no formula and the same
					// identity and reference name is accepted, so a description naming a formula
					// falls back to the raw waveform.
					foreach (TpcWaveformBase wb in waveforms)
					{
                        // search for a direct YT-waveform
						if (description.IsHardwareChannel == true)
						{
							WaveformDescription refDesc = wb.GetDescription();
							if (description.EqualsYTHardware(refDesc) &&
								string.IsNullOrEmpty(refDesc.FormulaName) &&
								StringHelper.CompareString(description.ReferenceName, refDesc.ReferenceName))
							{
								description.ReferenceID = wb.LastLinkedDataSource.UniqueDataSourceID;
								return wb;
							}
						}
						else
						{
							WaveformDescription refDesc = wb.GetDescription();
							if (description.EqualsYTFile(refDesc) &&
								string.IsNullOrEmpty(refDesc.FormulaName) &&
								StringHelper.CompareString(description.ReferenceName, refDesc.ReferenceName))
							{
								description.ReferenceID = wb.LastLinkedDataSource.UniqueDataSourceID;
								return wb;
							}
						}
					}
				}
				else if (display.Mode == WaveformDisplay.WfmSlaveMode.FFT)
				{
					// FFT displays get a single pass on identity and reference name; formula names
					// are not compared.
					foreach (TpcWaveformBase wb in waveforms)
					{
						WaveformDescription refDesc = wb.GetDescription();

						// search for a specific description
						if (description.IsHardwareChannel)
						{
							if (description.EqualsFFTHardware(refDesc) &&
								StringHelper.CompareString(description.ReferenceName, refDesc.ReferenceName))
							{
								description.ReferenceID = wb.LastLinkedDataSource.UniqueDataSourceID;
								return wb;
							}
						}
						else
						{
							if (description.EqualsFFTFile(refDesc) &&
								StringHelper.CompareString(description.ReferenceName, refDesc.ReferenceName))
							{
								description.ReferenceID = wb.LastLinkedDataSource.UniqueDataSourceID;
								return wb;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return null;
		}

		/// <summary>
		/// Scales the given Data with the formula of the waveform. 
		/// The given data is disposed.
		/// </summary>
		/// <param name="waveform">The waveform containing the formula</param>
		/// <param name="slice">The data to scale</param>
		/// <param name="externScalarTableElements">The provider for variables</param>
		/// <returns>The converted data</returns>
		public static VirtualArray<double> ScaleData(TpcWaveformBase waveform, VirtualArray<double> slice,
			IExternDisplayElements externScalarTableElements)
		{
			// With a formula the input slice is disposed and a new array returned, so callers must
			// use only the return value; without one the same slice comes back undisposed.
			if (!string.IsNullOrEmpty(waveform.Formula))
			{
				VirtualArray<double> newData = externScalarTableElements.ScaleValues(
					waveform.ParsedFormula, slice);
				slice.Dispose();
				return newData;
			}
			else
			{
				return slice;
			}
		}

		public static CursorInfo[] GetCursorInfo(WaveformDisplay wfmDisplayInstance, TpcWaveformBase waveform,
			double[] cursors, IExternDisplayElements externScalarTableElements, bool showDualPart)
		{
			// An entry stays null when no searched block contains its cursor or the octave or terz
			// lookup returns no pair. FFT sources count as one block, and ECR mode with the dual
			// part shown searches only block 0.
			CursorInfo[] cInfo = new CursorInfo[cursors.Length];
			var ds = waveform.LastLinkedDataSource;
			int n = WaveformDataSource.IsFFTSource(ds) ? 1 : ds.NrOfBlocks;
			//all devices should support this, if we use a source with ecr option
			bool isECRMode = false;
			if (waveform is TpcYTWaveformBase)
			{
				TpcYTWaveformBase tpcYTWaveformBase = (TpcYTWaveformBase)waveform;
				isECRMode = tpcYTWaveformBase.IsECRMode;
			}

			if (showDualPart && isECRMode)
			{
				n = 1;
			}

			// Each block containing a cursor overwrites that cursor's entry, so the last such
			// block wins.
			for (int i = 0; i < n; i++)
			{
				VirtualArray<double> data = ds.GetDataArray(i, DataType.ScaledPhysical);
				data = ScalarUtils.ScaleData(waveform, data, externScalarTableElements);
				TimeMetaData md = ds.TryGetTimeMetaData(i);
				if (data != null && md != null)
				{
                    // Calculate the data x-values by the scaling
                    double dt, t0;
                    GetScaling(wfmDisplayInstance, md, waveform, out dt, out t0);

					for (int j = 0; j < cursors.Length; j++)
					{
						if (waveform is TpcFftWaveformBase)
						{
							TpcFftWaveformBase tpcFftWaveformBase = (TpcFftWaveformBase)waveform;
							if (tpcFftWaveformBase.DoOctaveAnalysis)
							{
								// In octave and terz analysis the cursor is mapped to a sample
								// pair whose first index is used, skipping the range test below.
								int[] pairs = TpcFFTDataSource.GetOctavePairSamples(cursors[j]);
								if (pairs == null)
								{
									continue;
								}

								cInfo[j] = new CursorInfo(cursors[j], pairs[0], data);
								continue;
							}

							if (tpcFftWaveformBase.DoTerzAnalysis)
							{
								int[] pairs = TpcFFTDataSource.GetTerzPairSamples(cursors[j]);
								if (pairs == null)
								{
									continue;
								}

								cInfo[j] = new CursorInfo(cursors[j], pairs[0], data);
								continue;
							}
						}

						// Fractional sample index of the cursor, accepted up to 0.001 samples
						// outside the block. Example: t0 0, dt 0.001 and BlockLength 1000 give
						// index 999 for a cursor at 0.999, which is inside, while 1.0 gives 1000
						// and is rejected.
						double cIndex = (cursors[j] - t0) / dt;
						bool inData = ((-0.001 <= cIndex) && (cIndex
							<= md.BlockLength - 1 + 0.001));
						if (inData)
						{
							cInfo[j] = new CursorInfo(cursors[j], t0, dt, data);
						}
					}
				}
			}
			return cInfo;
		}

        /// <summary>
        /// Calculates the x-scaling
        /// </summary>
        /// <param name="WfmDisplayInstance">The waveform display instance</param>
        /// <param name="tMetaData">time meta data</param>
        /// <param name="waveform">The current waveform</param>
        /// <param name="dt">x-scaling of the waveform</param>
        /// <param name="t0">x-offset of the waveform</param>
        public static void GetScaling(WaveformDisplay WfmDisplayInstance, TimeMetaData tMetaData, TpcWaveformBase waveform, out double dt, out double t0)
        {
            // A time plot asks its x axis; an FFT plot uses frequency bins starting at 0; any
            // other plot or FFT source type maps sample i to x = 1 + i.
            TransASPlotBase plotBase = WfmDisplayInstance.MainDrawingBase;
            if (plotBase is TransASPlot)
            {
                TransASPlot xyPlot = (TransASPlot)plotBase;
                xyPlot.xAxis.GetXAxisScaling(tMetaData, out t0, out dt);
            }
            else if (plotBase is TransASFFTPlot)
            {
                TpcWaveformBase tWaveform = waveform;
                WaveformDataSource ds = tWaveform.LastLinkedDataSource;
                if (ds is TpcFFTDataSource)
                {
                    TpcFFTDataSource dsFFT = (TpcFFTDataSource)ds;
                    // The step comes from the FFTInfo tag of the first amplitude trace and stays 1
                    // when no spectrum has been calculated.
                    SpectrumData sData = dsFFT.CurrentCalculatedSpectrum;
                    double frequencyStep = 1.0;

                    if ((sData != null) && (sData.Amplitude.Count > 0))
                    {
                        TimeData amplitude = (TimeData)sData.Amplitude[0];
                        FFTInfo fftInfo = (FFTInfo)amplitude.Tag;
                        frequencyStep = fftInfo.FrequenceStep;
                    }

                    t0 = 0;
                    dt = frequencyStep;
                }
                else if (ds is Tpc5FileDataSource)
                {
                    t0 = 0;
                    // BlockLength bins are taken to span 0 to half the sample rate. Example: 1 MHz
                    // and 501 bins give 1e6 / (500 * 2) = 1000 Hz per bin.
                    dt = tMetaData.SampleRateHertz / ((tMetaData.BlockLength - 1) * 2);
                }
                else if (ds is TpcAveragingDataSource)
                {
                    TpcAveragingDataSource avgDs = (TpcAveragingDataSource)ds;
                    // The linked source must be an FFT source; the cast throws otherwise.
                    TpcFFTDataSource dsFFT = (TpcFFTDataSource)avgDs.LinkedDataSource;
                    SpectrumData sData = dsFFT.CurrentCalculatedSpectrum;
                    double frequencyStep = 1.0;

                    if ((sData != null) && (sData.Amplitude.Count > 0))
                    {
                        TimeData amplitude = (TimeData)sData.Amplitude[0];
                        FFTInfo fftInfo = (FFTInfo)amplitude.Tag;
                        frequencyStep = fftInfo.FrequenceStep;
                    }

                    t0 = 0;
                    dt = frequencyStep;
                }
                else
				{
					t0 = 1;
					dt = 1;
				}
            }
            else
			{
				t0 = 1;
				dt = 1;
			}
        }
		
        /// <summary>
        /// Returns the first block lying entirely between crs1 and crs2; failing that, the block
        /// with the largest overlap with a cursor, earlier blocks winning ties; failing that, block
        /// 0, even when block 0 was skipped for a dual part.
        /// </summary>
        public static int GetBestBlock(WaveformDisplay WfmDisplayInstance, TpcWaveformBase waveform, double crs1, double crs2)
        {
            int final = -1;
            int overlap = -1;
            double overlapSize = -1;

            WaveformDataSource lastDataSource = WaveformDataSource.GetLastDataSource(waveform.DataSource);

            bool hasDual = false;
            if (!WaveformDataSource.IsFFTSource(lastDataSource))
            {
                hasDual = lastDataSource.HasDual();
            }

            int n = WaveformDataSource.IsFFTSource(lastDataSource) ? 1 : lastDataSource.NrOfBlocks;
            for (int i = hasDual ? 1 : 0; i < n; i++)
			{
                TimeMetaData tMetaData = lastDataSource.TryGetTimeMetaData(i);
				if (tMetaData != null)
				{
					double t0, dt;

					GetScaling(WfmDisplayInstance, tMetaData, waveform, out dt, out t0);

					double start = t0;
                    double end = t0 + tMetaData.BlockLength * dt;
                  
                    if (crs1 <= start && end <= crs2)
                    {
                        final = i;
                        break;
                    }
                    else
                    {
                        double temp = -1;
                        // Overlap runs from a cursor to the block edge; with both cursors inside,
                        // the second test wins and the size is crs2 - start. Example: blocks [0,
                        // 1] and [1, 2] with cursors 0.5 and 1.2 score 0.5 and 0.2, so block 0 is
                        // chosen.
                        if (start <= crs1 && crs1 <= end)
                        {
                            temp = end - crs1;
                        }
                        if (start <= crs2 && crs2 <= end)
                        {
                            temp = crs2 - start;
                        }
                        if (temp > overlapSize)
                        {
                            overlap = i;
                            overlapSize = temp;
                        }
                    }
                }
            }

            int b = 0;
            if (overlap != -1)
            {
                b = overlap;
            }
            if (final != -1)
            {
                b = final;
            }

            return b;
        }

		#endregion

		#endregion
	}
}
