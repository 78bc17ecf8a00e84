using System;
using System.Windows.Forms;

using Solrilor.Utils;
using Solrilor.Graph;

using Solrilor.DataSources;
using Solrilor.FormulaInterface;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileTypes;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.SignalProcessing.VirtualArray;

using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Collects data from a formula evaluation. By this data
    /// characteristic curves and listings are created.
    /// </summary>
    /// <remarks>
    /// This class summarizes all contextual information from a 
    /// definition and evaluation process. It is contained in a directory.
    /// Different evaluation processes appear as segmented signals.
    /// </remarks>
    public partial class IpContext : System.MarshalByRefObject, IIpContext, IDisposable
    {
        /// <summary>
        /// Writes the data to the curves section of a TPC file.
        /// </summary>
        /// <param name="block">block of the file to which the data shall be appended</param>
        /// <param name="wfm">the waveform of which the data shall be appended</param>
        /// <returns>True if the process was completed, false, if it was canceled</returns>
        private bool AppendDataToBlock(IBlock block, Waveform wfm, out double rngMin, out double rngMax)
        {
            // Infinite seeds let the first sample replace both bounds; they only survive if the
            // loop is left before any sample is read.
            rngMin = Double.PositiveInfinity;
            rngMax = Double.NegativeInfinity;

            // An empty waveform reports a range of 0..0 rather than the infinite seeds.
            if (wfm.Length == 0)
            {
                rngMin = 0;
                rngMax = 0;
            }
            else
            {
                // Work the data within a segment;
                // split them into blocks and feed each block
                // into the file.
                foreach (DataBlock<double> b in wfm.Samples.GetBlocks())
                {
                    // Writing to the file and scanning the range share the file manager lock, so
                    // other users of Tpc5FileManager never see a block half appended.
                    lock (Tpc5FileManager.LockObject)
                    {
                        block.AppendData(b.Block, b.First, b.Count);
                        for (int i = 0; i < b.Count; ++i)
                        {
                            double v = b.Block[b.First + i];
                            if (v < rngMin)
                            {
                                rngMin = v;
                            }
                            if (v > rngMax)
                            {
                                rngMax = v;
                            }
                        }
                    }

                    // Cancellation is checked only between blocks, so the block just written stays
                    // in the file and the range covers only the data written so far.
                    if (Worker != null && Worker.IsCancellationRequested)
                    {
                        return false;
                    }

                    ReportProgress(false);
                }
            }

            // A user range takes precedence over the measured one, even for an empty waveform.
            if (wfm.HasUserRange)
            {
                rngMin = wfm.UserRangeMin;
                rngMax = wfm.UserRangeMax;
            }

            return true;
        }

        /// <summary>
        /// Adds one block to an existing channel. Unlike the overload that creates the channel, the
        /// trigger time here is not passed through NumberHelper.Round12.
        /// </summary>
        private IBlock PrepareBlock(ITpc5File f, IChannel channel, Waveform wfm)
        {
            bool isDoubleUsed = false;
            if (wfm.MetaData.Contains("UseDouble", true))
            {
                isDoubleUsed = (bool)wfm.MetaData.UseDouble;
            }

            IBlock b = channel.AppendBlock(new BlockCreationInformation { UseDouble = isDoubleUsed });

            // Dt must be non-zero; a zero step gives an infinite sample rate.
            b.SampleRateHertz = 1.0 / wfm.XAxis.Dt;
            // Waveforms without an absolute time are stamped with the current local time.
            b.StartTime = wfm.XAxis.AbsTime ?? DateTime.Now;

            // The trigger position is stored as a whole sample; the trigger time is recomputed
            // from that rounded sample, e.g. T0 = -0.5 s, Dt = 0.001 s, TrigSample = 499.6 gives
            // sample 500 and -0.5 + 500 * 0.001 = 0 s.
            b.TriggerSample = (long)Math.Round(wfm.XAxis.TrigSample);
            b.TriggerTimeSeconds = wfm.XAxis.T0 + b.TriggerSample * wfm.XAxis.Dt;

            return b;
        }

        private IChannel PrepareChannel(ITpc5File f, string filename, string YUnit, string VariableName)
        {
            // Measurements[0] must exist. A new measurement is appended only while the first one
            // has no channels; otherwise channels accumulate in the first measurement.
            IMeasurement m = null;
            // If not specified otherwise, the first measurement is used
            if (f.Measurements[0].Channels.Count == 0)
            {
                // Create new measurement
                m = f.AppendMeasurement();
            }
            else
            {
                m = f.Measurements[0];
            }

            IChannel c = m.AppendChannel();

            // Without a variable name the channel is named after the file, e.g.
            // "C:\data\run1.tpc5" gives "run1".
            c.Name = string.IsNullOrEmpty(VariableName) ?
                System.IO.Path.GetFileNameWithoutExtension(filename) : VariableName;
            c.DeviceName = "";
            c.PhysicalUnit = YUnit;

            return c;
        }

        private IBlock PrepareBlock(ITpc5File f, string filename, Waveform wfm, string VariableName)
        {
            IChannel c = PrepareChannel(f, filename, wfm.YUnit, VariableName);

            bool isDoubleUsed = false;
            if (wfm.MetaData.Contains("UseDouble", true))
            {
                isDoubleUsed = (bool)wfm.MetaData.UseDouble;
            }

            IBlock b = c.AppendBlock(new BlockCreationInformation { UseDouble = isDoubleUsed });

            b.SampleRateHertz = 1.0 / wfm.XAxis.Dt;
            b.StartTime = wfm.XAxis.AbsTime ?? DateTime.Now;

            b.TriggerSample = (long)Math.Round(wfm.XAxis.TrigSample);

            // Rounding to twelve digits removes floating-point residue from T0 + sample * Dt.
            b.TriggerTimeSeconds = NumberHelper.Round12(wfm.XAxis.T0 + b.TriggerSample * wfm.XAxis.Dt);

            return b;
        }

        private Input GetInput(ChannelInfo chn, TIpTreeNode n)
        {
            // Every failure is raised as an evaluation error at the node's source position so the
            // editor can mark the formula text.
            TransPCSystem PCSystem = TpcSystemHolder.TheTpcSystem;
            
            if (PCSystem == null)
            {
                throw new Parser.EEvalError(FormulaEditor.NoChannelsFound, n.LineNr, n.NodeStart, n.NodeLength, n.SourcePath);
            }

            if (chn.Device < 0 || chn.Device >= PCSystem.Devices.Count)
            {
                throw new Parser.EEvalError(FormulaEditor.DeviceNotFound, n.LineNr, n.NodeStart, n.NodeLength, n.SourcePath);
            }

            Device Device = PCSystem.Devices[chn.Device];
            // The board index is not range-checked before indexing; only a null entry is reported
            // as a missing board.
            Board Board = Device.Boards[chn.Board];
            if (Board == null)
            {
                throw new Parser.EEvalError(FormulaEditor.BoardNotFound, n.LineNr, n.NodeStart, n.NodeLength, n.SourcePath);
            }

            // The input index is one-based
            if (chn.Input - 1 < 0 || chn.Input - 1 >= Board.Inputs.Count)
            {
                throw new Parser.EEvalError(FormulaEditor.InputNotFound, n.LineNr, n.NodeStart, n.NodeLength, n.SourcePath);
            }
            Input Input = Board.Inputs[chn.Input - 1];
            YMetaData yMetaData = Input.GetYMetaData();

            // Input available?
            if (!FormulaEnvironment.IgnoreDataAvailability)
            {
                if (yMetaData == null || !yMetaData.InputActive)
                {
                    throw new Parser.EEvalError(FormulaEditor.ChannelNotActive, n.LineNr, n.NodeStart, n.NodeLength, n.SourcePath);
                }
            }
            return Input;
        }
    }
}
