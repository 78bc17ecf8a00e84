/*
 * Exposes scalar waveform measurements (power, timing, pulse, amplitude and statistical values) as
 * functions that formulas can call. The constructor registers each function name several times,
 * once per accepted argument signature, and every entry for a name points at the same handler. It
 * also subscribes to the application-wide version change event, which switches every registered
 * entry on only when the version type is Ultimate. Each handler turns its IpValue arguments into
 * waveforms, an optional time window and optional level and hysteresis values, wraps each waveform
 * in a ScalarTraceData, and passes the work to ScalarFormulas or DigitalScalarFormulas. A result
 * flagged as an error comes back as NaN rather than as an exception, and Dispose removes the event
 * subscription.
 */
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using Solrilor.SignalProcessing;
using Waveform = Solrilor.SignalProcessing.Waveform;
using Solrilor.Utils;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
    /// <summary>
    /// Fills the Functions list inherited from AbstractMathFunction and supplies one handler per
    /// measurement. Every handler has the same delegate shape (context, assignment variable,
    /// argument array) and returns an IpValue holding a double.
    /// </summary>
    public class ScalarFunctions : AbstractMathFunction
    {
        /// <summary>
        /// Each TFuncRec pairs an upper-case function name, a signature string, the dtNumber return
        /// type and a handler. The handlers read each T position as a waveform and each N position
        /// as a double, so "TTNN" means two waveforms followed by two numbers. Only the first entry
        /// for each name carries the extra fields: a display template with "|", a category, and an
        /// example call. The later entries for the same name add just a signature and a
        /// description.
        /// </summary>
        public ScalarFunctions()
        {
            // The handler walks Functions at the moment the event fires, so every entry added
            // below is covered by any version change raised after construction. While this
            // subscription is in place, the ApplicationVersion singleton holds a reference to this
            // instance, and only Dispose removes it.
            ApplicationVersion.Instance.ApplicationVersionTypeChanged += Instance_ApplicationVersionTypeChanged;
            //ApparentPower
            TFuncRec FApparentPower = new TFuncRec("APPARENTPOWER", "TT", TDataType.dtNumber, ApparentPower, "ApparentPower(a, b [, start, end [, baseline, hysteresis]])", "ApparentPower(|,)", FormulaEditor.PowerFunctions, "", "*", @"ApparentPower(a, b)");
            // Two-waveform functions are registered with 2, 4 or 6 arguments and never 3 or 5.
            // This matches the handler, which reads the window only when there are at least 4
            // arguments and reads level and hysteresis only when there are at least 6.
            base.Functions.Add(FApparentPower);
            // Adds the windowed form: the two waveforms followed by start and end times.
            TFuncRec FApparentPower2 = new TFuncRec("APPARENTPOWER", "TTNN", TDataType.dtNumber, ApparentPower, "ApparentPower(a, b, start, end)");
            base.Functions.Add(FApparentPower2);
            // Adds the full form, which also takes the level and hysteresis values used as
            // baseline and hysteresis by the trace data.
            TFuncRec FApparentPower3 = new TFuncRec("APPARENTPOWER", "TTNNNN", TDataType.dtNumber, ApparentPower, "ApparentPower(a, b, start, end, level, hysteresis)");
            base.Functions.Add(FApparentPower3);
            //Area
            TFuncRec FArea = new TFuncRec("AREA", "T", TDataType.dtNumber, Area, "Area(a [, start, end])", "Area(|)", FormulaEditor.SignalAnalysis, "", "*", @"Area(a)");
            // Area has no level or hysteresis form, so its handler always passes NaN for both. A
            // call therefore has either 1 or 3 arguments.
            base.Functions.Add(FArea);
            TFuncRec FArea1 = new TFuncRec("AREA", "TNN", TDataType.dtNumber, Area, "Area(a, start, end)");
            base.Functions.Add(FArea1);
            //CosPhi
            TFuncRec FCosPhi = new TFuncRec("COSPHI", "TT", TDataType.dtNumber, CosPhi, "CosPhi(a, b [, start, end [, level, hysteresis]])", "CosPhi(|,)", FormulaEditor.PowerFunctions, "", "*", @"CosPhi(a, b)");
            // CosPhi uses the same three two-waveform signatures as ApparentPower, and its handler
            // computes the value with ScalarFormulas.Cos_Phi.
            base.Functions.Add(FCosPhi);
            TFuncRec FCosPhi2 = new TFuncRec("COSPHI", "TTNN", TDataType.dtNumber, CosPhi, "CosPhi(a, b, start, end)");
            base.Functions.Add(FCosPhi2);
            TFuncRec FCosPhi3 = new TFuncRec("COSPHI", "TTNNNN", TDataType.dtNumber, CosPhi, "CosPhi(a, b, start, end, level, hysteresis)");
            base.Functions.Add(FCosPhi3);
            //CrestFactor
            TFuncRec FCrestFactor = new TFuncRec("CRESTFACTOR", "T", TDataType.dtNumber, CrestFactor, "CrestFactor(a [, start, end])", "CrestFactor(|)", FormulaEditor.PowerFunctions, "", "*", @"CrestFactor(a)");
            // CrestFactor accepts a waveform alone or a waveform with a start/end window.
            base.Functions.Add(FCrestFactor);
            TFuncRec FCrestFactor1 = new TFuncRec("CRESTFACTOR", "TNN", TDataType.dtNumber, CrestFactor, "CrestFactor(a, start, end)");
            base.Functions.Add(FCrestFactor1);
            //CrestFactorPeriodic
            TFuncRec FCrestFactorPeriodic = new TFuncRec("CRESTFACTORPERIODIC", "T", TDataType.dtNumber, CrestFactorPeriodic, "CrestFactorPeriodic(a [, start, end])", "CrestFactorPeriodic(|)", FormulaEditor.PowerFunctions, "", "*", @"CrestFactorPeriodic(a)");
            // Registered with the same signatures as CrestFactor; only the formula the handler
            // calls differs.
            base.Functions.Add(FCrestFactorPeriodic);
            TFuncRec FCrestFactorPeriodic1 = new TFuncRec("CRESTFACTORPERIODIC", "TNN", TDataType.dtNumber, CrestFactorPeriodic, "CrestFactorPeriodic(a, start, end)");
            base.Functions.Add(FCrestFactorPeriodic1);
            //FundamentalPower
            TFuncRec FFundamentalPower = new TFuncRec("FUNDAMENTALPOWER", "TT", TDataType.dtNumber, FundamentalPower, "FundamentalPower(a, b [, start, end [, level, hysteresis]])", "FundamentalPower(|,)", FormulaEditor.PowerFunctions, "", "*", @"FundamentalPower(a, b)");
            // FundamentalPower follows the same 2/4/6-argument two-waveform pattern. Its window
            // and level values are applied identically to both traces.
            base.Functions.Add(FFundamentalPower);
            TFuncRec FFundamentalPower2 = new TFuncRec("FUNDAMENTALPOWER", "TTNN", TDataType.dtNumber, FundamentalPower, "FundamentalPower(a, b, start, end)");
            base.Functions.Add(FFundamentalPower2);
            TFuncRec FFundamentalPower3 = new TFuncRec("FUNDAMENTALPOWER", "TTNNNN", TDataType.dtNumber, FundamentalPower, "FundamentalPower(a, b, start, end, level, hysteresis)");
            base.Functions.Add(FFundamentalPower3);
            //PowerFactor
            TFuncRec FPowerFactor = new TFuncRec("POWERFACTOR", "TT", TDataType.dtNumber, PowerFactor, "PowerFactor(a, b [, start, end [, level, hysteresis]])", "PowerFactor(|,)", FormulaEditor.PowerFunctions, "", "*", @"PowerFactor(a, b)");
            // The PowerFactor handler computes its value with ScalarFormulas.PowerFactorPeriodic.
            base.Functions.Add(FPowerFactor);
            TFuncRec FPowerFactor2 = new TFuncRec("POWERFACTOR", "TTNN", TDataType.dtNumber, PowerFactor, "PowerFactor(a, b, start, end)");
            base.Functions.Add(FPowerFactor2);
            TFuncRec FPowerFactor3 = new TFuncRec("POWERFACTOR", "TTNNNN", TDataType.dtNumber, PowerFactor, "PowerFactor(a, b, start, end, level, hysteresis)");
            base.Functions.Add(FPowerFactor3);
            //ReactivePower
            TFuncRec FReactivePower = new TFuncRec("REACTIVEPOWER", "TT", TDataType.dtNumber, ReactivePower, "ReactivePower(a, b [, start, end [, level, hysteresis]])", "ReactivePower(|,)", FormulaEditor.PowerFunctions, "", "*", @"ReactivePower(a, b)");
            // The ReactivePower handler computes its value with
            // ScalarFormulas.ReactivePowerPeriodic.
            base.Functions.Add(FReactivePower);
            TFuncRec FReactivePower2 = new TFuncRec("REACTIVEPOWER", "TTNN", TDataType.dtNumber, ReactivePower, "ReactivePower(a, b, start, end)");
            base.Functions.Add(FReactivePower2);
            TFuncRec FReactivePower3 = new TFuncRec("REACTIVEPOWER", "TTNNNN", TDataType.dtNumber, ReactivePower, "ReactivePower(a, b, start, end, level, hysteresis)");
            base.Functions.Add(FReactivePower3);
            //RealPower
            TFuncRec FRealPower = new TFuncRec("REALPOWER", "TT", TDataType.dtNumber, RealPower, "RealPower(a, b [, start, end [, level, hysteresis]])", "RealPower(|,)", FormulaEditor.PowerFunctions, "", "*", @"RealPower(a, b)");
            // The RealPower handler calls ScalarFormulas.RealPowerPeriodic and names its first
            // waveform voltage and its second current, so argument order matters.
            base.Functions.Add(FRealPower);
            TFuncRec FRealPower2 = new TFuncRec("REALPOWER", "TTNN", TDataType.dtNumber, RealPower, "RealPower(a, b, start, end)");
            base.Functions.Add(FRealPower2);
            TFuncRec FRealPower3 = new TFuncRec("REALPOWER", "TTNNNN", TDataType.dtNumber, RealPower, "RealPower(a, b, start, end, level, hysteresis)");
            base.Functions.Add(FRealPower3);
            //TotalHarmonicDistortion
            TFuncRec FTotalHarmonicDistortion = new TFuncRec("TOTALHARMONICDISTORTION", "T", TDataType.dtNumber, TotalHarmonicDistortion, "TotalHarmonicDistortion(a [, start, end [, level, hysteresis]])", "TotalHarmonicDistortion(|)", FormulaEditor.PowerFunctions, "", "*", @"TotalHarmonicDistortion(a)");
            // Single-waveform functions that take a level follow a 1/3/5-argument pattern: the
            // waveform, then the window, then level and hysteresis.
            base.Functions.Add(FTotalHarmonicDistortion);
            TFuncRec FTotalHarmonicDistortion1 = new TFuncRec("TOTALHARMONICDISTORTION", "TNN", TDataType.dtNumber, TotalHarmonicDistortion, "TotalHarmonicDistortion(a, start, end)");
            base.Functions.Add(FTotalHarmonicDistortion1);
            // With five arguments, args[3] and args[4] become the baseline and hysteresis of the
            // trace.
            TFuncRec FTotalHarmonicDistortion2 = new TFuncRec("TOTALHARMONICDISTORTION", "TNNNN", TDataType.dtNumber, TotalHarmonicDistortion, "TotalHarmonicDistortion(a, start, end, level, hysteresis)");
            base.Functions.Add(FTotalHarmonicDistortion2);
            //DutyCycle
            TFuncRec FDutyCycle = new TFuncRec("DUTYCYCLE", "T", TDataType.dtNumber, DutyCycle, "DutyCycle(a [, start, end [, level, hysteresis]])", "DutyCycle(|)", FormulaEditor.SignalAnalysis, "", "*", @"DutyCycle(a)");
            // DutyCycle follows the same 1/3/5-argument pattern as TotalHarmonicDistortion.
            base.Functions.Add(FDutyCycle);
            TFuncRec FDutyCycle1 = new TFuncRec("DUTYCYCLE", "TNN", TDataType.dtNumber, DutyCycle, "DutyCycle(a, start, end)");
            base.Functions.Add(FDutyCycle1);
            TFuncRec FDutyCycle2 = new TFuncRec("DUTYCYCLE", "TNNNN", TDataType.dtNumber, DutyCycle, "DutyCycle(a, start, end, level, hysteresis)");
            base.Functions.Add(FDutyCycle2);
            //Energy
            TFuncRec FEnergy = new TFuncRec("ENERGY", "T", TDataType.dtNumber, Energy, "Energy(a [, start, end])", "Energy(|)", new[] { FormulaEditor.SignalAnalysis, FormulaEditor.PowerFunctions }, "", "*", @"Energy(a)");
            // Energy passes an array of categories where the other functions pass one, so it is
            // grouped under both SignalAnalysis and PowerFunctions.
            base.Functions.Add(FEnergy);
            TFuncRec FEnergy2 = new TFuncRec("ENERGY", "TNN", TDataType.dtNumber, Energy, "Energy(a, start, end)");
            base.Functions.Add(FEnergy2);
            //Frequency
            TFuncRec FFrequency = new TFuncRec("FREQUENCY", "T", TDataType.dtNumber, Frequency, "Frequency(a [, start, end [, level, hysteresis]])", "Frequency(|)", FormulaEditor.SignalAnalysis, "", "*", @"Frequency(a)");
            // Frequency takes a level and hysteresis in its five-argument form, like DutyCycle and
            // Period.
            base.Functions.Add(FFrequency);
            TFuncRec FFrequency1 = new TFuncRec("FREQUENCY", "TNN", TDataType.dtNumber, Frequency, "Frequency(a, start, end)");
            base.Functions.Add(FFrequency1);
            TFuncRec FFrequency2 = new TFuncRec("FREQUENCY", "TNNNN", TDataType.dtNumber, Frequency, "Frequency(a, start, end, level, hysteresis)");
            base.Functions.Add(FFrequency2);
            //Overflow
            TFuncRec FOverFlow = new TFuncRec("OVERFLOW", "T", TDataType.dtNumber, OverFlow, "OverFlow(a [, start, end])", "OverFlow(|)", FormulaEditor.SignalAnalysis, "", "*", @"OverFlow(a)");
            // The OverFlow handler also checks the index the formula reports, and returns NaN when
            // that index is -1.
            base.Functions.Add(FOverFlow);
            TFuncRec FOverFlow1 = new TFuncRec("OVERFLOW", "TNN", TDataType.dtNumber, OverFlow, "OverFlow(a, start, end)");
            base.Functions.Add(FOverFlow1);
            //OvershotNeg
            TFuncRec FOvershootNeg = new TFuncRec("OVERSHOTNEG", "T", TDataType.dtNumber, OvershootNeg, "OvershotNeg(a [, start, end])", "OvershotNeg(|)", FormulaEditor.SignalAnalysis, "", "*", @"OvershotNeg(a)");
            // The registered name is OVERSHOTNEG and it is bound to the OvershootNeg handler. The
            // name and the method are tied only by this registration, so renaming one does not
            // change the other.
            base.Functions.Add(FOvershootNeg);
            TFuncRec FOvershootNeg1 = new TFuncRec("OVERSHOTNEG", "TNN", TDataType.dtNumber, OvershootNeg, "OvershotNeg(a, start, end)");
            base.Functions.Add(FOvershootNeg1);
            //OvershotPos
            TFuncRec FOvershootPos = new TFuncRec("OVERSHOTPOS", "T", TDataType.dtNumber, OvershootPos, "OvershotPos(a [, start, end])", "OvershotPos(|)", FormulaEditor.SignalAnalysis, "", "*", @"OvershotPos(a)");
            // OVERSHOTPOS is bound to the OvershootPos handler in the same way.
            base.Functions.Add(FOvershootPos);
            TFuncRec FOvershootPos1 = new TFuncRec("OVERSHOTPOS", "TNN", TDataType.dtNumber, OvershootPos, "OvershotPos(a, start, end)");
            base.Functions.Add(FOvershootPos1);
            //PeakPeak
            TFuncRec FPeakPeak = new TFuncRec("PEAKPEAK", "T", TDataType.dtNumber, PeakPeak, "PeakPeak(a [, start, end])", "PeakPeak(|)", FormulaEditor.SignalAnalysis, "", "*", @"PeakPeak(a)");
            // PeakPeak has only the plain and windowed forms.
            base.Functions.Add(FPeakPeak);
            TFuncRec FPeakPeak1 = new TFuncRec("PEAKPEAK", "TNN", TDataType.dtNumber, PeakPeak, "PeakPeak(a, start, end)");
            base.Functions.Add(FPeakPeak1);
            //Period
            TFuncRec FPeriod = new TFuncRec("PERIOD", "T", TDataType.dtNumber, Period, "Period(a [, start, end [, level, hysteresis]])", "Period(|)", FormulaEditor.SignalAnalysis, "", "*", @"Period(a)");
            // Period uses the 1/3/5-argument pattern, and its level and hysteresis go into the
            // trace data.
            base.Functions.Add(FPeriod);
            TFuncRec FPeriod1 = new TFuncRec("PERIOD", "TNN", TDataType.dtNumber, Period, "Period(a, start, end)");
            base.Functions.Add(FPeriod1);
            TFuncRec FPeriod2 = new TFuncRec("PERIOD", "TNNNN", TDataType.dtNumber, Period, "Period(a, start, end, level, hysteresis)");
            base.Functions.Add(FPeriod2);
            //PulseWidthNeg
            TFuncRec FPulseWidthNeg = new TFuncRec("PULSEWIDTHNEG", "T", TDataType.dtNumber, PulseWidthNeg, "PulseWidthNeg(a [, start, end])", "PulseWidthNeg(|)", FormulaEditor.SignalAnalysis, "", "*", @"PulseWidthNeg(a)");
            // Both pulse width handlers compute through DigitalScalarFormulas rather than
            // ScalarFormulas.
            base.Functions.Add(FPulseWidthNeg);
            TFuncRec FPulseWidthNeg1 = new TFuncRec("PULSEWIDTHNEG", "TNN", TDataType.dtNumber, PulseWidthNeg, "PulseWidthNeg(a, start, end)");
            base.Functions.Add(FPulseWidthNeg1);
            //PulseWidthPos
            TFuncRec FPulseWidthPos = new TFuncRec("PULSEWIDTHPOS", "T", TDataType.dtNumber, PulseWidthPos, "PulseWidthPos(a [, start, end])", "PulseWidthPos(|)", FormulaEditor.SignalAnalysis, "", "*", @"PulseWidthPos(a)");
            // PulseWidthPos mirrors PulseWidthNeg, with the 1/3-argument pattern.
            base.Functions.Add(FPulseWidthPos);
            TFuncRec FPulseWidthPos1 = new TFuncRec("PULSEWIDTHPOS", "TNN", TDataType.dtNumber, PulseWidthPos, "PulseWidthPos(a, start, end)");
            base.Functions.Add(FPulseWidthPos1);
            //RectifiedMean
            TFuncRec FRectifiedMean = new TFuncRec("RECTIFIEDMEAN", "T", TDataType.dtNumber, RectifiedMean, "RectifiedMean(a [, start, end])", "RectifiedMean(|)", FormulaEditor.SignalAnalysis, "", "*", @"RectifiedMean(a)");
            // RectifiedMean has only the plain and windowed forms.
            base.Functions.Add(FRectifiedMean);
            TFuncRec FRectifiedMean1 = new TFuncRec("RECTIFIEDMEAN", "TNN", TDataType.dtNumber, RectifiedMean, "RectifiedMean(a, start, end)");
            base.Functions.Add(FRectifiedMean1);
            //RectifiedMeanPeriodic
            TFuncRec FRectifiedMeanPeriodic = new TFuncRec("RECTIFIEDMEANPERIODIC", "T", TDataType.dtNumber, RectifiedMeanPeriodic, "RectifiedMeanPeriodic(a [, start, end])", "RectifiedMeanPeriodic(|)", FormulaEditor.SignalAnalysis, "", "*", @"RectifiedMeanPeriodic(a)");
            // RectifiedMeanPeriodic uses the same signatures and handler layout as RectifiedMean,
            // calling the periodic formula instead.
            base.Functions.Add(FRectifiedMeanPeriodic);
            TFuncRec FRectifiedMeanPeriodic1 = new TFuncRec("RECTIFIEDMEANPERIODIC", "TNN", TDataType.dtNumber, RectifiedMeanPeriodic, "RectifiedMean(a, start, end)");
            base.Functions.Add(FRectifiedMeanPeriodic1);
            //RiseFallTime
            TFuncRec FRiseFallTime = new TFuncRec("RISEFALLTIME", "TNN", TDataType.dtNumber, RiseFallTime, "RiseFallTime(a, level1, level2 [, start, end])", "RiseFallTime(|,,)", FormulaEditor.SignalAnalysis, "", "*", @"RiseFallTime(a, level1, level2)");
            // RiseFallTime needs at least three arguments, because the two levels are mandatory.
            // In these signatures the levels come before the optional window, unlike every other
            // function here.
            base.Functions.Add(FRiseFallTime);
            TFuncRec FRiseFallTime1 = new TFuncRec("RISEFALLTIME", "TNNNN", TDataType.dtNumber, RiseFallTime, "RiseFallTime(a, level1, level2, start, end)");
            base.Functions.Add(FRiseFallTime1);
            //SettlingTime
            TFuncRec FSettlingTime = new TFuncRec("SETTLINGTIME", "TNN", TDataType.dtNumber, SettlingTime, "SettlingTime(a, startLevel, errorLevel [, start, end])", "SettlingTime(|,,)", FormulaEditor.SignalAnalysis, "", "*", @"SettlingTime(a, startLevel, errorLevel)");
            // SettlingTime uses the same layout as RiseFallTime: startLevel and errorLevel first,
            // then the optional window at positions 3 and 4.
            base.Functions.Add(FSettlingTime);
            TFuncRec FSettlingTime1 = new TFuncRec("SETTLINGTIME", "TNNNN", TDataType.dtNumber, SettlingTime, "SettlingTime(a, startLevel, errorLevel, start, end)");
            base.Functions.Add(FSettlingTime1);
            //Slope
            TFuncRec FSlope = new TFuncRec("SLOPE", "T", TDataType.dtNumber, Slope, "Slope(a [, start, end])", "Slope(|)", FormulaEditor.SignalAnalysis, "", "*", @"Slope(a)");
            // Slope and SlopeLinearRegression are each registered with the plain and windowed
            // forms.
            base.Functions.Add(FSlope);
            TFuncRec FSlope1 = new TFuncRec("SLOPE", "TNN", TDataType.dtNumber, Slope, "Slope(a, start, end)");
            base.Functions.Add(FSlope1);
            //SlopeLinearRegression
            TFuncRec FSlopeLinearRegression = new TFuncRec("SLOPELINEARREGRESSION", "T", TDataType.dtNumber, SlopeLinearRegression, "SlopeLinearRegression(a [, start, end])", "SlopeLinearRegression(|)", FormulaEditor.SignalAnalysis, "", "*", @"SlopeLinearRegression(a)");
            base.Functions.Add(FSlopeLinearRegression);
            TFuncRec FSlopeLinearRegression1 = new TFuncRec("SLOPELINEARREGRESSION", "TNN", TDataType.dtNumber, SlopeLinearRegression, "SlopeLinearRegression(a, start, end)");
            base.Functions.Add(FSlopeLinearRegression1);
            //StdDevPeriodic
            TFuncRec FStdDevPeriodic = new TFuncRec("STDDEVPERIODIC", "T", TDataType.dtNumber, StdDevPeriodic, "StdDevPeriodic(a [, start, end])", "StdDevPeriodic(|)", FormulaEditor.SignalAnalysis, "", "*", @"StdDevPeriodic(a)");
            // StdDevPeriodic accepts a waveform alone or a waveform with a start/end window.
            base.Functions.Add(FStdDevPeriodic);
            TFuncRec FStdDevPeriodic1 = new TFuncRec("STDDEVPERIODIC", "TNN", TDataType.dtNumber, StdDevPeriodic, "StdDevPeriodic(a, start, end)");
            base.Functions.Add(FStdDevPeriodic1);
            //Underflow
            TFuncRec FUnderFlow = new TFuncRec("UNDERFLOW", "T", TDataType.dtNumber, UnderFlow, "UnderFlow(a [, start, end])", "UnderFlow(|)", FormulaEditor.SignalAnalysis, "", "*", @"UnderFlow(a)");
            // The UnderFlow handler, like OverFlow's, turns a reported index of -1 into NaN.
            base.Functions.Add(FUnderFlow);
            TFuncRec FUnderFlow1 = new TFuncRec("UNDERFLOW", "TNN", TDataType.dtNumber, UnderFlow, "UnderFlow(a, start, end)");
            base.Functions.Add(FUnderFlow1);
        }

        /// <summary>
        /// Sets every entry in Functions from the new version type: true only for Ultimate, false
        /// for any other value. Entries are toggled one by one, so a later version change
        /// re-enables or disables the whole list together.
        /// </summary>
        private void Instance_ApplicationVersionTypeChanged(object sender, ApplicationEventArgs e)
        {
            for (int i = 0; i < Functions.Count; i++)
            {
                // This is a direct assignment, so switching from Ultimate to any other type turns
                // off every function this class registered.
                Functions[i].IsEnabled = e.VersionType == ApplicationVersionType.Ultimate;
            }
        }

        /// <summary>
        /// Serves all three APPARENTPOWER signatures. args[0] and args[1] are the waveforms,
        /// args[2] and args[3] the time window, and args[4] and args[5] the level and hysteresis.
        /// The result is the formula's DoubleValue, or NaN when the formula flags an error.
        /// </summary>
        public IpValue ApparentPower(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            // NaN marks baseline and hysteresis as not supplied. They reach ScalarTraceData
            // unchanged when fewer than six arguments arrive.
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            // Infinite bounds make the window unbounded, so ApparentPower(a, b) covers the whole
            // span of both waveforms.
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 4)
            {
                startTime = args[2].DoubleValue;
                stopTime = args[3].DoubleValue;

                // Reversed bounds are swapped rather than rejected, so ApparentPower(a, b, 5, 2)
                // is evaluated over 2 to 5. If either bound is NaN, the comparison is false, no
                // swap happens, and the NaN is passed on as given.
                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }
            // This check is separate from the window check. Because the registered signatures have
            // 2, 4 or 6 arguments, reaching this point with six arguments means the window was
            // also read.
            if (args.Length >= 6)
            {
                baseline = args[4].DoubleValue;
                hysteresis = args[5].DoubleValue;
            }

            Waveform.Waveform v1 = args[0].WaveformValue;
            Waveform.Waveform v2 = args[1].WaveformValue;
            
            // Both traces get the same window, baseline and hysteresis, so the two waveforms are
            // measured over identical bounds.
            var v1Trace = new ScalarTraceData(0,v1, startTime, stopTime, baseline, hysteresis );
            var v2Trace = new ScalarTraceData(0, v2, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.ApparentPower(v1Trace, v2Trace);

            // Folding a failure into NaN lets an unmeasurable result flow on through the formula
            // as a number instead of stopping evaluation.
            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Reads one waveform and an optional window from args[1] and args[2]. No level is ever
        /// read here, so baseline and hysteresis stay NaN.
        /// </summary>
        public IpValue Area(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            // With the "T" and "TNN" signatures, the argument count is either 1, keeping the
            // infinite bounds, or 3.
            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                // A reversed window such as Area(a, 10, 0) is evaluated over 0 to 10, the same as
                // Area(a, 0, 10).
                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            // The area is computed by ScalarFormulas.Area from the single trace.
            var fRes = Mathematic.ScalarFormulas.Area(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Uses the same argument layout and window swap as ApparentPower, but computes with
        /// ScalarFormulas.Cos_Phi over both traces.
        /// </summary>
        public IpValue CosPhi(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 4)
            {
                startTime = args[2].DoubleValue;
                stopTime = args[3].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }
            // Level and hysteresis apply to both traces. With six arguments, CosPhi(a, b, 0, 1,
            // 0.5, 0.05) gives both traces baseline 0.5 and hysteresis 0.05.
            if (args.Length >= 6)
            {
                baseline = args[4].DoubleValue;
                hysteresis = args[5].DoubleValue;
            }

            Waveform.Waveform v1 = args[0].WaveformValue;
            Waveform.Waveform v2 = args[1].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var v2Trace = new ScalarTraceData(0, v2, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.Cos_Phi(v1Trace, v2Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Single-waveform handler: an optional window at args[1] and args[2], no level. The value
        /// comes from ScalarFormulas.CrestFactor.
        /// </summary>
        public IpValue CrestFactor(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            // baseline and hysteresis are NaN here on every path, since this handler never reads
            // them.
            var fRes = Mathematic.ScalarFormulas.CrestFactor(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Argument handling is identical to CrestFactor; only the formula differs, here
        /// ScalarFormulas.CrestFactorPeriodic.
        /// </summary>
        public IpValue CrestFactorPeriodic(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.CrestFactorPeriodic(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform, a window at args[1] and args[2], and level and hysteresis at args[3] and
        /// args[4]. The value comes from ScalarFormulas.DutyCycle.
        /// </summary>
        public IpValue DutyCycle(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }
            // For DutyCycle(a, 0, 10, 2.5, 0.1), the window is 0 to 10, the baseline 2.5 and the
            // hysteresis 0.1. With three arguments, both level values stay NaN.
            if (args.Length >= 5)
            {
                baseline = args[3].DoubleValue;
                hysteresis = args[4].DoubleValue;
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.DutyCycle(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform with an optional window; the value comes from ScalarFormulas.Energy with
        /// baseline and hysteresis left at NaN.
        /// </summary>
        public IpValue Energy(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.Energy(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Same layout as DutyCycle: window at positions 1 and 2, level and hysteresis at 3 and 4,
        /// computed by ScalarFormulas.Frequency.
        /// </summary>
        public IpValue Frequency(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }
            // Reached only with the five-argument signature. With one or three arguments,
            // Frequency works without a caller-supplied level.
            if (args.Length >= 5)
            {
                baseline = args[3].DoubleValue;
                hysteresis = args[4].DoubleValue;
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.Frequency(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Two-waveform handler with the ApparentPower layout, computed by
        /// ScalarFormulas.FundamentalPower.
        /// </summary>
        public IpValue FundamentalPower(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 4)
            {
                startTime = args[2].DoubleValue;
                stopTime = args[3].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }
            // Level and hysteresis are read only when all six arguments are present, and are then
            // shared by both traces.
            if (args.Length >= 6)
            {
                baseline = args[4].DoubleValue;
                hysteresis = args[5].DoubleValue;
            }

            Waveform.Waveform v1 = args[0].WaveformValue;
            Waveform.Waveform v2 = args[1].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var v2Trace = new ScalarTraceData(0, v2, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.FundamentalPower(v1Trace, v2Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform with an optional window. Besides the value, ScalarFormulas.Overflow also
        /// reports an index through an out parameter.
        /// </summary>
        public IpValue OverFlow(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            // Filled by the formula call below, and checked against -1 before the value is
            // returned.
            long index;
            var fRes = Mathematic.ScalarFormulas.Overflow(v1Trace,out index);

            // The error check comes first, so an errored result is NaN whatever index was
            // reported.
            if (fRes.HasError)
                return new IpValue(double.NaN);

            // Even without an error, an index of -1 makes the result NaN; any other index returns
            // the formula's DoubleValue.
            return new IpValue(index == -1 ? double.NaN : fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform with an optional window, computed by ScalarFormulas.OvershootNeg, with
        /// baseline and hysteresis left at NaN.
        /// </summary>
        public IpValue OvershootNeg(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.OvershootNeg(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Mirrors OvershootNeg, calling ScalarFormulas.OvershootPos.
        /// </summary>
        public IpValue OvershootPos(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.OvershootPos(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform with an optional window, computed by ScalarFormulas.PeakPeak.
        /// </summary>
        public IpValue PeakPeak(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.PeakPeak(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform, a window at positions 1 and 2, and level and hysteresis at 3 and 4,
        /// computed by ScalarFormulas.Period.
        /// </summary>
        public IpValue Period(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }
            // Period(a, 0, 1, 0, 0.2) measures over 0 to 1 with baseline 0 and hysteresis 0.2.
            if (args.Length >= 5)
            {
                baseline = args[3].DoubleValue;
                hysteresis = args[4].DoubleValue;
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.Period(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Two-waveform handler with the ApparentPower layout. The value comes from
        /// ScalarFormulas.PowerFactorPeriodic.
        /// </summary>
        public IpValue PowerFactor(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 4)
            {
                startTime = args[2].DoubleValue;
                stopTime = args[3].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }
            if (args.Length >= 6)
            {
                baseline = args[4].DoubleValue;
                hysteresis = args[5].DoubleValue;
            }

            Waveform.Waveform v1 = args[0].WaveformValue;
            Waveform.Waveform v2 = args[1].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var v2Trace = new ScalarTraceData(0, v2, startTime, stopTime, baseline, hysteresis);
            // The same window and level settings reach both traces before the formula runs.
            var fRes = Mathematic.ScalarFormulas.PowerFactorPeriodic(v1Trace, v2Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform with an optional window. The value comes from
        /// DigitalScalarFormulas.PulseWidthNeg rather than from ScalarFormulas.
        /// </summary>
        public IpValue PulseWidthNeg(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.DigitalScalarFormulas.PulseWidthNeg(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Mirrors PulseWidthNeg, calling DigitalScalarFormulas.PulseWidthPos.
        /// </summary>
        public IpValue PulseWidthPos(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.DigitalScalarFormulas.PulseWidthPos(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Two-waveform handler with the ApparentPower layout, computed by
        /// ScalarFormulas.ReactivePowerPeriodic.
        /// </summary>
        public IpValue ReactivePower(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 4)
            {
                startTime = args[2].DoubleValue;
                stopTime = args[3].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }
            if (args.Length >= 6)
            {
                baseline = args[4].DoubleValue;
                hysteresis = args[5].DoubleValue;
            }

            Waveform.Waveform v1 = args[0].WaveformValue;
            Waveform.Waveform v2 = args[1].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var v2Trace = new ScalarTraceData(0, v2, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.ReactivePowerPeriodic(v1Trace, v2Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Two-waveform handler: args[0] is read as voltage and args[1] as current, and both go to
        /// ScalarFormulas.RealPowerPeriodic. Swapping the arguments swaps their roles in that call.
        /// </summary>
        public IpValue RealPower(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 4)
            {
                startTime = args[2].DoubleValue;
                stopTime = args[3].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }
            if (args.Length >= 6)
            {
                baseline = args[4].DoubleValue;
                hysteresis = args[5].DoubleValue;
            }

            Waveform.Waveform voltage = args[0].WaveformValue;
            Waveform.Waveform current = args[1].WaveformValue;

            // The voltage and current traces share the same window, baseline and hysteresis.
            var vTrace = new ScalarTraceData(0, voltage, startTime, stopTime, baseline, hysteresis);
            var iTrace = new ScalarTraceData(0, current, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.RealPowerPeriodic(vTrace, iTrace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform with a window at positions 1 and 2 and level and hysteresis at 3 and 4,
        /// computed by ScalarFormulas.TotalHarmonicDistortion.
        /// </summary>
        public IpValue TotalHarmonicDistortion(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }
            // Only the five-argument signature supplies a level; otherwise baseline and hysteresis
            // stay NaN.
            if (args.Length >= 5)
            {
                baseline = args[3].DoubleValue;
                hysteresis = args[4].DoubleValue;
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.TotalHarmonicDistortion(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform with an optional window, computed by ScalarFormulas.RectifiedMean.
        /// </summary>
        public IpValue RectifiedMean(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.RectifiedMean(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Same handling as RectifiedMean, calling ScalarFormulas.RectifiedMeanPeriodic.
        /// </summary>
        public IpValue RectifiedMeanPeriodic(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.RectifiedMeanPeriodic(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// args[1] and args[2] are the two levels and args[3] and args[4] the optional window. The
        /// trace has no baseline or hysteresis, and the value comes from
        /// ScalarFormulas.RiseFallTime.
        /// </summary>
        public IpValue RiseFallTime(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            // The zero defaults matter only if fewer than three arguments arrive. Every registered
            // RISEFALLTIME signature supplies both levels.
            double min = 0;
            double max = 0;
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            // The levels go to the formula in the order given and, unlike the window, are never
            // swapped. RiseFallTime(a, 0.9, 0.1) arrives as min 0.9 and max 0.1.
            if (args.Length >= 3)
            {
                min = args[1].DoubleValue;
                max = args[2].DoubleValue;
            }

            // The window sits two places later than in the other single-waveform handlers, because
            // the levels come first.
            if (args.Length >= 5)
            {
                startTime = args[3].DoubleValue;
                stopTime = args[4].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            // The levels go to the formula as separate parameters rather than through the trace's
            // baseline and hysteresis, which stay NaN.
            var fRes = Mathematic.ScalarFormulas.RiseFallTime(v1Trace,min,max);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// args[1] is startLevel and args[2] is errorLevel, followed by the optional window at
        /// args[3] and args[4]. The value comes from ScalarFormulas.SettlingTime.
        /// </summary>
        public IpValue SettlingTime(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double startLevel = 0;
            double errorLevel = 0;
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            // Every registered SETTLINGTIME signature has at least three arguments, so both levels
            // are always replaced by caller values.
            if (args.Length >= 3)
            {
                startLevel = args[1].DoubleValue;
                errorLevel = args[2].DoubleValue;
            }

            // SettlingTime(a, 1.0, 0.02, 10, 0) has its window swapped to 0 to 10, while the
            // levels are kept as given.
            if (args.Length >= 5)
            {
                startTime = args[3].DoubleValue;
                stopTime = args[4].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.SettlingTime(v1Trace, startLevel, errorLevel);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform with an optional window, computed by ScalarFormulas.Slope.
        /// </summary>
        public IpValue Slope(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.Slope(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform with an optional window, computed by ScalarFormulas.SlopeLinearRegression.
        /// </summary>
        public IpValue SlopeLinearRegression(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.SlopeLinearRegression(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// One waveform with an optional window, computed by ScalarFormulas.StdDevPeriodic.
        /// </summary>
        public IpValue StdDevPeriodic(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            var fRes = Mathematic.ScalarFormulas.StdDevPeriodic(v1Trace);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            return new IpValue(fRes.DoubleValue);
        }

        /// <summary>
        /// Mirrors OverFlow: the optional window, then ScalarFormulas.Underflow, which also reports
        /// an index through an out parameter.
        /// </summary>
        public IpValue UnderFlow(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            double baseline = double.NaN;
            double hysteresis = double.NaN;
            double startTime = double.NegativeInfinity;
            double stopTime = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                startTime = args[1].DoubleValue;
                stopTime = args[2].DoubleValue;

                if (startTime > stopTime)
                {
                    double TempSwap = startTime;
                    startTime = stopTime;
                    stopTime = TempSwap;
                }
            }

            Waveform.Waveform v1 = args[0].WaveformValue;

            var v1Trace = new ScalarTraceData(0, v1, startTime, stopTime, baseline, hysteresis);
            long index;
            var fRes = Mathematic.ScalarFormulas.Underflow(v1Trace, out index);

            if (fRes.HasError)
                return new IpValue(double.NaN);

            // An index of -1 gives NaN even when the formula reports no error; otherwise the
            // formula's value is returned.
            return new IpValue(index == -1 ? double.NaN : fRes.DoubleValue);
        }

        /// <summary>
        /// Removes the handler added in the constructor so the ApplicationVersion singleton stops
        /// calling into this instance. The Functions list itself is left as it is.
        /// </summary>
        public override void Dispose()
        {
            ApplicationVersion.Instance.ApplicationVersionTypeChanged -= Instance_ApplicationVersionTypeChanged;
        }
    }
}
