/*
 * Turns curve data into drawing parts for a cartesian plot. The public converter picks a converter
 * by data type: analog time and envelope data are first thresholded into one-bit digital data.
 * Each converter maps the X values to clamped screen coordinates. It then either stacks
 * fixed-height markers from the top of the Y screen range, or places one part per set bit at a
 * position derived from the Y axis scale. Both layouts get the waveform's slot from the
 * HorizontalBand that contains it. Helpers at the end test hits on drawn lines and pack separate
 * bit signals into bus values.
 */
using System;
using System.Collections.Generic;
using Solrilor.Graph.Drawing;
using System.Drawing;
using Solrilor.MeasurementMetaData;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.ColorSystem;
using Solrilor.Utils;
using Solrilor.Plots.UserInterface;

namespace Solrilor.Plots
{
    /// <summary>
    /// Class to create digital drawing parts.
    /// </summary>
    public class DigitalDataUtils
    {
        public const double BitShift = 2;
        /// <summary>
        /// Height, in Y axis units, of one signal inside its 8.5-unit slot; the rest of the slot is
        /// the gap to the next signal.
        /// </summary>
        public const double MarkerShift = 6.5;
        /// <summary>
        /// Height passed to every part when fixOnScreen is true.
        /// </summary>
        public const float MarkerHeight = 3;
        /// <summary>
        /// Screen distance between stacked fixed markers and between the marker slots of separate
        /// waveforms.
        /// </summary>
        private const float _MarkerDistance = 6;

        #region Conversion from timeData to cartesian plot
        /// <summary>
        /// Converts data of digital waveform to DrawingParts that can be shown on cartesian curvePlot.
        /// </summary>
        /// <param name="data">Time data to convert to DrawingParts.</param>
        /// <param name="waveform">TimeDataWaveform that will be drawn.</param>
        /// <param name="fixOnScreen">True if marker should be shown on fixed yPosition of screen.</param>
        /// <returns>DrawingParts that can be shown on cartesian curvePlot.</returns>
        public static System.Collections.Generic.IList<AbstractDigitalCurveDrawingPart> DigitalConvertDataToDrawingPart(
            AbstractCurveData data, TpcWaveformBase waveform, bool fixOnScreen)
        {
            // Uses decimal bus display with no mnemonic table.
            return DigitalConvertDataToDrawingPart(data, waveform, fixOnScreen,
                NumberSystem.Decimal, null);
        }

        /// <summary>
        /// Converts data of digital waveform to DrawingParts that can be shown on cartesian curvePlot.
        /// </summary>
        /// <param name="data">Time data to convert to DrawingParts.</param>
        /// <param name="waveform">TimeDataWaveform that will be drawn.</param>
        /// <param name="fixOnScreen">True if marker should be shown on fixed yPosition of screen.</param>
        /// <param name="numberSystem">Number system to use for bus showing in binary mode.</param>
        /// <param name="table">Mnemonics to use for decimal display in bus.</param>
        /// <returns>DrawingParts that can be shown on cartesian curvePlot.</returns>
        public static System.Collections.Generic.IList<AbstractDigitalCurveDrawingPart> DigitalConvertDataToDrawingPart(AbstractCurveData data, 
            TpcWaveformBase waveform, 
            bool fixOnScreen, NumberSystem numberSystem, MnemonicTable table)
        {
            System.Collections.Generic.IList<AbstractDigitalCurveDrawingPart> drawingPart;
            // The type checks run in this order and the first match wins, so the digital and bus
            // types are tested before plain TimeData and EnvelopeData.
            if (data is DigitalTimeData)
                drawingPart = ConvertDigitalDataToLine((DigitalTimeData)data, waveform, fixOnScreen);
            else if (data is DigitalEnvelopeData)
                drawingPart = ConvertDigitalDataToEnvelope((DigitalEnvelopeData)data, waveform, fixOnScreen);
            else if (data is BusTimeData)
                drawingPart = ConvertDigitalBusToLine((BusTimeData)data, waveform, fixOnScreen, numberSystem, table);
            else if (data is TimeData)
            {
                var timeData = (TimeData)data;
                // Values above 0.5 become 1 and all others 0. For example, 0.7 becomes 1, while
                // 0.5 and -1.0 become 0.
                var digitalData = new int[timeData.XData.Length];
                for (var i = 0; i < timeData.XData.Length; i++)
                {
                    var yVal = timeData.YData[i];
                    digitalData[i] = (yVal > 0.5 ? 1 : 0);
                }
                // Mask 0x01 marks bit 0 as the only signal, so the line converter creates one
                // part.
                var dataSignal = new DigitalTimeData(timeData.XData, digitalData, 0x01);
                drawingPart = ConvertDigitalDataToLine(dataSignal, waveform, fixOnScreen);
            }
            else if (data is EnvelopeData)
            {
                var envelopeData = (EnvelopeData)data;
                var digitalMin = new int[envelopeData.YMin.Length];
                var digitalMax = new int[envelopeData.YMax.Length];
                // The loop runs over the YMax length and indexes YMin with the same index, so both
                // arrays are expected to be equally long.
                for (var i = 0; i < envelopeData.YMax.Length; i++)
                {
                    var yMinVal = envelopeData.YMin[i];
                    var yMaxVal = envelopeData.YMax[i];
                    digitalMin[i] = (yMinVal > 0.5 ? 1 : 0);
                    digitalMax[i] = (yMaxVal > 0.5 ? 1 : 0);
                }
                var dataSignal = new DigitalEnvelopeData(envelopeData.XData, digitalMin, digitalMax, 0x01);
                drawingPart = ConvertDigitalDataToEnvelope(dataSignal, waveform, fixOnScreen);
            }
            else
                throw new ArgumentException(ResUIPlot.UnknownTypeOfData, "data");

            // Every part takes the Tag of the original input, even when thresholded data was drawn
            // in its place.
            foreach (var item in drawingPart)
                item.Tag = data.Tag;

            return drawingPart;            
        }

        private static System.Collections.Generic.List<AbstractDigitalCurveDrawingPart> ConvertDigitalBusToLine(BusTimeData data, 
            TpcWaveformBase waveform,
            bool fixOnScreen, NumberSystem numberSystem, MnemonicTable table)
        {
            System.Collections.Generic.List<AbstractDigitalCurveDrawingPart> curveParts = new System.Collections.Generic.List<AbstractDigitalCurveDrawingPart>();
            
            // Screen X values are clamped to ±10000. For example, a point that maps to 25000 is
            // drawn at 10000, which keeps far off-screen coordinates bounded.
            double[] screenTime = new double[data.XData.Length];
            for (int j = 0; j < data.XData.Length; ++j)
            {
                double xVal = waveform.XAxis.ToScreen(data.XData[j]);
                if (xVal < -10000) xVal = -10000;
                if (xVal > 10000) xVal = 10000;
                screenTime[j] = xVal;
            }

            if (fixOnScreen)
            {
                // A bus is drawn as one part, either as a fixed-height marker or in the slot of
                // bit index 0.
                var yPos = GetMarkerYPos(waveform);

                var drawingpart = new BusDrawingPart(screenTime, data.YData, yPos, MarkerHeight, numberSystem, table);
                curveParts.Add(drawingpart);
            }
            else
            {
                float yPos, height;
                GetPositionOnYAxis(0, out yPos, out height, waveform);
                var drawingpart = new BusDrawingPart(screenTime, data.YData, yPos, height, numberSystem, table);
                curveParts.Add(drawingpart);
            }

            return curveParts;
        }


        private static System.Collections.Generic.IList<AbstractDigitalCurveDrawingPart> ConvertDigitalDataToLine(DigitalTimeData data, TpcWaveformBase waveform, bool fixOnScreen)
        {
            System.Collections.Generic.List<AbstractDigitalCurveDrawingPart> curveParts = new System.Collections.Generic.List<AbstractDigitalCurveDrawingPart>();
            
            double[] screenTime = new double[data.XData.Length];
            bool stackedAndShiftedPlot = (waveform is TpcDigitalWaveform || waveform is TpcBusWaveform);

            for (int j = 0; j < data.XData.Length; ++j)
            {
                double xVal = waveform.XAxis.ToScreen(data.XData[j]);
                if (xVal < -10000) xVal = -10000;
                if (xVal > 10000) xVal = 10000;
                screenTime[j] = xVal;
            }
            if (fixOnScreen)
            {
                // The first marker sits at the waveform's marker position; each later set bit
                // moves up by _MarkerDistance.
                var yPos = GetMarkerYPos(waveform);

                // All 32 bit positions are tested; 1 << 31 gives int.MinValue, which still tests
                // bit 31 correctly.
                for (int i = 0; i < 32; ++i)
                {
                    int mask = 1 << i;
                    // Marker names come from a ';'-separated list in the amplitude metadata and
                    // are indexed by bit position.
                    var amp = waveform.DataSource.TryGetAmplitudeMetaData();
                    string[] markerNames = null;
                    if (amp != null)
                        markerNames = amp.MarkerNames.Split(';');

                    if ((data.BitMask & mask) != 0)
                    {
                        // With names "A;B", bit 0 is labelled "A", bit 1 "B", and bit 2 or any
                        // later bit "" because the list is too short.
                        string markerName = (markerNames != null) && (markerNames.Length > i) ? markerNames[i] : "";
                        // The first value of the X axis screen range, truncated to int, is passed
                        // as the part's right-hand argument.
                        int right = (int)waveform.XAxis.ScreenRange.First;
                        var drawingpart = new DigitalLineDrawingPart(screenTime, data.YData, mask, yPos, MarkerHeight, markerName, right);
                        curveParts.Add(drawingpart);

                        // Only set bits take a row. With BitMask 0b101 and a start of 184, bit 0
                        // draws at 184 and bit 2 at 178.
                        yPos -= _MarkerDistance;
                    }
                }
            }
            else
            {
                // A negative mask means bit 31 is set. The whole mask is then drawn as one part in
                // the slot of index 0 instead of one part per bit.
                if (data.BitMask < 0)
                {
                    float yPos, height;
                    GetPositionOnYAxis(0, out yPos, out height, waveform);
                    curveParts.Add(new DigitalLineDrawingPart(screenTime, data.YData, data.BitMask, yPos, height));
                }
                else
                {
                    for (int i = 0; i < 32; ++i)
                    {
                        int mask = 1 << i;
                        if ((data.BitMask & mask) != 0)
                        {
                            float yPos, height;
                            // Each set bit takes the slot of its own bit index, so unset bits
                            // leave empty slots between drawn signals.
                            GetPositionOnYAxis(i, out yPos, out height, waveform);
                            curveParts.Add(new DigitalLineDrawingPart(screenTime, data.YData, mask, yPos, height));
                        }
                    }
                }
            }
            return curveParts;
        }

        /// <summary>
        /// Works like the line converter, with YMin and YMax traces. It has no single-part branch
        /// for a negative mask, so bit 31 is always drawn as its own part.
        /// </summary>
        private static System.Collections.Generic.IList<AbstractDigitalCurveDrawingPart> ConvertDigitalDataToEnvelope(DigitalEnvelopeData data, TpcWaveformBase waveform, bool fixOnScreen)
        {
            System.Collections.Generic.List<AbstractDigitalCurveDrawingPart> curveParts = new System.Collections.Generic.List<AbstractDigitalCurveDrawingPart>();
            
            double[] screenTime = new double[data.XData.Length];
            bool stackedAndShiftedPlot = (waveform is TpcDigitalWaveform || waveform is TpcBusWaveform);

            for (int j = 0; j < data.XData.Length; ++j)
            {
                double xVal = waveform.XAxis.ToScreen(data.XData[j]);
                if (xVal < -10000) xVal = -10000;
                if (xVal > 10000) xVal = 10000;
                screenTime[j] = xVal;
            }
            if (fixOnScreen)
            {
                var yPos = GetMarkerYPos(waveform);

                for (int i = 0; i < 32; ++i)
                {
                    int mask = 1 << i;

                    // Marker names are split the same way as in the line converter.
                    var amp = waveform.DataSource.TryGetAmplitudeMetaData();
                    string[] markerNames = null;
                    if (amp != null)
                        markerNames = amp.MarkerNames.Split(';');

                    if ((data.BitMask & mask) != 0)
                    {
                        string markerName = (markerNames != null) && (markerNames.Length > i) ? markerNames[i] : "";
                        int right = (int)waveform.XAxis.ScreenRange.First;
                        var drawingpart = new DigitalEnvelopeDrawingPart(screenTime, data.YMin, data.YMax, mask, yPos, MarkerHeight, markerName, right);
                        curveParts.Add(drawingpart);
                    
                        yPos -= _MarkerDistance;
                    }
                }
            }
            else
            {
                // Each set bit is placed at the slot of its bit index, offset by the band's marker
                // index inside GetPositionOnYAxis.
                for (int i = 0; i < 32; ++i)
                {
                    int mask = 1 << i;
                    if ((data.BitMask & mask) != 0)
                    {
                        float yPos, height;
                        GetPositionOnYAxis(i, out yPos, out height, waveform);
                        curveParts.Add(new DigitalEnvelopeDrawingPart(screenTime, data.YMin, data.YMax, mask, yPos, height));
                    }
                }
            }
            return curveParts;
        }
        #endregion

        #region YPositions
        /// <summary>
        /// Returns offset and height of rectangles that represent digital signals on waveform.
        /// </summary>
        /// <param name="waveform">Waveform where the scaling is wanted.</param>
        /// <param name="yPos">OffsetY.</param>
        /// <param name="height">Height of there signals.</param>
        public static void GetPositionOnYAxis(TpcWaveformBase waveform, out float yPos, out float height)
        {
            // Passes index -1. For non-stacked waveforms the slot used is the band's marker index
            // minus one; for digital and bus waveforms the index is ignored.
            GetPositionOnYAxis(-1, out yPos, out height, waveform);
        }

        /// <summary>
        /// Computes the screen bottom and height of one signal slot. Slot n spans axis values
        /// -n*8.5 up to -n*8.5+MarkerShift.
        /// </summary>
        private static void GetPositionOnYAxis(int index, out float yPos, out float height, TpcWaveformBase waveform)
        {
            var container = waveform.Container;
            var band = container as HorizontalBand;
            bool stackedAndShiftedPlot = (waveform is TpcDigitalWaveform || waveform is TpcBusWaveform);

            // Only waveforms inside a HorizontalBand can be placed; any other container throws.
            if (band == null)
                throw new InvalidOperationException();

            // Digital and bus waveforms use GetMarkerPlusIndex. Other waveforms use
            // GetMarkerIndex2, which differs from the GetMarkerIndex that GetMarkerYPos uses.
            var markerIndex = stackedAndShiftedPlot ? band.GetMarkerPlusIndex(waveform) : band.GetMarkerIndex2(waveform);

            double yTop, yBottom;
            if (stackedAndShiftedPlot)
            {
                // The bit index plays no part here, so every bit of a digital or bus waveform gets
                // the same slot.
                yBottom = waveform.YAxis.ToScreen(- markerIndex * 8.5);
                yTop = waveform.YAxis.ToScreen(- markerIndex * 8.5 + MarkerShift);
            }
            else
            {
                // The bit index is added to the band's slot. For example, marker index 1 and bit 2
                // give slot 3, spanning -25.5 to -19.
                index += markerIndex;

                yBottom = waveform.YAxis.ToScreen(- index * 8.5);
                yTop = waveform.YAxis.ToScreen(- index * 8.5 + MarkerShift);
            }
            // height is the screen bottom minus the screen top, so it is positive when the Y axis
            // maps larger values to smaller screen y.
            yPos = (float)yBottom;
            height = (float)(yBottom - yTop);
        }

        public static float GetMarkerYPos(TpcWaveformBase waveform)
        {
            var container = waveform.Container;
            var band = container as HorizontalBand;
            if (band == null)
                throw new InvalidOperationException();
            bool stackedAndShiftedPlot = (waveform is TpcDigitalWaveform || waveform is TpcBusWaveform);
            var markerIndex = stackedAndShiftedPlot ? band.GetMarkerPlusIndex(waveform) : band.GetMarkerIndex(waveform);
            // Steps down from the top of the Y screen range. For example, with ScreenRange.First
            // 200 and marker index 2, this returns 200 - 4 - 12 = 184.
            return (float)(waveform.YAxis.ScreenRange.First - 4 - markerIndex * _MarkerDistance);
        }

        /// <summary>
        /// Gives the axis range that fits the requested number of 8.5-unit slots. For example, 4
        /// gives [0, -34].
        /// </summary>
        public static double[] GetYAxisRange(int nrOfMarkersToShow)
        {
            double[] yAxisRange = new double[2];
            yAxisRange[0] = 0.0;
            yAxisRange[1] = - nrOfMarkersToShow * 8.5;
            return yAxisRange;
        }
        #endregion

        /// <summary>
        /// Test if line drawed from points pass x.
        /// </summary>
        /// <param name="points">Points that describe line to check.</param>
        /// <param name="point">Point to test.</param>
        /// <returns>True if point is inside otherwise false.</returns>
        public static bool LineContainsPoint(PointF[] points, PointF point)
        {
            // Widening the path with a 4-pixel pen makes points within about 2 pixels of a segment
            // count as hits.
            using (Pen pen = new Pen(Brushes.Black, 4))
            {
                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    path.AddLines(points);
                    path.Widen(pen);
                    return path.IsVisible(point);
                }
            }
        }

        /// <summary>
        /// Finds first point in array of points that have x value bigger then indicated.
        /// </summary>
        /// <param name="points">Point array to search in. Should not be null.</param>
        /// <param name="x">X position of line.</param>
        /// <returns>The searched index or -1 if not found.</returns>
        public static int FindNearestPoint(PointF[] points, float x)
        {
            // Returns the first index whose X is strictly greater than x. For X values 1, 3, 5, x
            // = 3 gives 2, and x = 5 gives -1.
            for (int i = 0; i < points.Length; ++i)
            {
                var point = points[i];
                if (point.X > x)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Analyzes a list of single signals to build one bus down.
        /// </summary>
        /// <param name="signals">List of signals to use.</param>
        /// <param name="isMsb">True if bit with index zero is most significant (true for reverse indexed buses).</param>
        /// <returns>The (non-floating) bus data. Or null if Signals are not compatible.</returns>
        public static int[] AnalyzeSignals(System.Collections.Generic.List<int[]> signals, bool isMsb)
        {
            // Every signal must have the same length as the first one; any mismatch returns null.
            int length = -1;
            foreach (var signal in signals)
            {
                if (length < 0)
                    length = signal.Length;
                else if (length != signal.Length)
                    return null;
            }

            int[] data = new int[length];

            // Each sample packs signal j into bit j, or into bit Count-1-j when isMsb is true. For
            // example, signals [1,0], [1,1], [0,1] give 3 and 6, or 6 and 3 when isMsb is true.
            for (int i = 0; i < length; i++)
            {
                if (!isMsb)
                {
                    for (int j = 0; j < signals.Count; j++)
                        data[i] |= signals[j][i] << j;
                }
                else 
                {
                    for (int j = 0; j < signals.Count; j++)
                        data[i] |= signals[j][i] << (signals.Count - 1 - j);
                }
            }
            return data;
        }

        /// <summary>
        /// Returns null for an empty list. Otherwise each signal is reduced to one 0/1 trace and
        /// packed into bus values.
        /// </summary>
        public static AbstractCurveData AnalyzeSignals(System.Collections.Generic.List<AbstractCurveData> signals, bool isMsb)
        {
            if (signals.Count == 0)
                return null;

            System.Collections.Generic.List<int[]> digitals = new System.Collections.Generic.List<int[]>();
            double[] xData = null;
            
            for (int i = 0; i < signals.Count; i++)
            {
                AbstractCurveData curveData = signals[i];
                if (curveData is DigitalTimeData)
                {
                    DigitalTimeData signal = ((DigitalTimeData)curveData);
                    int[] vals = signal.GetDigitalData();
                    digitals.Add(vals);
                    // xData ends up holding the X values of the last signal in the list, which are
                    // used for the whole bus.
                    xData = signal.XData;
                }
                else
                {
                    // Each entry that is not DigitalTimeData is cast to DigitalEnvelopeData, and
                    // its maximum trace stands for the signal.
                    DigitalEnvelopeData signal = ((DigitalEnvelopeData)curveData);
                    int[] vals = signal.GetDigitalMax();
                    digitals.Add(vals);
                    xData = signal.XData;
                }
            }

            // busData is null when the signals differ in length, and that null is passed to
            // BusTimeData as given.
            int[] busData = AnalyzeSignals(digitals, isMsb);

            BusTimeData data = new BusTimeData(xData, busData);

            return data;
        }
    }
}
