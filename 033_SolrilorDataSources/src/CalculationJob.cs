/*
 * Averages newly read samples into an array kept between acquisitions, and turns raw integer
 * samples into scaled values. The overload that takes a data source first scales the hardware read
 * through GetScaledData, then replaces each stored value with the mean of old and new. The other
 * overloads do the same for arrays already in memory. Because each call halves the weight of
 * everything stored before, the result is an exponential running average, not an arithmetic one.
 */
using System;
using System.Collections.Generic;
using Solrilor.TpcAccess;
using Solrilor.SignalProcessing;
using Solrilor.FFT;
using Solrilor.Utils;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.DataSources
{
	public class CalculationJob
	{
		public static void PostFFTJob(List<DataRequest> requests)
		{
        }

		/// <summary>
		/// Returns null when there is no request, or when the scaled data length differs from the
		/// stored array. In the second case ClearMemory is called on the source first, so the
		/// caller gets null instead of a mix of two lengths.
		/// </summary>
		public static double[] Averaging(WaveformDataSource source, double[] MemoryData, AbstractDataRequest hwDataRequest, DataRequest request)
		{
            if (request == null)
                return null;

            double[] data = GetScaledData(hwDataRequest, request);

            if (data.Length != MemoryData.Length)
            {
            	// the number of requested elements is changed -> the array is out of date and can not be used.
                source.ClearMemory(true, false);
                return null;
            }

            for (int i = 0; i < MemoryData.Length; i++)
            {
                // For example a stored 4.0 and a new 2.0 become 3.0; a further reading of 2.0 then
                // gives 2.5.
                MemoryData[i] = (MemoryData[i] + data[i]) / 2.0;
            }

            return MemoryData;
		}

        public class ArrayLengthException : Exception
        {
            public ArrayLengthException(string message) : base(message){}
        }

        /// <summary>
        /// Sums are formed in int before halving, so two values near 65535 do not wrap before the
        /// cast back to ushort. Throws when AveragingSource is null or the lengths differ, and
        /// overwrites AveragingSource in place.
        /// </summary>
        public static ushort[] Averaging(ushort[] AveragingSource, ushort[] data)
        {
            if (AveragingSource == null)
                throw new ArgumentException("AveragingSource must not be null!");
            if (AveragingSource.Length != data.Length)
                throw new ArrayLengthException("Length of AveragingSource and data must be the same!");

            for (int i = 0; i < AveragingSource.Length; i++)
            {
                AveragingSource[i] = (ushort)((AveragingSource[i] + data[i]) / 2);
            }
            return AveragingSource;
        }

        public static int[] Averaging(int[] AveragingSource, int[] data)
        {
            if (AveragingSource == null)
                throw new ArgumentException("AveragingSource must not be null!");
            if (AveragingSource.Length != data.Length)
                throw new ArrayLengthException("Length of AveragingSource and data must be the same!");

            for (int i = 0; i < AveragingSource.Length; i++)
            {
                // Integer division truncates toward zero, so 3 and 4 give 3, and -3 and -4 give
                // -3.
                AveragingSource[i] = (AveragingSource[i] + data[i]) / 2;
            }
            return AveragingSource;
        }

        public static double[] Averaging(double[] AveragingSource, double[] data)
        {
            if (AveragingSource == null)
                throw new ArgumentException("AveragingSource must not be null!");
            if (AveragingSource.Length != data.Length)
                throw new ArrayLengthException("Length of AveragingSource and data must be the same!");

            for (int i = 0; i < AveragingSource.Length; i++)
            {
                AveragingSource[i] = (AveragingSource[i] + data[i]) / 2.0;
            }
            return AveragingSource;
        }

        public static double[] Averaging(double[] AveragingSource, int[] data, DataRequest request)
        {
            if (AveragingSource == null)
                throw new ArgumentException("AveragingSource must not be null!");
            if (AveragingSource.Length != data.Length)
                throw new ArrayLengthException("Length of AveragingSource and data must be the same!");

            for (int i = 0; i < AveragingSource.Length; i++)
            {
                AveragingSource[i] = (AveragingSource[i] + data[i]) / 2.0;
            }
            return AveragingSource;
        }

        /// <summary>
        /// Converts raw integer samples into physical values as (sample AND mask) times Yf plus Yc,
        /// taking the mask and factors from the request's user data. When the raw read holds no
        /// data, the request's own Data is returned as it is. Unknown user data or any exception
        /// yields an empty array.
        /// </summary>
        public static double[] GetScaledData(AbstractDataRequest hwDataRequest, DataRequest request)
        {
            int[] data = ((RawDataRequest)hwDataRequest).Data;

            if (data == null)
            {
                return request.Data;
            }

            try
            {
                if (request.UserData is RequestFFTInfo)
                {
                    var userData = (RequestFFTInfo)request.UserData;
                    int analogMask = userData.AnalogMask;

                    // A mask of zero would clear every sample, so it is taken as -1, keeping all
                    // bits; the RequestInfo branch below applies its mask as given.
                    if (analogMask == 0)
                        analogMask = -1;

                    double currentYf = userData.Yf;
                    double currentYc = userData.Yc;

                    double[] scaledResult = new double[data.Length];
                    for (int i = 0; i < data.Length; i++)
                        scaledResult[i] = ((data[i] & analogMask) * currentYf) + currentYc;

                    return scaledResult;
                }
                else if (request.UserData is RequestInfo)
                {
                    var userdata = (RequestInfo)request.UserData;
                    double[] scaledSamples = new double[data.Length];

                    int analogMask = userdata.AnalogMask;
                    
                    for (int i = 0; i < data.Length; i++)
                        scaledSamples[i] = ((data[i] & analogMask) * userdata.Yf) + userdata.Yc;

                    return scaledSamples;
                }
                else
                {
                    return new double[0];
                }
            }
            catch (Exception)
            {
                return new double[0];
            }
            
        }
		
    }
}
