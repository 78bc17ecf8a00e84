/*
 * Keeps the formula parser's function table. Plug-in packages supply IMathFunction objects. Adding
 * one to MathFunctions fires a list event that copies its TFuncRec records into FormulaFunctions,
 * and that list's own event indexes them by syntax name in a dictionary that ignores case; event
 * records are indexed the same way by event name. Lookups, argument-count and argument-type
 * checks, and the editor's group listings all read from that index or from the record list, so
 * records must go through the event-raising lists, since only their change events fill the
 * dictionaries. Light-edition records sit in a static list shared by every instance and are
 * switched on or off when the application's version type changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Utils.Plugin;
using Solrilor.FormulaInterface;
using Solrilor.Plots;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using Solrilor.Utils.Collections;
using Solrilor.ScalarTables;
using System.Collections;
using Solrilor.Utils;

namespace Solrilor.FormulaEditor
{
    public partial class TraceMath : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Holds the formula function records; each Added, Changed or Import event on it appends
        /// the records to _formulaFunctionsDictionary.
        /// </summary>
        private ListWithEvents<TFuncRec> _formulaFunctionList;
        private ListWithEvents<TEventRec> _formulaEventList;

        /// <summary>
        /// Holds the plug-in objects; adding or changing one pulls its records into
        /// _formulaFunctionList through MathFunctions_ListChanged.
        /// </summary>
        private BindingList<IMathFunction> _mathFunctions;

        /// <summary>
        /// Index by SyntaxName; one name can hold several overloads, kept in the order they were
        /// added.
        /// </summary>
        private Dictionary<string, List<TFuncRec>> _formulaFunctionsDictionary;
        private Dictionary<string, List<TEventRec>> _eventFunctionsDictionary;

        public event EventHandler ExternalFormulasLoaded;

        /// <summary>
        /// Creates the function tables; function names are looked up without regard to case. With
        /// loadExternalFormulas the function packages beside the program (the built-in functions
        /// among them) are loaded at once; otherwise the host calls LoadAllExternalFormulas once it
        /// has added its plug-in paths.
        /// </summary>
        public TraceMath(bool loadExternalFormulas)
        {
            _formulaFunctionList = new ListWithEvents<TFuncRec>();
            _formulaEventList = new ListWithEvents<TEventRec>();
            _mathFunctions = new BindingList<IMathFunction>();
            _formulaFunctionsDictionary = new Dictionary<string, List<TFuncRec>>(StringComparer.OrdinalIgnoreCase);
            // Unlike the function index, this one uses the default comparer, so event names
            // compare with case.
            _eventFunctionsDictionary = new Dictionary<string, List<TEventRec>>();

            // Handlers are wired before any loading, so every record added later, including by
            // LoadAllExternalFormulas, reaches the dictionaries.
            _formulaFunctionList.ListChanged += FormulaFunctions_ListChanged;
            _formulaEventList.ListChanged += EventFunctions_ListChanged;
            _mathFunctions.ListChanged += MathFunctions_ListChanged;
            ApplicationVersion.Instance.ApplicationVersionTypeChanged += new EventHandler<ApplicationEventArgs>(Instance_ApplicationVersionTypeChanged);

            if (loadExternalFormulas)
            {
                LoadAllExternalFormulas();
            }
        }

        public void LoadAllExternalFormulas()
        {
            // Any exception from plug-in loading is swallowed; instances added before the failure
            // stay registered, and the call pass and event below still run.
            try
            {
                string currentDirectory = Path.GetDirectoryName(typeof(FormulaEditor).Assembly.Location);
                // Adds the folder of the editor assembly to the plug-in set, so packages lying
                // beside the program are listed too.
                PluginFormelMethods.Add(currentDirectory);
                foreach (Plugin<IMathFunction> item in PluginFormelMethods.ListPlugins)
                {
                    foreach (IMathFunction pluginInstance in item.Instances)
                    {
                        // Adding raises MathFunctions_ListChanged, which copies this instance's
                        // records into FormulaFunctions at once.
                        MathFunctions.Add(pluginInstance);
                        EventFunctions.AddRange(pluginInstance.EventFunctions);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // At add time a requested call only binds to records already present, so this second
            // pass over every function also resolves names supplied by packages loaded later;
            // records found both times get the call registered again.
            foreach (IMathFunction MathFunction in this.MathFunctions)
            {
                List<string> functionCalls = MathFunction.RegisterFunctionCalls();
                if (functionCalls != null && functionCalls.Count > 0)
                {
                    foreach (string call in functionCalls)
                    {
                        IEnumerable<TFuncRec> functions = GetAllFunctionsWithName(call);
                        foreach (TFuncRec rec in functions)
                        {
                            rec.RegisterFunction(MathFunction.FunctionCall);
                        }
                    }
                }
            }
            // Raised even when loading failed, so listeners can refresh from whatever was
            // registered.
            if (this.ExternalFormulasLoaded != null)
            {
                ExternalFormulasLoaded(this, EventArgs.Empty);
            }
        }

        private void EventFunctions_ListChanged(object sender, ListChangedEventArgs<TEventRec> e)
        {
            // Other change types, such as removal, leave the index as it is.
            switch (e.ChangeType)
            {
                case ChangeType.Added:
                case ChangeType.Changed:
                case ChangeType.Import:
                    for (int i = 0; i < e.Items.Length; i++)
                    {
                        TEventRec rec = e.Items[i];
                        if (_eventFunctionsDictionary.ContainsKey(rec.EventName))
                        {
                            _eventFunctionsDictionary[rec.EventName].Add(rec);
                        }
                        else
                        {
                            _eventFunctionsDictionary.Add(rec.EventName, new List<TEventRec> { rec });
                        }
                    }
                    break;
            }
        }

        private void FormulaFunctions_ListChanged(object sender, ListChangedEventArgs<TFuncRec> e)
        {
            // A Changed item is appended to its name's list again, not replaced.
            switch (e.ChangeType)
            {
                case ChangeType.Added:
                case ChangeType.Changed:
                case ChangeType.Import:
                    for (int i = 0; i < e.Items.Length; i++)
                    {
                        TFuncRec rec = e.Items[i];
                        // Records without a syntax name stay in the list but can't be found by any
                        // name lookup.
                        if (!string.IsNullOrEmpty(rec.SyntaxName))
                        {
                            if (!_formulaFunctionsDictionary.ContainsKey(rec.SyntaxName))
                            {
                                List<TFuncRec> recList = new List<TFuncRec>();
                                recList.Add(rec);
                                _formulaFunctionsDictionary.Add(rec.SyntaxName, recList);
                            }
                            else
                            {
                                _formulaFunctionsDictionary[rec.SyntaxName].Add(rec);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Die Von Außen änderbare Liste der Funktionen die zum Aufruf zum Parser mitgegeben werden sollen
        /// </summary>
        public ListWithEvents<TEventRec> EventFunctions
        {
            get { return _formulaEventList; }
        }
        public ListWithEvents<TFuncRec> FormulaFunctions
        {
            get { return _formulaFunctionList; }
        }

        public static List<TFuncRec> LightEditionFunctions
        {
            get { return _lightEditionFunctions; }
        }
        public BindingList<IMathFunction> MathFunctions
        {
            get { return _mathFunctions; }
        }

        private void Instance_ApplicationVersionTypeChanged(object sender, ApplicationEventArgs e)
        {
            // Enables the light-edition records only when the new type is Light and disables them
            // for any other type; the list is static, so this updates records shared by all
            // instances.
            for (int i = 0; i < LightEditionFunctions.Count; i++)
                LightEditionFunctions[i].IsEnabled = e.VersionType == Solrilor.Utils.ApplicationVersionType.Light;
        }

        private void MathFunctions_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // An ItemChanged event adds the changed plug-in's records once more, just as an
            // ItemAdded event does.
            if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded || e.ListChangedType == System.ComponentModel.ListChangedType.ItemChanged)
                AddMathFunctionInterface(MathFunctions[e.NewIndex]);
        }
        #region IDisposable Members

        public void Dispose()
        {
            // Detaching from the application-wide event works because a new delegate to the same
            // method and target compares equal; without it the singleton would keep this instance
            // reachable.
            ApplicationVersion.Instance.ApplicationVersionTypeChanged -= new EventHandler<ApplicationEventArgs>(Instance_ApplicationVersionTypeChanged);
            MathFunctions.ListChanged -= MathFunctions_ListChanged;

            for (int i = 0; i < MathFunctions.Count; i++)
                MathFunctions[i].Dispose();
        }
        #endregion

        public bool IsFunctionEnabled(string funcName)
        {
            // An unknown name yields no records and so counts as enabled; with several overloads,
            // a single disabled one disables the name.
            IEnumerable<TFuncRec> records = GetAllFunctionsWithName(funcName);
            foreach (TFuncRec record in records)
            {
                if (!record.IsEnabled)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each char of a record's Parameters string stands for one argument type. Over all
        /// overloads of the name, minArgs and maxArgs take the smallest and largest counts, and
        /// they stay -1 when no record exists. Example: overloads "DD" and "D*" give 2..2 from the
        /// first, then 1 from the second (length less the star), so the range is 1..2 with
        /// HasParams true.
        /// </summary>
        public void GetFuncArgRange(string funcName, out int minArgs, out int maxArgs, out bool HasParams)
        {
            bool hasParams = false;
            // Upper-casing matters only for the FILE test, since the index ignores case anyway.
            funcName = funcName.ToUpperInvariant();
            if (funcName == "FILE")
            {
                // unschön: die Formel-Datei Funktion hat eine variable Anzahl an Argumenten!
                minArgs = 2;
                maxArgs = 2;
            }
            else
            {
                minArgs = -1;
                maxArgs = -1;
                IEnumerable<TFuncRec> records = GetAllFunctionsWithName(funcName);
                foreach (TFuncRec record in records)
                {
                    int count = record.Parameters.Length;
                    if (record.Parameters.Contains("*"))
                    {
                        // A star is valid only as the last char; anywhere else the method throws.
                        if (record.Parameters.IndexOf('*') == count - 1)
                        {
                            hasParams = true;
                            // The fixed count is the length less one, which is also the least
                            // count CheckArgumentTypes accepts, because the char before the star
                            // must appear at least once.
                            if (minArgs == -1 || count - 1 < minArgs)
                                minArgs = count - 1;
                            if (maxArgs == -1 || count - 1 > maxArgs)
                                maxArgs = count - 1;

                            continue;
                        }

                        throw new InvalidOperationException("Function '" + funcName + "' contains wrong parameters");
                    }

                    // A signature with alternatives split by '|' counts as exactly one argument.
                    if (record.Parameters.Contains("|"))
                    {
                        if (minArgs == -1 || 1 < minArgs)
                            minArgs = 1;
                        if (maxArgs == -1 || 1 > maxArgs)
                            maxArgs = 1;
                        continue;
                    }

                    if (minArgs == -1 || count < minArgs)
                        minArgs = count;
                    if (maxArgs == -1 || count > maxArgs)
                        maxArgs = count;
                }
            }
            HasParams = hasParams;
        }

        private static bool CheckForGroupType(string groupType, List<string> groupTypes)
        {
            // A null filter accepts any group type; a record with an empty group type passes any
            // non-empty list, while an empty list rejects every record. Names compare without
            // case.
            if (groupTypes == null)
                return true;

            foreach (string groupItem in groupTypes)
            {
                if (groupType.ToLower().Equals(groupItem.ToLower()) || string.IsNullOrEmpty(groupType))
                    return true;
            }

            return false;
        }

        public CheckArgResult CheckArgumentTypes(string funcName, List<string> groupTypes, string args)
        {
            return CheckArgumentTypes(funcName, groupTypes, args, GetAllFunctionsWithName(funcName));
        }

        /// <summary>
        /// Tries each overload in turn and returns the first whose Parameters fit the argument type
        /// string and whose group passes the filter; 'M' in a signature accepts any argument type.
        /// If none fits, the result carries the mismatch index of the last record tried, or -1 when
        /// that record failed on length or group, or when there were no records.
        /// </summary>
        public static CheckArgResult CheckArgumentTypes(string funcName, List<string> groupTypes, string args, IEnumerable<TFuncRec> functions)
        {
            int pos = -1;
            string parameter;
            IEnumerable<TFuncRec> records = functions;
            foreach (TFuncRec record in records)
            {
                pos = -1;
                bool hasParams = record.Parameters.Contains("*");
                parameter = record.Parameters;
                string currentArgs = args;

                if (hasParams)
                {
                    // Drops both the star and the char before it: what remains is the fixed part,
                    // and that char is the type of the repeated arguments. Example: "SD*" leaves
                    // "S".
                    parameter = parameter.Remove(parameter.Length - 2, 2);
                    // When args is shorter than the fixed part of the signature, the lengths
                    // differ below and this overload does not match.
                    currentArgs = args.Substring(0, Math.Min(parameter.Length, args.Length));
                }

                // On a length mismatch only an alternatives signature can still match, and only
                // when one alternative equals the whole argument string.
                if (parameter.Length != currentArgs.Length)
                {
                    if (record.Parameters.Contains("|"))
                    {
                        string[] allParameters = record.Parameters.Split(new char[] { '|' });
                        foreach (string str in allParameters)
                        {
                            if (str == args && CheckForGroupType(record.GroupType, groupTypes))
                                return new CheckArgResult(record);
                        }
                    }
                    continue;
                }

                // Records the first position where the signature and the arguments differ.
                for (int i = 0; i < parameter.Length; i++)
                {
                    char parameterChar = parameter[i];
                    char argumentChar = currentArgs[i];

                    if (parameterChar == 'M' || parameterChar == argumentChar)
                        continue;
                    pos = i;
                    break;
                }

                if (hasParams)
                {
                    // The char before the star gives the type every extra argument must have.
                    char paramTypeChar = record.Parameters.Substring(record.Parameters.Length - 2, 1)[0];

                    // No argument beyond the fixed part means the repeated part is missing, so the
                    // position just past the end is reported. Example with "SD*": "S" gives pos 1,
                    // "SDD" keeps pos -1, and "SX" gives pos 1.
                    if (currentArgs.Length == args.Length)
                        pos = currentArgs.Length;
                    for (int i = currentArgs.Length; i < args.Length; i++)
                    {
                        char optionalArg = args[i];
                        if (paramTypeChar == 'M' || paramTypeChar == optionalArg)
                            continue;
                        pos = i;
                        break;
                    }
                }

                // Prüfung der Gruppentypen
                if (pos < 0 && CheckForGroupType(record.GroupType, groupTypes))
                    return new CheckArgResult(record);
            }

            // A record whose types matched but whose group failed leaves pos at -1, and the loop
            // moves on.
            return new CheckArgResult(pos);
        }

        public ListWithEvents<TFuncRec> GetAllFunctions()
        {
            // Returns the live list, not a copy.
            return FormulaFunctions;
        }

        /// <summary>
        /// The prefix test ignores case, as does the exact lookup by name.
        /// </summary>
        public IEnumerable<TFuncRec> GetAllFunctionsStartsWith(string funcName)
        {
            // Runs lazily: keys are scanned only as the caller enumerates, and adding records
            // meanwhile breaks the enumeration. An empty prefix yields every indexed record.
            foreach (string key in _formulaFunctionsDictionary.Keys)
            {
                if (key.StartsWith(funcName, StringComparison.OrdinalIgnoreCase))
                {
                    List<TFuncRec> list = _formulaFunctionsDictionary[key];
                    for (int i = 0; i < list.Count; i++)
                        yield return list[i];
                }
            }
        }

        /// <summary>
        /// The lookup ignores case; an unknown name yields an empty sequence.
        /// </summary>
        public IEnumerable<TFuncRec> GetAllFunctionsWithName(string funcName)
        {
            // Also lazy, so the lookup happens only when the caller enumerates.
            if (_formulaFunctionsDictionary.ContainsKey(funcName))
            {
                List<TFuncRec> list = _formulaFunctionsDictionary[funcName];
                for (int i = 0; i < list.Count; i++)
                    yield return list[i];
            }
        }

        /// <summary>
        /// the Group of RegTab(Groupname of the Functions)
        /// </summary>
        public IList<string> GetAllGroupsSorted(string[] groupOrder)
        {
            // Groups named in groupOrder come first, in that order, and only if some record uses
            // them; the rest follow in the order first met. Example: groupOrder {"B","A"} with
            // records tagged "A", "C", "B" gives B, A, C. Empty names and repeats are skipped, and
            // names compare with case.
            List<string> result = new List<string>();

            if (groupOrder != null)
            {
                foreach (string order in groupOrder)
                {
                    foreach (TFuncRec item in GetAllFunctions())
                    {
                        foreach (string group in item.RegTabs)
                        {
                            if (order.Equals(group) && !string.IsNullOrEmpty(group) && !result.Contains(group))
                            {
                                result.Add(group);
                            }
                        }
                    }
                }
            }

            foreach (TFuncRec item in GetAllFunctions())
            {
                foreach (string group in item.RegTabs)
                {
                    if (!string.IsNullOrEmpty(group) && !result.Contains(group))
                    {
                        result.Add(group);
                    }
                }
            }

            //sortieren wenn groupOrder = null ist, da ansonsten die Reihenfolge von der Übergebenen Reihenfolge abhängt.
            if (groupOrder == null)
            {
                result.Sort();
            }

            return result;
        }

        /// <summary>
        /// Sucht alle Members des angegebenen Groupnamen
        /// </summary>
        public IEnumerable<TFuncRec> GetAllFunctionsOfGroup(string groupName)
        {
            // A record is yielded once for each of its tabs equal to the group name, compared with
            // case.
            foreach (TFuncRec rec in GetAllFunctions())
            {
                foreach (string s in rec.RegTabs)
                {
                    if (s.Equals(groupName))
                    {
                        yield return rec;
                    }
                }
            }
        }

        public IEnumerable<TFuncRec> GetAllFunctionsOfGroupSorted(string groupName, bool descending)
        {
            List<TFuncRec> list = new List<TFuncRec>();
            foreach (TFuncRec rec in GetAllFunctions())
            {
                foreach (string s in rec.RegTabs)
                {
                    // The Contains check keeps each record once, unlike GetAllFunctionsOfGroup.
                    if (s.Equals(groupName) && !list.Contains(rec))
                    {
                        list.Add(rec);
                    }
                }
            }

            IEnumerable<TFuncRec> result = null;
            if (descending)
            {
                // Sorting is deferred until enumeration, but it works on this private list, so
                // later changes to FormulaFunctions don't show up.
                result = list.OrderByDescending(s => s.SyntaxName);
            }
            else
            {
                result = list.OrderBy(s => s.SyntaxName);
            }
            return result;
        }


        /// <summary>
        /// returns all registered Functions as a List
        /// </summary>
        public List<TFuncRec> GetAllFunctionsAsList(bool OnlyWithRegTabText)
        {
            List<TFuncRec> result = new List<TFuncRec>();
            foreach (TFuncRec item in GetAllFunctions())
            {
                // With OnlyWithRegTabText, records whose single RegTab is empty are left out;
                // RegTabs isn't checked here.
                if (!OnlyWithRegTabText || !string.IsNullOrEmpty(item.RegTab))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        public IEnumerable<TFuncRec> GetAllFunctionsSorted(bool descending)
        {
            // Only records with a RegTab are sorted.
            List<TFuncRec> list = GetAllFunctionsAsList(true);

            IEnumerable<TFuncRec> result = null;
            if (descending)
            {
                result = list.OrderByDescending(s => s.SyntaxName);
            }
            else
            {
                result = list.OrderBy(s => s.SyntaxName);
            }
            return result;
        }

        public List<TEventRec> GetEventFunctions(string eventName)
        {
            // Returns the index's own list, not a copy, so changing it changes what later calls
            // see; an unknown name, compared with case, gives null rather than an empty list.
            if (_eventFunctionsDictionary.ContainsKey(eventName))
            {
                return _eventFunctionsDictionary[eventName];
            }
            return null;
        }

        public void SetFormulaEditor(IExternDisplayElements ExternDisplayElements, IExternScalarTableElements ExternScalarElements)
        {
            // Only stores the two references; nothing here checks them for null.
            _ExternDisplayElements = ExternDisplayElements;
            _ExternScalarElements = ExternScalarElements;
        }

        private void AddMathFunctionInterface(IMathFunction function)
        {
            // Finds the loaded package holding this exact instance so its records can be stamped
            // with that file; a function added straight to MathFunctions gets an empty name.
            Plugin<IMathFunction> filename = PluginFormelMethods.ListPlugins.Find(item => item.Instances.Find(mathItem => mathItem.Equals(function)) != null);

            foreach (TFuncRec rec in function.Functions)
            {
                AddMathFunction(rec, filename != null ? filename.Filename : "");
            }

            foreach (TFuncRec rec in function.LightEditionFunctions)
            {
                // Collected in the static list shared by all instances; their IsEnabled is set
                // only when the version type changes.
                _lightEditionFunctions.Add(rec);
            }

            RegisterMathFunctionCalls(function);
        }

        private void AddMathFunction(TFuncRec rec, string MathFuncFilename)
        {
            // Looks for a record with the same ListEntry, compared without case and only when both
            // entries are non-empty; either way a record is added and none is replaced.
            TFuncRec foundRecord = FormulaFunctions.Find(item => !string.IsNullOrEmpty(item.ListEntry) && !string.IsNullOrEmpty(rec.ListEntry)
                                                                    && item.ListEntry.ToLower().Equals(rec.ListEntry.ToLower()));
            if (foundRecord == null)
            {
                // Only the file part of the path is kept.
                rec.DLLFilename = MathFuncFilename != null ? Path.GetFileName(MathFuncFilename) : "";
                FormulaFunctions.Add(rec);
            }
            else
            {
                // The copy takes syntax name, parameters, result type, function, insight entry and
                // group type; this code carries no other property of rec over and leaves rec
                // itself unchanged.
                TFuncRec newRec = new TFuncRec(rec.SyntaxName, rec.Parameters, rec.ResultType, rec.Func, rec.InsightWindowEntry, rec.GroupType);
                newRec.DLLFilename = MathFuncFilename != null ? Path.GetFileName(MathFuncFilename) : "";
                FormulaFunctions.Add(newRec);
            }
        }

        private void RegisterMathFunctionCalls(IMathFunction function)
        {
            // Binds the plug-in's FunctionCall to every record named in its request list; names
            // not yet in the index are skipped, which the later pass in LoadAllExternalFormulas
            // covers.
            List<string> functionCalls = function.RegisterFunctionCalls();
            if (functionCalls != null && functionCalls.Count > 0)
            {
                foreach (string call in functionCalls)
                {
                    IEnumerable<TFuncRec> records = GetAllFunctionsWithName(call);
                    foreach (TFuncRec rec in records)
                    {
                        rec.RegisterFunction(function.FunctionCall);
                    }
                }
            }
        }

        /// <summary>
        /// Static, so it holds records from every TraceMath created.
        /// </summary>
        private static List<TFuncRec> _lightEditionFunctions = new List<TFuncRec>();

        /// <summary>
        /// A public, changeable array in the shape GetAllGroupsSorted takes; its entries are
        /// constants of FormulaEditor.
        /// </summary>
        public static string[] GroupOrder = new string[]
        {
            FormulaEditor.Channels,
            FormulaEditor.AllFunctions,

            FormulaEditor.BaseFunctions,
            FormulaEditor.FileFunctions,

            FormulaEditor.SignalAnalysis,
            FormulaEditor.SignalProcessing,
            FormulaEditor.SignalFunctions,
            FormulaEditor.PowerFunctions,
            FormulaEditor.FilterFunctions,

            FormulaEditor.ProgrammingFunctions,
            FormulaEditor.EnumerableFunctions,
            FormulaEditor.ArrayFunctions,
            FormulaEditor.ExponentialAndTrigonometric,
            FormulaEditor.SpectrumAnalysis,

            FormulaEditor.ReportGenerator,
            FormulaEditor.RecordingParameters,
            FormulaEditor.LayoutWaveform,
            FormulaEditor.AutosequenceFunctions,
            FormulaEditor.MiscellaneousFunctions
        };
    }
}
