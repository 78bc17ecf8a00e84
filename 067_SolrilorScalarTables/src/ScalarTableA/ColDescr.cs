/*
 * Describes one table column: which scalar function it computes, up to four parameters with a flag
 * each, and how its values are formatted. HeaderText and ToolTipText derive the column's labels
 * from the function description, and CreateFunctionCalculator builds the calculator for one row
 * and column pairing. Old definitions stored a string ID and double parameters. The first read of
 * ScalarFunction turns these into an SFuncID and object parameters, so any caller of
 * ScalarFunction, HeaderText, ToolTipText or CreateFunctionCalculator may trigger that conversion.
 */
using System;
using System.Linq;
using Solrilor.DataSources;
using Solrilor.ScalarTables.Common;
using Solrilor.Utils;

namespace Solrilor.ScalarTables.ScalarTableA
{
    public class ColDescr
    {
        /// <summary>
        /// Old string form of the function ID; ScalarFunction converts it, and ConvertOldFuncID
        /// then sets it to an empty string.
        /// </summary>
        private string old_scalarFuncID;

        [Obsolete("This is obsolete, dont use it anymore!", false)]
        public string ScalarFuncID
        {
            get { return old_scalarFuncID; }
            set { old_scalarFuncID = value; }
        }

        /// <summary>
        /// While this is SFuncID.None and the old string ID is non-empty, ScalarFunction treats the
        /// column as an old definition and converts it.
        /// </summary>
        private SFuncID _ScalarFuncID;
 
        public SFuncID SFuncID
        {
            get { return _ScalarFuncID; }
            set { _ScalarFuncID = value; }
        }

        // Kept for compatibility, to avoid re-defining the table when loading old table definitions.
        private double[] old_parameters = new double[4];

        // This is what has to be used after a Save and Load of the table
        private object[] _parameters = new object[] { 0, 0, 0, 0 };

        /// <summary>
        /// One flag per parameter slot, handed to the function calculator together with the
        /// parameters.
        /// </summary>
        private bool[] _parametersCheckbox = new bool[4];

        private string _name;


        /// <summary>
        /// Takes the digit count and number format from the shared ScalarFunctionTable_A settings
        /// when they exist, else 3 digits and Auto. An engineering-mode setting is turned into
        /// NumberFormat Engineering and the flag is then cleared, so EngineeringMode on a newly
        /// built column is always false.
        /// </summary>
        public ColDescr()
        {
            var scalarTableSettings = ScalarFunctionTable_A.ExternScalarTableElements;
            this.NDigits = scalarTableSettings != null ? scalarTableSettings.NDigits : 3;

            this.EngineeringMode = scalarTableSettings != null ? scalarTableSettings.EngineeringMode : false;

            if (this.EngineeringMode)
            {
                this.NumberFormat = NumberFormattingMode.Engineering;
                this.EngineeringMode = false; // obsolete
            }
            else 
            {
                this.NumberFormat = scalarTableSettings != null ? scalarTableSettings.NumberFormat : NumberFormattingMode.Auto;
            }
        }

        public ColDescr(SFuncID funcID) : this()
        {
            _ScalarFuncID = funcID;
        }

        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        /// <summary>
        /// Chains through the other two constructors, so the settings defaults are applied before
        /// the ID and the name are set.
        /// </summary>
        public ColDescr(SFuncID funcID, string name) : this(funcID)
        {
            this.Name = name;
        }

        public string HeaderText
        {
            get
            {
                if (this.ScalarFunction == null || this.Params.Length < 4)
                {
                    return "";
                }

                if (this.ScalarFunction.ID == SFuncID.None)
                    return ""; // Results in a red exclamation mark.

                // The function's Abbreviation serves as the format string: {0} to {3} take the
                // four parameters and {4} the reference waveform. For example, an abbreviation
                // "Slp{0}/{1}" with parameters 10 and 90 gives "Slp10/90".
                return string.Format(
                    this.ScalarFunction.Abbreviation, 
                    this.Params[0],
                    this.Params[1],
                    this.Params[2],
                    this.Params[3],
                    this.RefWaveform);
            }
        }

        /// <summary>
        /// Shows the function's full name, or empty text when no description is found.
        /// </summary>
        public string ToolTipText
        {
            get 
            {
                if (this.ScalarFunction != null)
                {
                    return this.ScalarFunction.Name;
                }
                else 
                {
                    return "";
                }
            }
        }

         [Obsolete("Don't use this anymore, only kept for backward compatibility.")]
         public double[] Parameters
         {
             get { return old_parameters; }
             set { old_parameters = value; }
         }

         public object[] Params
         {
             get { return _parameters; }
             // Copies into a fresh four-slot array, so the caller's array is not kept; slots the
             // value leaves out stay 0, and a value with more than four entries throws
             // IndexOutOfRangeException.
             set 
             {
                 _parameters = new object[] { 0, 0, 0, 0 };
                 for (int i = 0; i < value.Length; i++)
                 {
                     _parameters[i] = value[i];
                 }
             }
         }


         // FlaggVärde för varje paramater
         public bool[] ParamsCheckbox
         {
             get { return _parametersCheckbox; }
             // Same copying rule for the flags: missing slots become false, and more than four
             // entries throw.
             set 
             {
                 _parametersCheckbox = new bool[4];
                 for (int i = 0; i < value.Length; i++)
                 {
                     _parametersCheckbox[i] = value[i];
                 }
             }
         }

         public ScalarFunctionDescription ScalarFunction
         {
             get
             {
                 // Old parameters are copied first and ConvertOldFuncID runs after, so the cursor
                 // letters it writes into slots 0 and 1 replace the copied values.
                 if (this._ScalarFuncID == SFuncID.None && !string.IsNullOrEmpty(this.old_scalarFuncID))
                 {
                     // It's an old ScalarTable format. Convert the string ID format to a SFuncID enum.
                     for (int i = 0; i < this.Parameters.Length; i++)
                     {
                         this.Params[i] = Parameters[i]; // Grab the old parameters.
                     }
                     this.ConvertOldFuncID(this.old_scalarFuncID);
                 }

                 // A user-specific function is looked up by the column Name when one is set; every
                 // other ID, and a user-specific one without a name, is looked up by ID.
                 if (this._ScalarFuncID == SFuncID.UserSpecific &&
                     !string.IsNullOrEmpty(this.Name))
                 {
                     // Backward compatibility, behaviour copied from ScalarFunctionDescription.FromString
                     return ScalarFunctionDescription.FromName(this.Name);
                 }
                 else
                 {
                     return ScalarFunctionDescription.FromId(this._ScalarFuncID);
                 }
             }
         }
        /// <summary>
        /// Per-column display settings: width 60, unit shown and 3 digits by default; the
        /// constructor overwrites NDigits and NumberFormat.
        /// </summary>
        private int _ColumnWidth = 60;
        public int ColumnWidth { get { return _ColumnWidth; } set { _ColumnWidth = value; } }

        private bool _ShowUnit = true;
        public bool ShowUnit { get { return _ShowUnit; } set { _ShowUnit = value; } }

        private int _nDigits = 3;
        public int NDigits { get { return _nDigits; } set { _nDigits = value; } }

        /// <summary>
        /// Used inside the constructor as a carrier for the settings flag, which is cleared after
        /// being mapped onto NumberFormat.
        /// </summary>
        private bool _engineeringMode = false;
        public bool EngineeringMode { get { return _engineeringMode; } set { _engineeringMode = value; } }

        private NumberFormattingMode _numberFormat = NumberFormattingMode.Auto;
        public NumberFormattingMode NumberFormat { get { return _numberFormat; } set { _numberFormat = value; } }

        private WaveformDescription _refWaveformDesc;
        public WaveformDescription RefWaveform
        {
            get { return _refWaveformDesc; }
            set
            {
                _refWaveformDesc = value;
            }
        }

        /// <summary>
        /// Builds the calculator for this column applied to one row's trace: baseline and
        /// hysteresis come from rowData, colData becomes the reference trace, the cursor pair comes
        /// from the job's row descriptor, and the job is stored as UserData. Returns null when no
        /// description is found or the description yields no calculator. The internal parameter and
        /// flag arrays themselves are handed over, not copies.
        /// </summary>
        internal ScalarFunction CreateFunctionCalculator(ExtScalarTraceData rowData, ExtScalarTraceData colData, ScalarFunctionTableData.CalcJobInfo job)
        {
            ScalarFunctionDescription scalarFunc = this.ScalarFunction;
            if (scalarFunc == null)
            {
                return null;
            }

            ScalarFunction calc = scalarFunc.CreateFunctionCalculator(rowData.Baseline, rowData.Hysteresis, this._parameters,
                this._parametersCheckbox, colData);

            if (calc == null)
            {
                return null;
            }

            calc.Cursor1 = job.RowDescr.Crs1Index;
            calc.Cursor2 = job.RowDescr.Crs2Index;
            calc.PrimaryTrace = rowData;
            calc.RefTrace = colData;
            calc.UserData = job;
            return calc;
        }

        // Used to convert old parameters definitions to new ones
        private void ConvertOldFuncID(string oldID)
        {
            switch (oldID)
            {
                case "None":
                    this._ScalarFuncID = SFuncID.None;
                    break;
                case "Min":
                    this._ScalarFuncID = SFuncID.Minimum;
                    break;
                case "Max":
                    this._ScalarFuncID = SFuncID.Maximum;
                    break;
                case "PP":
                    this._ScalarFuncID = SFuncID.Peak_Peak;
                    break;
                case "AbsMax":
                    this._ScalarFuncID = SFuncID.Abs_Max;
                    break;
                case "Freq":
                    this._ScalarFuncID = SFuncID.Frequency;
                    break;
                case "Per":
                    this._ScalarFuncID = SFuncID.Period;
                    break;
                case "NPer":
                    this._ScalarFuncID = SFuncID.NumPeriods;
                    break;
                case "Slope":
                    this._ScalarFuncID = SFuncID.Slope;
                    break;
                case "SlopeL":
                    this._ScalarFuncID = SFuncID.Slope_LinearRegression;
                    break;
                case "Slp{0}/{1}":
                    this._ScalarFuncID = SFuncID.Rise_Fall_time;
                    break;
                case "Tset":
                    this._ScalarFuncID = SFuncID.Settling_time;
                    break;
                case "OvrSht":
                    this._ScalarFuncID = SFuncID.Overshoot_pos;
                    break;
                case "PWpos":
                    this._ScalarFuncID = SFuncID.Pulse_Width_pos;
                    break;
                case "PWneg":
                    this._ScalarFuncID = SFuncID.Pulse_Width_neg;
                    break;
                case "DtyCle":
                    this._ScalarFuncID = SFuncID.Duty_Cycle;
                    break;
                case "RMS":
                    this._ScalarFuncID = SFuncID.RMS;
                    break;
                case "RMSP":
                    this._ScalarFuncID = SFuncID.RMS_Period;
                    break;
                case "Mean":
                    this._ScalarFuncID = SFuncID.Mean;
                    break;
                case "MeanP":
                    this._ScalarFuncID = SFuncID.Mean_Period;
                    break;
                case "Rect":
                    this._ScalarFuncID = SFuncID.Rect;
                    break;
                case "RectP":
                    this._ScalarFuncID = SFuncID.Rect_Period;
                    break;
                case "Ergy":
                    this._ScalarFuncID = SFuncID.Energy;
                    break;
                case "Area":
                    this._ScalarFuncID = SFuncID.Area;
                    break;
                case "Phase":
                    this._ScalarFuncID = SFuncID.Phase;
                    break;
                case "CosPhi({4})":
                    this._ScalarFuncID = SFuncID.Cos_phi;
                    break;
                case "PF({4})":
                    this._ScalarFuncID = SFuncID.Power_Factor;
                    break;
                case "CF":
                    this._ScalarFuncID = SFuncID.Crest_Factor;
                    break;
                case "CFP":
                    this._ScalarFuncID = SFuncID.Crest_Factor_Period;
                    break;
                case "Cad":
                    this._ScalarFuncID = SFuncID.Cadence;
                    break;
                case "Vel":
                    this._ScalarFuncID = SFuncID.Velocity;
                    break;
                case "Dta({4})":
                    this._ScalarFuncID = SFuncID.Delta;
                    break;
                case "NBlks":
                    this._ScalarFuncID = SFuncID.NumBlocks;
                    break;
                case "NTrig":
                    this._ScalarFuncID = SFuncID.NumTriggers;
                    break;
                case "RVal":
                    this._ScalarFuncID = SFuncID.RightmostValue;
                    break;
                // One letter from A to L is a cursor readout; the letter itself, for example 'C',
                // becomes parameter 0.
                case "A":
                case "B":
                case "C":
                case "D":
                case "E":
                case "F":
                case "G":
                case "H":
                case "I":
                case "J":
                case "K":
                case "L":
                    this._ScalarFuncID = SFuncID.Cursor_Readout;
                    this._parameters[0] = oldID[0];
                    break;
                // For "B-A" the characters at index 0 and 2 give parameters 'B' and 'A'.
                case "B-A":
                case "D-C":
                case "F-E":
                case "H-G":
                case "J-I":
                case "L-K":
                    this._ScalarFuncID = SFuncID.Cursor_Difference_Value;
                    this._parameters[0] = oldID[0];
                    this._parameters[1] = oldID[2];
                    break;
                // For "TC" the letter after the T, 'C', becomes parameter 0.
                case "TA":
                case "TB":
                case "TC":
                case "TD":
                case "TE":
                case "TF":
                case "TG":
                case "TH":
                case "TI":
                case "TJ":
                case "TK":
                case "TL":
                    this._ScalarFuncID = SFuncID.Cursor_Position;
                    this._parameters[0] = oldID[1];
                    break;
                // For "TB-TA" index 1 gives 'B' and index 4 gives 'A'.
                case "TB-TA":
                case "TD-TC":
                case "TF-TE":
                case "TH-TG":
                case "TJ-TI":
                case "TL-TK":
                    this._ScalarFuncID = SFuncID.Cursor_Difference_Position;
                    this._parameters[0] = oldID[1];
                    this._parameters[1] = oldID[4];
                    break;
                // The ID is left as it is here, so HeaderText returns empty text for the
                // still-None column.
                default:
                    Solrilor.Utils.Win32.Dialog.MsgBox.Show("The Function  [ " + oldID + " ] could not be converted.\n" +
                    "You need to redefine it using the normal ScalarFunctionDialog.", "Attention",
                     System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    break;
            }

            this.old_scalarFuncID = ""; // To avoid repeated conversion, caused by the SFuncID.None test
        }
    }
}
