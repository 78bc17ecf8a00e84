using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solrilor.Krenz;
using Xunit;

namespace Solrilor.Tests
{
    public class KrenzTests
    {
        static KrenzChannel Channel(string name, Func<int, int> raw)
        {
            var channel = new KrenzChannel
            {
                Name = name, PhysicalUnit = "V",
                BinToVoltFactor = 0.001, BinToVoltConstant = -32.768, VoltToPhysicalFactor = 2, VoltToPhysicalConstant = 0.5,
            };
            int next = 0;
            channel.Blocks.Add(new KrenzBlock
            {
                StartTime = new DateTime(2024, 5, 17, 13, 45, 10),
                SampleRateHertz = 10000, BlockLength = 100, ReducedBlockLength = 100,
                ReducedSampleRateHertz = 10000, ReducedTriggerSample = 20,
                GetNextDataRaw = count => Enumerable.Range(0, count).Select(_ => raw(next++)).ToArray(),
            });
            return channel;
        }

        [Fact]
        public void MeasurementWrittenIsReadBack()
        {
            string basePath = Path.Combine(TestPaths.NewTempDirectory(), "measure");
            var channels = new List<KrenzChannel> { Channel("Pressure", i => 30000 + i), Channel("Force", i => 40000 - i) };
            new KrenzFileWriter().Write(basePath, "header", channels, 0, 0, 100);

            var reader = new KrenzFileReader(basePath + ".IXC");
            Assert.Equal(new[] { "Pressure", "Force" }, reader.Channels.Select(c => c.Name));
            KrenzBlock block = reader.Channels[1].Blocks[0];
            Assert.Equal(100, block.BlockLength);
            Assert.Equal(10000, block.SampleRateHertz, 6);
            Assert.Equal(20, block.ReducedTriggerSample);
            Assert.Equal(new DateTime(2024, 5, 17, 13, 45, 10), block.StartTime);

            double[] force = reader.ReadData(1, 0, 0, 100, out double min, out double max);
            Assert.Equal(((40000 - 3) * 0.001 - 32.768) * 2 + 0.5, force[3], 6);
            Assert.Equal(((40000 - 99) * 0.001 - 32.768) * 2 + 0.5, min, 6);
            Assert.Equal(((30000 + 7) * 0.001 - 32.768) * 2 + 0.5, reader.ReadData(0, 0, 0, 100, out min, out max)[7], 6);
        }
    }
}
