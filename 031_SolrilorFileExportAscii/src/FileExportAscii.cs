using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.FileExport.Ifc;

namespace Solrilor.FileExport.Ascii
{
    /// <summary>
    /// Export plug-in that writes the channels of a save job as ASCII (.asd) files, one file per
    /// block for channels of the same timing. The options live in the fields, or in the options
    /// control while one exists.
    /// </summary>
    public class FileExportAscii : IFileExport
    {
        private string directory;
        private string filenamePrefix;
        private string separator = "<Tab>";
        private string decimalPoint = ResFileExportAscii.Point;
        private string conversion = ResFileExportAscii.Signal;
        private bool scalePhysicalUnit = true;
        private FileExportAsciiControl control;

        public void SaveData(ISaveJob saveJob)
        {
            foreach (var file in SeparateChannelsIntoFiles(saveJob))
            {
                file.WriteFile(this);
            }
        }

        public string Directory
        {
            get
            {
                if (control != null)
                {
                    directory = control.Directory;
                }
                return directory;
            }
            set
            {
                directory = value;
                if (control != null)
                {
                    control.Directory = value;
                }
            }
        }

        public string FilenamePrefix
        {
            get
            {
                if (control != null)
                {
                    filenamePrefix = control.FilenamePrefix;
                }
                return filenamePrefix;
            }
            set
            {
                filenamePrefix = value;
                if (control != null)
                {
                    control.FilenamePrefix = value;
                }
            }
        }

        /// <summary>
        /// Column separator: "&lt;Tab&gt;", ";" or ",".
        /// </summary>
        public string Separator
        {
            get
            {
                if (control != null)
                {
                    separator = control.Separator;
                }
                return separator;
            }
            set
            {
                separator = value;
                if (control != null)
                {
                    control.Separator = value;
                }
            }
        }

        /// <summary>
        /// ResFileExportAscii.Point or ResFileExportAscii.Comma.
        /// </summary>
        public string DecimalPoint
        {
            get
            {
                if (control != null)
                {
                    decimalPoint = control.DecimalPoint;
                }
                return decimalPoint;
            }
            set
            {
                decimalPoint = value;
                if (control != null)
                {
                    control.DecimalPoint = value;
                }
            }
        }

        /// <summary>
        /// ResFileExportAscii.Signal, Marker or Both.
        /// </summary>
        public string Conversion
        {
            get
            {
                if (control != null)
                {
                    conversion = control.Conversion;
                }
                return conversion;
            }
            set
            {
                conversion = value;
                if (control != null)
                {
                    control.Conversion = value;
                }
            }
        }

        /// <summary>
        /// True: values in the physical unit; false: raw values.
        /// </summary>
        public bool ScalePhysicalUnit
        {
            get
            {
                if (control != null)
                {
                    scalePhysicalUnit = control.ScalePhysicalUnit;
                }
                return scalePhysicalUnit;
            }
            set
            {
                scalePhysicalUnit = value;
                if (control != null)
                {
                    control.ScalePhysicalUnit = value;
                }
            }
        }

        public bool NeedsBinaryData
        {
            get { return false; }
        }

        public FileExportInfo Info
        {
            get
            {
                return new FileExportInfo
                {
                    Key = "ascii",
                    Name = "Ascii File (*.asd)"
                };
            }
        }

        public string FilePath
        {
            get
            {
                if (directory != null)
                {
                    return System.IO.Path.Combine(directory, filenamePrefix + ".asd");
                }
                return "";
            }
        }

        public Control CreateSpecialControl()
        {
            control = new FileExportAsciiControl();
            control.FilenamePrefix = filenamePrefix;
            control.Directory = directory;
            control.Separator = separator;
            control.DecimalPoint = decimalPoint;
            control.Conversion = conversion;
            control.ScalePhysicalUnit = scalePhysicalUnit;
            return control;
        }

        public void InitControl()
        {
            control.Initialize();
        }

        public bool CheckOK()
        {
            return control.CheckOK();
        }

        public bool CheckDataToSave(ISaveJob job, out string errorMessage)
        {
            errorMessage = "";
            return true;
        }

        public void DeleteSpecialControl()
        {
            // The control's values are copied back before disposal so they outlive the control.
            filenamePrefix = control.FilenamePrefix;
            directory = control.Directory;
            separator = control.Separator;
            decimalPoint = control.DecimalPoint;
            conversion = control.Conversion;
            scalePhysicalUnit = control.ScalePhysicalUnit;
            control.Dispose();
            control = null;
        }

        public void GetSettings(IDictionary<string, string> dict)
        {
            dict.Clear();
            dict["Directory"] = Directory;
            dict["FilenamePrefix"] = FilenamePrefix;
            dict["Separator"] = Separator;
            dict["DecimalPoint"] = DecimalPoint;
            dict["Conversion"] = Conversion;
            dict["ScalePhysicalUnit"] = ScalePhysicalUnit.ToString();
        }

        public void SetSettings(IDictionary<string, string> dict)
        {
            string tmp;
            Directory = dict.TryGetValue("Directory", out tmp) ? tmp : "";
            FilenamePrefix = dict.TryGetValue("FilenamePrefix", out tmp) ? tmp : "";
            Separator = dict.TryGetValue("Separator", out tmp) ? tmp : "<Tab>";
            DecimalPoint = dict.TryGetValue("DecimalPoint", out tmp) ? tmp : ResFileExportAscii.Point;
            Conversion = dict.TryGetValue("Conversion", out tmp) ? tmp : ResFileExportAscii.Signal;
            bool scale;
            ScalePhysicalUnit = !dict.TryGetValue("ScalePhysicalUnit", out tmp) || !bool.TryParse(tmp, out scale) || scale;
        }

        /// <summary>
        /// Channels of the same blocks share a file; channels with blocks of their own (per input)
        /// get one each. Names are made unique over all groups with "(1)", "(2)", ...
        /// </summary>
        private List<AsciiFileJob> SeparateChannelsIntoFiles(ISaveJob saveJob)
        {
            var files = new List<AsciiFileJob>();
            foreach (var group in saveJob.Groups)
            {
                files.AddRange(SeparateChannelsIntoFiles(saveJob, group));
            }
            var names = new Dictionary<string, bool>();
            foreach (var file in files)
            {
                var extraFilename = "";
                int i = 0;
                while (names.ContainsKey(file.Filename + extraFilename))
                {
                    i++;
                    extraFilename = "(" + i.ToString() + ")";
                }
                file.Filename = file.Filename + extraFilename;
                names[file.Filename] = true;
            }
            return files;
        }

        private List<AsciiFileJob> SeparateChannelsIntoFiles(ISaveJob saveJob, IGroup group)
        {
            var blockChannels = new List<IChannel>();
            var files = new List<AsciiFileJob>();
            foreach (var channel in group.Channels.Keys)
            {
                if (channel.IsHardwareChannel && channel.HardwareChannelInfo.HasIndividualBlocksPerInput)
                {
                    blockChannels.Add(channel);
                    continue;
                }
                AsciiFileJob file = null;
                foreach (var tmp in files)
                {
                    if (tmp.Channels[0].HasSameBlocks(channel))
                    {
                        file = tmp;
                        break;
                    }
                }
                if (file == null)
                {
                    file = new AsciiFileJob(saveJob);
                    files.Add(file);
                }
                file.Channels.Add(channel);
            }
            foreach (var file in files)
            {
                file.Filename = ExportUtils.GetFilename(file.Channels[0], file.Channels);
            }
            foreach (var channel in blockChannels)
            {
                var file = new AsciiFileJob(saveJob) { Filename = ExportUtils.GetFilename(channel, blockChannels) };
                file.Channels.Add(channel);
                files.Add(file);
            }
            return files;
        }
    }
}
