using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BdFileAPI;
using System.IO;
using System.Runtime.CompilerServices;
using Solrilor.Utils;

namespace Solrilor.Bdf
{
    /// <summary>
    /// Allows writing binary data files with an arbitrary number of channels in groups as clusters.
    /// Also allows multiple block intervals per clusters to be stored
    /// </summary>
    public class BdWriter : IDisposable
    {
        private FileWriter _writer;
        private List<BdCluster> _clusters = new List<BdCluster>();
        private ReadOnlyCollection<BdCluster> _readOnlyClusters;
        /// <summary>
        /// This counts clusters whose attributes have been written and is compared against the
        /// number of clusters.
        /// </summary>
        private int _allClusterAttributesWritten;

        /// <summary>
        /// Creates a new binary file writer
        /// </summary>
        public BdWriter()
        {
            _readOnlyClusters = new ReadOnlyCollection<BdCluster>(_clusters);
            _writer = new FileWriter();
        }

        /// <summary>
        /// Creates a new binary file writer
        /// </summary>
        /// <param name="filepath">The path to the file in which the data is going to be saved into</param>
        public BdWriter(string filepath)
            : this()
        {
            Filepath = filepath;
        }

        /// <summary>
        /// Get the file path to where the data is being logged
        /// </summary>
        public string Filepath { get; }

        /// <summary>
        /// Gets a list of clusters that the data is being arranged into.
        /// All data in one cluster have certain properties in common and are therefor closely related and regarded to as one group.
        /// </summary>
        public ReadOnlyCollection<BdCluster> Clusters
        {
            get { return _readOnlyClusters; }
        }

        /// <summary>
        /// Tells if all attributes of all added clusters have been written.
        /// </summary>
        public bool AllAttributesWritten
        {
            // Appending a cluster after all attributes are written makes this false again until
            // that cluster writes its attributes too.
            get { return _allClusterAttributesWritten == Clusters.Count; }
        }

        /// <summary>
        /// Disposes of the binary file writer instance and frees all required resources
        /// Finishes all blocks of all clusters
        /// </summary>
        public void Dispose()
        {
            foreach (var cluster in _clusters)
            {
                foreach (var channel in cluster.Channels)
                {
                    foreach (var block in channel.Blocks)
                    {
                        // Each block is finished with end-of-record info unless it was already
                        // finished, and this happens before the low-level writer is closed.
                        block.FinishBlock();
                    }
                }
            }

            // The writer is closed before the copy, so the recorded file is complete when it is
            // copied.
            _writer.Dispose();

            // only copy, if a filepath was set in the BdWriter constructor
            // The caller of the BdWriter may wish to customize the file path for some reason.
            if (string.IsNullOrEmpty(Filepath) == false)
            {
                //
                // Auto-Save the bdf-file to the common app-data-path if available
                //
                var commonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                // The copy happens only when this folder exists; otherwise nothing is saved to
                // Filepath.
                var tpcServerPath = Path.Combine(commonAppDataPath, @"Solrilor\TpcServer");
                if (Directory.Exists(tpcServerPath))
                {
                    //
                    // find newest file in dir
                    //
                    var sourceFile = FileHelper.GetNewestFile(tpcServerPath, "*.bdf");
                    if (File.Exists(sourceFile))
                    {
                        FileHelper.CopyFile(sourceFile, Filepath);
                    }
                }
            }
        }

        internal void SetAttributeWrittenFlag(int clusterNumber)
        {
            // The cluster number is ignored; every call adds one, no matter which cluster it comes
            // from.
            _allClusterAttributesWritten++;
        }

        /// <summary>
        /// Appends a new cluster to the file data stream with the given description
        /// </summary>
        /// <param name="startTime">The absolute time as local time when the acquisition started</param>
        /// <param name="mode">The acquisition mode describing the type the data acquisition is running in, also affects the sample rate</param>
        /// <param name="sampleRateHertz">The sample rate at which the acquisition ran</param>
        /// <param name="timebaseDivisor">The timebase that has been used when acquiring the data to lower the resolution</param>
        /// <param name="triggerSample">The location in the data, this cluster contains - that marks the occurrence of a trigger event</param>
        /// <returns>Returns the the new BdCluster object</returns>
        public BdCluster AppendCluster(DateTime startTime, BdOperationMode mode, double sampleRateHertz, int timebaseDivisor, int triggerSample)
        {
            // The cluster number equals the current cluster count, so numbers start at 0 and match
            // positions in Clusters.
            var newCluster = new BdCluster(this, _writer, _clusters.Count, startTime, mode, sampleRateHertz, timebaseDivisor, triggerSample);
            _clusters.Add(newCluster);
            return newCluster;
        }
    }
}
