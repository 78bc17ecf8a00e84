/*
 * Pairs a PeriodInfo with its sample array and disposes the array when disposed.
 */
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.SignalProcessing.VirtualArray;
using System;

namespace Solrilor.Mathematic
{
	public struct PeriodicData : IDisposable
	{
		public PeriodInfo Info
		{
			get;
		}

		public VirtualArray<double> Data
		{
			get;
		}

		public PeriodicData(PeriodInfo info, VirtualArray<double> periodicData)
		{
			Info = info;
			Data = periodicData;
		}

		public void Dispose()
		{
			// This lets a default value, whose Data is null, be disposed without error.
			if (Data != null)
			{
				Data.Dispose();
			}
		}
	}
}
