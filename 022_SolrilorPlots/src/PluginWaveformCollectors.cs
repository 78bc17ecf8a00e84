/*
 * Finds waveform-collector plugins by scanning the entry assembly's folder and all its subfolders
 * for .exe and .dll files, loading each one through Plugin<IWaveformCollector>.TryLoad. The loaded
 * plugins and all of their collector instances are kept in two static lists shared by every
 * caller. InitList may be called again, for example with another search pattern, and files already
 * loaded are skipped so their instances are not added twice. Each collector supplies delegates for
 * describing waveforms, creating waveforms or data sources, and handling drag-over and drop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;
using Solrilor.Utils.Plugin;
using Solrilor.Graph;
using System.Linq;

namespace Solrilor.Plots
{
    public delegate List<TpcWaveformBase> WaveformDragDrop(DragDropEventArgs e);

    public delegate void WaveformDragOver(bool isInTriggerStip, DragDropEventArgs e);

    public delegate void CollectWaveformDescription(TpcWaveformBase waveform, WaveformDescription description);

    ///create a new waveform via WaveformDescription
    public delegate TpcWaveformBase CreateWaveformFromDescription(WaveformDescription description);

    ///create a new waveform via DragDropContainer and integer index
    public delegate TpcWaveformBase CreateWaveformFromContainer(DragDropContainer container, int index);

    ///get WaveformDescriptions from DragDropContainer
    public delegate List<WaveformDescription> CollectWaveformDescriptionFromContainer(DragDropContainer container);

    ///create a new DataSource via DragDropContainer and integer index
    public delegate WaveformDataSource CreateDataSource(DragDropContainer container, int index);

    public delegate object EvaluateDragDropContainer(DragDropContainer container);

    ///Interface for all 'plugin' sources of TpcWaveform
    public interface IWaveformCollector
    {
        string SourceName { get; }
        CollectWaveformDescription CollectDescription { get; }
        CreateWaveformFromDescription CreateWaveformFromDescription { get; }
        CreateWaveformFromContainer CreateWaveformFromContainer { get; }
        WaveformDragOver WaveformDragOver { get; }
        WaveformDragDrop WaveformDragDrop { get;}
        IAdditionalWaveformDescription AdditionalWaveformDescription { get; }
        EvaluateDragDropContainer EvaluateDragDropContainer { get; }
        CreateDataSource CreateDataSource { get; }
        CollectWaveformDescriptionFromContainer CollectWaveformDescriptionFromContainer { get; }
    }

    public class PluginWaveformCollectors
    {
        /// <summary>
        /// Loaded plugins, kept so that later InitList calls can recognise files that were already
        /// loaded.
        /// </summary>
        private static readonly List<Plugin<IWaveformCollector>> _plugins = new List<Plugin<IWaveformCollector>>();

        private static readonly List<IWaveformCollector> _list = new List<IWaveformCollector>();

        /// <summary>
        /// Each read wraps the live list in a new read-only view, so callers cannot change it but
        /// do see instances added by later InitList calls.
        /// </summary>
        public static IList<IWaveformCollector> WaveformCollectors => new ReadOnlyCollection<IWaveformCollector>(_list);

        public static void InitList(string searchPattern = null)
        {
            // CodeBase is a URI, so it is turned into a local path (on Linux it keeps its leading
            // slash).
            string folder = new Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath;

            // An empty pattern matches every file, and the extension filter below then narrows the
            // result.
            if (string.IsNullOrEmpty(searchPattern))
                searchPattern = "*.*";

            folder = Path.GetDirectoryName(folder);
            // The ending is checked on the lowercased name, so App.DLL passes as well as app.dll.
            foreach (var file in Directory.GetFiles(folder, searchPattern, SearchOption.AllDirectories).
                Where(file => file.ToLower().EndsWith("exe") || file.ToLower().EndsWith("dll")))
            {
                if (_plugins.Find(item => item.Filename.Equals(file, StringComparison.OrdinalIgnoreCase)) ==
                    null)
                {
                    var p = Plugin<IWaveformCollector>.TryLoad(file);
                    // A null result leaves the file unrecorded, so the next InitList call tries to
                    // load it again.
                    if (p != null)
                    {
                        _plugins.Add(p);
                        _list.AddRange(p.Instances);
                    }
                }
            }
        }
    }
}
