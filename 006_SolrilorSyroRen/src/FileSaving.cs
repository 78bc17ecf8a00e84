/*
 * Limits a file export job to the samples inside a time window, mapping window times onto sample
 * indices through the x-axis scaling that Initialize stores.
 */
using System;
using System.Collections.Generic;

using Solrilor.FileImport.Ifc;
using Solrilor.FileImport.UserInterface;
using Solrilor.Plots;
using Solrilor.Utils;
using Solrilor.FileExport.Ifc;
using Solrilor.FileExport.UserInterface;
using Solrilor.MeasurementMetaData;

namespace Solrilor.SyroRen
{
    public class FileSaving : FileExportingJob
    {
        public FileSaving() : base() { }

        TransAsAxis _xAxis;

        public void Initialize(
        IList<object> selection,
        double tStart,
        double tEnd,
        DataReductionType type,
        int factor,
        TransAsAxis xAxis)
        {
            // Stored before the base Initialize so that CheckBlock, which dereferences _xAxis, has
            // an axis to scale with.
            _xAxis = xAxis;

            Initialize(selection, tStart, tEnd, type, factor);
        }

        /// <summary>
        /// Example: T0 = 0, dt = 0.5, BlockLength 10 and a window from 1.2 to 8 give indices 2.4
        /// and 16; the start floors to 2, and the end clamps to 9 and stays 9 after Ceiling. A
        /// window ending before T0 gives idxEnd &lt; 0, so the block is rejected with both samples
        /// set to 0.
        /// </summary>
        protected override bool CheckBlock(TimeMetaData tMetaData, double tStart, double tEnd, out long startSample, out long endSample)
        {
            double dt, T0;
            _xAxis.GetXAxisScaling(tMetaData, out T0, out dt);
            
            double idxStart = (tStart - T0) / dt;
            double idxEnd = (tEnd - T0) / dt;
            
            bool valid = idxStart < tMetaData.BlockLength && idxEnd >= 0;

            if (valid)
            {
                if (idxStart < 0)
                    idxStart = 0;
                startSample = (long)(Math.Floor(idxStart));

                if (idxEnd > tMetaData.BlockLength - 1)
                    idxEnd = tMetaData.BlockLength - 1;

                endSample = (long)(Math.Ceiling(idxEnd));

                return valid;
            }
            else
            {
                startSample = 0;
                endSample = 0;
                return valid;
            }
        }
    }
}
