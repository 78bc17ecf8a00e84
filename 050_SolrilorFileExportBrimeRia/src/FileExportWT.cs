/*
 * Exports a save job's channels to an AWT file by turning each interface channel and its first
 * block into AwtChannel and AwtBlock objects, which WriteAwt then writes to FilePath. Directory
 * and filename prefix are kept in private fields and mirrored to an optional
 * FileExportDefaultControl while one exists. InitControl and CheckOK use the control directly, so
 * CreateSpecialControl has to come first. DeleteSpecialControl copies the control's values back
 * before disposing it, so settings outlive the control. The save job's progress and abort handlers
 * are attached to WriteAwt's events for one Write call only.
 */
using Solrilor.Utils;
using System.Collections.Generic;
using Solrilor.FileExport.Ifc;
using Solrilor.NorlabexAwt;
using System.Windows.Forms;
using System;

namespace Solrilor.FileExport.BrimeRia
{
    /// <summary>
    /// Wrapper class for WriteAwt
    /// </summary>
    public class FileExportWT : IFileExport
    {
        /// <summary>
        /// Null whenever no control has been created or after DeleteSpecialControl, in which case
        /// the properties fall back to the fields.
        /// </summary>
        private FileExportDefaultControl _control;
        private string _filenamePrefix;
        private string _directory;

        public void SaveData(ISaveJob saveJob)
        {
            WriteAwt write = new WriteAwt();
            // These let WriteAwt report progress and poll for an abort while writing. They are
            // removed again once Write returns.
            write.SamplesWrittenEvent += saveJob.ShowProgress;
            write.CheckCancellationEvent  += saveJob.CheckPendingAbort;

            // Sum of channel counts over all groups; it matches channels.Count because one
            // AwtChannel is added per channel key.
            int count = 0;
            List<AwtChannel> channels = new List<AwtChannel>();
            foreach (IGroup group in saveJob.Groups)
            {
                count += group.Channels.Count;
                // Restarts at 0 for each group and serves as the input number of channels without
                // hardware info; the third channel of a group would get 2.
                int inputCount = 0;
                foreach (IChannel channel in group.Channels.Keys)
                {
                    AwtChannel awtChannel = new AwtChannel();
                    awtChannel.PhysicalUnit = channel.PhysicalUnit;
                    if(channel.HardwareChannelInfo != null)
                    {
                        awtChannel.BoardAddress         = channel.HardwareChannelInfo.BoardAddress;
                        awtChannel.NrOfInputsPerBoard   = channel.HardwareChannelInfo.NrOfChannelsPerBoard;
                        awtChannel.InputNumber          = channel.HardwareChannelInfo.InputNumber;
                        awtChannel.AdcSpeed             = channel.HardwareChannelInfo.AdcSpeed;
                    } else
                    {
                        // Fallback hardware values. AdcSpeed 16 also becomes the exponent for the
                        // analog mask below.
                        awtChannel.BoardAddress         = 'A';
                        awtChannel.NrOfInputsPerBoard   = 0;
                        awtChannel.InputNumber          = inputCount;
                        awtChannel.AdcSpeed             = 16;
                    }

                    if (channel.HasRawData)
                    {
                        awtChannel.VoltToPhysicalConstant   = channel.VoltToPhysicalConstant;
                        awtChannel.VoltToPhysicalFactor     = channel.VoltToPhysicalFactor;

                        awtChannel.BinToVoltConstant        = channel.BinToVoltConstant;
                        awtChannel.BinToVoltFactor          = channel.BinToVoltFactor;

                        awtChannel.AnalogMask               = channel.AnalogMask;
                    }
                    else
                    {
                        // Channels without raw data start from an identity conversion, constant 0
                        // and factor 1. The bin-to-volt pair may be replaced from the block data
                        // below.
                        awtChannel.VoltToPhysicalConstant = 0;
                        awtChannel.VoltToPhysicalFactor   = 1;
                        awtChannel.BinToVoltConstant = 0;
                        awtChannel.BinToVoltFactor   = 1;

                        // All bits set below AdcSpeed, e.g. 2^16 - 1 = 65535 for the default of
                        // 16; Math.Pow returns a double, hence the cast.
                        awtChannel.AnalogMask = (int)Math.Pow(2, awtChannel.AdcSpeed) - 1;

                        if (channel.Blocks.Count > 0)
                        {
                            IBlock block = channel.Blocks[0];
                            long blockLength = block.ReducedBlockLength;
                            double factor;
                            double constant;
                            // Factor and constant are derived from the ADC width, the reduced
                            // length and the first block's data reader only.
                            DataHelper.GetRawDataInfos(awtChannel.AdcSpeed, blockLength, block.GetNextData, out factor, out constant);
                            awtChannel.BinToVoltFactor = factor;
                            awtChannel.BinToVoltConstant = constant;

                        }
                    }


                    // Only Blocks[0] is carried over into the AWT channel.
                    if (channel.Blocks.Count > 0)
                    {
                        AwtBlock block = new AwtBlock();                        
                        IBlock ifcBlock = channel.Blocks[0];

                        block.BlockLength                   = ifcBlock.BlockLength;
                        block.ReducedBlockLength            = ifcBlock.ReducedBlockLength;
                        block.HasRawData                    = ifcBlock.HasRawData;
                        block.ReducedSampleRateHertz        = ifcBlock.ReducedSampleRateHertz;
                        block.ReducedTriggerSample          = ifcBlock.ReducedTriggerSample;
                        block.TriggerTimeSeconds            = ifcBlock.TriggerTimeSeconds;
                        block.StartTime                     = ifcBlock.StartTime;
                        block.GetNextDataRaw                = ifcBlock.GetNextDataRaw;
                        block.GetNextData                   = ifcBlock.GetNextData;
                        awtChannel.Block                    = block;
                    } else
                    {
                        // A channel with no blocks still gets an empty block marked as raw, so
                        // every AwtChannel has a Block.
                        AwtBlock block      = new AwtBlock();
                        block.HasRawData    = true;
                        awtChannel.Block    = block;
                    }

                    channels.Add(awtChannel);
                    inputCount++;
                }
            }
            // FilePath reads the backing fields, so values typed into an open control apply only
            // after a property getter has synced them.
            write.Write(FilePath, count, channels);

            //Delete event handler
            write.SamplesWrittenEvent       -= saveJob.ShowProgress;
            write.CheckCancellationEvent    -= saveJob.CheckPendingAbort; 
        }
        public string FilenamePrefix
        {
            get
            {
                // Pulls the current value from the control when one exists, keeping the field in
                // step.
                if (_control != null)
                    _filenamePrefix = _control.FilenamePrefix;
                return _filenamePrefix;
            }
            set
            {
                // The field is always updated, so the value survives until a control is created.
                _filenamePrefix = value;
                if (_control != null)
                    _control.FilenamePrefix = value;
            }
        }

        public string Directory
        {
            get
            {
                if (_control != null)
                    _directory = _control.Directory;
                return _directory;
            }
            set
            {
                _directory = value;
                if (_control != null)
                    _control.Directory = value;
            }
        }
        public bool NeedsBinaryData
        {
            get { return false; }
        }

        public Control CreateSpecialControl()
        {
            // Each call replaces any earlier control reference and seeds the new one with the
            // stored settings.
            _control = new FileExportDefaultControl();

            _control.FilenamePrefix = _filenamePrefix;
            _control.Directory = _directory;
            _control.Extension = "awt";

            return _control;
        }

        public void InitControl()
        {
            _control.Initialize();
        }

        public bool CheckOK()
        {
            return _control.CheckOK();
        }

        /// <summary>
        /// Every job is accepted with an empty message.
        /// </summary>
        public bool CheckDataToSave(ISaveJob job, out string errorMessage)
        {
            errorMessage = "";
            return true;
        }

        public void DeleteSpecialControl()
        {
            //Store settings temporary
            _filenamePrefix = _control.FilenamePrefix;
            _directory = _control.Directory;

            // After disposal the reference is cleared, so the properties and FilePath work from
            // the fields alone.
            _control.Dispose();
            _control = null;
        }

        public void GetSettings(IDictionary<string, string> dict)
        {
            // Cleared so the dictionary holds exactly these two keys. Reading through the
            // properties includes values from an open control.
            dict.Clear();
            dict["Directory"] = Directory;
            dict["FilenamePrefix"] = FilenamePrefix;
        }

        public void SetSettings(IDictionary<string, string> dict)
        {
            string tmp;
            // A missing key resets the setting to an empty string instead of keeping the previous
            // value.
            string directory = "";
            if (dict.TryGetValue("Directory", out tmp))
            {
                directory = tmp;
            }
            Directory = directory;

            string filenamePrefix = "";
            if (dict.TryGetValue("FilenamePrefix", out tmp))
            {
                filenamePrefix = tmp;
            }

            FilenamePrefix = filenamePrefix;
        }

        public FileExportInfo Info
        {
            get
            {
                FileExportInfo info;
                // Built fresh on each access; Key also supplies the file extension used in
                // FilePath.
                info.Key = "awt";
                info.Name = "AWT";

                return info;
            }
        }

        public string FilePath
        {
            get
            {
                // Returns "" when no directory is set. A null prefix concatenates as empty, so
                // directory C:\data with prefix run1 gives C:\data\run1.awt.
                if (_directory != null && Info.Key != null)
                    return System.IO.Path.Combine(_directory, _filenamePrefix + "." + Info.Key);
                return "";
            }
        }
    }
}
