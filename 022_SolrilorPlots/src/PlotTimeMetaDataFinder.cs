/*
 * Keeps track of one current block of recorded data across all waveforms shown in a TransASPlot,
 * and moves it forward, backward, to the first block or to the last block. When nothing is
 * current, the block nearest the centre of the visible x range becomes the starting point. Each
 * step then gathers one candidate per waveform and keeps the one whose trigger time lies closest
 * to the current block's. Times are compared as absolute instants when the x axis yields a T0, and
 * as relative trigger seconds otherwise. A change of the x axis domain or of the display's axis
 * mode clears the current block, unless a suspension counter is above zero.
 */
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Misc;
using Solrilor.MeasurementMetaData;
using System;
using System.Collections.Generic;

namespace Solrilor.Plots
{
    public class PlotTimeMetaDataFinder : IDisposable
    {
        /// <summary>
        /// Index of the current block within CurrentWaveform. It is -1 when nothing is current,
        /// both at construction and after ClearCurrentInfo.
        /// </summary>
        public int CurrentBlockNr { get; private set; }= -1;

        /// <summary>
        /// Subscribes to the plot's x-axis domain changes and axis-mode changes. Either of these
        /// can make the remembered block stale, so it is cleared. Dispose removes both
        /// subscriptions.
        /// </summary>
        public PlotTimeMetaDataFinder(TransASPlot plot)
        {
            Plot = plot;
            Plot.XAxisDomainValueHolder.ChangedEvent += XAxisDomainValueHolder_ChangedEvent;
            Plot.WfmDisplay.AxisModeChanged += WfmDisplay_AxisModeChanged;
        }

        public TransASPlot Plot { get; private set; }
        /// <summary>
        /// Reads Plot.xAxis on every access rather than caching it, so each use sees the axis the
        /// plot holds at that moment.
        /// </summary>
        public TransAsAxis XAxis
        {
            get
            {
                return Plot.xAxis;
            }
        }

        /// <summary>
        /// Nesting counter for suppressing the two event handlers. Each navigation method raises it
        /// by one for its own duration and lowers it in finally, and SuspendAxisChanged and
        /// ResumeAxisChanged let callers add their own levels. The handlers clear the current block
        /// only while it is exactly zero.
        /// </summary>
        private int _ignoreAxisChanged;

        /// <summary>
        /// Metadata of the current block, or null when none is set. NextBlock and PreviousBlock
        /// treat null as a request to seed from the view centre first.
        /// </summary>
        public TimeMetaData CurrentTimeMetaData { get; private set; }
        public TpcWaveformBase CurrentWaveform { get; private set; }

        /// <summary>
        /// A new x-axis domain interval means the view moved, so the remembered block is dropped
        /// unless suppression is active.
        /// </summary>
        private void XAxisDomainValueHolder_ChangedEvent(object sender, Graph.DataDependency.HolderEventArgs<Graph.Misc.Interval<double>> e)
         {
            if (_ignoreAxisChanged == 0)
            {
                ClearCurrentInfo();
            }
        }

        /// <summary>
        /// Same rule as the domain handler: a switch of axis mode invalidates the current block
        /// unless suppression is active.
        /// </summary>
        private void WfmDisplay_AxisModeChanged(object sender, EventArgs e)
        {
            if (_ignoreAxisChanged == 0)
            {
                ClearCurrentInfo();
            }
        }

        /// <summary>
        /// Removes the handlers added in the constructor. Without this, the plot's events keep a
        /// reference to this finder and keep calling it.
        /// </summary>
        public void Dispose()
        {
            Plot.XAxisDomainValueHolder.ChangedEvent -= XAxisDomainValueHolder_ChangedEvent;
            Plot.WfmDisplay.AxisModeChanged -= WfmDisplay_AxisModeChanged;
        }

        /// <summary>
        /// Levels nest, so every call needs a matching ResumeAxisChanged before axis changes clear
        /// the current block again.
        /// </summary>
        public void SuspendAxisChanged()
        {
            _ignoreAxisChanged++;
        }

        /// <summary>
        /// Stops at zero, so an extra Resume cannot push the counter negative. Otherwise a later
        /// Suspend would not take effect.
        /// </summary>
        public void ResumeAxisChanged()
        {
            if (_ignoreAxisChanged > 0)
            {
                _ignoreAxisChanged--;
            }
        }

        /// <summary>
        /// Maps the screen edges of the x axis into the current domain and returns their midpoint.
        /// For example, a start of 2.0 and an end of 8.0 give 2.0 + 6.0 / 2 = 5.0. Because the
        /// width is signed, the midpoint is the same if the end maps below the start.
        /// </summary>
        private double GetDomainMiddle()
        {
            double xSa = XAxis.ScreenMin;
            double xEa = XAxis.ScreenMax;

            var start = XAxis.ScreenToCurrentDomain(xSa);
            var end = XAxis.ScreenToCurrentDomain(xEa);

            var domainWidth = end - start;
            return start + domainWidth / 2;
        }

        /// <summary>
        /// Convenience overload that discards the waveform and block index and returns only the
        /// metadata of the block nearest the view centre.
        /// </summary>
        public TimeMetaData FindCurrentTimeMetaData()
        {
            TpcWaveformBase foundWfm;
            int blockNr;
            return FindCurrentTimeMetaData(out foundWfm, out blockNr);
        }

        /// <summary>
        /// Uses the centre of the visible range as the relative time. TryGetT0 supplies the
        /// absolute origin, or null when the axis has none, and null switches the comparison below
        /// to relative seconds.
        /// </summary>
        public TimeMetaData FindCurrentTimeMetaData(out TpcWaveformBase foundWfm, out int blockNr)
        {
            double domainMiddel = GetDomainMiddle();
            var dateTime = XAxis.TryGetT0();
            return FindCurrentTimeMetaData(domainMiddel, dateTime, out foundWfm, out blockNr);
        }

        /// <summary>
        /// Searches at a caller-given relative time instead of the view centre, discarding the
        /// waveform and block index.
        /// </summary>
        public TimeMetaData FindCurrentTimeMetaData(double relativeTime, DateTime? dateTime)
        {
            TpcWaveformBase foundWfm;
            int blockNr;
            return FindCurrentTimeMetaData(relativeTime, dateTime, out foundWfm, out blockNr);
        }

        /// <summary>
        /// Asks every waveform for its closest block and keeps the candidate nearest the target. It
        /// returns null with foundWfm null and blockNr -1 when no waveform reports a block, for
        /// example when the plot has no waveforms.
        /// </summary>
        public TimeMetaData FindCurrentTimeMetaData(double relativeTime, DateTime? dateTime, out TpcWaveformBase foundWfm, out int blockNr)
        {
            TimeMetaData result = null;
            List<TpcWaveformBase> waveforms = Plot.GetWaveforms();

            foundWfm = null;
            blockNr = -1;

            foreach (var wfm in waveforms)
            {
                // A negative index means this waveform has no block for the request, so it
                // contributes no candidate.
                int nr = wfm.FindBlock(relativeTime, dateTime, TpcWaveformBase.BlockFinderType.Closest);

                if (nr >= 0)
                {
                    var timeMetaData = wfm.DataSource.GetTimeMetaData(nr);

                    // The first candidate is taken unconditionally. Later ones replace it only
                    // when strictly nearer, so on a tie the waveform earlier in the list wins.
                    if (result != null)
                    {
                        if (dateTime.HasValue)
                        {
                            // The target is T0 plus the relative time. Each candidate's instant is
                            // its StartTime plus its TriggerTimeSeconds, so blocks from recordings
                            // with different start times are compared on one timeline.
                            var tt = dateTime.Value.AddSeconds(relativeTime);
                            var rt1 = result.StartTime.AddSeconds(result.TriggerTimeSeconds);
                            var rt2 = timeMetaData.StartTime.AddSeconds(timeMetaData.TriggerTimeSeconds);

                            var d1 = tt - rt1;
                            var d2 = tt - rt2;

                            if (Math.Abs(d1.Ticks) > Math.Abs(d2.Ticks))
                            {
                                result = timeMetaData;
                                foundWfm = wfm;
                                blockNr = nr;
                            }
                        }
                        else
                        {
                            // Without a T0 only relative trigger seconds are compared. For a
                            // target of 5.0, a kept trigger of 3.0 (distance 2.0) is replaced by
                            // one of 6.5 (distance 1.5).
                            var r1 = relativeTime - result.TriggerTimeSeconds;
                            var r2 = relativeTime - timeMetaData.TriggerTimeSeconds;

                            if (Math.Abs(r1) > Math.Abs(r2))
                            {
                                result = timeMetaData;
                                foundWfm = wfm;
                                blockNr = nr;
                            }
                        }

                    }
                    else
                    {
                        result = timeMetaData;
                        foundWfm = wfm;
                        blockNr = nr;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Moves to the block that follows the current one in time, seeding from the view centre
        /// first if nothing is current. It returns the new block's metadata. It returns null when
        /// there was no block to start from or no candidate was found. If an exception interrupts
        /// the search, it returns whatever result held at that point.
        /// </summary>
        public TimeMetaData NextBlock()
        {
            TimeMetaData result = null;
            bool currentAtEnd = false;
            // Keeps the handlers from clearing the current block while this method reads and
            // replaces it.
            _ignoreAxisChanged++;
            try
            {
                // Runs inside the suppression, so the seed found here survives until the search
                // below uses it.
                EvaluateCurrentTimeMetaData();

                List<TpcWaveformBase> waveforms = Plot.GetWaveforms();
                var dateTime = XAxis.TryGetT0();

                if (CurrentTimeMetaData != null)
                {

                    TpcWaveformBase foundWfm = null;
                    int blockNr = -1;
                    TimeMetaData foundTimeMetaData = null;

                    // The reference point is the current block's trigger time. In the T0 case, tt
                    // below is built from the current block's own StartTime rather than from the
                    // axis T0.
                    double relativeTime = CurrentTimeMetaData.TriggerTimeSeconds;

                    foreach (var wfm in waveforms)
                    {
                        int nr;
                        if (wfm.Equals(this.CurrentWaveform))
                        {
                            // On the waveform that holds the current block, the step is by index,
                            // not by time search. At the last block it offers no candidate, so
                            // NextBlock cannot run past NrOfBlocks - 1 and later blocks of other
                            // waveforms can still be reached.
                            nr = CurrentBlockNr + 1;
                            if (nr >= wfm.DataSource.NrOfBlocks)
                            {
                                currentAtEnd = true;
                                continue;
                            }
                        }
                        else
                        {
                            // For other waveforms the search starts from the current block's
                            // trigger time. When the axis has a T0, the current block's StartTime
                            // is passed as the date, so the search runs on the absolute timeline.
                            DateTime? dt = null;
                            if (dateTime.HasValue)
                            {
                                dt = CurrentTimeMetaData.StartTime;
                            }
                            nr = wfm.FindBlock(CurrentTimeMetaData.TriggerTimeSeconds, dt, TpcWaveformBase.BlockFinderType.ToTheRight);
                        }
                        // Candidates for which TryGetTimeMetaData returns null are skipped. This
                        // includes waveforms where FindBlock found nothing usable.
                        var timeMetaData = wfm.DataSource.TryGetTimeMetaData(nr);

                        if (timeMetaData != null)
                        {

                            if (result != null)
                            {
                                if (dateTime.HasValue)
                                {
                                    var tt = CurrentTimeMetaData.StartTime.AddSeconds(relativeTime);
                                    var rt1 = result.StartTime.AddSeconds(result.TriggerTimeSeconds);
                                    var rt2 = timeMetaData.StartTime.AddSeconds(timeMetaData.TriggerTimeSeconds);

                                    var d1 = tt - rt1;
                                    var d2 = tt - rt2;

                                    // The nearest following candidate wins. Suppose the current
                                    // trigger is 10 s, the current waveform's next block triggers
                                    // at 12 s and another waveform's block at 11 s. The 11 s block
                                    // is chosen, with a distance of 1 s against 2 s.
                                    if (Math.Abs(d1.Ticks) > Math.Abs(d2.Ticks))
                                    {
                                        result = timeMetaData;
                                        foundWfm = wfm;
                                        blockNr = nr;
                                        foundTimeMetaData = timeMetaData;
                                    }
                                }
                                else
                                {
                                    var r1 = relativeTime - result.TriggerTimeSeconds;
                                    var r2 = relativeTime - timeMetaData.TriggerTimeSeconds;

                                    // In relative mode, a later candidate whose trigger equals the
                                    // current one's is not taken. The first candidate is accepted
                                    // without this test.
                                    if (Math.Abs(r1) > Math.Abs(r2) && r2 != 0)
                                    {
                                        result = timeMetaData;
                                        foundWfm = wfm;
                                        blockNr = nr;
                                        foundTimeMetaData = timeMetaData;
                                    }
                                }

                            }
                            else
                            {
                                result = timeMetaData;
                                foundWfm = wfm;
                                blockNr = nr;
                                foundTimeMetaData = timeMetaData;
                            }
                        }
                    }


                    // When no waveform yields metadata, this sets the current block to null and
                    // -1. The next call then seeds again from the view centre. If the current
                    // block was the last of its waveform, it is kept instead.
                    if (foundWfm == null && currentAtEnd)
                    {
                        result = CurrentTimeMetaData;
                    }
                    else
                    {
                        SetCurrentBlock(foundWfm, blockNr, foundTimeMetaData);
                    }
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                // Paired with the increment before try, so the counter returns to its previous
                // level even when the search throws.
                _ignoreAxisChanged--;
            }

            return result;
        }

        /// <summary>
        /// Mirror of NextBlock that moves to the block preceding the current one. It seeds from the
        /// view centre when nothing is current, and it returns null when nothing is found.
        /// </summary>
        public TimeMetaData PreviousBlock()
        {
            // Suppression is raised before try, so the finally below always undoes exactly this
            // level.
            _ignoreAxisChanged++;
            TimeMetaData result = null;
            bool currentAtStart = false;
            try
            {
                EvaluateCurrentTimeMetaData();

                List<TpcWaveformBase> waveforms = Plot.GetWaveforms();
                var dateTime = XAxis.TryGetT0();
                if (CurrentTimeMetaData != null)
                {

                    TpcWaveformBase foundWfm = null;
                    int blockNr = -1;
                    TimeMetaData foundTimeMetaData = null;

                    double relativeTime = CurrentTimeMetaData.TriggerTimeSeconds;

                    foreach (var wfm in waveforms)
                    {
                        int nr;
                        if (wfm.Equals(this.CurrentWaveform))
                        {
                            // At block 0 the current waveform offers no candidate, so stepping
                            // back never yields a negative index and earlier blocks of other
                            // waveforms can still be reached.
                            nr = CurrentBlockNr - 1;
                            if (nr < 0)
                            {
                                currentAtStart = true;
                                continue;
                            }
                        }
                        else
                        {
                            DateTime? dt = null;
                            if (dateTime.HasValue)
                            {
                                dt = CurrentTimeMetaData.StartTime;
                            }
                            // ToTheLeft asks each other waveform for a block before the current
                            // trigger time. The candidates are then ranked by distance just as in
                            // NextBlock.
                            nr = wfm.FindBlock(CurrentTimeMetaData.TriggerTimeSeconds, dt, TpcWaveformBase.BlockFinderType.ToTheLeft);
                        }
                        var timeMetaData =  wfm.DataSource.TryGetTimeMetaData(nr);

                        if(timeMetaData !=null)
                        {
                            if (result != null)
                            {
  
                                if (dateTime.HasValue)
                                {
                                    var tt = CurrentTimeMetaData.StartTime.AddSeconds(relativeTime);
                                    var rt1 = result.StartTime.AddSeconds(result.TriggerTimeSeconds);
                                    var rt2 = timeMetaData.StartTime.AddSeconds(timeMetaData.TriggerTimeSeconds);
                                    var d1 = tt - rt1;
                                    var d2 = tt - rt2;

                                    if (Math.Abs(d1.Ticks) > Math.Abs(d2.Ticks))
                                    {
                                        result = timeMetaData;
                                        foundWfm = wfm;
                                        blockNr = nr;
                                        foundTimeMetaData = timeMetaData;
                                    }
                                }
                                else
                                {
                                    var r1 = relativeTime - result.TriggerTimeSeconds;
                                    var r2 = relativeTime - timeMetaData.TriggerTimeSeconds;
                                    // As in NextBlock, a later candidate with a distance of
                                    // exactly zero is ignored in relative mode, but the first
                                    // candidate is not.
                                    if (Math.Abs(r1) > Math.Abs(r2) && r2 !=0)
                                    {
                                        result = timeMetaData;
                                        foundWfm = wfm;
                                        blockNr = nr;
                                        foundTimeMetaData = timeMetaData;
                                    }
                                }

                            }
                            else
                            {
                                result = timeMetaData;
                                foundWfm = wfm;
                                blockNr = nr;
                                foundTimeMetaData = timeMetaData;
                            }
                        }
                    }



                    // If only the current waveform was consulted and it was already at block 0,
                    // the current block stays and is returned. Any other empty search clears it.
                    if (foundWfm == null && currentAtStart)
                    {
                        result = CurrentTimeMetaData;
                    }
                    else
                    {
                        SetCurrentBlock(foundWfm, blockNr, foundTimeMetaData);
                    }
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                _ignoreAxisChanged--;
            }
            return result;
        }

        /// <summary>
        /// Makes the earliest first block among all waveforms current and returns its metadata. The
        /// previous current block is not consulted, and with no waveforms the current state becomes
        /// null and -1.
        /// </summary>
        public TimeMetaData GetStartBlock()
        {
            _ignoreAxisChanged++;
            TimeMetaData result = null;
            try
            {

                List<TpcWaveformBase> waveforms = Plot.GetWaveforms();
                var dateTime = XAxis.TryGetT0();

                TpcWaveformBase foundWfm = null;
                int blockNr = -1;
                TimeMetaData foundTimeMetaData = null;

                foreach (var wfm in waveforms)
                {
                    // Every waveform contributes only its block 0. A waveform whose block 0 yields
                    // no metadata is skipped.
                    int nr = 0;

                    var timeMetaData = wfm.DataSource.TryGetTimeMetaData(nr);

                    if (timeMetaData == null)
                    {
                        continue;
                    }

                    if (result != null)
                    {

                        // The presence of a T0 only selects the comparison mode. The instants
                        // compared come from each block's own StartTime plus its trigger seconds.
                        if (dateTime.HasValue)
                        {
                            var rt1 = result.StartTime.AddSeconds(result.TriggerTimeSeconds);
                            var rt2 = timeMetaData.StartTime.AddSeconds(timeMetaData.TriggerTimeSeconds);

                            // The strict comparison keeps the earlier waveform in the list when
                            // two first blocks start at the same instant.
                            if (rt1 > rt2)
                            {
                                result = timeMetaData;
                                foundWfm = wfm;
                                blockNr = nr;
                                foundTimeMetaData = timeMetaData;
                            }
                        }
                        else
                        {
                            var r1 = result.TriggerTimeSeconds;
                            var r2 = timeMetaData.TriggerTimeSeconds;

                            if (r1 > r2)
                            {
                                result = timeMetaData;
                                foundWfm = wfm;
                                blockNr = nr;
                                foundTimeMetaData = timeMetaData;
                            }
                        }
                    }
                    else
                    {
                        result = timeMetaData;
                        foundWfm = wfm;
                        blockNr = nr;
                        foundTimeMetaData = timeMetaData;
                    }

                }

                // Called even when no waveform contributed a block, which resets the current block
                // to null and -1.
                SetCurrentBlock(foundWfm, blockNr, foundTimeMetaData);
            }
            catch (Exception)
            {
            }
            finally
            {
                _ignoreAxisChanged--;
            }
            return result;
        }

        /// <summary>
        /// Counterpart of GetStartBlock: it makes the latest last block among all waveforms current
        /// and returns its metadata.
        /// </summary>
        public TimeMetaData GetEndBlock()
        {
            _ignoreAxisChanged++;
            TimeMetaData result = null;
            try
            {
                List<TpcWaveformBase> waveforms = Plot.GetWaveforms();
                var dateTime = XAxis.TryGetT0();
                TpcWaveformBase foundWfm = null;
                int blockNr = -1;
                TimeMetaData foundTimeMetaData = null;

                foreach (var wfm in waveforms)
                {
                    // For a waveform with zero blocks this index is -1. Such a waveform is skipped
                    // whenever TryGetTimeMetaData returns null for it.
                    int nr = wfm.DataSource.NrOfBlocks-1;

                    var timeMetaData = wfm.DataSource.TryGetTimeMetaData(nr);

                    if (timeMetaData == null)
                    {
                        continue;
                    }

                    if (result != null)
                    {

                        if (dateTime.HasValue)
                        {
                            var rt1 = result.StartTime.AddSeconds(result.TriggerTimeSeconds);
                            var rt2 = timeMetaData.StartTime.AddSeconds(timeMetaData.TriggerTimeSeconds);

                            // The later instant wins, and on a tie the waveform earlier in the
                            // list is kept.
                            if (rt1 < rt2)
                            {
                                result = timeMetaData;
                                foundWfm = wfm;
                                blockNr = nr;
                                foundTimeMetaData = timeMetaData;
                            }
                        }
                        else
                        {
                            var r1 = result.TriggerTimeSeconds;
                            var r2 = timeMetaData.TriggerTimeSeconds;

                            if (r1 < r2)
                            {
                                result = timeMetaData;
                                foundWfm = wfm;
                                blockNr = nr;
                                foundTimeMetaData = timeMetaData;
                            }
                        }
                    }
                    else
                    {
                        result = timeMetaData;
                        foundWfm = wfm;
                        blockNr = nr;
                        foundTimeMetaData = timeMetaData;
                    }

                }

                // As in GetStartBlock, an empty search clears the current block.
                SetCurrentBlock(foundWfm, blockNr, foundTimeMetaData);
            }
            catch (Exception)
            {
            }
            finally
            {
                _ignoreAxisChanged--;
            }
            return result;
        }

        /// <summary>
        /// Seeds the current block from the view centre only when none is set, so repeated steps
        /// continue from where the last one ended. The seed may sit on either side of the centre,
        /// because the search asks for the closest block.
        /// </summary>
        private void EvaluateCurrentTimeMetaData()
        {
            if (CurrentTimeMetaData == null)
            {
                TpcWaveformBase foundWfm;
                int blockNr;
                var timeMetaData = FindCurrentTimeMetaData(out foundWfm, out blockNr);
                SetCurrentBlock(foundWfm, blockNr, timeMetaData);
            }
        }

        /// <summary>
        /// Resets all three current-block properties together, so CurrentBlockNr is -1 whenever
        /// CurrentWaveform is null after a clear.
        /// </summary>
        public void ClearCurrentInfo()
        {
            CurrentWaveform = null;
            CurrentBlockNr = -1;
            CurrentTimeMetaData = null;
        }

        /// <summary>
        /// The only place that sets the three current-block properties besides ClearCurrentInfo.
        /// They always change together, so the waveform, index and metadata stay consistent.
        /// </summary>
        private void SetCurrentBlock(TpcWaveformBase waveform, int blockNr, TimeMetaData timeMetaData)
        {
            CurrentWaveform = waveform;
            CurrentBlockNr = blockNr;
            CurrentTimeMetaData = timeMetaData;
        }
    }
}
