/*
 * Holds the catalogue of scalar measurement functions and the base class they share.
 * ScalarFunctionList keeps one prototype of each function in static fields, groups them into YT,
 * FFT, baseline/hysteresis and cursor arrays, and hands out clones looked up by ID. A
 * ScalarFunction is driven by PrepareCalculation, which reads the primary trace and the first
 * reference trace between its two cursors from a WaveformDisplay. A subclass's Calculate then runs
 * a ScalarFormulas routine on that data and may add point markers to the waveform. Abbreviation
 * and Unit are format templates, filled in from the parameters and traces each time they are read.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.ScalarTables.ScalarTableB;
using Solrilor.SignalProcessing.Waveform;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Static initializers run in textual order, so the prototype fields must stay above the arrays
	/// that list them; an array moved above them would pick up null entries.
	/// </summary>
	public class ScalarFunctionList
	{
		/// <summary>
		/// NoneFunc is the only public prototype; the others are reached only through the arrays
		/// below.
		/// </summary>
		public static None NoneFunc = new None();
		static AbsoluteMaximum AbsoluteMaximum = new AbsoluteMaximum ();
		static ApparentPower ApparentPower = new ApparentPower ();
		static Area Area = new Area ();
		static Cadence Cadence = new Cadence ();
		static Cos_phi Cos_phi = new Cos_phi ();
		static CrestFactor CrestFactor = new CrestFactor ();
		static CrestFactorPeriodic CrestFactorPeriodic = new CrestFactorPeriodic ();
		static CursorAmplitude CursorAmplitude = new CursorAmplitude ();
		static CursorDeltaAmplitude CursorDeltaAmplitude = new CursorDeltaAmplitude ();
		static CursorDeltaPosition CursorDeltaPosition = new CursorDeltaPosition ();
		static FFTCursorFrqAtMax fftCursorFrqAtMax = new FFTCursorFrqAtMax ();
		static FFTCursorDeltaPosition fftCursorDeltaPosition = new FFTCursorDeltaPosition ();
		static  CursorAmplitudeRatio CrsAmplitudeRatio = new CursorAmplitudeRatio ();
		static CursorPosition CursorPosition = new CursorPosition ();
		static FFTCursorPosition fftCursorPosition = new FFTCursorPosition ();
		static Delta Delta = new Delta ();
		static DutyCycle DutyCycle = new DutyCycle ();
		static Energy Energy = new Energy ();
		static Frequency Frequency = new Frequency ();
		static FundamentalPower FundamentalPower = new FundamentalPower ();
		static Maximum Maximum = new Maximum ();
		static Mean Mean = new Mean ();
		static MeanPeriodic MeanPeriodic = new MeanPeriodic ();
		static Minimum Minimum = new Minimum ();
		static NumberOfBlocks NumberOfBlocks = new NumberOfBlocks ();
		static NumberOfPeriods NumberOfPeriods = new NumberOfPeriods ();
		static NumberOfTriggers NumberOfTriggers = new NumberOfTriggers ();
		static OverFlow OverFlow = new OverFlow ();
		static OvershootNeg OvershootNeg = new OvershootNeg ();
		static OvershootPos OvershootPos = new OvershootPos ();
		static PeakPeak PeakPeak = new PeakPeak ();
		static Period Period = new Period ();
		static Phase Phase = new Phase ();
		static PowerFactor PowerFactor = new PowerFactor ();
		static PulseWidthNeg PulseWidthNeg = new PulseWidthNeg ();
		static PulseWidthPos PulseWidthPos = new PulseWidthPos ();
		static ReactivePower ReactivePower = new ReactivePower ();
		static RealPower RealPower = new RealPower ();
		static RectifiedMean RectifiedMean = new RectifiedMean ();
		static RectifiedMeanPeriodic RectifiedMeanPeriodic = new RectifiedMeanPeriodic ();
		static RightMostValue RightMostValue = new RightMostValue ();
		static RiseFallTime RiseFallTime = new RiseFallTime ();
		static RMS RMS = new RMS ();
		static RMSPeriodic RMSPeriodic = new RMSPeriodic ();
		static SettlingTime SettlingTime = new SettlingTime ();
		static Slope Slope = new Slope ();
		static SlopeLinearRegression SlopeLinearRegression = new SlopeLinearRegression ();
		static StdDev StdDev = new StdDev ();
		static StdDevPeriodic StdDevPeriodic = new StdDevPeriodic ();
		static Text Text = new Text ();
		static FormulaVariable FormulaVariable = new FormulaVariable ();
		static TimeAtMaximum TimeAtMaximum = new TimeAtMaximum ();
		static TimeAtMinimum TimeAtMinimum = new TimeAtMinimum ();
		static TimeAtTrigger TimeAtTrigger = new TimeAtTrigger ();
		static TotalHarmonicDistortion TotalHarmonicDistortion = new TotalHarmonicDistortion ();
		static TxLeft TxLeft = new TxLeft ();
		static TxRight TxRight = new TxRight ();
		static UnderFlow UnderFlow = new UnderFlow ();
		static Velocity Velocity = new Velocity ();

		/// <summary>
		/// All available Scalarfunctions for FFT
		/// </summary>
		public static ScalarFunction[] FunctionsFFT = new ScalarFunction[]
				{
					NoneFunc,
					CursorAmplitude,
					CursorDeltaAmplitude,
					fftCursorPosition,
					fftCursorDeltaPosition,
					fftCursorFrqAtMax,
					CrsAmplitudeRatio,
					Maximum,
					Text,
				};

		/// <summary>
		/// Functions defined by user
		/// </summary>
		public static List<ScalarFunction> UserSpecificScalarFunctions = new List<ScalarFunction> ();


		/// <summary>
		/// All available Scalarfunctions for YT
		/// </summary>
		public static ScalarFunction[] FunctionsYT = new ScalarFunction[]
		{
					NoneFunc,
					AbsoluteMaximum,
					Minimum,
					Maximum,
					Delta,
					PeakPeak,
					OvershootNeg,
					OvershootPos,
					RMS,
					Mean,
					RectifiedMean,
					RightMostValue,
					StdDev,
					TimeAtMaximum,
					TimeAtMinimum,
					Frequency,
					Period,
					NumberOfPeriods,
					RiseFallTime,
					SettlingTime,
					PulseWidthNeg,
					PulseWidthPos,
					DutyCycle,
					Phase,
					CrestFactorPeriodic,
					RectifiedMeanPeriodic,
					RMSPeriodic,
					StdDevPeriodic,
					MeanPeriodic,
					CursorAmplitude,
					CursorDeltaAmplitude,
					CursorDeltaPosition,
					CursorPosition,
					ApparentPower,
					PowerFactor,
					ReactivePower,
					RealPower,
					FundamentalPower,
					TotalHarmonicDistortion,
					Cos_phi,
					CrestFactor,
					Area,
					Cadence,
					Energy,
					NumberOfBlocks,
					NumberOfTriggers,
					OverFlow,
					Slope,
					SlopeLinearRegression,
					Text,
					FormulaVariable,
					TimeAtTrigger,
					TxLeft,
					TxRight,
					UnderFlow,
					Velocity
		};

		/// <summary>
		/// List of the function types wich should have a base line and hysteresis
		/// concern about, base value and square/circle big-categorisation
		/// </summary>
		public static AbstractScalarFunction<ExtScalarTraceData>[] FunctionsWithBaselineAndHysteresis = new AbstractScalarFunction<ExtScalarTraceData>[]
		{
					ApparentPower,
					Cos_phi,
					CrestFactorPeriodic,
					DutyCycle,
					Energy,
					Frequency,
					FundamentalPower,
					MeanPeriodic,
					NumberOfPeriods,
					Period,
					Phase,
					PowerFactor,
					PulseWidthNeg,
					PulseWidthPos,
					ReactivePower,
					RealPower,
					RectifiedMeanPeriodic,
					RMSPeriodic,
					StdDevPeriodic,
					TotalHarmonicDistortion,
				};

		/// <summary>
		/// Gets the scalar function.
		/// </summary>
		/// <returns></returns>
		public static ScalarFunction GetScalarFunction (SFuncID id, string name)
		{

			// Only the user-specific ID is resolved here, by a case-insensitive name match
			// ("MyFunc" matches "myfunc"). The list element itself is returned, not a clone. Any
			// other ID, or a name with no match, gives null.
			if (id == SFuncID.UserSpecific)
			{
				return UserSpecificScalarFunctions.Find (item => item.Name.ToLower ().Equals (name.ToLower ()));
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// Gets the scalar function.
		/// </summary>
		/// <returns></returns>
		public static ScalarFunction GetScalarFunction (SFuncID id)
		{
			// Searches FunctionsYT before FunctionsFFT, so a function listed in both, such as
			// Maximum, comes from the YT array. A clone is returned so callers never change the
			// shared prototypes; an ID in neither array gives null.
			foreach (ScalarFunction func in FunctionsYT)
			{
				if (func.ID == id)
				{
					return (ScalarFunction)func.Clone ();
				}
			}
			foreach (ScalarFunction func in FunctionsFFT)
			{
				if (func.ID == id)
				{
					return (ScalarFunction)func.Clone ();
				}
			}
			return null;
		}

		/// <summary>
		/// Defines if this function has a baseline and hysteresis parameter.
		/// </summary>
		/// <returns></returns>
		public static bool NeedsBaselineAndHyst (ScalarFunction func)
		{
			// Matches by ID, so any instance of a listed function type counts, whether it is a
			// prototype or a clone.
			foreach (ScalarFunction item in FunctionsWithBaselineAndHysteresis)
			{
				if (item.ID == func.ID)
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Test if it is a Cursorfunction
        /// </summary>
        /// <returns></returns>
        public static bool IsCursorFunction(ScalarFunction func)
        {
            // Checks against the CursorsFunctions array, which is kept apart from the ID switch in
            // ScalarFunction.CheckIfCursorFunction; editing one does not change the other.
            foreach (ScalarFunction item in CursorsFunctions)
            {
                if (item.ID == func.ID)
                {
                    return true;
                }
            }
            return false;
        }

		/// <summary>
		/// List of CursorFunctions
		/// </summary>
		public static ScalarFunction[] CursorsFunctions = new ScalarFunction[]
		{
					CursorAmplitude,
					CursorDeltaAmplitude,
					CursorDeltaPosition,
					CursorPosition,
					CrsAmplitudeRatio,
		};

	}
	/// <summary>
	/// Base for the functions listed above. It owns the primary trace parameter, the extra
	/// parameters, the cursor pair and the unit templates, and it fills PrimaryTrace and RefTrace
	/// so that Calculate can run on them.
	/// </summary>
	public abstract class ScalarFunction : AbstractScalarFunction<ExtScalarTraceData>
	{
		/// <summary>
		/// X unit that replaces '#' in Unit. PrepareCalculation sets it to "S" or "s"; it stays
		/// null before that call or when there is no MainDrawing.
		/// </summary>
		protected string _xUnit;
		[XmlIgnore]
		public bool HasPrimaryTrace { get; set;} = true;
		protected ScalarFunctionParameter_Trace _primaryTrace;
		protected List<SFuncParam> _parameters;
		/// <summary>
		/// Together with _refTraceDesc, holds the trace descriptions used in the last
		/// PrepareCalculation.
		/// </summary>
		protected Solrilor.ScalarTables.ScalarTableB.TraceDescription _primaryTraceDesc;
		
		protected Solrilor.ScalarTables.ScalarTableB.TraceDescription _refTraceDesc;

        /// <summary>
        /// Marker shapes and size used when Calculate adds point descriptions to a waveform.
        /// </summary>
        public const PointMarker circle = PointMarker.Circle;
        public const PointMarker square = PointMarker.Square;
        public const float markerSize = 2.0f;

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalarFunction" /> class.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="name">The name.</param>
		/// <param name="abbreviation">The abbreviation.</param>
		/// <param name="unit">The unit.</param>
		public ScalarFunction (SFuncID id, string name, string abbreviation, string unit) : base(name, abbreviation, unit)
		{
			ID = id;
			// Each instance gets its own primary trace parameter, so clones never share a trace
			// selection.
			_primaryTrace = new ScalarFunctionParameter_Trace (ResScalarFunctions.PrimaryTrace);
			_parameters = new List<SFuncParam> ();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalarFunction" /> class.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="name">The name.</param>
		/// <param name="abbreviation">The abbreviation.</param>
		/// <param name="unit">The unit.</param>
		/// <param name="parameters">The parameters.</param>
		public ScalarFunction (SFuncID id, string name, string abbreviation, string unit, params SFuncParam[] parameters) : this (id, name, abbreviation, unit)
		{
			// Replaces the empty list with a copy of the given array; subclasses build fresh
			// parameter objects each time they are constructed, so instances share none.
			_parameters = new List<SFuncParam> (parameters);
		}

		/// <summary>
		/// PrepareCalculation accepts indices from 0 to GetNumAddCrs() + 1, matching the letters
		/// the cursor combo box offers.
		/// </summary>
		protected int _cursor1; // indices of the cursors
		protected int _cursor2;
		/// <summary>
		/// Passed to GetTraceData for both traces; for an ECR-mode YT waveform it forces block 0.
		/// </summary>
		bool _showDualPart;

		/// <summary>
		/// The index of the 1. cursor
		/// </summary>
		public int Cursor1
		{
			get { return _cursor1; }
			set { _cursor1 = value; }
		}

		/// <summary>
		/// The index of the 2. cursor
		/// </summary>
		public int Cursor2
		{
			get { return _cursor2; }
			set { _cursor2 = value; }
		}

		/// <summary>
		/// Should the dualPart be shown
		/// </summary>
		public bool ShowDualPart
		{
			get
			{
				return _showDualPart;
			}
			set
			{
				_showDualPart = value;
			}
		}

		/// <summary>
		/// Gets the extern elements.
		/// </summary>
		/// <value>The extern elements.</value>
		public IExternScalarTableElements ExternElements { get; set; }

		/// <summary>
		/// Gets the ID.
		/// </summary>
		/// <value>The ID.</value>
		public SFuncID ID { get; private set; }


		/// <summary>
		/// Gets the trace parameter.
		/// </summary>
		/// <value>The trace parameter.</value>
		public ScalarFunctionParameter_Trace TraceParameter
		{
			get { return _primaryTrace; }
			set { _primaryTrace = value; }
		}

		/// <summary>
		/// Short Description for abbreviation display
		/// </summary>
		/// <value>The abbreviation.</value>
		public override string Abbreviation
		{
			get
			{
				// Slot 0 takes the primary trace's text and slot i+1 the i-th parameter's text,
				// left empty when its Value is null. So "Papp({0},{1})" becomes Papp( + primary
				// text + , + reference text + ).
				string[] resultParams = new string[_parameters.Count + 1];
				resultParams[0] = _primaryTrace.ToString ();
				for (int i = 0; i < _parameters.Count; i++)
				{
					resultParams[i + 1] = "";
					if (_parameters[i].Value != null)
					{
						resultParams[i + 1] = _parameters[i].ToString ();
					}
				}
				return string.Format (_abbreviation, resultParams);
			}

			set
			{
				_abbreviation = value;
			}
		}

		/// <summary>
		/// returns the format string with the {name} in it already substituted by
		/// the actual values of the parameters. Needed to serach for functions with
		/// equal parameters in the case of formulas with functions as parameters.
		/// </summary>
		public override string AbbreviationWithoutChannelName
		{
			get
			{
				string[] resultParams = new string[_parameters.Count + 1];
				// Keeps the literal {name} in slot 0, so the result depends only on the parameter
				// values and not on the channel.
				resultParams[0] = "{name}";
				for (int i = 0; i < _parameters.Count; i++)
				{
					resultParams[i + 1] = "";
					if (_parameters[i].Value != null)
					{
						resultParams[i + 1] = _parameters[i].ToString ();
					}
				}
				return string.Format (_abbreviation, resultParams);
			}
		}

		/// <summary>
		/// Gets or sets the unit.
		/// </summary>
		/// <value>The unit.</value>
		public override String Unit
		{
			get
			{
				// An empty template gives "" before any substitution. Otherwise '*' becomes the
				// primary trace's y unit and '#' the x unit: "*·#" with V and s gives "V·s". While
				// _xUnit is still null, string.Replace simply removes the '#'.
				if (string.IsNullOrEmpty (_unit))
				{
					return "";
				}
				string yUnit = PrimaryTrace == null ? "" : PrimaryTrace.YUnit;
				string unit = _unit.Replace ("*", yUnit);
				unit = unit.Replace ("#", _xUnit);
				return unit;
			}
			set
			{
				_unit = value;
			}
		}

		/// <summary>
		/// Gets or sets the parameters.
		/// </summary>
		/// <value>The parameters.</value>
		public List<SFuncParam> Parameters
		{
			get { return _parameters; }
			set { _parameters = value; }
		}


		/// <summary>
		/// Detects if this function has valid trace data
		/// </summary>
		/// <returns></returns>
		[XmlIgnore]
		public bool HasData
		{
			get
			{
				// Becomes false when PrepareCalculation found no usable display or cursors, or
				// when GetTraceData returned null.
				return PrimaryTrace != null;
			}
		}


		object _UserData;
		public object UserData
		{
			get { return _UserData; }
			set { _UserData = value; }
		}

		public string GetYScalingAbbreviation (string name)
		{
			string abbreviation = Abbreviation;
			try
			{
				// Inserts name after the first '(' and wraps the rest in brackets: "AbsMax(X)"
				// becomes "AbsMax(name(X))". A text with no '(' such as "None" becomes
				// "None(name)".
				string[] formula = abbreviation.Split ('(');
				StringBuilder formulaNameBuilder = new StringBuilder ();
				for (int i = 0; i < formula.Length; i++)
				{
					if (i == 0)
					{
						formulaNameBuilder.Append (formula[i]);
						formulaNameBuilder.Append ("(");
						formulaNameBuilder.Append (name);
					}
					else
					{
						formulaNameBuilder.Append ("(");
						formulaNameBuilder.Append (formula[i]);
					}
				}
				formulaNameBuilder.Append (")");
				return formulaNameBuilder.ToString ();
			}
			catch (Exception)
			{
				return abbreviation;
			}
		}

		/// <summary>
		/// Closes the handles.
		/// </summary>
		public void CloseHandles ()
		{
			// Releases whichever of the two trace data objects exists.
			if (PrimaryTrace != null)
			{
				PrimaryTrace.Dispose ();
			}
			if (RefTrace != null)
			{
				RefTrace.Dispose ();
			}
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <returns></returns>
		public virtual ScalarFunctionDesc GetDescription ()
		{
			// Stores the raw _abbreviation and _unit templates, not the filled-in Abbreviation and
			// Unit, so the description keeps the {n}, '*' and '#' placeholders.
			ScalarFunctionDesc desc = new ScalarFunctionDesc ();

			desc.ID = ID;
			desc.Name = _name;
			desc.Abbreviation = _abbreviation;
			desc.Unit = _unit;
			desc.Cursor1 = _cursor1;
			desc.Cursor2 = _cursor2;

			desc.PrimaryTrace = _primaryTrace.GetDescription ();
			List<ScalarFunctionParameterDesc> list = new List<ScalarFunctionParameterDesc> ();
			foreach (SFuncParam item in _parameters)
			{
				list.Add (item.GetDescription ());
			}
			desc.Parameters = list;
			return desc;
		}

		/// <summary>
		/// Updates the parameters.
		/// </summary>
		/// <param name="controls">The controls.</param>
		public void UpdateParameters (List<Control> controls)
		{
			// Controls are matched to parameters by position, so the list must follow _parameters'
			// order and hold at least as many entries. Each UpdateValue result is ignored, so a
			// parameter whose check fails simply keeps its old value.
			for (int i = 0; i < _parameters.Count; i++)
			{
				SFuncParam scalarFunctionParameter = _parameters[i];
				Control control = controls[i];
				scalarFunctionParameter.UpdateValue (control);
			}

		}


		/// <summary>
		/// Prepares the calculation.
		/// </summary>
		/// <param name="waveformDisplay">The waveform display.</param>
		public virtual void PrepareCalculation (WaveformDisplay waveformDisplay)
		{
			// Clears the primary data when there is no display or when a cursor index is above
			// GetNumAddCrs() + 1. For example, with one additional cursor, indices 0–2 pass and
			// index 3 clears it.
			if ((waveformDisplay == null) || (waveformDisplay.GetNumAddCrs () + 1 < System.Math.Max (_cursor1, _cursor2)))
			{
				PrimaryTrace = null;
				return;
			}

            // The description is captured after GetTraceData, which sets its Trace, and setYUnit
            // must run after the data exists, because it edits that data's y unit.
            PrimaryTrace = _primaryTrace.GetTraceData(waveformDisplay, _cursor1, _cursor2, ShowDualPart);
			_primaryTraceDesc = _primaryTrace.TraceDescription;
			// adjust unit for ratio of cursors
			this.setYUnit (_primaryTrace, PrimaryTrace);

			// Only the first trace-type parameter becomes RefTrace; any later trace parameters are
			// not read here.
			foreach (SFuncParam funcParam in _parameters)
			{
				ScalarFunctionParameter_Trace paramTrace = funcParam as ScalarFunctionParameter_Trace;
				if (paramTrace != null)
				{
					RefTrace = paramTrace.GetTraceData (waveformDisplay, _cursor1, _cursor2, ShowDualPart);
					_refTraceDesc = paramTrace.TraceDescription;
					break;
				}
			}

			// Without a MainDrawing, _xUnit keeps its earlier value.
			if (waveformDisplay.MainDrawing != null)
			{
				_xUnit = waveformDisplay.MainDrawing.IsXAxisInSamplesMode ? "S" : "s";
			}
		}

		#region ratio of cursors

		/// <summary>
		/// Receives whatever GetTraceData returned, so data is null when no trace could be read and
		/// nothing is changed.
		/// </summary>
		private void setYUnit (ScalarFunctionParameter_Trace trace, ScalarTraceData data)
		{
			// Only a cursor ratio on an FFT waveform, where it is worked out in dB, gets the dB unit.
			if ((trace.TraceDescription.TraceDesc != null) &&
			    (trace.TraceDescription.TraceDesc.WaveformType == Solrilor.DataSources.WaveformType.FFT) &&
			    (this.ID == SFuncID.Cursor_Ratio) &&
			    (data != null))
			{
				data.YUnit = "dB";
			}
		}

		#endregion ratio of cursors

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns></returns>
		public override string ToString ()
		{
			return _name;
		}


		/// <summary>
		/// Gets a value indicating whether this instance is cursor function.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is cursor function; otherwise, <c>false</c>.
		/// </value>
		public bool IsCursorFunction
		{
			get
			{
				// Uses the ID switch below, which also includes the two FFT cursor IDs.
				return ScalarFunction.CheckIfCursorFunction (this.ID);
			}
		}

        /// <summary>
        /// Checks if the funcID indicates a cursor function.
        /// </summary>
        /// <param name="funcId">The ID of the ScalarFunction</param>
        /// <returns>True, if it's a cursor function</returns>
		public static bool CheckIfCursorFunction (SFuncID funcId)
		{
			switch (funcId)
			{
			case SFuncID.Cursor_Readout:
			case SFuncID.Cursor_Difference_Value:
			case SFuncID.Cursor_Difference_Position:
			case SFuncID.Cursor_Position:
			case SFuncID.Cursor_Ratio:

			case SFuncID.Cursor_Difference_Position_FFT:
			case SFuncID.Cursor_Position_FFT:

				return true;

			default:

				return false;
			}
		}
	}

	public class None : ScalarFunction
	{
		public None () : base (SFuncID.None, "None", "None", "*")
		{
			// Without a primary trace, None has nothing to measure.
			this.HasPrimaryTrace = false;
		}
		public override AbstractScalarFunction<ExtScalarTraceData> Clone ()
		{
			return new None ();
		}
		public override ScalarFunctionResult Calculate ()
		{
			// Always returns an error result with an empty message, so None never produces a
			// number.
			return new ScalarFunctionResult (new ScalarFunctionError (""));
		}
	}

	public class AbsoluteMaximum : ScalarFunction
	{
		public AbsoluteMaximum () : base (SFuncID.Abs_Max, "Abs.Max", "AbsMax({0})", "*")
		{
		}
		public override AbstractScalarFunction<ExtScalarTraceData> Clone ()
		{
			return new AbsoluteMaximum ();
		}
		public override ScalarFunctionResult Calculate ()
		{
			long index = -1;
			// ScalarFormulas reports the sample index of the extreme through index; a negative
			// index means no marker is added.
			Result = ScalarFormulas.AbsoluteMaximum (PrimaryTrace, out index);
			if (index >= 0)
			{
				var point = new ScalarPointDescription (ClassName (), new int[] { _cursor1, _cursor2 });
				// A circle marker is placed at that sample in the block the data came from, tagged
				// with this class name and the cursor pair.
				PrimaryTrace.Waveform.AddPointDescription (new PointDescription (PrimaryTrace.Waveform, PrimaryTrace.BlockNr, index, markerSize, ScalarFunction.circle, point));
			}
			return Result;
		}
	}

	public class ApparentPower : ScalarFunction
	{
		/// <summary>
		/// Takes one reference trace parameter, which PrepareCalculation turns into RefTrace and
		/// which fills {1} in the abbreviation.
		/// </summary>
		public ApparentPower () : base (SFuncID.ApparentPower, "Apparent Power", "Papp({0},{1})", "*", new SFuncParam[] { new ScalarFunctionParameter_Trace (ResScalarFunctions.ReferenceTrace) })
		{
		}
		public override AbstractScalarFunction<ExtScalarTraceData> Clone ()
		{
			return new ApparentPower ();
		}

		/// <summary>
		/// Gets or sets the unit.
		/// </summary>
		/// <value>The unit.</value>
		public override String Unit
		{
			// Only the getter is replaced: the unit comes from GetMixedYUnit, using both traces' y
			// units, instead of the '*'/'#' template.
			get
			{
				string yUnitPrimary = PrimaryTrace == null ? "" : PrimaryTrace.YUnit;
				string yUnitRef = RefTrace == null ? "" : RefTrace.YUnit;

				return ScalarUtils.GetMixedYUnit (this.ID, yUnitPrimary, yUnitRef);
			}
		}

		public override ScalarFunctionResult Calculate ()
		{
			Result = ScalarFormulas.ApparentPower (PrimaryTrace, RefTrace);
			// Markers are added only when both traces are present and the result has no error.
			if ((PrimaryTrace != null) && (RefTrace != null) && (!Result.HasError))
			{
				var point = new ScalarPointDescription (ClassName (), new int[] { _cursor1, _cursor2 });
				// Square markers go at the start of the first period on the primary waveform and
				// at the end of the last period on the reference waveform; both positions use the
				// primary trace's OffsetToOriginal and PeriodInfo.
				PrimaryTrace.Waveform.AddPointDescription (new PointDescription (PrimaryTrace.Waveform, PrimaryTrace.BlockNr, PrimaryTrace.OffsetToOriginal + PrimaryTrace.PeriodInfo.StartOfFirstPeriod, markerSize, ScalarFunction.square, point));
				RefTrace.Waveform.AddPointDescription (new PointDescription (RefTrace.Waveform, RefTrace.BlockNr, PrimaryTrace.OffsetToOriginal + PrimaryTrace.PeriodInfo.EndOfLastPeriod, markerSize, ScalarFunction.square, point));
			}
			return Result;
		}
	}

	public class Area : ScalarFunction
	{
		/// <summary>
		/// The "*·#" template makes the unit the y unit times the x unit, e.g. "V·s" for a volt
		/// trace on a time axis.
		/// </summary>
		public Area () : base (SFuncID.Area, "Area", "Area({0})", "*·#")
		{
		}
		public override AbstractScalarFunction<ExtScalarTraceData> Clone ()
		{
			return new Area ();
		}
		public override ScalarFunctionResult Calculate ()
		{
			// Unlike the other functions here, Area returns its result without adding any marker.
			Result = ScalarFormulas.Area (PrimaryTrace);
			return Result;
		}
	}
}
