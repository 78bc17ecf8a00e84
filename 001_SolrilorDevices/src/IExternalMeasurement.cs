/*
 * Measurement settings and state from an outside source: mode, start time, sample rate, block
 * layout, trigger delay and single shot. A ManualResetEventSlim gives a third-party device's ready
 * state, and SystemStatusChanged reports changes.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Solrilor.Devices
{
    public interface IExternalMeasurement : IDisposable
    {     
        bool UseExternalMeasurement { get; }
        MeasurementMode Mode { get; }
        DateTime StartTime { get; }
        int MeasurementNumber { get; }
        double SampleRate { get; }
        int BlockSize { get;}
        Int64 ContinuousMaximumBlockLength { get; }
        int NrOfBlocks { get; }
        double TriggerDelay { get;}
        bool SingleShot { get; }      
        ManualResetEventSlim ReadyStateThirdPartyDevice { get; }

        event EventHandler SystemStatusChanged;

        bool IsRecording();

        List <TimeMetaData> GetTimeMetaData(int blockFrom, int blockTo);
    }
}
