using System;
using System.IO;
using Solrilor.TpcFiles;
using Solrilor.Utils;
using Xunit;

namespace Solrilor.Tests
{
    public class TpcFilesTests
    {
        static string WriteFile(double[] first, double[] second)
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "test.tpc");
            using (var writer = new TpcFileWriter(path, 2))
            {
                writer.SetChannelInfo(0, 1, "Pressure");
                writer.SetChannelInfo(1, 2, "Force");
                for (int trace = 0; trace < 2; trace++)
                {
                    writer.SetTimeBase(trace, 1e6, 10);
                    writer.SetYScaling(trace, 0.001, -10, "V");
                    writer.SetResolution(trace, 16);
                }
                writer.SetEorTime(0, new DateTime(2024, 3, 4, 5, 6, 7));
                writer.AppendSamples(0, first);
                writer.AppendSamples(1, second);
            }
            return path;
        }

        [Fact]
        public void TpcFile_WriteThenReadHeaderAndScaledSamples()
        {
            string path = WriteFile(new[] { -10.0, 0.0, 5.5, 60.0 }, new[] { 1.0, 2.0, 3.0, 4.0 });
            using (var reader = new TpcFileReader(path))
            {
                Assert.Equal(2, reader.NumberOfTraces);
                TpcChannelHeader header = reader.GetHeader(0);
                Assert.Equal("Pressure", header.ChannelName);
                Assert.Equal(10, header.TriggerSample);
                Assert.Equal(1e-6, header.SamplePeriod, 12);
                Assert.Equal("V", header.YUnit);
                Assert.Equal(4, header.NrOfSamples);
                Assert.Equal(new DateTime(2024, 3, 4, 5, 6, 7), header.EorTime);
                Assert.Equal("Force", reader.GetHeader(1).ChannelName);

                double[] data = reader.ReadData(0, 0, 4);
                Assert.Equal(-10.0, data[0], 2);
                Assert.Equal(0.0, data[1], 2);
                Assert.Equal(5.5, data[2], 2);
                // 60 V lies above the 16-bit range (-10 V + 65.535 V) and is clipped.
                Assert.Equal(55.535, data[3], 2);
                Assert.Equal(3.0, reader.ReadData(1, 2, 1)[0], 2);
            }
        }

        [Fact]
        public void TpcFile_ReadStopsWhenTheWorkerIsCancelled()
        {
            string path = WriteFile(new[] { 1.0, 2.0, 3.0 }, new[] { 1.0, 2.0, 3.0 });
            using (var reader = new TpcFileReader(path))
            {
                var worker = new TaskWorker();
                worker.CancelAsync();
                var buffer = new double[3];
                reader.ReadData(0, 0, buffer, worker);
                Assert.Equal(new double[3], buffer);
                reader.ReadData(0, 0, buffer, new FakeWorker());
                Assert.Equal(2.0, buffer[1], 2);
            }
        }

        [Fact]
        public void TpcFile_RejectsFilesThatAreNoTpcFiles()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "bad.tpc");
            File.WriteAllBytes(path, new byte[200]);
            Assert.Throws<InvalidTpcFileException>(() => new TpcFileReader(path).Dispose());
        }
    }
}
