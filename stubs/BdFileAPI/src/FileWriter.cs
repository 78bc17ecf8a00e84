// Stand-in for BdFileAPI.FileWriter of the TpcServer (not to be had): writes a BDF file (layout in
// BdfRecord.cs) into the TpcServer's data folder, <common application data>/Solrilor/TpcServer,
// where the TpcServer keeps its recordings and from where BdWriter copies the newest file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BdFileAPI
{
    /// <summary>Writes clusters of inputs, their attributes and their streamed blocks to one BDF file.</summary>
    public class FileWriter : IDisposable
    {
        private readonly FileStream _stream;
        private readonly BinaryWriter _writer;
        private readonly Dictionary<int, List<KeyValuePair<int, int>>> _inputs = new Dictionary<int, List<KeyValuePair<int, int>>>();
        private int _nextStreamer;
        private BDFileReader _reader;

        /// <summary>Creates a new file in the TpcServer's data folder.</summary>
        public FileWriter()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Solrilor", "TpcServer");
            Directory.CreateDirectory(folder);
            var name = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
            FilePath = Path.Combine(folder, name + ".bdf");
            for (int i = 1; File.Exists(FilePath); i++)
                FilePath = Path.Combine(folder, name + "_" + i + ".bdf");
            _stream = new FileStream(FilePath, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            _writer = new BinaryWriter(_stream, Encoding.UTF8, true);
            _writer.Write(BdfFormat.Magic);
            _writer.Flush();
        }

        /// <summary>The file being written.</summary>
        public string FilePath { get; }

        /// <summary>A reader of this file that sees all that is written so far.</summary>
        public BDFileReader Reader
        {
            get
            {
                if (_reader == null)
                {
                    _reader = new BDFileReader();
                    _reader.LoadFile(FilePath);
                }
                return _reader;
            }
        }

        /// <summary>Starts a cluster; returns its handle, the cluster number.</summary>
        public int InitFileWriter(int clusterNumber, DateTime startTime, Enum mode, double sampleRateHertz, int timebaseDivisor, int triggerSample)
        {
            _inputs[clusterNumber] = new List<KeyValuePair<int, int>>();
            Write(BdfRecord.Cluster, clusterNumber, w =>
            {
                w.Write(startTime.Ticks);
                w.Write(Convert.ToInt32(mode));
                w.Write(sampleRateHertz);
                w.Write(timebaseDivisor);
                w.Write(triggerSample);
            });
            return clusterNumber;
        }

        /// <summary>Adds an input to a cluster.</summary>
        public void WriteInputHeader(int boardIndex, int inputIndex, int analogMask, int markerMask, double range, double offset, double voltToPhysicalFactor, double voltToPhysicalConstant, int clusterNumber)
        {
            Inputs(clusterNumber).Add(new KeyValuePair<int, int>(boardIndex, inputIndex));
            Write(BdfRecord.InputHeader, clusterNumber, w =>
            {
                w.Write(boardIndex);
                w.Write(inputIndex);
                w.Write(analogMask);
                w.Write(markerMask);
                w.Write(range);
                w.Write(offset);
                w.Write(voltToPhysicalFactor);
                w.Write(voltToPhysicalConstant);
            });
        }

        /// <summary>Sets an attribute of the cluster's first input with that input index.</summary>
        public void SetAttribute(int inputIndex, string key, string value, int clusterNumber)
        {
            int position = Inputs(clusterNumber).FindIndex(i => i.Value == inputIndex);
            if (position < 0)
                throw new ArgumentException("Cluster " + clusterNumber + " has no input " + inputIndex + ".", nameof(inputIndex));
            Write(BdfRecord.Attribute, clusterNumber, w =>
            {
                w.Write(position);
                w.Write(key);
                w.Write(value ?? string.Empty);
            });
        }

        /// <summary>Marks the cluster's attributes as complete.</summary>
        public void WriteAttributes(int clusterNumber)
        {
            Write(BdfRecord.AttributesWritten, clusterNumber, w => { });
        }

        /// <summary>Opens block blockNumber of an input for streaming; returns the streamer handle.</summary>
        public int InitInputStreamer(int boardIndex, int inputIndex, int blockNumber, int clusterNumber)
        {
            int position = Position(boardIndex, inputIndex, clusterNumber);
            int streamer = _nextStreamer++;
            Write(BdfRecord.Streamer, clusterNumber, w =>
            {
                w.Write(streamer);
                w.Write(position);
                w.Write(blockNumber);
            });
            return streamer;
        }

        /// <summary>Appends the first count raw samples to the streamer's block.</summary>
        public void WriteData(int inputStreamer, short[] data, int count, int clusterNumber)
        {
            Write(BdfRecord.Data, clusterNumber, w =>
            {
                w.Write(inputStreamer);
                w.Write(count);
                for (int i = 0; i < count; i++)
                    w.Write(data[i]);
            });
        }

        /// <summary>Finishes a block with its trigger time (picoseconds from the cluster start) and length.</summary>
        public void WriteEORInfo(int blockNumber, long triggerTimePicoseconds, long blockLength, int boardIndex, int inputIndex, int clusterNumber)
        {
            int position = Position(boardIndex, inputIndex, clusterNumber);
            Write(BdfRecord.EndOfRecord, clusterNumber, w =>
            {
                w.Write(blockNumber);
                w.Write(triggerTimePicoseconds);
                w.Write(blockLength);
                w.Write(position);
            });
        }

        /// <summary>Closes the file and its reader.</summary>
        public void Dispose()
        {
            _reader?.CloseFile();
            _writer.Dispose();
            _stream.Dispose();
        }

        private List<KeyValuePair<int, int>> Inputs(int clusterNumber)
        {
            if (!_inputs.TryGetValue(clusterNumber, out var inputs))
                throw new ArgumentException("Cluster " + clusterNumber + " was not started.", nameof(clusterNumber));
            return inputs;
        }

        private int Position(int boardIndex, int inputIndex, int clusterNumber)
        {
            int position = Inputs(clusterNumber).IndexOf(new KeyValuePair<int, int>(boardIndex, inputIndex));
            if (position < 0)
                throw new ArgumentException("Cluster " + clusterNumber + " has no input " + inputIndex + " on board " + boardIndex + ".");
            return position;
        }

        private void Write(BdfRecord type, int clusterNumber, Action<BinaryWriter> payload)
        {
            using (var buffer = new MemoryStream())
            {
                using (var w = new BinaryWriter(buffer, Encoding.UTF8, true))
                {
                    w.Write(clusterNumber);
                    payload(w);
                }
                _writer.Write((byte)type);
                _writer.Write((int)buffer.Length);
                buffer.WriteTo(_stream);
            }
            _writer.Flush();
            _stream.Flush();
        }
    }
}
