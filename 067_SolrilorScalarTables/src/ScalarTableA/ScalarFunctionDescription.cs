using Solrilor.ScalarTables.Common;
using Solrilor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.ScalarTables.ScalarTableA
{
    public class ScalarFunctionDescription
    {
        /// <summary>
        /// Shared placeholder entry; it has no calculator, so CreateFunctionCalculator returns null
        /// for it. It heads both lists.
        /// </summary>
        public static ScalarFunctionDescription NoneFunc = new ScalarFunctionDescription(
            "None", 
            "None",
            ScalarTables.ResScalarFunctions.None,
            "*",
            SFuncID.None,
            null);

        /// <summary>
        /// Entries offered for spectrum traces. Only the Cursor Amplitude entry is tagged
        /// ScalarType.FFT; the others keep the default None.
        /// </summary>
        private static ScalarFunctionDescription[] functionListFFT = new ScalarFunctionDescription[] 
        {
            NoneFunc,
            new ScalarFunctionDescription("Cursor Amplitude",
                "{0}",
                ResScalarFunctions.AmplitudeAtCursorA,
                "*",
                SFuncID.Cursor_Readout,
                new SFuncParam[] { new SFuncParam("Cursor","", 'A')},
                ScalarType.FFT,
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var amp = new ScalarTables.Common.CursorAmplitude();
                    amp.Parameters[0].Value = parameters[0];
                    return amp;
                }),

            new ScalarFunctionDescription("Cursor Delta Amplitude",
                "{0}-{1}", 
                ResScalarFunctions.AmplitudeDifferenceBetweenCursors,
                "*",
                SFuncID.Cursor_Difference_Value,
                new SFuncParam[] { new SFuncParam("Cursor 1","",'B'), new SFuncParam("Cursor 2", "", 'A') },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var amp = new ScalarTables.Common.CursorDeltaAmplitude();
                    amp.Parameters[0].Value = parameters[0];
                    amp.Parameters[1].Value = parameters[1];
                    return amp;
                }),

            new ScalarFunctionDescription("Cursor Ratio Amplitude", 
                "{0}/{1}",
                ResScalarFunctions.AmplitudeRatio,
                "dB",
                SFuncID.Cursor_Ratio,
                new SFuncParam[] { new SFuncParam("Cursor 1","",'B'), new SFuncParam("Cursor 2", "", 'A') },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var ratio = new ScalarTables.Common.CursorAmplitudeRatio();
                    ratio.Parameters[0].Value = parameters[0];
                    ratio.Parameters[1].Value = parameters[1];
                    return ratio;
                }),

            new ScalarFunctionDescription("Cursor Position", 
                "Frq({0})",
                ResScalarFunctions.PositionOfCursorA,
                "Hz",
                SFuncID.Cursor_Position_FFT,
                new SFuncParam[] { new SFuncParam("Cursor", "",'A') },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var pos = new ScalarTables.Common.FFTCursorPosition();
                    pos.Parameters[0].Value = parameters[0];
                    return pos;
                }),

            new ScalarFunctionDescription("Cursor Delta Position", 
                "Frq({0})-Frq({1})",
                ResScalarFunctions.PositionDifferenceBetweenCursors,
                "Hz",
                SFuncID.Cursor_Difference_Position_FFT,
                new SFuncParam[] { new SFuncParam("Cursor 1","",'B'), new SFuncParam("Cursor 2", "", 'A') },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var pos = new ScalarTables.Common.FFTCursorDeltaPosition();
                    pos.Parameters[0].Value = parameters[0];
                    pos.Parameters[1].Value = parameters[1];
                    return pos;
                }),

            new ScalarFunctionDescription("Frequency at Maximum", 
                "FrqMax", 
                ResScalarFunctions.FrequencyAtMax,
                "Hz",
                SFuncID.FrqAtMax_FFT,
                (a,b,c,d,e) => new ScalarTables.Common.FFTCursorFrqAtMax()),
            new ScalarFunctionDescription("Maximum",
                "Max",
                "*",
                SFuncID.Maximum,
                (a,b,c,d,e) => new ScalarTables.Common.Maximum())

        };

        /// <summary>
        /// User defined scalar functions
        /// </summary>
        public static List<ScalarFunctionDescription> UserSpecificScalarFunctions = new List<ScalarFunctionDescription>();

        /// <summary>
        /// Entries offered for time traces. The unit strings are templates: '*' is the Y unit and
        /// '#' the X unit, replaced in ApplyUnit.
        /// </summary>
        private static ScalarFunctionDescription[] functionListYT = new ScalarFunctionDescription[]
        {
            NoneFunc,
            new ScalarFunctionDescription("Abs.Max", 
                "AbsMax", 
                ScalarTables.ResScalarFunctions.AbsoluteMaximum,
                "*",
                SFuncID.Abs_Max,
                (a,b,c,d,e) => new ScalarTables.Common.AbsoluteMaximum()),
            new ScalarFunctionDescription("Minimum",
                "Min", 
                "*",
                SFuncID.Minimum,
                (a,b,c,d,e) => new ScalarTables.Common.Minimum()),
            new ScalarFunctionDescription("Maximum", 
                "Max", 
                "*", 
                SFuncID.Maximum, 
                (a,b,c,d,e) => new ScalarTables.Common.Maximum()),
            new ScalarFunctionDescription("Peak-Peak", 
                "PP", 
                ScalarTables.ResScalarFunctions.DifferenceBetweenMaximumAndMinimum, 
                "*", 
                SFuncID.Peak_Peak,
                (a,b,c,d,e) => new ScalarTables.Common.PeakPeak()),
            new ScalarFunctionDescription("Overshoot+","OvrSht+", "%", SFuncID.Overshoot_pos,
                (a,b,c,d,e) => new ScalarTables.Common.OvershootPos()),
            new ScalarFunctionDescription("Overshoot-","OvrSht-", "%", SFuncID.Overshoot_neg,
                (a,b,c,d,e) => new ScalarTables.Common.OvershootNeg()),

            new ScalarFunctionDescription("RMS", 
                "RMS", 
                ScalarTables.ResScalarFunctions.RootMeanSquareQuadraticMean, 
                "*", 
                SFuncID.RMS,
                (a,b,c,d,e) => new ScalarTables.Common.RMS()),
            new ScalarFunctionDescription("Mean", 
                "Mean", 
                ScalarTables.ResScalarFunctions.Mean, 
                "*", 
                SFuncID.Mean,
                (a,b,c,d,e) => new ScalarTables.Common.Mean()),
            new ScalarFunctionDescription("Rectified Mean", "Rect", 
                ScalarTables.ResScalarFunctions.RectifiedAverage, 
                "*", 
                SFuncID.Rect, 
                (baseLine,hysteresis,parameters,parametersCheckbox, colWfmData) => new ScalarTables.Common.RectifiedMean()),
            new ScalarFunctionDescription("Rightmost Value", 
                "RVal", 
                ScalarTables.ResScalarFunctions.TheRightmostVisibleValueOfTheTrace, 
                "*", 
                SFuncID.RightmostValue, 
                (baseLine,hysteresis,parameters,parametersCheckbox, colWfmData) => new ScalarTables.Common.RightMostValue()),
            
            new ScalarFunctionDescription("StdDev", "SDev", "Standard Deviation", "*", SFuncID.StdDev,
                (a,b,c,d,e) => new ScalarTables.Common.StdDev()),
            new ScalarFunctionDescription("Delta", "Dta({4})", "Delta", "", SFuncID.Delta, 
                new SFuncParam[] { new SFuncWaveformParam(ScalarTables.ResScalarFunctions.ReferenceWaveform) }, 
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) => 
                {
                    var delta = new ScalarTables.Common.Delta();
                    // The reference waveform chosen through the SFuncWaveformParam is handed to
                    // the calculator; it may be null if none was selected.
                    delta.RefTrace = colWfmData;
                    return delta;   
                }),
            new ScalarFunctionDescription("Time at Minimum", "TMin", "Time at Minimum", "#", SFuncID.TMin, 
                (a,b,c,d,e) => new ScalarTables.Common.TimeAtMinimum()),
            new ScalarFunctionDescription("Time at Maximum", "TMax", "Time at Maximum", "#", SFuncID.TMax, 
                (a,b,c,d,e) => new ScalarTables.Common.TimeAtMaximum()),
            new ScalarFunctionDescription("Frequency", "Freq", "1/#", SFuncID.Frequency, 
                (a,b,c,d,e) => new ScalarTables.Common.Frequency()),
            new ScalarFunctionDescription("Period", "Per", "#", SFuncID.Period, 
                (a,b,c,d,e) => new ScalarTables.Common.Period()),
            new ScalarFunctionDescription("Number of Periods", "NPer", 
                "", SFuncID.NumPeriods, 
                (a,b,c,d,e) => new ScalarTables.Common.NumberOfPeriods()),
            new ScalarFunctionDescription("Rise/Fall time", "Slp{0}/{1}", ScalarTables.ResScalarFunctions.TimeBetweenPassageOfLevel1And2, "#", SFuncID.Rise_Fall_time, 
                new SFuncParam[] { new SFuncParam("Level 1", "%", 10.0), new SFuncParam("Level 2", "%", 90.0) }, 
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) => 
                {
                    var riseFallCalc = new ScalarTables.Common.RiseFallTime();
                    // The cast unboxes the object, so parameters[0] must hold a boxed double. Any
                    // other boxed type throws InvalidCastException.
                    riseFallCalc.Parameters[0].Value = (double)parameters[0];
                    riseFallCalc.Parameters[1].Value = (double)parameters[1];
                    return riseFallCalc;   
                }),

            new ScalarFunctionDescription("Settling time", "Tset", "Settling time", "#", SFuncID.Settling_time, 
                new SFuncParam[] { new SFuncParam("Start-Level", "%", 10.0), new SFuncParam("Endvalue 2", "%", 90.0) }, 
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) => 
                {
                    var riseFallCalc = new ScalarTables.Common.SettlingTime();
                    // Same rule as for rise/fall time: both parameters must be boxed doubles, in
                    // Start-Level then Endvalue order.
                    riseFallCalc.Parameters[0].Value = (double)parameters[0];
                    riseFallCalc.Parameters[1].Value = (double)parameters[1];
                    return riseFallCalc;   
                }),
            new ScalarFunctionDescription("Pulse Width (pos)", "PWpos", ScalarTables.ResScalarFunctions.PositivePulseWidth, "#", SFuncID.Pulse_Width_pos, 
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) => 
                {
                    var pulseWidthPos = new ScalarTables.Common.PulseWidthPos();
                    // This entry declares no waveform parameter, yet it still forwards colWfmData,
                    // so the trace the caller passes is used as given.
                    pulseWidthPos.RefTrace = colWfmData;
                    return pulseWidthPos;
                }),
            new ScalarFunctionDescription("Pulse Width (neg)", "PWneg", 
                ScalarTables.ResScalarFunctions.NegativePulseWidth, "#", SFuncID.Pulse_Width_neg, 
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) => 
                {
                    var pulseWidthNeg = new ScalarTables.Common.PulseWidthNeg();
                    pulseWidthNeg.RefTrace = colWfmData;
                    return pulseWidthNeg;
                }),
            new ScalarFunctionDescription("Duty Cycle", "DtyCle", ScalarTables.ResScalarFunctions.DutyCycle, "%", SFuncID.Duty_Cycle, 
                (a,b,c,d,e) => new ScalarTables.Common.DutyCycle()),
            new ScalarFunctionDescription("Phase", "Phase({4})", "Phase", "°", SFuncID.Phase, 
                new SFuncParam[] { new SFuncWaveformParam(ScalarTables.ResScalarFunctions.ReferenceWaveform) }, 
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var phase = new ScalarTables.Common.Phase();
                    phase.RefTrace = colWfmData;
                    return phase;
                }),
            
            new ScalarFunctionDescription("RMS Periodic", "RMSP", ScalarTables.ResScalarFunctions.RMSOverOnePeriod, "*", SFuncID.RMS_Period,
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) => 
                {
                    var rmsp = new ScalarTables.Common.RMSPeriodic();
                    rmsp.RefTrace = colWfmData;
                    return rmsp;
                }),
            new ScalarFunctionDescription("Mean Periodic", "MeanP", ScalarTables.ResScalarFunctions.AverageOverOnePeriod, "*", SFuncID.Mean_Period,
                (a,b,c,d,e) => new ScalarTables.Common.MeanPeriodic()),
            new ScalarFunctionDescription("Rectified Mean Periodic", "RectP", ScalarTables.ResScalarFunctions.RectifiedAverageOverOnePeriod, "*", SFuncID.Rect_Period, 
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var rmep = new ScalarTables.Common.RectifiedMeanPeriodic();
                    rmep.RefTrace = colWfmData;
                    return rmep;
                }),
            new ScalarFunctionDescription("Crest Factor Periodic", "CFP", ScalarTables.ResScalarFunctions.CrestFactorPeakToAverageRatio, "", SFuncID.Crest_Factor_Period,
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var cfp = new ScalarTables.Common.CrestFactorPeriodic();
                    cfp.RefTrace = colWfmData;
                    return cfp;
                }),
            new ScalarFunctionDescription("StdDev Periodic", "SDevP", "Standard Deviation over Periods", "*", SFuncID.StdDev_Period, 
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) => 
                {
                    var stdp = new ScalarTables.Common.StdDevPeriodic();
                    stdp.RefTrace = colWfmData;
                    return stdp;
                }),

            new ScalarFunctionDescription("Cursor Amplitude", 
                "{0}", 
                ScalarTables.ResScalarFunctions.AmplitudeAtCursorA,
                "*",
                SFuncID.Cursor_Readout,
                new SFuncParam[] { new SFuncParam("Cursor","", 'A') },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var amp = new ScalarTables.Common.CursorAmplitude();
                    // The value is copied as an object without a cast, so whatever type the dialog
                    // stores for the cursor passes through unchanged.
                    amp.Parameters[0].Value = parameters[0];
                    return amp;
                }),

            new ScalarFunctionDescription("Cursor Delta Amplitude", 
                "{0}-{1}", 
                ScalarTables.ResScalarFunctions.AmplitudeDifferenceBetweenCursors,
                "*",
                SFuncID.Cursor_Difference_Value,
                new SFuncParam[] { new SFuncParam("Cursor 1","", 'B'), new SFuncParam("Cursor 2","", 'A') },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var amp = new ScalarTables.Common.CursorDeltaAmplitude();
                    // Parameter 0 is cursor B and parameter 1 is cursor A, matching the SFuncParam
                    // order declared above.
                    amp.Parameters[0].Value = parameters[0];
                    amp.Parameters[1].Value = parameters[1];
                    return amp;
                }),

            new ScalarFunctionDescription("Cursor Position", 
                "T{0}", 
                ScalarTables.ResScalarFunctions.PositionOfCursorA,
                "#",
                SFuncID.Cursor_Position,
                new SFuncParam[] { new SFuncParam("Cursor", "",'A') },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var pos = new ScalarTables.Common.CursorPosition();
                    pos.Parameters[0].Value = parameters[0];
                    return pos;
                }),

            new ScalarFunctionDescription("Cursor Delta Position", 
                "T{0}-T{1}",
                ScalarTables.ResScalarFunctions.PositionDifferenceBetweenCursors,
                "#",
                SFuncID.Cursor_Difference_Position,
                new SFuncParam[] { new SFuncParam("Cursor 1", "", 'B'), new SFuncParam("Cursor 2","", 'A') },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var pos = new ScalarTables.Common.CursorDeltaPosition();
                    pos.Parameters[0].Value = parameters[0];
                    pos.Parameters[1].Value = parameters[1];
                    return pos;
                }),

            new ScalarFunctionDescription("Apparent Power", 
                "Papp({4})", 
                "Apparent Power", 
                "*", 
                SFuncID.ApparentPower, 
                new SFuncParam[] { new SFuncWaveformParam(ScalarTables.ResScalarFunctions.ReferenceWaveform) },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                    {
                        var power = new ScalarTables.Common.ApparentPower();
                        power.RefTrace = colWfmData;
                        return power;
                    }),
            new ScalarFunctionDescription("Cos(phi)", "CosPhi({4})", "Cos(phi)", "", SFuncID.Cos_phi, 
                new SFuncParam[] { new SFuncWaveformParam(ScalarTables.ResScalarFunctions.ReferenceWaveform) },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                    {
                        var cos = new ScalarTables.Common.Cos_phi();
                        cos.RefTrace = colWfmData;
                        return cos;
                    }),
            new ScalarFunctionDescription("Real Power", 
                "Preal({4})", 
                "Real Power", 
                "*", 
                SFuncID.RealPower, 
                new SFuncParam[] { new SFuncWaveformParam(ScalarTables.ResScalarFunctions.ReferenceWaveform) },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                    {
                        var power = new ScalarTables.Common.RealPower();
                        power.RefTrace = colWfmData;
                        return power;
                    }),
            new ScalarFunctionDescription("Reactive Power", 
                "Preact({4})", 
                "Reactive Power", 
                "*", 
                SFuncID.ReactivePower, 
                new SFuncParam[] { new SFuncWaveformParam(ScalarTables.ResScalarFunctions.ReferenceWaveform) },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                    {
                        var power = new ScalarTables.Common.ReactivePower();
                        power.RefTrace = colWfmData;
                        return power;
                    }),
            new ScalarFunctionDescription("Power Factor", 
                "PF({4})", 
                "Power Factor", 
                "", 
                SFuncID.Power_Factor, 
                new SFuncParam[] { new SFuncWaveformParam(ScalarTables.ResScalarFunctions.ReferenceWaveform) },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                    {
                        var power = new ScalarTables.Common.PowerFactor();
                        power.RefTrace = colWfmData;
                        return power;
                    }

                    ),
            new ScalarFunctionDescription("Fundamental Power", 
                "FP({4},{0})", 
                "The Power on a specified frequency",
                "*", 
                SFuncID.FundamentalPower, 
                new SFuncParam[] { new SFuncWaveformParam(ResScalarFunctions.ReferenceWaveform) },
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                    {
                        var power = new ScalarTables.Common.FundamentalPower();
                        power.RefTrace = colWfmData;
                        return power;
                    }

                    ),
            new ScalarFunctionDescription("Crest Factor" , "CF",
                ScalarTables.ResScalarFunctions.CrestFactorPeakToAverageRatio,
                "", SFuncID.Crest_Factor,
                (a,b,c,d,e) => new ScalarTables.Common.CrestFactor()),
            new ScalarFunctionDescription("Total Harmonic Distortion",
                 "THD", "%", SFuncID.Total_Harmonic_Distortion,
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                    {
                        var power = new ScalarTables.Common.TotalHarmonicDistortion();
                        power.RefTrace = colWfmData;
                        return power;
                    }

                    ),
            new ScalarFunctionDescription("Trigger Real Time", 
                "TriggerRT", 
                "Time at Trigger", 
                "#", 
                SFuncID.TTrigger, 
                (a,b,c,d,e) => new ScalarTables.Common.TimeAtTrigger()),
            new ScalarFunctionDescription("Slope", "Slope", "*/#", SFuncID.Slope, 
                (a,b,c,d,e) => new ScalarTables.Common.Slope()),
            new ScalarFunctionDescription("Slope (Lin. Regr.)", "SlopeL", 
                "*/#", 
                SFuncID.Slope_LinearRegression,
                (a,b,c,d,e) => new ScalarTables.Common.SlopeLinearRegression()),
            new ScalarFunctionDescription("OverFlow", "OverFlow", "", SFuncID.OverFlow,
                (a,b,c,d,e) => new ScalarTables.Common.OverFlow()),
            new ScalarFunctionDescription("UnderFlow", "UnderFlow", "", SFuncID.UnderFlow,
                (a,b,c,d,e) => new ScalarTables.Common.UnderFlow()),
            new ScalarFunctionDescription("Area", "Area", ScalarTables.ResScalarFunctions.Area, "*·#", SFuncID.Area,
                (a,b,c,d,e) => new ScalarTables.Common.Area()),
            new ScalarFunctionDescription("Energy", "Energy", ScalarTables.ResScalarFunctions.Energy, "*²·#", SFuncID.Energy,
                (a,b,c,d,e) => new ScalarTables.Common.Energy()),
            new ScalarFunctionDescription("Cadence", "Cad", ScalarTables.ResScalarFunctions.Cadence, "1/min", SFuncID.Cadence,
                (a,b,c,d,e) => new ScalarTables.Common.Cadence()),

            new ScalarFunctionDescription("Number of Blocks", "NBlks", 
                "", SFuncID.NumBlocks, 
                (a,b,c,d,e) => new ScalarTables.Common.NumberOfBlocks()),
            new ScalarFunctionDescription("Number of Triggers", "NTrig", 
                "", SFuncID.NumTriggers, 
                (a,b,c,d,e) => new ScalarTables.Common.NumberOfTriggers()),
            new ScalarFunctionDescription("TxLeft", 
                "TxLeft", 
                "Time Cross Left", 
                "s", 
                SFuncID.TxLeft, 
                new SFuncParam[] { new SFuncParam("Level","",10.0), 
                    new SFuncCheckBoxParam(ScalarTables.ResScalarFunctions.PhysicalValue),
                    new SFuncCheckBoxParam(ScalarTables.ResScalarFunctions.AbsMax)}, 
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var txLeft = new ScalarTables.Common.TxLeft();
                    txLeft.Parameters[0].Value = (double)parameters[0];
                    txLeft.Parameters[1].Value = parametersCheckbox[0];
                    txLeft.Parameters[2].Value = parametersCheckbox[1];
                    return txLeft;
                }),
            new ScalarFunctionDescription("TxRight", 
                "TxRight", 
                "Time Cross Right", 
                "s", 
                SFuncID.TxRight, 
                new SFuncParam[] { new SFuncParam("Level","", 10.0),  
                    new SFuncCheckBoxParam(ScalarTables.ResScalarFunctions.PhysicalValue),
                    new SFuncCheckBoxParam(ScalarTables.ResScalarFunctions.AbsMax)}, 
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var txRight = new ScalarTables.Common.TxRight();
                    txRight.Parameters[0].Value = (double)parameters[0];
                    txRight.Parameters[1].Value = parametersCheckbox[0];
                    txRight.Parameters[2].Value = parametersCheckbox[1];
                    return txRight;
                }),
            new ScalarFunctionDescription("Velocity", "Vel", 
                ScalarTables.ResScalarFunctions.Velocity, 
                "m/s", 
                SFuncID.Velocity, 
                new SFuncParam[] { new SFuncParam(ScalarTables.ResScalarFunctions.SensorDistance,"m", 1.0)},
                (baseLine,hysteresis,parameters,parametersCheckbox,colWfmData) =>
                {
                    var velcalc = new ScalarTables.Common.Velocity();
                    // The sensor distance must arrive as a boxed double, or the unboxing cast
                    // throws.
                    velcalc.Parameters[0].Value = (double)parameters[0];
                    return velcalc;   
                }),
        };

    /// <summary>
    /// The final list of scalar function to display in control for the YT case.
    /// Used for a query in the scalar table A
    /// </summary>
    public static ScalarFunctionDescription[] FunctionListYT
    {
        get
        {
            return functionListYT;
        }
    }

    /// <summary>
    /// The final list of scalar function to display in control for the FFT case.
    /// Used for a query in the scalar table A
    /// </summary>
    public static ScalarFunctionDescription[] FunctionListFFT
    {
        get
        {
            return functionListFFT;
        }
    }

    /// <summary>
    /// The final list of functions in groups
    /// </summary>
    private static List<SFuncGroup> _groups = new List<SFuncGroup>(
            new SFuncGroup[]{
                new SFuncGroup("Vertical", new SFuncID[] {
                    SFuncID.Minimum,
                    SFuncID.Maximum,
                    SFuncID.Abs_Max,
                    SFuncID.Delta,
                    SFuncID.Peak_Peak,
                    SFuncID.Overshoot_neg,
                    SFuncID.Overshoot_pos,
                    SFuncID.RMS,
                    SFuncID.RMS_Period,
                    SFuncID.Mean,
                    SFuncID.Mean_Period,
                    SFuncID.Rect,
                    SFuncID.Rect_Period,
                    SFuncID.RightmostValue,
                    SFuncID.StdDev,
                    SFuncID.StdDev_Period }),
                new SFuncGroup("Horizontal", new SFuncID[] {
                    SFuncID.TMax,
                    SFuncID.TMin,
                    SFuncID.Frequency,
                    SFuncID.Period,
                    SFuncID.NumPeriods,
                    SFuncID.Rise_Fall_time,
                    SFuncID.Settling_time,
                    SFuncID.Pulse_Width_neg,
                    SFuncID.Pulse_Width_pos,
                    SFuncID.Duty_Cycle,
                    SFuncID.Phase }),
                new SFuncGroup("Periodic", new SFuncID[] {
                    SFuncID.Crest_Factor_Period,
                    SFuncID.Rect_Period,
                    SFuncID.RMS_Period,
                    SFuncID.StdDev_Period,
                    SFuncID.Mean_Period }),
                new SFuncGroup("Cursor", new SFuncID[] {
                    SFuncID.Cursor_Difference_Position,
                    SFuncID.Cursor_Difference_Value,
                    SFuncID.Cursor_Position,
                    SFuncID.Cursor_Readout }),
                new SFuncGroup("Power", new SFuncID[] {
                    SFuncID.ApparentPower,
                    SFuncID.Power_Factor,
                    SFuncID.ReactivePower,
                    SFuncID.RealPower,
                    SFuncID.FundamentalPower,
                    SFuncID.RMS,
                    SFuncID.RMS_Period,
                    SFuncID.Total_Harmonic_Distortion,
                    SFuncID.Phase,
                    SFuncID.Cos_phi,
                    SFuncID.Crest_Factor,
                    SFuncID.Crest_Factor_Period }),
                new SFuncGroup("Misc", new SFuncID[] {
                    SFuncID.Area,
                    SFuncID.Cadence,
                    SFuncID.Energy,
                    SFuncID.NumBlocks,
                    SFuncID.NumTriggers,
                    SFuncID.OverFlow,
                    SFuncID.Slope,
                    SFuncID.Slope_LinearRegression,
                    SFuncID.Text,
                    SFuncID.FormulaVariable,
                    SFuncID.TTrigger,
                    SFuncID.TxLeft,
                    SFuncID.TxRight,
                    SFuncID.UnderFlow,
                    SFuncID.Velocity,
                    SFuncID.None })});

    /// <summary>
    /// Gets or sets the list of groups
    /// </summary>
    public static List<SFuncGroup> Groups
    {
        get { return _groups; }
        // The setter replaces the whole group list; menus built from Groups see the new list only
        // if they read it afterwards.
        set { _groups = value; }
    }

    /// <summary>
    /// checks which scalar function are enabled
    /// </summary>
    /// <param name="id">The id of a scalar function</param>
    /// <returns>true, if enabled</returns>
    public static bool IsFunctionEnabled(SFuncID id)
    {
        // The listed IDs are hidden only in the MaterialModelling application version; every other
        // ID, and every other version, reports enabled.
        switch (id)
        {
            case SFuncID.Text:
            case SFuncID.TTrigger:
            case SFuncID.FundamentalPower:
            case SFuncID.Slope:
            case SFuncID.Slope_LinearRegression:
            case SFuncID.Rise_Fall_time:
            case SFuncID.Settling_time:
            case SFuncID.OverFlow:
            case SFuncID.UnderFlow:
            case SFuncID.Overshoot_pos:
            case SFuncID.Overshoot_neg:
            case SFuncID.Pulse_Width_pos:
            case SFuncID.Pulse_Width_neg:
            case SFuncID.Duty_Cycle:
            case SFuncID.Cos_phi:
            case SFuncID.Power_Factor:
            case SFuncID.Crest_Factor:
            case SFuncID.Crest_Factor_Period:
            case SFuncID.TxLeft:
            case SFuncID.TxRight:
            case SFuncID.Cadence:
            case SFuncID.Velocity:
            case SFuncID.NumBlocks:
            case SFuncID.NumTriggers:
            case SFuncID.ApparentPower:
            case SFuncID.RealPower:
            case SFuncID.ReactivePower:
            case SFuncID.StdDev:
            case SFuncID.StdDev_Period:
            case SFuncID.FormulaVariable:
                // Decided on each call from the application version singleton, so the result
                // follows the running version, not the IsEnabled flag of any entry.
                if (ApplicationVersion.Instance.VersionType == Solrilor.Utils.ApplicationVersionType.MaterialModelling)
                    return false;
                else
                    return true;

            default:
                return true;
        }
    }

    /// <summary>
    /// Creates <see cref="ScalarFunctionDescription"/>, which is an object that
    /// contains all useful information about a scalar funcion to work with.
    /// </summary>
    /// <param name="name"> The full name of the scalar function</param>
    /// <param name="unit"> Unit of scalar function</param>
    /// <param name="id"> An unique number of the scalar function. The ID defines the scalar function.</param>
    /// <param name="calculatorDelegate"> A function that is intern called to create an object of type 
    /// <see cref="ScalarFunction"/>, which performs the calculation of the scalar function
    /// </param>
    /// <param name="isEnabled"> Indicates whether the scalar function is enabled or not</param>
    internal ScalarFunctionDescription(
        string name,
        string unit,
        SFuncID id,
        CreateFunctionCalculatorDelegate calculatorDelegate,
        bool isEnabled)
        : this(name, unit, id, calculatorDelegate)
    {
        _isEnabled = isEnabled;
    }

    /// <summary>
    /// parameters and parametersCheckbox are indexed by the entry's parameter order, and colWfmData
    /// is the reference waveform for entries that take one.
    /// </summary>
    internal delegate ScalarFunction CreateFunctionCalculatorDelegate(double baseLine, double hysteresis, object[] parameters, bool[] parametersCheckbox, ExtScalarTraceData colWfmData);

    private bool _isEnabled = true;

    /// <summary>
    /// The most basic <see cref="ScalarFunctionDescription"/> constructor
    /// </summary>
    internal ScalarFunctionDescription(
        string name,
        string unit,
        SFuncID id,
        CreateFunctionCalculatorDelegate calculatorDelegate)
    {
        // Abbreviation and description default to the name, and parameters default to an empty
        // array, so the overloads below only need to override what they supply.
        _name = name;
        _unit = unit;
        _id = id;
        _CalculatorDelegate = calculatorDelegate;

        _abbreviation = name;
        _description = name;
        _parameters = new SFuncParam[0];
    }

    /// <summary>
    /// Creates <see cref="ScalarFunctionDescription"/>, which is an object that
    /// contains all useful information about a scalar funcion to work with.
    /// </summary>
    /// <param name="name"> The full name of the scalar function</param>
    /// <param name="abbreviation"> Abbreviation of the scalar function</param>
    /// <param name="unit"> Unit of scalar function</param>
    /// <param name="id"> An unique number of the scalar function. The ID defines the scalar function.</param>
    /// <param name="calculatorDelegate"> A function that is intern called to create an object of type 
    /// <see cref="ScalarFunction"/>, which performs the calculation of the scalar function
    /// </param>
    /// <param name="isEnabled"> Indicates whether the scalar function is enabled or not</param>
    internal ScalarFunctionDescription(
        string name,
        string abbreviation,
        string unit,
        SFuncID id,
        CreateFunctionCalculatorDelegate calculatorDelegate,
        bool isEnabled)

        : this(name, abbreviation, unit, id, calculatorDelegate)
    {
        _isEnabled = isEnabled;
    }

    internal ScalarFunctionDescription(
        string name,
        string abbreviation,
        string unit,
        SFuncID id,
        CreateFunctionCalculatorDelegate calculatorDelegate)
        : this(name, unit, id, calculatorDelegate)
    {
        // Set after the chained constructor has already set it to the name, so this value wins.
        _abbreviation = abbreviation;
    }

    /// <summary>
    /// Creates <see cref="ScalarFunctionDescription"/>, which is an object that
    /// contains all useful information about a scalar funcion to work with.
    /// </summary>
    /// <param name="name"> The full name of the scalar function</param>
    /// <param name="abbreviation"> Abbreviation of the scalar function</param>
    /// <param name="description"> Longer description text for the tooltip in the GUI</param>
    /// <param name="unit"> Unit of scalar function</param>
    /// <param name="id"> An unique number of the scalar function. The ID defines the scalar function.</param>
    /// <param name="calculatorDelegate"> A function that is intern called to create an object of type 
    /// <see cref="ScalarFunction"/>, which performs the calculation of the scalar function
    /// </param>
    /// <param name="isEnabled"> Indicates whether the scalar function is enabled or not</param>
    internal ScalarFunctionDescription(
        string name,
        string abbreviation,
        string description,
        string unit,
        SFuncID id,
        CreateFunctionCalculatorDelegate calculatorDelegate,
        bool isEnabled)

        : this(name, abbreviation, description, unit, id, calculatorDelegate)
    {
        _isEnabled = isEnabled;
    }

    internal ScalarFunctionDescription(
        string name,
        string abbreviation,
        string description,
        string unit,
        SFuncID id,
        CreateFunctionCalculatorDelegate calculatorDelegate)
        : this(name, unit, id, calculatorDelegate)
    {
        _abbreviation = abbreviation;
        _description = description;
    }

    /// <summary>
    /// Creates <see cref="ScalarFunctionDescription"/>, which is an object that
    /// contains all useful information about a scalar funcion to work with.
    /// </summary>
    /// <param name="name"> The full name of the scalar function</param>
    /// <param name="abbreviation"> Abbreviation of the scalar function</param>
    /// <param name="description"> Longer description text for the tooltip in the GUI</param>
    /// <param name="unit"> Unit of scalar function</param>
    /// <param name="id"> An unique number of the scalar function. The ID defines the scalar function.</param>
    /// <param name="parameters"> An array of the scalar function parameters</param>
    /// <param name="calculatorDelegate"> A function that is intern called to create an object of type 
    /// <see cref="ScalarFunction"/>, which performs the calculation of the scalar function
    /// </param>
    /// <param name="isEnabled"> Indicates whether the scalar function is enabled or not</param>
    internal ScalarFunctionDescription(
        string name,
        string abbreviation,
        string description,
        string unit,
        SFuncID id,
        SFuncParam[] parameters,
        CreateFunctionCalculatorDelegate calculatorDelegate,
        bool isEnabled)

        : this(name, abbreviation, description, unit, id, parameters, calculatorDelegate)
    {
        _isEnabled = isEnabled;
    }

    internal ScalarFunctionDescription(
        string name,
        string abbreviation,
        string description,
        string unit,
        SFuncID id,
        SFuncParam[] parameters,
        CreateFunctionCalculatorDelegate calculatorDelegate)
        : this(name, unit, id, calculatorDelegate)
    {
        _abbreviation = abbreviation;
        _description = description;
        // A null array here would make HasWaveformParameter throw in its loop, because this
        // overwrites the empty default.
        _parameters = parameters;
    }

    /// <summary>
    /// Creates <see cref="ScalarFunctionDescription"/>, which is an object that
    /// contains all useful information about a scalar funcion to work with.
    /// </summary>
    /// <param name="name"> The full name of the scalar function</param>
    /// <param name="abbreviation"> Abbreviation of the scalar function</param>
    /// <param name="description"> Longer description text for the tooltip in the GUI</param>
    /// <param name="unit"> Unit of scalar function</param>
    /// <param name="id"> An unique number of the scalar function. The ID defines the scalar function.</param>
    /// <param name="parameters"> An array of the scalar function parameters</param>
    /// <param name="type"> Specifies which version of the application will display this scalar function</param>
    /// <param name="calculatorDelegate"> A function that is intern called to create an object of type 
    /// <see cref="ScalarFunction"/>, which performs the calculation of the scalar function
    /// </param>
    /// <param name="isEnabled"> Indicates whether the scalar function is enabled or not</param>
    internal ScalarFunctionDescription(
        string name,
        string abbreviation,
        string description,
        string unit,
        SFuncID id,
        SFuncParam[] parameters,
        ScalarType type,
        CreateFunctionCalculatorDelegate calculatorDelegate,
        bool isEnabled)

        : this(name, abbreviation, description, unit, id, parameters, type, calculatorDelegate)
    {
        _isEnabled = isEnabled;
    }

    internal ScalarFunctionDescription(
        string name,
        string abbreviation,
        string description,
        string unit,
        SFuncID id,
        SFuncParam[] parameters,
        ScalarType type,
        CreateFunctionCalculatorDelegate calculatorDelegate)
        : this(name, unit, id, calculatorDelegate)
    {
        _abbreviation = abbreviation;
        _description = description;
        _parameters = parameters;
        // Only this overload sets the type; all others leave the default ScalarType.None.
        _type = type;
    }

    public enum ScalarType
    {
        None,
        FFT
    }

    /// <summary>
    /// Indicates whether the scalar function is enabled or not
    /// </summary>
    public bool IsEnabled
    {
        get { return _isEnabled; }
        set { _isEnabled = value; }
    }

    private readonly string _name;
    private readonly string _abbreviation;
    private readonly string _description;
    private readonly string _unit;
    private bool? _HasWaveformParameters;
    private ScalarType _type;
    private readonly SFuncID _id;
    private readonly SFuncParam[] _parameters;
    private readonly CreateFunctionCalculatorDelegate _CalculatorDelegate;

    /// <summary>
    /// Gets the unique ID that defines the scalar function.
    /// </summary>
    public SFuncID ID
    {
        get { return _id; }
    }

    /// <summary>
    /// Gets the name of the scalar function
    /// </summary>
    public string Name
    {
        get { return _name; }
    }

    /// <summary>
    /// Gets the abbreviation of the scalar function
    /// </summary>
    public string Abbreviation
    {
        get { return _abbreviation; }
    }

    /// <summary>
    /// Gets a longer descriptive text for the tooltip
    /// </summary>
    public string Description
    {
        get { return _description; }
    }

    /// <summary>
    /// Gets the unit of the scalar function.
    /// </summary>
    public string Unit
    {
        get { return _unit; }
    }

    /// <summary>
    /// Gets an array that contains all parameters for a scalar function.
    /// </summary>
    public IList<SFuncParam> Parameters
    {
        get { return _parameters; }
    }

    /// <summary>
    /// Gets a value indicating whether the scalar function is a cursor function.
    /// </summary>
    /// <remarks>
    /// Cursor function shows up only when a cursor trace is enabled.
    /// </remarks>
    public bool IsCursorFunction
    {
        get { return ScalarFunction.CheckIfCursorFunction(this._id); }
    }

    /// <summary>
    /// Gets a value whether the scalar function has a parameter where a waveform is selectable
    /// </summary>
    public bool HasWaveformParameter
    {
        get
        {
            // The result is cached after the first call, so it assumes the parameters array is not
            // changed afterwards.
            if (this._HasWaveformParameters.HasValue)
                return this._HasWaveformParameters.Value;

            // A function with no parameters has an empty array from the basic constructor, so the
            // loop runs zero times and the result is false.
            foreach (var item in this._parameters)
            {
                if(item is SFuncWaveformParam)
                {
                    this._HasWaveformParameters = true;
                    return true;
                }
            }

            this._HasWaveformParameters = false;

            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the calculation of that scalar function needs from a waveform
    /// asks for the period
    /// </summary>
    public bool NeedsPeriodInfo
    {
        get
        {
            // These functions need period information from the waveform.
            return ID == SFuncID.Power_Factor || ID == SFuncID.ApparentPower || ID == SFuncID.ReactivePower || ID == SFuncID.RealPower || ID == SFuncID.FundamentalPower || ID == SFuncID.Phase;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the calculation of that scalar function needs from a waveform
    /// phase information
    /// </summary>
    public bool NeedsPhaseInfo
    {
        get
        {
            // These functions need phase information from the waveform.
            return ID == SFuncID.Phase || ID == SFuncID.Cos_phi;
        }
    }

    public override string ToString()
    {
        return _name;
    }

    /// <summary>
    /// Builds the unit text string, with consideration of the wildcards
    /// </summary>
    /// <param name="xUnit">X unit</param>
    /// <param name="yUnit">Y unit</param>
    /// <returns>The unit of the scalar function</returns>
    public string ApplyUnit(string xUnit, string yUnit)
    {
        // A user-specific function has no unit template of its own and reports the Y unit as is.
        if (this.ID == SFuncID.UserSpecific)
            return yUnit;

        // # --> x unit
        // * --> y unit
        string unit = this._unit.Replace("*", yUnit);
        // '*' is replaced before '#', so a Y unit containing '#' would then also be replaced by
        // the X unit. Example: "*²·#" with yUnit "V" and xUnit "s" gives "V²·s".
        unit = unit.Replace("#", xUnit);

        return unit;
    }

    /// <summary>
    /// Returns null when no delegate was supplied. Callers must expect a null calculator.
    /// </summary>
    internal ScalarFunction CreateFunctionCalculator(double baseLine, double hysteresis, object[] parameters, bool[] parametersCheckbox, ExtScalarTraceData colWfmData)
    {
        if(_CalculatorDelegate == null)
            return null;

        return _CalculatorDelegate(baseLine, hysteresis, parameters, parametersCheckbox, colWfmData);
    }

    /// <summary>
    /// Returns a scalar function that has benn found due to the selection of scalar
    /// functions that are still available for a query
    /// </summary>
    /// <param name="name">The name of the scalar function</param>
    /// <returns>The scalar function that has been found; otherwise null</returns>
    public static ScalarFunctionDescription FromName(string name)
    {
        // Null or empty names return null before the lookup, so the lambda below never calls
        // ToLower on a null name argument.
        if (string.IsNullOrEmpty(name))
            return null;

        //search in user specific scalar functions
        return UserSpecificScalarFunctions.Find(item => item.Name.ToLower().Equals(name.ToLower()));
    }

    /// <summary>
    /// Returns a scalar function that has been found due to the requested ID
    /// </summary>
    /// <param name="id">ID of the scalar function</param>
    /// <returns>The scalar function that has been found; otherwise null</returns>
    public static ScalarFunctionDescription FromId(SFuncID id)
    {
        //try to find a scalar function in the list which is used for the current scalar function dialog
        if(ScalarFunctionDialog.type == ScalarFunctionDescription.ScalarType.None)
        {
            // In YT mode the YT list wins, so an ID defined in both lists (Cursor_Readout,
            // Maximum, Cursor_Difference_Value) resolves to the YT entry and its calculator.
            ScalarFunctionDescription desc = FromYT(id);
            if (desc != null)
                return desc;

            //not found there, try it in the other list
            desc = FromFFT(id);
            if (desc != null)
                return desc;
        }
        else if(ScalarFunctionDescription.ScalarType.FFT == ScalarFunctionDialog.type)
        {
            // In FFT mode the FFT entry is preferred, so Cursor_Readout resolves to the FFT entry
            // and its calculator.
            ScalarFunctionDescription desc = FromFFT(id);
            if (desc != null)
                return desc;

            //not found there, try it in the other list
            desc = FromYT(id);
            if (desc != null)
                return desc;
        }
        // Reached when the ID is in neither list, or when the dialog type is neither None nor FFT;
        // user-specific functions are never searched by ID.
        return null;
    }

    /// <summary>
    /// Linear scan of the YT list; returns the first entry whose ID matches, so if an ID appears
    /// twice, the later entry can never be found here.
    /// </summary>
    private static ScalarFunctionDescription FromYT(SFuncID id)
    {
        foreach (var item in FunctionListYT)
        {
            if (item.ID == id)
                return item;
        }
        return null;
    }

    /// <summary>
    /// Linear scan of the FFT list; Maximum and the cursor IDs exist in both lists, and this
    /// returns the FFT entry for them.
    /// </summary>
    private static ScalarFunctionDescription FromFFT(SFuncID id)
    {
        foreach (var item in FunctionListFFT)
        {
            if (item.ID == id)
                return item;
        }
        return null;
    }

    public ScalarType ScalarFunctionType
    {
        get { return _type; }
        set { _type = value; }
    }
}
}
