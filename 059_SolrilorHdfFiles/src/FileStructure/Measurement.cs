/*
 * Measurement wraps one HDF group and reads its channels, name and settings from that group's
 * attributes and datasets. Every HDF read or write runs inside a lock on the owning file's
 * SyncRoot, so all measurements of one file are serialized against each other. Channels are
 * created lazily through a SubItems collection whose factory builds a Channel per stored item, and
 * new ones are added through AppendNew. Settings are kept as single-string datasets.
 * LoadAllSettings and SaveAllSettings use a fixed order of six dataset names, while GetSettings
 * and SetSettings work on any single key. The start time comes from the first block found in
 * channel order.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using Solrilor.HdfFiles.FileTypes;
using Solrilor.Utils.Win32.Dialog;
using HDF5;
using HDF5.Utils;

#pragma warning disable 1591

namespace Solrilor.HdfFiles.FileStructure
{
    public class Measurement : IMeasurement
    {
        #region Private Fields
        /// <summary>
        /// Its SyncRoot is the lock object taken by every member here that touches the HDF group.
        /// </summary>
        private readonly ITpc5File _file;
        private readonly Group _hdfGroup;
        /// <summary>
        /// Holds the name once it has been read or set; null means it still has to be loaded from
        /// the "name" attribute.
        /// </summary>
        private string _name;
        private SubItems<IChannel> _channels;
        #endregion

        #region Constructors
        internal Measurement(ITpc5File file, Group hdfGroup)
            : this(file, hdfGroup, true)
        {
        }

        /// <summary>
        /// initializeBlocks is passed to each Channel that the factory builds from a stored item;
        /// the two-argument constructor passes true.
        /// </summary>
        internal Measurement(ITpc5File file, Group hdfGroup, bool initializeBlocks)
        {
            _file = file;
            _hdfGroup = hdfGroup;
            _name = null;
            _channels = default(SubItems<IChannel>);
            // Init receives the group, the strings "channels" and "C" and a factory; the factory
            // wraps each stored HDF item in a Channel that belongs to this measurement.
            _channels.Init(hdfGroup, "channels", "C",
                hdfItem => new Channel(this, hdfItem, initializeBlocks));
        }
        #endregion

        #region Properties
        public Group HdfGroup => _hdfGroup;

        [Browsable(false)]
        public ITpc5File File => _file;

        [Browsable(false)]
        public System.Collections.ObjectModel.ReadOnlyCollection<IChannel> Channels
            => _channels.ItemsReadOnly;

        /// <summary>
        /// The getter reads the "name" attribute only while the cache is null, so a stored null is
        /// read again on each call. The setter writes the attribute before updating the cache, so a
        /// write that throws leaves the old cached name in place.
        /// </summary>
        public string Name
        {
            get
            {
                lock (_file.SyncRoot)
                {
                    if (_name == null)
                        _name = _hdfGroup.Attributes.GetScalar<string>("name");

                    return _name;
                }
            }
            set
            {
                lock (_file.SyncRoot)
                {
                    _hdfGroup.Attributes.SetScalar("name", value);
                    _name = value;
                }
            }
        }

        /// <summary>
        /// Two stored formats are read: a dataset whose Comment is "v2" holds one string, which is
        /// returned as UTF-8 bytes. Any other dataset is read as an OpaqueData scalar and its bytes
        /// are returned as they are. A missing dataset gives null, not an empty array.
        /// </summary>
        [Browsable(false)]
        public byte[] Settings
        {
            get
            {
                lock (_file.SyncRoot)
                {
                    if (!_hdfGroup.Datasets.ContainsKey("settings"))
                        return null;

                    var settings = _hdfGroup.Datasets["settings"];

                    if (settings.Comment == "v2")
                    {
                        var value = new string[1];
                        settings.GetAll(value);
                        settings.Unload();

                        var encoding = Encoding.UTF8;
                        return encoding.GetBytes(value[0]);
                    }
                    else
                    {
                        var data = settings.GetScalar<OpaqueData>();
                        settings.Unload();

                        return data.data;
                    }
                }
            }
            set
            {
                lock (_file.SyncRoot)
                {
                    //record the settings as UTF-8 string
                    var encoding = Encoding.UTF8;
                    // value must not be null, because Encoding.GetString throws on a null array.
                    var values = new string[] { encoding.GetString(value) };

                    // CreateReplace replaces any older opaque dataset, so after one set the getter
                    // always takes the "v2" branch.
                    var settings = _hdfGroup.Datasets.CreateReplace("settings",
                        new Dataspace(values), typeof(string));

                    // The getter checks this marker to choose between the string and the opaque
                    // format.
                    settings.Comment = "v2";
                    settings.SetAll(values);
                    settings.Unload();
                }
            }
        }

        /// <summary>
        /// When no channel has a block yet, the result is the current local time, so repeated calls
        /// on an empty measurement return different values.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                var block = GetFirstAvailableBlock();
                return block != null ? block.StartTime : DateTime.Now;
            }
        }

        public DateTimeOffset StartTimeOffset
        {
            get
            {
                var block = GetFirstAvailableBlock();
                return block != null ? block.StartTimeOffset : DateTimeOffset.Now;
            }
        }
        #endregion

        #region Methods
        public IChannel AppendChannel()
        {
            lock (_file.SyncRoot)
            {
                return _channels.AppendNew(
                    (hdfItem, displayName) => new Channel(this, hdfItem, displayName),
                    false);
            }
        }

        /// <summary>
        /// Calls the two-mask overload with 0xFFFF as the analog mask and 0 as the marker mask.
        /// </summary>
        public IChannel AppendRawChannel()
        {
            return AppendRawChannel(0xFFFF, 0);
        }

        public IChannel AppendRawChannel(int analogMask, int markerMask)
        {
            lock (_file.SyncRoot)
            {
                return _channels.AppendNew(
                    (hdfItem, displayName) => new Channel(this, hdfItem, displayName, analogMask, markerMask),
                    false);
            }
        }

        /// <summary>
        /// The new channel takes its metadata from the template through the Channel constructor.
        /// With copyBlocks, each template block is then appended with its data, in the template's
        /// order, still inside the file lock. templateChannel must not be null when copyBlocks is
        /// true, because its Blocks are enumerated.
        /// </summary>
        public IChannel AppendChannel(IChannel templateChannel, bool copyBlocks)
        {
            lock (_file.SyncRoot)
            {
                var channel = _channels.AppendNew(
                    (hdfItem, displayName) => new Channel(this, hdfItem, displayName, templateChannel),
                    false);

                if (copyBlocks)
                {
                    foreach (var block in templateChannel.Blocks)
                    {
                        channel.AppendBlock(block, true);
                    }
                }

                return channel;
            }
        }

        /// <summary>
        /// Returns six strings in a fixed order: layout, hw-settings, autosequence, formulaeditor,
        /// DisplayPage, measurementsettings. A missing dataset leaves "" in its slot. For example,
        /// a group with only "hw-settings" gives ["", text, "", "", "", ""]. The order matches the
        /// AdditionalSettings indices 0 to 5 that SaveAllSettings checks.
        /// </summary>
        public string[] LoadAllSettings()
        {
            var ret = new string[] { "", "", "", "", "", "" };
            // One buffer is reused for all six reads; each value is copied into ret before the
            // next GetAll overwrites val[0].
            var val = new string[1];

            lock (_file.SyncRoot)
            {
                if (_hdfGroup.Datasets.ContainsKey("layout"))
                {
                    var layout = _hdfGroup.Datasets["layout"];

                    layout.GetAll(val);
                    layout.Unload();

                    ret[0] = val[0];
                }

                if (_hdfGroup.Datasets.ContainsKey("hw-settings"))
                {
                    var settings = _hdfGroup.Datasets["hw-settings"];

                    settings.GetAll(val);
                    settings.Unload();

                    ret[1] = val[0];
                }

                if (_hdfGroup.Datasets.ContainsKey("autosequence"))
                {
                    var seq = _hdfGroup.Datasets["autosequence"];

                    seq.GetAll(val);
                    seq.Unload();

                    ret[2] = val[0];
                }

                if (_hdfGroup.Datasets.ContainsKey("formulaeditor"))
                {
                    var @for = _hdfGroup.Datasets["formulaeditor"];

                    @for.GetAll(val);
                    @for.Unload();

                    ret[3] = val[0];
                }

                if (_hdfGroup.Datasets.ContainsKey("DisplayPage"))
                {
                    var displayPage = _hdfGroup.Datasets["DisplayPage"];

                    displayPage.GetAll(val);
                    displayPage.Unload();

                    ret[4] = val[0];
                }

                if (_hdfGroup.Datasets.ContainsKey("measurementsettings"))
                {
                    var measSettings = _hdfGroup.Datasets["measurementsettings"];

                    measSettings.GetAll(val);
                    measSettings.Unload();

                    ret[5] = val[0];
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads up to six temp files and stores each non-empty one as a string dataset, using the
        /// same names and order as LoadAllSettings. A file is read only if its flag in
        /// AdditionalSettings is true and the array is long enough. With a three-element array,
        /// only layout, hw-settings and autosequence are considered. Missing or empty files leave
        /// the existing dataset as it is. All reads finish before the lock is taken, so disk reads
        /// don't hold the file lock. A read that fails therefore writes nothing, but a failure
        /// during the writes leaves the earlier datasets written.
        /// </summary>
        public void SaveAllSettings()
        {
            try
            {
                // Path.GetTempPath returns a path ending in a directory separator, so plain
                // concatenation gives a valid file path.
                var tmp = Path.GetTempPath();
                var ws = "";// layout
                var hs = ""; // hw-settings
                var ast = "";// autosequence
                var fes = "";
                var dps = "";// displaypages editor
                var ms = "";// measconfigtemplates
                var cnt = TPC5FileSetting.TheSettings.AdditionalSettings.Length;

                if (cnt > 0 && TPC5FileSetting.TheSettings.AdditionalSettings[0])
                {
                    var layoutFile = tmp + "tmp.lay";
                    if (System.IO.File.Exists(layoutFile))
                        ws = System.IO.File.ReadAllText(layoutFile);
                }

                if (cnt > 1 && TPC5FileSetting.TheSettings.AdditionalSettings[1])
                {
                    var hwSettingsFile = tmp + "tmp.tps.xml";
                    if (System.IO.File.Exists(hwSettingsFile))
                        hs = System.IO.File.ReadAllText(hwSettingsFile);
                }

                if (cnt > 2 && TPC5FileSetting.TheSettings.AdditionalSettings[2])
                {
                    var autoSeqFile = tmp + "tmp.aut";
                    if (System.IO.File.Exists(autoSeqFile))
                        ast = System.IO.File.ReadAllText(autoSeqFile);
                }

                if (cnt > 3 && TPC5FileSetting.TheSettings.AdditionalSettings[3])
                {
                    var formEdit = tmp + "tmp.for";
                    if (System.IO.File.Exists(formEdit))
                        fes = System.IO.File.ReadAllText(formEdit);
                }

                if (cnt > 4 && TPC5FileSetting.TheSettings.AdditionalSettings[4])
                {
                    var dpFile = tmp + "tmp.tdp";
                    if (System.IO.File.Exists(dpFile))
                        dps = System.IO.File.ReadAllText(dpFile);
                }

                if (cnt > 5 && TPC5FileSetting.TheSettings.AdditionalSettings[5])
                {
                    var mcFile = tmp + "tmp.measconf";
                    if (System.IO.File.Exists(mcFile))
                        ms = System.IO.File.ReadAllText(mcFile);
                }

                lock (_file.SyncRoot)
                {
                    // The array starts with the layout text; each later branch overwrites value[0]
                    // before its CreateReplace, so one array serves all six writes.
                    var value = new string[] { ws };
                    if (!String.IsNullOrEmpty(ws))
                    {
                        var layout = _hdfGroup.Datasets.CreateReplace("layout",
                            new Dataspace(value), typeof(string));
                        layout.SetAll(value);
                        layout.Unload();
                    }

                    if (!String.IsNullOrEmpty(hs))
                    {
                        value[0] = hs;
                        var settings = _hdfGroup.Datasets.CreateReplace("hw-settings",
                            new Dataspace(value), typeof(string));
                        settings.SetAll(value);
                        settings.Unload();
                    }

                    if (!String.IsNullOrEmpty(ast))
                    {
                        value[0] = ast;
                        var autoseq = _hdfGroup.Datasets.CreateReplace("autosequence",
                        new Dataspace(value), typeof(string));
                        autoseq.SetAll(value);
                        autoseq.Unload();
                    }

                    if (!String.IsNullOrEmpty(fes))
                    {
                        value[0] = fes;
                        var form = _hdfGroup.Datasets.CreateReplace("formulaeditor",
                        new Dataspace(value), typeof(string));
                        form.SetAll(value);
                        form.Unload();
                    }

                    if (!String.IsNullOrEmpty(dps))
                    {
                        value[0] = dps;
                        var displayPage = _hdfGroup.Datasets.CreateReplace("DisplayPage",
                        new Dataspace(value), typeof(string));
                        displayPage.SetAll(value);
                        displayPage.Unload();
                    }

                    if (!String.IsNullOrEmpty(ms))
                    {
                        value[0] = ms;
                        var measConf = _hdfGroup.Datasets.CreateReplace("measurementsettings",
                        new Dataspace(value), typeof(string));
                        measConf.SetAll(value);
                        measConf.Unload();
                    }
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception e)
            {
                MsgBox.Show("Error reading temporary settings files.\n\n" + e.Message);
            }
        }

        /// <summary>
        /// Returns the stored string for key, or "" when no dataset has that name. key must not be
        /// null, because key.Equals is called on it. Both branches read the same way; the first one
        /// matches "measurementsettings" exactly, with case.
        /// </summary>
        public string GetSettings(string key)
        {
            var val = new string[1];

            lock (_file.SyncRoot)
            {
                if (key.Equals("measurementsettings") && _hdfGroup.Datasets.ContainsKey("measurementsettings"))
                {
                    var measSettings = _hdfGroup.Datasets["measurementsettings"];

                    measSettings.GetAll(val);
                    measSettings.Unload();

                    return val[0];
                }
                else if (_hdfGroup.Datasets.ContainsKey(key))
                {
                    var dataset = _hdfGroup.Datasets[key];

                    dataset.GetAll(val);
                    dataset.Unload();

                    return val[0];
                }
            }

            return "";
        }

        /// <summary>
        /// Creates or replaces a one-string dataset named key and returns true. If an exception
        /// occurs it returns false, and for any exception other than FileNotFoundException it also
        /// shows a message box.
        /// </summary>
        public bool SetSettings(string key, string settings)
        {
            try
            {
                lock (_file.SyncRoot)
                {
                    var value = new string[] { settings };

                    // Any casing of "measurementsettings" is stored under the lowercase name;
                    // other keys are used exactly as given.
                    if (key.Equals("measurementsettings", StringComparison.OrdinalIgnoreCase))
                    {
                        var measSettings = _hdfGroup.Datasets.CreateReplace("measurementsettings",
                        new Dataspace(value), typeof(string));
                        measSettings.SetAll(value);
                        measSettings.Unload();

                        return true;
                    }

                    else
                    {
                        var dataset = _hdfGroup.Datasets.CreateReplace(key,
                        new Dataspace(value), typeof(string));
                        dataset.SetAll(value);
                        dataset.Unload();

                        return true;
                    }
                }
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (Exception e)
            {
                MsgBox.Show("Error reading temporary settings files.\n\n" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Scans the channels in order and returns the first block of the first channel that has
        /// any. For example, if channel 0 has no blocks and channel 1 has two, the result is
        /// channel 1's Blocks[0]. Returns null when there are no channels or no channel has a
        /// block. This method doesn't take the file lock.
        /// </summary>
        private IBlock GetFirstAvailableBlock()
        {
            if (Channels.Count <= 0) return null;

            IChannel channel = null;
            for (var i = 0; (i < Channels.Count) && (channel == null); i++)
            {
                var c = Channels[i];
                if (c.Blocks.Count > 0) { channel = c; break; }
            }

            if (channel != null)
            {
                return channel.Blocks[0];
            }
            return null;
        }
        #endregion
    }
}
#pragma warning restore 1591
