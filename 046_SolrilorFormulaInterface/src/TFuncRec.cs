using System;
using System.Collections.Generic;
using System.Linq;



namespace Solrilor.FormulaInterface
{
    // for RuntimeV5
    /// <summary>
    /// Prototype for formula functions inside a RuntimeV5 implementation.
    /// </summary>
    /// <param name="ctx">The context object</param>
    /// <param name="AssignmentVar">For future use.</param>
    /// <param name="args">Function parameters as IpValue objects</param>
    /// <returns>Return value of the function</returns>
    public delegate IpValue FuncDelegate(IIpContext ctx, String AssignmentVar, IpValue[] args);

    /// <summary>
    /// Prototype for function call callbacks in RuntimeV5 implementations.
    /// </summary>
    /// <param name="ctx">The context object</param>
    /// <param name="functionName">The calling function's name</param>
    /// <param name="args">Function parameters</param>
    public delegate void CallDelegate(IIpContext ctx, String functionName, IpValue[] args);

	/// <summary>
	/// Function record for a function inside a formula implementation.
	/// </summary>
    public class TFuncRec: MarshalByRefObject
    {
        #region Fields
        private string _dllFunctionName;
        private readonly string _syntaxName;
        private readonly string _parameters;
        private readonly TDataType _resultType;
        private readonly string _listEntry;
        private readonly string _insightWindowEntry;
        private readonly string _clickText;
        private readonly string _regTab;
        private readonly string[] _regTabs;
        private readonly string _comment;
        private readonly string _helpTopic;
        private readonly FuncDelegate _func;
        private string _groupType = "";
        private bool _isEnabled = true;
        private List<CallDelegate> _callFunctions = new List<CallDelegate>();
        #endregion

        #region Constructors
        /// <summary>
        /// Create a function record.
        /// </summary>
        /// <param name="syntaxName">The name of the function</param>
        /// <param name="parameters">Comma separated list of parameter names</param>
        /// <param name="resultType">Return value of the function</param>
        /// <param name="func">Function pointer to the function calculating the return value</param>
        /// <param name="listEntry">Entry inside the function list in the dialog to get the function</param>
        /// <param name="clickText">Help text when no formula is inserted</param>
        /// <param name="regTab">TAB this function belongs to in the GUI</param>
        /// <param name="comment">Short comment for the function</param>
        /// <param name="helpTopic">Help URL</param>
        /// <param name="insightWindowEntry">Text to insert into the formula editor when the function is inserted</param>
        /// <param name="groupType">Group ordering for GUI</param>
        public TFuncRec( String syntaxName, String parameters, TDataType resultType, FuncDelegate func,
                    String listEntry, String clickText, String regTab,
                    String comment, String helpTopic, String insightWindowEntry, String groupType )
        {
            _syntaxName = syntaxName;
            _parameters = parameters;
            _resultType = resultType;
            _listEntry = listEntry;
            _clickText = clickText;
            _regTab = regTab;
            _regTabs = new string[]{regTab};
            _comment = comment;
            _helpTopic = helpTopic;
            _func = func;
            _insightWindowEntry = insightWindowEntry;
            _groupType = groupType;
        }

        /// <summary>
        /// Create a function record.
        /// </summary>
        /// <param name="syntaxName">The name of the function</param>
        /// <param name="parameters">Comma separated list of parameter names</param>
        /// <param name="resultType">Return value of the function</param>
        /// <param name="func">Function pointer to the function calculating the return value</param>
        /// <param name="listEntry">Entry inside the function list in the dialog to get the function</param>
        /// <param name="clickText">Help text when no formula is inserted</param>
        /// <param name="regTabs">TABs this function belongs to in the GUI</param>
        /// <param name="comment">Short comment for the function</param>
        /// <param name="helpTopic">Help URL</param>
        /// <param name="insightWindowEntry">Text to insert into the formula editor when the function is inserted</param>
        /// <param name="groupType">Group ordering for GUI</param>
        public TFuncRec( String syntaxName, String parameters, TDataType resultType, FuncDelegate func,
                    String listEntry, String clickText, String[] regTabs,
                    String comment, String helpTopic, String insightWindowEntry, String groupType )
        {
            _syntaxName = syntaxName;
            _parameters = parameters;
            _resultType = resultType;
            _listEntry = listEntry;
            _clickText = clickText;
            // An empty array leaves RegTab null. A null array throws NullReferenceException here.
            if ( regTabs.Length > 0)
            {
                _regTab = regTabs[0];
            }
            // Stores the caller's array itself. The regTabs overload without groupType stores a
            // copy made with ToArray instead.
            _regTabs = regTabs;
            _comment = comment;
            _helpTopic = helpTopic;
            _func = func;
            _insightWindowEntry = insightWindowEntry;
            _groupType = groupType;
        }

        /// <summary>
        /// Create a function record.
        /// </summary>
        /// <param name="syntaxName">The name of the function</param>
        /// <param name="parameters">Comma separated list of parameter names</param>
        /// <param name="resultType">Return value of the function</param>
        /// <param name="func">Function pointer to the function calculating the return value</param>
        /// <param name="listEntry">Entry inside the function list in the dialog to get the function</param>
        /// <param name="clickText">Help text when no formula is inserted</param>
        /// <param name="regTab">TAB this function belongs to in the GUI</param>
        /// <param name="comment">Short comment for the function</param>
        /// <param name="helpTopic">Help URL</param>
        /// <param name="insightWindowEntry">Text to insert into the formula editor when the function is inserted</param>
        public TFuncRec( String syntaxName, String parameters, TDataType resultType, FuncDelegate func,
                    String listEntry, String clickText, String regTab,
                    String comment, String helpTopic, String insightWindowEntry )
        {
            _syntaxName = syntaxName;
            _parameters = parameters;
            _resultType = resultType;
            _listEntry = listEntry;
            _clickText = clickText;
            _regTab = regTab;
            _regTabs = new string[]{regTab};
            _comment = comment;
            _helpTopic = helpTopic;
            _func = func;
            _insightWindowEntry = insightWindowEntry;
            // Overloads that take no group type use "" rather than null, so GroupType is never
            // null for them.
            _groupType = "";
        }

        /// <summary>
        /// Equivalent to the C++ constructor
        /// </summary>
        /// <param name="syntaxName">The name of the function</param>
        /// <param name="parameters">Comma separated list of parameter names</param>
        /// <param name="resultType">Return value of the function</param>
        /// <param name="func">Function pointer to the function calculating the return value</param>
        /// <param name="listEntry">Entry inside the function list in the dialog to get the function</param>
        /// <param name="clickText">Help text when no formula is inserted</param>
        /// <param name="regTabs">TABs this function belongs to in the GUI</param>
        /// <param name="comment">Short comment for the function</param>
        /// <param name="helpTopic">Help URL</param>
        /// <param name="insightWindow">Text to insert into the formula editor when the function is inserted</param>
        public TFuncRec(String syntaxName, String parameters, TDataType resultType, FuncDelegate func,
                    String listEntry, String clickText, String[] regTabs,
                    String comment, String helpTopic, string insightWindow):
                    this( syntaxName, parameters, resultType, func, listEntry, clickText, regTabs.Length == 0 ? null : regTabs[0],
                    comment, helpTopic, insightWindow )
                {
                    // Replaces the single-element array set by the chained constructor. The copy
                    // keeps later changes to the caller's array out of RegTabs.
                    _regTabs = regTabs.ToArray();
        }

        /// <summary>
        /// Create a function record
        /// </summary>
        /// <param name="syntaxName">The name of the function</param>
        /// <param name="parameters">Comma separated list of parameter names</param>
        /// <param name="resultType">Return value of the function</param>
        /// <param name="func">Function pointer to the function calculating the return value</param>
        public TFuncRec(String syntaxName, String parameters, TDataType resultType, FuncDelegate func)
           : this(syntaxName, parameters, resultType, func, null, null, "", null, null, null, "") { }

        /// <summary>
        /// Create a function record.
        /// </summary>
        /// <param name="syntaxName">The name of the function</param>
        /// <param name="parameters">Comma separated list of parameter names</param>
        /// <param name="resultType">Return value of the function</param>
        /// <param name="GroupType">Group ordering (coded within custom component code)</param>
        /// <param name="func">Function pointer to the function calculating the return value</param>
        public TFuncRec(String syntaxName, String parameters, TDataType resultType, String GroupType, FuncDelegate func)
                 : this(syntaxName, parameters, resultType, func, null, null, "", null, null, null , GroupType) { }

        /// <summary>
        /// Create a function record
        /// </summary>
        /// <param name="syntaxName">The name of the function</param>
        /// <param name="parameters">Comma separated list of parameter names</param>
        /// <param name="resultType">Return value of the function</param>
        /// <param name="func">Function pointer to the function calculating the return value</param>
        /// <param name="insightWindowEntry">Text to insert into the formula editor when the function is inserted</param>
        public TFuncRec(String syntaxName, String parameters, TDataType resultType, FuncDelegate func, String insightWindowEntry)
             : this(syntaxName, parameters, resultType, func, null, null, "", null, null, insightWindowEntry, "") { }

        /// <summary>
        /// Create a function record
        /// </summary>
        /// <param name="syntaxName">The name of the function</param>
        /// <param name="parameters">Comma separated list of parameter names</param>
        /// <param name="resultType">Return value of the function</param>
        /// <param name="func">Function pointer to the function calculating the return value</param>
        /// <param name="insightWindowEntry">Text to insert into the formula editor when the function is inserted</param>
        /// <param name="GroupType">Group ordering for GUI</param>
        public TFuncRec(String syntaxName, String parameters, TDataType resultType, FuncDelegate func, String insightWindowEntry , String GroupType)
             : this(syntaxName, parameters, resultType, func, null, null, "", null, null, insightWindowEntry, GroupType) { }
        #endregion

        #region Properties
        /// <summary>
        /// String with the grouping the function belongs to.
        /// Values only used by the GUI!
        /// </summary>
        public String GroupType
        {
            get { return _groupType; }
        }

        /// <summary>
        /// When set to false the function was disabled in the GUI or by the gui.
        /// </summary>
        public Boolean IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        /// <summary>
        /// True when the function is a DLL function.
        /// </summary>
        public Boolean IsDLLFunction
        {
            // True only when a path was assigned through DLLFilename. No constructor sets it, so a
            // new record is never a DLL function.
            get { return !String.IsNullOrEmpty(DLLFilename); }
        }

        /// <summary>
        /// When the function is a DLL function contains the path to the dll.
        /// Otherwise the attribute is empty.
        /// </summary>
        public String DLLFilename
        {
            get { return _dllFunctionName; }
            set { _dllFunctionName = value; }
        }

        /// <summary>
        /// The name of the function. The name must be unique for the whole
        /// application. (Case insensitive)
        /// </summary>
        public String SyntaxName
        {
            get { return _syntaxName; }
        }

        /// <summary>
        /// Comma separated list of formal parameter names.
        /// </summary>
        public String Parameters
        {
            // A null parameter list comes back as "", so HasParameters and callers never see null.
            get { return _parameters == null ? "" : _parameters; }
        }

        /// <summary>
        /// Does the function need parameters? (not null or empty)
        /// </summary>
        public Boolean HasParameters
        {
            get { return !String.IsNullOrEmpty(Parameters); }
        }

        /// <summary>
        /// The type of the return value.
        /// <see cref="TDataType"/>
        /// </summary>
        public TDataType ResultType
        {
            get { return _resultType; }
        }

        /// <summary>
        /// Entry shown in the function list in the property page.
        /// </summary>
        public String ListEntry
        {
            get { return _listEntry; }
        }

        /// <summary>
        /// The text to insert into the formula editor when the function is
        /// inserted.
        /// </summary>
        public String InsightWindowEntry
        {
            get { return _insightWindowEntry; }
        }

        /// <summary>
        /// The parameters listed between the brackets of the InsightWindowEntry.
        /// Empty when the entry can not be parsed.
        /// </summary>
        public String[] ParameterArray
        {
            get
            {
                // Stays empty whenever parsing fails, for example with a null entry or a missing
                // bracket. Any exception from the parsing is swallowed.
                String[] A = new String[0];

                // cut parameter list
                try
                {
                    // Uses the first '(' and the first ')'. For example, "f(a,b)" gives start 1
                    // and end 5, so Substring(2, 3) is "a,b" and the result is ["a", "b"]. "f()"
                    // gives an empty array because empty entries are removed.
                    int start = InsightWindowEntry.IndexOf('(');
                    int end = InsightWindowEntry.IndexOf(')');
                    String S = InsightWindowEntry.Substring(start + 1, end - start - 1);

                    // Parts are not trimmed, so "f(a, b)" yields "a" and " b".
                    A = S.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
                catch (Exception e) { }

                return A;
            }
        }

        /// <summary>
        /// Get the declared name in the InsightWindowEntry function call.
        /// The declaration is taken from the beginning of the InsightWindowEntry
        /// till the opening bracket.
        /// </summary>
        public String FunctionName
        {
            get
            {
                string retval = null;
                // A null entry returns null, and so does an entry without '(' (Substring(0, -1)
                // throws and the exception is swallowed). For example, "f(a)" gives "f".
                if (InsightWindowEntry == null) { return retval; }
                      
                try
                {
                    int bracketstart = InsightWindowEntry.IndexOf('(');
                    retval = InsightWindowEntry.Substring(0, bracketstart);
                }
                catch ( Exception e) { }

                    return retval;
            }
        }

        /// <summary>
        /// Text to show when no formula is inserted in the formula editor.
        /// </summary>
        public String ClickText
        {
            get { return _clickText; }
        }

        /// <summary>
        /// FormulaVariables can be inserted into multiple tabs of the GUI.
        /// The GUI uses the tabs value to sort the variable in 1, none or more
        /// than one of the known sections.
        /// </summary>
        public String RegTab
        {
            get { return _regTab; }
        }

        /// <summary>
        /// All tabs into which this formula variable can be inserted.
        /// </summary>
        public String[] RegTabs
        {
            get { return _regTabs; }
        }

        /// <summary>
        /// A possible comment the component want's to show the user.
        /// </summary>
        public String Comment
        {
            get { return _comment; }
        }

        /// <summary>
        /// URL of the help page that matches with the selected section in the GUI.
        /// </summary>
        public String HelpTopic
        {
            get { return _helpTopic; }
        }

        /// <summary>
        /// A pointer to the function to call when the formula calls Func on the
        /// given arguments.
        /// </summary>
        public FuncDelegate Func
        {
            get { return _func; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get string representation of this object.
        /// </summary>
        /// <returns>ListEntry</returns>
        public override String ToString()
        {
            // Records built with the short constructors have a null ListEntry, so ToString returns
            // null for them.
            return ListEntry;
        }

        /// <summary>
        /// Monkey Patch for RuntimeV5:
        /// During the creation of the specific components, register the functions
        /// that can be called by a runtime. Each component receives messages to check 
        /// whether the closure of files is allowed and whether C# objects are disposed
        /// after a function call.
        /// </summary>
        /// <param name="func">The method to execute before the function is called.</param>
        public void RegisterFunction(CallDelegate func)
        {
            // Duplicates are found by delegate equality (same target and method), so registering
            // the same handler twice still calls it only once.
            if (!_callFunctions.Contains(func))
            {
                _callFunctions.Add(func);
            }
        }

        /// <summary>
        /// Called by IpContext
        /// </summary>
        /// <param name="context">calling context</param>
        /// <param name="args">function parameters</param>
        public void CallFunctions(IIpContext context, IpValue[] args)
        {
            // Handlers run in registration order on the calling thread and receive SyntaxName, not
            // FunctionName. An exception in one handler stops the rest. Registering during this
            // loop makes the enumerator throw InvalidOperationException.
            foreach(var func in _callFunctions)
            {
                // call all registered functions
                func(context, SyntaxName, args);
            }
        }
        #endregion
    }

    /// <summary>
    /// Type of a value.
    /// Identification is an arbitrary integer number, 
    /// this must not always match with the order in the C++ equivalent enum.
    /// This enum implements the functionality of the enum FormulaVarTypes from
    /// the RuntimeV2 in C++.
    /// </summary>
    public enum TDataType
    {
        /// <summary>No data type (only used internally)</summary>
        dtNone = 0,
        /// <summary>Scalar numeric value (always double precision)</summary>
        dtNumber = 1,
        /// <summary>Waveform data</summary>
        dtTrace = 2,
        /// <summary>Spectrum/cepstrum data</summary>
        dtTraceSpec = 3,
        /// <summary>Textual value</summary>
        dtString = 4,
        /// <summary>Pointer to a timesignal file on disk</summary>
        dtTraceFile = 5,
        /// <summary>Pointer to a spectrum file on disk</summary>
        dtTraceSpecFile = 6,
        /// <summary>Multi dimensional data array</summary>
        dtArray = 7,
        // new in RuntimeV5
        /// <summary>Multi dimensional python list</summary>
        dtList = 8,
        /// <summary>Iterator over lists/arrays/waveforms</summary>
        dtEnumerable = 9,
        /// <summary>Any value</summary>
        dtVariant = 10,
        /// <summary>An element of the set of complexnumbers: <a+b*i | a,b \in \R, i^2 = -1/></summary>
        dtComplexPair = 11,
        /// <summary>A python dictionary</summary>
        dtDictionary = 12,
        /// <summary>A character</summary>
        dtChar = 13,
        /// <summary>
        /// The numbers are stated explicitly. Changing one changes the meaning of any stored or
        /// exchanged integer value.
        /// </summary>
        dtDate = 14,
        dtTimeSpan = 15
    };
}
