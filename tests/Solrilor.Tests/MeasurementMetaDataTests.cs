using System;
using System.Collections.Generic;
using Solrilor.MeasurementMetaData;
using Xunit;

namespace Solrilor.Tests
{
    public class MeasurementMetaDataTests
    {
        [Fact]
        public void BlockStartAndEndFollowTriggerSampleAndRate()
        {
            var time = new TimeMetaData(1000, 1000, 500, 2.0, DateTime.Now);
            Assert.Equal(1.5, time.BlockStartSeconds, 9);
            Assert.Equal(2.499, time.BlockEndSeconds, 9);

            var explicitTimes = new TimeMetaData(10, 0.25, 0.75, DateTime.Now);
            Assert.Equal(0.25, explicitTimes.BlockStartSeconds);
            Assert.True(double.IsNaN(explicitTimes.SampleRateHertz));

            var blocks = new List<TimeMetaData> { new TimeMetaData(1, 1, 0, 3, DateTime.Now), time };
            blocks.Sort();
            Assert.Same(time, blocks[0]);
        }

        [Fact]
        public void RawValuesConvertToVoltAndPhysicalUnits()
        {
            var amplitude = new AmplitudeMetaData("Current (0.A1)");
            amplitude.SetRawDataInfo(0xFFFC, 0x3, 0.001, -32.768);
            amplitude.SetPhysicalConversion("A", 10, 1);

            Assert.Equal(0.01, amplitude.BinToPhysicalFactor, 12);
            Assert.Equal(-326.68, amplitude.BinToPhysicalConstant, 9);
            Assert.Equal(14, amplitude.ResolutionInBits);
            Assert.Equal(2, amplitude.NumberOfMarkerBits);
            Assert.Equal(-326.68, amplitude.RangeMin, 9);
            Assert.Equal(-326.68 + (0xFFFC - 256) * 0.01, amplitude.RangeMax, 9);
            Assert.Equal("M2", amplitude.GetMarkerName(1));
            Assert.Equal("", amplitude.GetMarkerName(5));
        }
    }
}
