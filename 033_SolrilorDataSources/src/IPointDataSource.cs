/*
 * Read-only access to a sampled signal by sample index or by time. GetData and GetXYData fetch
 * ranges of samples, ToSample and ToTime convert between the two axes, and DataChanged tells users
 * to fetch again.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Solrilor.DataSources
{
    public interface IPointDataSource : IDisposable
    {
        string Name { get; }
        long Length { get; }
        bool IsValid { get; }
        DateTime StartTime { get; }
        string Unit { get; }
        string DataSourceIdentifier { get; }
        double SampleRate { get; }

        event EventHandler DataChanged;

        double[] GetData(long start, long length);
        List<Point> GetXYData(long start, long length);
        void GetStartAndEndSamples(double tStart, double tEnd, out long start, out long end);
        void GetXRange(out double tStart, out double tEnd);
        void GetYRange(out double yMin, out double yMax);
        double ToSample(double time);
        double ToTime(double sample);
    }
}
