/*
 * Translates formula source into C# text: Render(string) parses it, then Render(TIpTreeNode...)
 * sends each syntax node to a Render* method that fills templates from the group file loaded in
 * the constructor. Two scope chains run side by side: CurrentScope records which variable names
 * are declared and their inferred TDataType, while CurrentCodeScope collects setup code that
 * RemoveCodeScope writes ahead of the construct that produced it, so each CreateCodeScope needs
 * one matching RemoveCodeScope. User functions go to the UserFunctions buffer, and built-in calls
 * bind through TraceMath by argument-type signature, at render time or via CallMethodAtRuntime.
 */
using System;
using System.Text;
using Antlr4.StringTemplate;
using Solrilor.FormulaInterface;
using System.IO;
using Solrilor.ScalarTables;
using Solrilor.Utils;
using System.Linq;
using Solrilor.SignalProcessing;
using Solrilor.FileImport.Ifc;
using Solrilor.Plots;
using Solrilor.Experiment;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Holds per-instance rendering state (symbol scopes, code scopes, the user-function buffer),
    /// so one instance renders one formula at a time; nothing here resets the global scope or the
    /// buffer between Render calls.
    /// </summary>
    public class CSharpRenderer
    {
        private ITranslator _translator;
        /// <summary>
        /// Symbol table consulted for name lookups; RenderUserFuncNode swaps it for a
        /// parameter-only local scope while a user function body is rendered, then restores it.
        /// </summary>
        private IScope<LightIpValue> _currentScope;
        private IScope<LightIpValue> _globalScope;
        /// <summary>
        /// The code scope receiving setup text right now; nested constructs push a new scope whose
        /// EnclosingScope points back here.
        /// </summary>
        private CodeScope _currentCodeScope;
        private CodeScope _globalCodeScope;
        /// <summary>
        /// Accumulates every generated user-function definition; nothing in this class clears it,
        /// so repeated renders on one instance keep appending.
        /// </summary>
        private StringBuilder _userFuncs = new StringBuilder();
        private TemplateGroup _group;
        private TraceMath _traceMath;
        private IExternDisplayElements _externDisplayElements;
        /// <summary>
        /// Static, so it is shared by all renderer instances: CreateCodeScope adds one and
        /// RemoveCodeScope subtracts one.
        /// </summary>
        private static int _scopeCodeCounter = 0;
        private TDataType _resultDataType;
        /// <summary>
        /// Static counter bumped each time a function call is rendered in statement position;
        /// shared across instances.
        /// </summary>
        private static int _counterStatement;

        private bool _enableCombiningDataTypes = true;




        /// <summary>
        /// The template group path is resolved against the application base directory, not the
        /// working directory, and templates use '$' as both start and stop delimiter; the global
        /// code scope is created with no node and becomes the starting CurrentCodeScope.
        /// </summary>
        public CSharpRenderer(string groupFilepath, ITranslator translator, TraceMath traceMath, IExternDisplayElements externDisplayElements)
        {
            string directory = System.AppDomain.CurrentDomain.BaseDirectory;
            string path = Path.Combine(directory, groupFilepath);
            _group = new TemplateGroupFile(path, '$', '$');

            _translator = translator;
            _globalScope = new GlobalScope<LightIpValue>("global");
            _currentScope = _globalScope;
            _traceMath = traceMath;
            _externDisplayElements = externDisplayElements;
            _globalCodeScope = new CodeScope(null, true);
            CurrentCodeScope = _globalCodeScope;
        }

        public CodeScope CurrentCodeScope
        {
            get { return _currentCodeScope; }
            set { _currentCodeScope = value; }
        }

        public ITranslator Translator
        {
            get { return _translator; }
        }

        public IScope<LightIpValue> CurrentScope
        {
            get
            {
                return _currentScope;
            }
        }

        public IScope<LightIpValue> GlobalScope
        {
            get
            {
                return _globalScope;
            }
        }

        /// <summary>
        /// Writes are silently dropped while EnableCombiningDataTypes is false, so the stored type
        /// stays at its last accepted value.
        /// </summary>
        public TDataType ResultDataType
        {
            get { return _resultDataType; }
            set
            {
                if (this.EnableCombiningDataTypes)
                {
                    _resultDataType = value;
                }
            }
        }
        public bool EnableCombiningDataTypes
        {
            get { return _enableCombiningDataTypes; }
            set { _enableCombiningDataTypes = value; }
        }

        public string UserFunctions
        {
            get
            {
                return _userFuncs.ToString();
            }
        }

        /// <summary>
        /// Merges the type accumulated so far with a new operand's type. Number paired with String,
        /// Trace, Array, List or Date yields the other type in either order; equal types stay as
        /// they are; dtNone is the neutral start value. Examples: (Number, Trace) gives Trace,
        /// (dtNone, Array) gives Array, (Trace, Trace) gives Trace, while (String, Trace) matches
        /// no rule and falls to dtVariant.
        /// </summary>
        public TDataType CombineDataType(TDataType type0, TDataType type1)
        {
            if (DataTypeResult(type0, type1, TDataType.dtNumber, TDataType.dtString))
            {
                return TDataType.dtString;
            }

            if (DataTypeResult(type0, type1, TDataType.dtNumber, TDataType.dtTrace))
            {
                return TDataType.dtTrace;
            }

            if (DataTypeResult(type0, type1, TDataType.dtNumber, TDataType.dtArray))
            {
                return TDataType.dtArray;
            }

            if (DataTypeResult(type0, type1, TDataType.dtNumber, TDataType.dtList))
            {
                return TDataType.dtList;
            }

            if (DataTypeResult(type0, type1, TDataType.dtNumber, TDataType.dtDate))
            {
                return TDataType.dtDate;
            }

            if (type0 == type1)
            {
                return type0;
            }

            if (type0 == TDataType.dtNone)
            {
                return type1;
            }

            if (type1 == TDataType.dtNone)
            {
                return type0;
            }

            return TDataType.dtVariant;
        }

        /// <summary>
        /// Order-insensitive pair test: (Trace, Number) matches the expected pair (Number, Trace)
        /// just as (Number, Trace) does.
        /// </summary>
        private bool DataTypeResult(TDataType type0, TDataType type1, TDataType expectedType0, TDataType expectedType1)
        {
            if (type0 == expectedType0 && type1 == expectedType1)
            {
                return true;
            }

            if (type0 == expectedType1 && type1 == expectedType0)
                return true;

            return false;
        }

        /// <summary>
        /// GetInstanceOf returns a fresh template instance, so attributes added to one use do not
        /// carry over to the next lookup of the same name.
        /// </summary>
        private Template GetTemplate(string templateName)
        {
            return _group.GetInstanceOf(templateName);
        }

        /// <summary>
        /// Finds the first unused numbered name and reserves it in CurrentScope so the next call
        /// gets a new suffix. Example: with funcParameters0 already defined, "funcParameters" tries
        /// funcParameters0, finds it taken, then returns funcParameters1 after defining it. The
        /// loop ends only on a free name, and the reservation lives in whatever scope is current.
        /// </summary>
        private string GetVariableName(string variableName)
        {
            string retVal = "";
            int i = 0;
            do
            {
                retVal = variableName + i.ToString();
                LightIpValue existingVariable = CurrentScope.ResolveSymbol(retVal);
                if (existingVariable == null)
                {
                    LightIpValue val = new LightIpValue(retVal);
                    CurrentScope.DefineSymbol(retVal, val);
                    break;
                }
                i++;
            } while (true);

            return retVal;
        }

        /// <summary>
        /// Two nodes count as equal when they cover the same source span, regardless of their node
        /// type.
        /// </summary>
        bool CompareNode(TIpTreeNode node1, TIpTreeNode node2)
        {
            return node1.NodeStart == node2.NodeStart && node1.NodeEnd == node2.NodeEnd;
        }

        /// <summary>
        /// Always a number literal; the invariant culture keeps '.' as decimal separator whatever
        /// the machine locale, so a value of 2.5 becomes new IpValue(2.5).
        /// </summary>
        string RenderConstNode(TIpConstTreeNode node, bool isStatement, ref TDataType dataType)
        {
            dataType = CombineDataType(dataType, TDataType.dtNumber);
            return "new IpValue(" + Convert.ToString(node.Value, System.Globalization.CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>
        /// Names are lowercased and '$' is rewritten, so "Total$" becomes "totalString"; the type
        /// is only combined when the name already exists in CurrentScope, otherwise dataType is
        /// left untouched.
        /// </summary>
        string RenderVariableNode(TIpVarTreeNode node, bool isStatement, ref TDataType dataType)
        {
            string varName = node.Name.ToLower();
            varName = ConvertDollarVariable(varName);

            LightIpValue variable = CurrentScope.ResolveSymbol(varName);
            if (variable != null)
                dataType = CombineDataType(dataType, variable.DataType);

            return varName;
        }

        /// <summary>
        /// Convenience overload that creates a non-statement code scope.
        /// </summary>
        void CreateCodeScope(TIpTreeNode node, bool enclosingScope)
        {
            CreateCodeScope(node, enclosingScope, false);
        }

        /// <summary>
        /// Pushes a new code scope. With enclosingScope false the new scope has no parent, so a
        /// later RemoveCodeScope emits its text but cannot pop back to the previous scope.
        /// </summary>
        void CreateCodeScope(TIpTreeNode node, bool enclosingScope, bool isStatement)
        {
            CodeScope codeScope = new CodeScope(node, false, isStatement);
            if (enclosingScope)
            {
                codeScope.EnclosingScope = CurrentCodeScope;
            }
            CurrentCodeScope = codeScope;
            _scopeCodeCounter++;
        }

        /// <summary>
        /// Flushes the current scope's collected setup text into sb, then makes the enclosing scope
        /// current. Callers append their own rendered construct after this call so setup code lands
        /// before the code that depends on it. A scope without a parent stays current.
        /// </summary>
        void RemoveCodeScope(StringBuilder sb)
        {
            sb.Append(CurrentCodeScope.ToString());

            CodeScope enclosingScope = CurrentCodeScope.EnclosingScope;
            if (enclosingScope != null)
            {
                CurrentCodeScope = enclosingScope;
            }
            _scopeCodeCounter--;
        }

        /// <summary>
        /// Emits a counted loop. The loop variable is declared in the outermost block scope only if
        /// CurrentScope does not know it yet, so a reused counter name is not redeclared. Setup
        /// text collected while rendering the limit, step and body is flushed by RemoveCodeScope
        /// before the loop text.
        /// </summary>
        string RenderForLoop(TIpForLoopNodeVBA node, string assignmentVar, bool isSatement)
        {
            CreateCodeScope(node, true, true);

            StringBuilder sb = new StringBuilder();
            Template stTemplate = GetTemplate("forLoop");
            // Rendering the left variable gives the already-lowercased and '$'-converted name used
            // both for the lookup and the template.
            string varAssign = Render(node.Assignment.LeftVariableNode, assignmentVar, true);
            LightIpValue varLocalScope = this.CurrentScope.ResolveSymbol(varAssign);
            if (varLocalScope == null)
            {
                string varRight;
                // The declaration goes out as "IpValue " plus the assignment text, e.g. "IpValue i
                // = ..." or "IpValue i;" when there is no right-hand side, followed by registering
                // the name through the defineVarInScope template.
                CurrentCodeScope.OutermostBlockScope.Append("IpValue ");
                TDataType dataType = TDataType.dtNone;
                CurrentCodeScope.OutermostBlockScope.Append(RenderAssignment(node.Assignment, out varRight, ref dataType));
                CurrentCodeScope.OutermostBlockScope.Append(";");
                Template defineVarInScopeTemplate = GetTemplate("defineVarInScope");
                defineVarInScopeTemplate.Add("name", varRight);
                CurrentCodeScope.OutermostBlockScope.Append(defineVarInScopeTemplate.Render());
                // Recording the name here keeps later statements from emitting a second
                // declaration for the same counter.
                this.CurrentScope.DefineSymbol(varRight, new LightIpValue(varRight, dataType));
            }
            if (node.Assignment.RightNode != null)
            {
                stTemplate.Add("assignment", RenderAssignment(node.Assignment));
            }
            else
            {
                stTemplate.Add("assignment", "");
            }
            stTemplate.Add("varAssign", varAssign);
            stTemplate.Add("varLimit", Render(node.NumberOrVariable, assignmentVar, true));
            // A missing Step renders as the literal 1, so For i = 1 To 10 counts upward by one.
            if (node.Step == null)
            {
                stTemplate.Add("step", "1");
            }
            else
            {
                stTemplate.Add("step", Render(node.Step, assignmentVar, true));
            }
            // The body is rendered while this loop's code scope is current, so body setup text is
            // collected in it and flushed ahead of the loop.
            string code = RenderBlock(node);
            stTemplate.Add("code", code);

            RemoveCodeScope(sb);

            sb.Append(stTemplate.Render());
            return sb.ToString();
        }
        /// <summary>
        /// Emits a foreach whose element is typed dynamic in C#. The element name is defined in
        /// CurrentScope as dtVariant on every loop, replacing any earlier type it had.
        /// </summary>
        string RenderForEachLoop(TIpForEachNode node, string assignmentVar, bool isStatement)
        {
            CreateCodeScope(node, true, true);

            StringBuilder sb = new StringBuilder();
            Template stTemplate = GetTemplate("foreachLoop");

            string elementVar = Render(node.Element, assignmentVar, true);
            LightIpValue varLocalScope = this.CurrentScope.ResolveSymbol(elementVar);
            this.CurrentScope.DefineSymbol(elementVar, new LightIpValue(elementVar, TDataType.dtVariant));

            stTemplate.Add("type", "dynamic");
            stTemplate.Add("item", elementVar);
            stTemplate.Add("enumerable", Render(node.Enumerable, assignmentVar, true));
            string code = RenderBlock(node);
            stTemplate.Add("code", code);

            RemoveCodeScope(sb);

            sb.Append(stTemplate.Render());
            return sb.ToString();
        }
        /// <summary>
        /// Joins both sides with the comparison operator text supplied by the translator; no
        /// parentheses are added around the operands.
        /// </summary>
        string RenderConditionNode(TIpConditionTreeNode node, string assignmentVar, bool isStatement)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Render(node.LeftNode, assignmentVar, isStatement));
            sb.Append(Translator.RenderConditionType(node.Name));
            sb.Append(Render(node.RightNode, assignmentVar, isStatement));
            return sb.ToString();
        }
        /// <summary>
        /// Plain infix join with the C# || operator; the two sides are rendered in source order.
        /// </summary>
        string RenderDisjunctionNode(TIpOrTreeNode node, string assignmentVar, bool isStatement)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Render(node.LeftNode, assignmentVar, isStatement));
            sb.Append(" || ");
            sb.Append(Render(node.RightNode, assignmentVar, isStatement));
            return sb.ToString();
        }
        /// <summary>
        /// Plain infix join with the C# &amp;&amp; operator.
        /// </summary>
        string RenderConjunctionNode(TIpAndTreeNode node, string assignmentVar, bool isStatement)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Render(node.LeftNode, assignmentVar, isStatement));
            sb.Append(" && ");
            sb.Append(Render(node.RightNode, assignmentVar, isStatement));
            return sb.ToString();
        }
        /// <summary>
        /// Parentheses around the operand keep the negation applying to the whole rendered
        /// sub-expression.
        /// </summary>
        string RenderNotNode(TIpNotTreeNode node, string assignmentVar, bool isStatement)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("!(");
            sb.Append(Render(node.RightNode, assignmentVar, isStatement));
            sb.Append(")");
            return sb.ToString();
        }
        /// <summary>
        /// Builds a ctx.GetHardwareChannel call with device, board in single quotes, input, block
        /// (0 when the node has none), marker (-1 when there is no marker node) and the calculation
        /// type as its integer value. The marker is rendered with an empty assignment variable.
        /// </summary>
        string RenderHardwareNode(TIpTPCTreeNode node, string assignmentVar, bool isStatement)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ctx.GetHardwareChannel(");
            sb.Append(node.Chn.Device);
            sb.Append(",");
            sb.Append("'");
            sb.Append(node.Chn.Board);
            sb.Append("'");
            sb.Append(",");
            sb.Append(node.Chn.Input);
            sb.Append(",");
            sb.Append(node.Chn.Block.HasValue ? node.Chn.Block.Value.ToString() : "0");
            sb.Append(",");
            sb.Append(node.MarkerNode != null ? Render(node.MarkerNode, string.Empty, false) : "-1");
            sb.Append(",");
            sb.Append((int)node.Chn.CalculationType);
            sb.Append(")");
            return sb.ToString();
        }
        /// <summary>
        /// Head-tested loop: the condition is rendered before the body, so setup text from the
        /// condition is collected first in this loop's scope.
        /// </summary>
        string RenderWhile(TIpDoWhileVBANode node, string assignmentVar, bool isStatement)
        {
            CreateCodeScope(node, true, true);

            StringBuilder sb = new StringBuilder();
            Template stTemplate = GetTemplate("whileLoop");
            string condition = Render(node.ConditionNode, assignmentVar, true);
            stTemplate.Add("condition", condition);
            string code = RenderBlock(node);
            stTemplate.Add("code", code);
            RemoveCodeScope(sb);

            sb.Append(stTemplate.Render());
            return sb.ToString();
        }
        /// <summary>
        /// Foot-tested loop: the body is rendered before the condition, so names the body defines
        /// are already in CurrentScope when the condition looks up their types.
        /// </summary>
        string RenderDoUntil(TIpDoUntilVBANode node, string assignmentVar, bool isStatement)
        {
            CreateCodeScope(node, true, true);

            StringBuilder sb = new StringBuilder();
            Template stTemplate = GetTemplate("doUntil");

            string code = RenderBlock(node);
            stTemplate.Add("code", code);
            string condition = Render(node.ConditionNode, assignmentVar, true);
            stTemplate.Add("condition", condition);
            RemoveCodeScope(sb);

            sb.Append(stTemplate.Render());
            return sb.ToString();
        }
        /// <summary>
        /// Same rendering order as RenderDoUntil, differing only in the template used for the
        /// closing test.
        /// </summary>
        string RenderDoWhile(TIpDoWhileVBANode node, string assignmentVar, bool isStatement)
        {
            CreateCodeScope(node, true, true);

            StringBuilder sb = new StringBuilder();
            Template stTemplate = GetTemplate("doWhile");
            string code = RenderBlock(node);
            stTemplate.Add("code", code);
            string condition = Render(node.ConditionNode, assignmentVar, true);
            stTemplate.Add("condition", condition);
            RemoveCodeScope(sb);

            sb.Append(stTemplate.Render());
            return sb.ToString();
        }
        /// <summary>
        /// One code scope covers the whole if/else-if/else chain, so setup text from every branch
        /// condition and body is flushed before the if keyword, not next to its own branch.
        /// </summary>
        string RenderIfStatement(TIpIfStatementNode node, string assignmentVar, bool isStatement)
        {
            CreateCodeScope(node, true, true);

            StringBuilder sb = new StringBuilder();
            StringBuilder sb1 = new StringBuilder();
            Template stTemplate = GetTemplate("ifStmt");
            string condition = Render(node.ConditionNode, assignmentVar, true);
            stTemplate.Add("condition", condition);
            string code = RenderBlock(node);
            stTemplate.Add("code", code);
            sb1.Append(stTemplate.Render());
            // A null ElseIfNodes list and an empty one both produce no else-if branches.
            if (node.ElseIfNodes != null)
            {
                foreach (TIpElseIfStatementNode elseifNode in node.ElseIfNodes)
                {
                    Template stTemplate1 = GetTemplate("elseifStmt");
                    string condition1 = Render(elseifNode.ConditionNode, assignmentVar, true);
                    stTemplate1.Add("condition", condition1);
                    string code1 = RenderBlock(elseifNode);
                    stTemplate1.Add("code", code1);
                    sb1.Append(stTemplate1.Render());
                }
            }
            if (node.ElseNode != null)
            {
                Template stTemplate2 = GetTemplate("elseStmt");
                string code2 = RenderBlock(node.ElseNode);
                stTemplate2.Add("code", code2);
                sb1.Append(stTemplate2.Render());
            }
            RemoveCodeScope(sb);

            sb.Append(sb1.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Renders a block's children in order. Only function calls count as statements; each gets
        /// its own scope, and on removal that scope's setup text (e.g. an argument array) is
        /// written immediately before the call, which is then closed with ';'. Other children are
        /// appended as they render, including any text they already end themselves.
        /// </summary>
        string RenderBlock(TIpBlockTreeNode blockNode)
        {
            StringBuilder sb = new StringBuilder();
            foreach (TIpTreeNode childNode in blockNode.Block)
            {
                bool isStmt = IsStatement(childNode);
                if (isStmt)
                {
                    CreateCodeScope(childNode, true, true);
                }
                string code = Render(childNode, string.Empty, isStmt);
                if (isStmt)
                {
                    RemoveCodeScope(sb);

                    sb.Append(code);
                    sb.Append(";");
                }
                else
                {
                    sb.Append(code);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Renders a user function body and reports which variable holds the result. A child whose
        /// name matches the function name, ignoring case, is taken as the return assignment: its
        /// target becomes returnVal and its type is stored in the method metadata. Every other
        /// child resets that metadata to dtVariant, so the last child decides: [x = 1, f = x]
        /// leaves the type of f's expression, [f = x, g()] leaves dtVariant.
        /// </summary>
        string RenderFunctionBlock(TIpCallMethodNode method, out TDataType dataType, out string returnVal)
        {
            returnVal = null;
            dataType = TDataType.dtNone;
            StringBuilder sb = new StringBuilder();
            foreach (TIpTreeNode childNode in method.Block)
            {
                bool isStmt = IsStatement(childNode);
                if (isStmt)
                {
                    CreateCodeScope(childNode, true, true);
                }
                string code = null;
                // The cast below assumes a child named like the function is an assignment
                // statement node; any other node type there throws InvalidCastException.
                if (childNode.Name.ToLower().Equals(method.Name.ToLower()))
                {
                    //return statement
                    TIpStmtTreeNode sttNode = (TIpStmtTreeNode)childNode;
                    string retVal;
                    sb.Append(RenderStatement(sttNode, ref dataType, out retVal));
                    returnVal = retVal;
                    method.MetaData.DataType = dataType;
                }
                else
                {
                    code = Render(childNode, string.Empty, isStmt);
                    //método ainda é desconhecido, assume-se MIXED 
                    method.MetaData.DataType = TDataType.dtVariant;
                }
                // For the return assignment code stays null, because its text was already appended
                // above; the usual scope flush and ';' are skipped for it.
                if (code != null)
                {
                    if (isStmt)
                    {
                        RemoveCodeScope(sb);
                        sb.Append(code);
                        sb.Append(";");
                    }
                    else
                    {
                        sb.Append(code);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Built-in and user function calls are the only nodes treated as standalone statements;
        /// everything else renders as text that closes itself.
        /// </summary>
        bool IsStatement(TIpTreeNode node)
        {
            return (node is TIpFuncTreeNode || node is TIpUserFuncTreeNode);
        }

        string RenderAssignment(TIpAssignmentTreeNode node)
        {
            string varName;
            TDataType dataType = TDataType.dtNone;
            return RenderAssignment(node, out varName, ref dataType);
        }

        /// <summary>
        /// Returns the rendered left-hand name through varName and lets it update dataType; the
        /// right side is rendered with its own local type, so only the left variable's known type
        /// reaches the caller.
        /// </summary>
        string RenderAssignment(TIpAssignmentTreeNode node, out string varName, ref TDataType dataType)
        {
            if (node.RightNode == null)
            {
                string result = Render(node.LeftVariableNode, string.Empty, false, ref dataType);
                varName = result;
                return result;
            }
            else
            {
                Template stTemplate = GetTemplate("assignment");
                string left = Render(node.LeftVariableNode, string.Empty, false, ref dataType);
                varName = left;
                stTemplate.Add("varLeft", left);
                stTemplate.Add("token", node.Name);
                stTemplate.Add("varRight", Render(node.RightNode, string.Empty, false));
                return stTemplate.Render();
            }
        }

        /// <summary>
        /// "$" becomes "String" anywhere in the name, e.g. "a$" becomes "aString", keeping user
        /// names valid C# identifiers.
        /// </summary>
        string ConvertDollarVariable(string name)
        {
            return name.Replace("$", "String");
        }

        /// <summary>
        /// Variant used from the dispatcher; the computed type and target name are discarded there.
        /// </summary>
        string RenderStatement(TIpStmtTreeNode node)
        {
            TDataType dataType = TDataType.dtNone;
            string assignmentVar;
            return RenderStatement(node, ref dataType, out assignmentVar);
        }

        /// <summary>
        /// Renders an assignment such as a = expr or a += expr. Its own code scope collects setup
        /// text from the right side; an unknown target also gets an "IpValue name = 0.0;"
        /// declaration in the outermost block scope and a CurrentScope entry. Output order: flushed
        /// setup text, the assignment, a Clone of the result, an optional unit, then
        /// defineVarInScope registration.
        /// </summary>
        string RenderStatement(TIpStmtTreeNode node, ref TDataType dataType, out string assignmentVar)
        {
            CreateCodeScope(node, true, true);

            string varName = node.Name.ToLower();
            varName = ConvertDollarVariable(varName);

            assignmentVar = varName;
            StringBuilder sb = new StringBuilder();
            LightIpValue variable = this.CurrentScope.ResolveSymbol(varName);
            Template stTemplate = null;
            // "=" uses the plain stmt template; the compound operators share stmtAssign and differ
            // only in the operator character passed in. Any other operator text throws
            // NotImplementedException.
            switch (node.ExpressionOperator)
            {
                case "=":
                    stTemplate = GetTemplate("stmt");
                    // The target name is passed down as the assignment variable, so function calls
                    // in the expression receive it as a string argument.
                    stTemplate.Add("expression", Render(node.Expr, varName, true, ref dataType));
                    break;
                case "+=":
                    stTemplate = GetTemplate("stmtAssign");
                    stTemplate.Add("operator", "+");
                    stTemplate.Add("expression", Render(node.Expr, varName, true, ref dataType));
                    break;
                case "-=":
                    stTemplate = GetTemplate("stmtAssign");
                    stTemplate.Add("operator", "-");
                    stTemplate.Add("expression", Render(node.Expr, varName, true, ref dataType));
                    break;
                case "*=":
                    stTemplate = GetTemplate("stmtAssign");
                    stTemplate.Add("operator", "*");
                    stTemplate.Add("expression", Render(node.Expr, varName, true, ref dataType));
                    break;
                case "/=":
                    stTemplate = GetTemplate("stmtAssign");
                    stTemplate.Add("operator", "/");
                    stTemplate.Add("expression", Render(node.Expr, varName, true, ref dataType));
                    break;
                case "%=":
                    stTemplate = GetTemplate("stmtAssign");
                    stTemplate.Add("operator", "%");
                    stTemplate.Add("expression", Render(node.Expr, varName, true, ref dataType));
                    break;
                case "^=":
                    stTemplate = GetTemplate("stmtAssign");
                    stTemplate.Add("operator", "^");
                    stTemplate.Add("expression", Render(node.Expr, varName, true, ref dataType));
                    break;
                default:
                    throw new NotImplementedException("The operator '" + node.ExpressionOperator + "' is not implemented yet");
            }
            stTemplate.Add("name", varName);
            // An unknown target is declared with 0.0 as starting value, which lets the compound
            // forms such as += read it on first use.
            if (variable == null)
            {
                CurrentCodeScope.OutermostBlockScope.Append("IpValue ");
                CurrentCodeScope.OutermostBlockScope.Append(varName);
                CurrentCodeScope.OutermostBlockScope.Append(" = " + "0.0");
                CurrentCodeScope.OutermostBlockScope.AppendLine(";");
                LightIpValue val = new LightIpValue(varName, dataType);
                CurrentScope.DefineSymbol(varName, val);
                variable = CurrentScope.ResolveSymbol(varName);
            }
            if (variable == null)
            {
                stTemplate.Add("type", "IpValue");
                LightIpValue val = new LightIpValue(varName, dataType);
                CurrentScope.DefineSymbol(varName, val);
                variable = CurrentScope.ResolveSymbol(varName);
            }
            else
            {
                // An existing variable's recorded type is overwritten, not combined, so the latest
                // assignment decides what later reads of the name see.
                variable.DataType = dataType;
            }
            RemoveCodeScope(sb);
            sb.AppendLine(stTemplate.Render());
            // Cloning after each assignment gives the variable its own value rather than a
            // reference shared with the expression that produced it.
            sb.AppendLine(varName + " = " + varName + ".Clone();");
            if (!string.IsNullOrEmpty(node.UnitStr))
            {
                // The unit text is inserted between quotes exactly as written in the source.
                sb.AppendLine(varName + ".Unit = \"" + node.UnitStr + "\";");
            }
            Template defineVarInScopeTemplate = GetTemplate("defineVarInScope");
            defineVarInScopeTemplate.Add("name", varName);
            sb.AppendLine(defineVarInScopeTemplate.Render());
            return sb.ToString();
        }
        /// <summary>
        /// Identifiers become C# verbatim string literals, so backslashes in them are kept
        /// literally; the expression type combines with dtString.
        /// </summary>
        string RenderIdentifierNode(TIpIdentifierTreeNode node, string assignmentVar, bool isStatement, ref TDataType dataType)
        {
            dataType = CombineDataType(dataType, TDataType.dtString);
            return "@\"" + node.Identifier + "\"";
        }
        /// <summary>
        /// Reads an element from an array or list. When FuncNode is set the indexed target is the
        /// rendered call instead of a variable name. Only the first ArrayAccess entry is used, with
        /// every index of it added in order, and the result type always combines with dtVariant.
        /// </summary>
        string RenderGetArrayNode(TIpGetArrayListNode node, string assignmentVar, bool isStatement, ref TDataType dataType)
        {
            string varName = node.Name.ToLower();
            if (node.FuncNode != null)
            {
                varName = Render(node.FuncNode, assignmentVar, isStatement);
            }
            else
            {
                varName = ConvertDollarVariable(varName);
            }

            Template stTemplate = GetTemplate("getArray");
            stTemplate.Add("name", varName);
            for (int j = 0; j < node.ArrayAccess[0].Indexes.Count; j++)
            {
                stTemplate.Add("index", Render(node.ArrayAccess[0].Indexes[j], assignmentVar, isStatement));
            }
            dataType = CombineDataType(dataType, TDataType.dtVariant);
            return stTemplate.Render();
        }
        /// <summary>
        /// Writes into an array or list inside its own code scope. An Append access uses the
        /// addList template and ignores indexes; otherwise setArray receives each index of the
        /// first access. Content is rendered with the target name as assignment variable.
        /// </summary>
        string RenderSetArrayNode(TIpSetArrayListNode node, string assignmentVar, bool isStatement)
        {
            CreateCodeScope(node, true, true);

            string varName = node.Name.ToLower();
            varName = ConvertDollarVariable(varName);

            StringBuilder sb = new StringBuilder();
            Template stTemplate;
            if (node.ArrayAccess[0].Append)
            {
                stTemplate = GetTemplate("addList");
                stTemplate.Add("name", varName);
                stTemplate.Add("code", Render(node.Content, varName, true));
            }
            else
            {
                stTemplate = GetTemplate("setArray");
                stTemplate.Add("name", varName);
                for (int j = 0; j < node.ArrayAccess[0].Indexes.Count; j++)
                {
                    stTemplate.Add("index", Render(node.ArrayAccess[0].Indexes[j], varName, true));
                }
                stTemplate.Add("code", Render(node.Content, varName, true));
            }
            RemoveCodeScope(sb);

            sb.AppendLine(stTemplate.Render());

            return sb.ToString();
        }
        /// <summary>
        /// Exit For maps to a plain C# break, which leaves the innermost enclosing loop of the
        /// generated code.
        /// </summary>
        string RenderExitNode(TIpExitForStatementNode node, string assignmentVar, bool isStatement)
        {
            return "break;";
        }
        /// <summary>
        /// Builds a ctx.OpenFile call and marks the expression as dtTrace. A filename expression
        /// node takes precedence; otherwise the stored file name goes in as a verbatim string
        /// literal. Measurement and marker values are appended as they are, channel and block are
        /// rendered.
        /// </summary>
        string RenderFileNode(TIpTPCFTreeNode node, string assignmentVar, bool isStatement, ref TDataType dataType)
        {
            dataType = CombineDataType(dataType, TDataType.dtTrace);
            StringBuilder sb = new StringBuilder();
            sb.Append("ctx.OpenFile");
            sb.Append("(");
            if (node.FilenameNode != null)
            {
                sb.Append(Render(node.FilenameNode, assignmentVar, isStatement));
            }
            else
            {
                sb.Append("@\"");
                sb.Append(node.FFilename);
                sb.Append("\"");
            }
            sb.Append(", ");
            sb.Append(node.Meas);
            sb.Append(", ");
            sb.Append(Render(node.ChannelNr, assignmentVar, isStatement));
            sb.Append(", ");
            sb.Append(Render(node.BlockVariable, assignmentVar, isStatement));
            sb.Append(", ");
            sb.Append(node.FMarkerNode);
            sb.Append(")");
            return sb.ToString();
        }
        /// <summary>
        /// Builds a ctx.OpenReference call whose second argument is always 0; a block expression
        /// node takes precedence over the stored block number, and the reference name is inserted
        /// without quotes.
        /// </summary>
        string RenderReferenceNode(TIpReferenceTreeNode node, string assignmentVar, bool isStatement, ref TDataType dataType)
        {
            dataType = CombineDataType(dataType, TDataType.dtVariant);
            StringBuilder sb = new StringBuilder();
            sb.Append("ctx.OpenReference");
            sb.Append("(");
            sb.Append(node.ReferenceName);
            sb.Append(",");
            sb.Append("0");
            sb.Append(",");
            if (node.BlockNode != null)
            {
                sb.Append(Render(node.BlockNode, assignmentVar, isStatement));
            }
            else
            {
                sb.Append(node.BlockNr);
            }
            sb.Append(",");
            sb.Append(Render(node.MarkerNode, assignmentVar, isStatement));
            sb.Append(")");
            return sb.ToString();
        }
        /// <summary>
        /// Default mode renders the function as a static method into the user-function buffer and
        /// returns an empty string.
        /// </summary>
        string RenderCallMethodNode(TIpCallMethodNode node, string assignmentVar, bool isStatement)
        {
            string parameters;
            string parameterDataTypes;
            return RenderCallMethodNode(node, assignmentVar, isStatement, false, out parameters, out parameterDataTypes);
        }
        /// <summary>
        /// Two output modes. With doNotRenderFunctionStub set, only the body is produced, unpacking
        /// parameters from an args array, e.g. parameters (A, B$) give "IpValue a = args[0];",
        /// "IpValue bString = args[1];", parameters "a, bString" and types "MM". Otherwise a full
        /// static method taking IIpContext ctx plus one IpValue per parameter is appended to
        /// UserFunctions and "" is returned.
        /// </summary>
        string RenderCallMethodNode(TIpCallMethodNode node, string assignmentVar, bool isStatement, bool doNotRenderFunctionStub, out string parameters, out string parameterDataTypes)
        {
            parameters = "";
            parameterDataTypes = "";
            string functionVarName = node.Name.ToLower();
            if (doNotRenderFunctionStub)
            {
                Template stTemplateFunc = GetTemplate("functionBody");
                stTemplateFunc.Add("name", node.Name);
                StringBuilder argsSb = new StringBuilder();
                for (int i = 0; i < node.Parameters.Count; i++)
                {
                    string paramVar = node.Parameters[i].ToLower();
                    paramVar = ConvertDollarVariable(paramVar);
                    parameters += paramVar;
                    if (i < node.Parameters.Count - 1)
                    {
                        parameters += ", ";
                    }
                    argsSb.AppendLine("IpValue " + paramVar + " = args[" + i.ToString() + "];");
                    Template defineVarInScopeTemplate = GetTemplate("defineVarInScope");
                    defineVarInScopeTemplate.Add("name", paramVar);
                    argsSb.AppendLine(defineVarInScopeTemplate.Render());
                    // Every parameter is reported as "M" (variant) because caller argument types
                    // are not known when only the body is rendered.
                    parameterDataTypes += "M";
                }
                string returnStatement = "";
                TDataType dataType;
                argsSb.AppendLine(RenderFunctionBlock(node, out dataType, out returnStatement));
                stTemplateFunc.Add("code", argsSb.ToString());
                // Prefer the variable found by RenderFunctionBlock; failing that, return a
                // variable named like the function if one was declared; with neither, no return
                // statement attribute is set.
                if (!string.IsNullOrEmpty(returnStatement))
                {
                    stTemplateFunc.Add("returnStatement", "return " + returnStatement + ";");
                }
                else
                {
                    LightIpValue varLocalScope = this.CurrentScope.ResolveSymbol(functionVarName);
                    if (varLocalScope != null)
                    {
                        stTemplateFunc.Add("returnStatement", "return " + functionVarName + ";");
                    }
                }
                return stTemplateFunc.Render();
            }
            else
            {
                //renderização da stub
                Template stTemplate = GetTemplate("defineFunction");
                stTemplate.Add("funcName", node.Name);
                stTemplate.Add("returnValue", "IpValue");
                stTemplate.Add("parameters", "IIpContext ctx");
                for (int i = 0; i < node.Parameters.Count; i++)
                {
                    string paramVar = node.Parameters[i].ToLower();
                    paramVar = ConvertDollarVariable(paramVar);
                    stTemplate.Add("parameters", "IpValue " + paramVar);
                }
                string returnStatement = "";
                TDataType dataType;
                string body = RenderFunctionBlock(node, out dataType, out returnStatement);
                Template stTemplateFunc = GetTemplate("functionBody");
                stTemplateFunc.Add("name", node.Name);
                stTemplateFunc.Add("code", body);
                if (!string.IsNullOrEmpty(returnStatement))
                {
                    stTemplateFunc.Add("returnStatement", "return " + returnStatement + ";");
                }
                else
                {
                    LightIpValue varLocalScope = this.CurrentScope.ResolveSymbol(functionVarName);
                    if (varLocalScope != null)
                    {
                        stTemplateFunc.Add("returnStatement", "return " + functionVarName + ";");
                    }
                }
                stTemplate.Add("code", stTemplateFunc.Render());
                stTemplate.Add("static", "static");
                _userFuncs.AppendLine(stTemplate.Render());

                return "";
            }
        }
        /// <summary>
        /// Renders a call to a user function as funcName(ctx, args...). On the first call, when the
        /// method metadata has no DataType yet, the function definition itself is rendered once
        /// with parameters typed from the call's arguments. That writes it into UserFunctions and
        /// fixes its result type for later calls.
        /// </summary>
        string RenderUserFuncNode(TIpUserFuncTreeNode node, string assignmentVar, bool isStatement, ref TDataType dataType)
        {
            if (!isStatement)
            {
                CreateCodeScope(node, true, true);
            }
            StringBuilder sb = new StringBuilder();

            Template stTemplate = GetTemplate("function");
            stTemplate.Add("funcName", node.Name);
            stTemplate.Add("parameters", "ctx");
            foreach (TIpTreeNode arg in node.Args)
            {
                stTemplate.Add("parameters", Render(arg, assignmentVar, isStatement));
            }
            // A throwaway code scope receives any setup text produced while inferring the
            // definition, including the second rendering of the arguments, so none of it leaks
            // into the caller's output.
            CodeScope codeScope = new CodeScope(node, true);
            CodeScope oldCodeScope = CurrentCodeScope;
            CurrentCodeScope = codeScope;

            if (!node.Method.MetaData.Contains("DataType"))
            {
                LocalScope<LightIpValue> enclosingScope = new LocalScope<LightIpValue>("currentScopeBefore_" + node.Name, _currentScope);
                // The local scope has no enclosing scope, so the function body sees only its
                // parameters and not the caller's variables.
                LocalScope<LightIpValue> localScope = new LocalScope<LightIpValue>("localScope_" + node.Name, null);
                for (int i = 0; i < node.Args.Count; i++)
                {
                    TIpTreeNode currArg = node.Args[i];
                    TDataType dataTypeOfArg = TDataType.dtNone;
                    // Each argument is rendered again only to learn its type; e.g. a call f(1,
                    // "x") defines the two parameters as dtNumber and dtString.
                    Render(currArg, assignmentVar, true, ref dataTypeOfArg);
                    LightIpValue newLocalVariable = new LightIpValue(node.Parameters[i], dataTypeOfArg);
                    localScope.DefineSymbol(node.Parameters[i], newLocalVariable);
                }
                _currentScope = localScope;
                Render(node.Method, assignmentVar, false);
                _currentScope = enclosingScope.EnclosingScope;
            }

            CurrentCodeScope = oldCodeScope;

            // With metadata present the function's result type combines into the caller's type;
            // otherwise the call is treated as dtVariant.
            if (node.Method.MetaData.Contains("DataType"))
            {
                dataType = CombineDataType(dataType, node.Method.MetaData.DataType);
            }
            else
            {
                dataType = TDataType.dtVariant;
            }

            // A call in expression position manages its own code scope and gets ';'; in statement
            // position RenderBlock has already opened the scope and adds the ';' itself.
            if (!isStatement)
            {
                RemoveCodeScope(sb);
            }
            else
            {
                _counterStatement++;
            }
            if (isStatement)
            {
                sb.Append(stTemplate.Render());
            }
            else
            {

                sb.Append(stTemplate.Render() + ";");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Concatenates one short code per type, e.g. [Number, Trace, String] gives "NTS"; dtNone
        /// adds nothing, so it shortens the signature.
        /// </summary>
        static string RenderParameterShortTypes(TDataType[] dataTypes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (TDataType dataType in dataTypes)
            {
                sb.Append(RenderParameterShortType(dataType));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Single-letter type codes used in TraceMath signatures; file and non-file trace kinds
        /// share a letter, as do the two spec kinds. An unlisted type throws ArgumentException.
        /// </summary>
        static string RenderParameterShortType(TDataType dataType)
        {
            switch (dataType)
            {
                case TDataType.dtNone:
                    return "";
                case TDataType.dtNumber:
                    return "N";
                case TDataType.dtString:
                    return "S";
                case TDataType.dtArray:
                    return "A";
                case TDataType.dtDate:
                    return "Z";
                case TDataType.dtList:
                    return "L";
                case TDataType.dtDictionary:
                    return "D";
                case TDataType.dtTrace:
                    return "T";
                case TDataType.dtTraceFile:
                    return "T";
                case TDataType.dtTraceSpec:
                    return "U";
                case TDataType.dtTraceSpecFile:
                    return "U";
                case TDataType.dtVariant:
                    return "M";
                default:
                    throw new ArgumentException("TDataType not supported yet");
            }
        }

        /// <summary>
        /// Renders a built-in call. Arithmetic operators become an inline parenthesised expression;
        /// anything else packs its arguments into a fresh numbered IpValue array, builds a type
        /// signature from them and asks TraceMath for a matching function. A match is called
        /// directly through its declaring type; no match defers the lookup to runtime.
        /// </summary>
        string RenderFuncNode(TIpFuncTreeNode node, string assignmentVar, bool isStatement, ref TDataType dataType)
        {
            if (!isStatement)
            {
                CreateCodeScope(node, true, true);
            }
            StringBuilder sb = new StringBuilder();
            // Arithmetic joins the operator between arguments, e.g. "+" over a, b, c gives
            // "(a+b+c)", and a single argument gets it as prefix, so "-" over x gives "(-x)". All
            // arguments feed the same dataType.
            if (Translator.IsArithmeticOperation(node.Name))
            {
                sb.Append("(");
                for (int i = 0; i < node.Args.Count; i++)
                {
                    if (node.Args.Count == 1)
                    {
                        sb.Append(node.Name);
                    }
                    TIpTreeNode x = node.Args[i];
                    sb.Append(Render(x, assignmentVar, isStatement, ref dataType));
                    if (i + 1 < node.Args.Count)
                    {
                        sb.Append(node.Name);
                    }
                }
                sb.Append(")");
                if (!isStatement)
                {
                    StringBuilder scopeSb = new StringBuilder();
                    RemoveCodeScope(scopeSb);
                    // The flushed setup text is placed in front of the parenthesised expression
                    // because the expression text is already built.
                    sb.Insert(0, scopeSb.ToString());
                }
            }
            else
            {
                Template stTemplate = null;
                string vararrayList = null;
                bool hasParameters = node.Args.Count > 0;
                // Each slot starts at the enum's default value and is combined with the type its
                // argument renders to, giving the per-argument types for the signature.
                TDataType[] argDataTypes = new TDataType[node.Args.Count];
                if (hasParameters)
                {
                    stTemplate = GetTemplate("createArrayAndFill");
                    stTemplate.Add("type", "IpValue");
                    vararrayList = GetVariableName("funcParameters");
                    stTemplate.Add("name", vararrayList);
                    for (int i = 0; i < node.Args.Count; i++)
                    {
                        TIpTreeNode x = node.Args[i];
                        stTemplate.Add("parameters", Render(x, assignmentVar, isStatement, ref argDataTypes[i]));
                    }
                    // The filled argument array goes into the current code scope, so it is emitted
                    // before the call once the scope is flushed.
                    CurrentCodeScope.AppendLine(stTemplate.Render());
                }
                string parametersTypeName = RenderParameterShortTypes(argDataTypes);

                CheckArgResult result = _traceMath.CheckArgumentTypes(node.Name.ToUpper(), null, parametersTypeName);
                TFuncRec func = result.Func;
                // Without a match at render time the generated code computes the signature from
                // actual argument values with EvaluateDataTypesAtRuntime, stores it in a fresh
                // shortDataTypes variable and passes it to CallMethodAtRuntime together with the
                // name, the argument array, ctx and the target variable name.
                if (func == null)
                {
                    //funcionamento errado este método não está registrado, deve usar CallMethodAtRuntime
                    Template stTemplateRuntimeEvalFuncStub = GetTemplate("stmt");
                    stTemplateRuntimeEvalFuncStub.Add("type", "string");
                    string varNameShortTypes = GetVariableName("shortDataTypes");
                    stTemplateRuntimeEvalFuncStub.Add("name", varNameShortTypes);
                    Template stEvalDataTypes = GetTemplate("function");
                    stEvalDataTypes.Add("funcName", typeof(CSharpRenderer).FullName + "." + "EvaluateDataTypesAtRuntime");
                    stEvalDataTypes.Add("parameters", vararrayList);
                    stTemplateRuntimeEvalFuncStub.Add("expression", stEvalDataTypes.Render());
                    CurrentCodeScope.Append(stTemplateRuntimeEvalFuncStub.Render());

                    Template stTemplateFunc = GetTemplate("function");
                    stTemplateFunc.Add("funcName", typeof(CSharpRenderer).FullName + "." + "CallMethodAtRuntime");
                    stTemplateFunc.Add("parameters", "\"" + node.Name + "\"");
                    stTemplateFunc.Add("parameters", varNameShortTypes);
                    stTemplateFunc.Add("parameters", vararrayList);
                    stTemplateFunc.Add("parameters", "ctx");
                    stTemplateFunc.Add("parameters", "\"" + assignmentVar + "\"");
                    if (!isStatement)
                    {
                        RemoveCodeScope(sb);
                    }
                    else
                    {
                        _counterStatement++;
                    }
                    if (isStatement)
                    {
                        sb.Append(stTemplateFunc.Render());
                    }
                    else
                    {
                        sb.AppendLine(stTemplateFunc.Render() + ";");
                    }
                }
                else
                {
                    // A matched function's declared result type feeds the caller's type, and the
                    // call goes straight to the declaring type's method as a fully qualified name.
                    dataType = CombineDataType(dataType, func.ResultType);
                    System.Reflection.MethodInfo methodInfo = func.Func.Method;
                    var funcHolderType = methodInfo.DeclaringType;
                    var funcHolderMethod = methodInfo.Name;
                    var funcHolderName = funcHolderType.FullName + "." + funcHolderMethod;
                    stTemplate = GetTemplate("function");
                    stTemplate.Add("funcName", funcHolderName);
                    stTemplate.Add("parameters", "ctx");
                    stTemplate.Add("parameters", "\"" + assignmentVar + "\"");
                    if (hasParameters)
                    {
                        stTemplate.Add("parameters", vararrayList);
                    }
                    else
                    {
                        // A call without arguments still gets an empty IpValue array, because no
                        // named argument array was created.
                        stTemplate.Add("parameters", "new IpValue[] { }");
                    }
                    if (!isStatement)
                    {
                        RemoveCodeScope(sb);
                    }
                    else
                    {
                        _counterStatement++;
                    }
                    if (isStatement)
                    {
                        sb.Append(stTemplate.Render());
                    }
                    else
                    {
                        sb.Append(stTemplate.Render() + ";");
                    }
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Called from generated code: builds the same signature letters as
        /// RenderParameterShortTypes, but from each value's actual runtime type.
        /// </summary>
        public static string EvaluateDataTypesAtRuntime(IpValue[] args)
        {
            StringBuilder sb = new StringBuilder();
            foreach (IpValue arg in args)
            {
                TDataType dataType = arg.Type;
                sb.Append(RenderParameterShortType(dataType));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Called from generated code: gets TraceMath from the context's service provider, looks
        /// the function up by upper-cased name and runtime signature, and invokes the matched
        /// delegate with ctx, the target variable name and the arguments. No match throws
        /// ArgumentException.
        /// </summary>
        public static IpValue CallMethodAtRuntime(string functionName, string shortParameterTypes, IpValue[] args, IIpContext ctx, string assignmentVariable)
        {
            TraceMath traceMath = (TraceMath)ctx.ServiceProvider.GetService(typeof(TraceMath));
            CheckArgResult result = traceMath.CheckArgumentTypes(functionName.ToUpper(), null, shortParameterTypes);
            var func = result.Func;
            if (func == null)
            {
                throw new ArgumentException("This functions was not found");
            }

            return func.Func(ctx, assignmentVariable, args);
        }
        /// <summary>
        /// Returns true if the functions is found in the formula else false.
        /// </summary>
        /// <param name="name">Name of the function to find</param>
        /// <param name="formula">Source code</param>
        /// <returns></returns>
        public bool FindFunction(string name, string formula)
        {
            // A fresh parser is used so the check does not touch this renderer's scopes; the
            // function name is compared ignoring case against the parser's call stack.
            Parser parser = new Parser(string.Empty, ExperimentHandle.ExperimentPath, _traceMath, _externDisplayElements);
            Parser.TExprParseResult result = parser.Parse0(String.Empty, formula);
            return parser.CallStack.Find(item => item.Name.ToLower().Equals(name.ToLower())) != null;
        }
        /// <summary>
        /// Parses the given source code to C# source code.
        /// </summary>
        /// <param name="formula">source code</param>
        /// <returns>C# source code</returns>
        public string Render(string formula)
        {
            // Whole-formula mode: no single function is selected.
            string parameters;
            string parameterDataTypes;
            return Render(formula, null, out parameters, out parameterDataTypes);
        }

        /// <summary>
        /// Parses the given source code to C# source code.
        /// </summary>
        /// <param name="formula">source code</param>
        /// <param name="functionToRender">if empty no function will be rendered else the function with the given name</param>
        /// <param name="parameters">parameters</param>
        /// <param name="parameterDataTypes">dataTypes of parameter</param>
        /// <returns>C# source code</returns>
        public string Render(string formula, string functionToRender, out string parameters, out string parameterDataTypes)
        {
            // Two modes. With functionToRender empty, every top-level statement except function
            // definitions is rendered in order, and definitions reach UserFunctions only when
            // called. With a name, only the definition of that name, ignoring case, is rendered in
            // body-only mode and all other statements are skipped. CurrentScope persists between
            // calls, so names declared earlier are not declared again.
            parameters = "";
            parameterDataTypes = "";
            Parser parser = new Parser(string.Empty, ExperimentHandle.ExperimentPath, _traceMath, _externDisplayElements);
            Parser.TExprParseResult result = parser.Parse0(String.Empty, formula);
            StringBuilder sb = new StringBuilder();
            foreach (Parser.Stmt node in result.Statements)
            {
                TIpTreeNode expr = node.Expr;
                if (expr is TIpCallMethodNode)
                {
                    if (!string.IsNullOrEmpty(functionToRender) && expr.Name.ToLower().Equals(functionToRender.ToLower()))
                    {
                        string code = RenderCallMethodNode(((TIpCallMethodNode)expr), "", false, true, out parameters, out parameterDataTypes);
                        sb.AppendLine(code);
                    }
                    continue;
                }

                if (string.IsNullOrEmpty(functionToRender))
                {
                    // Top-level function calls get a ';' here because no RenderBlock wraps them.
                    bool isStmt = IsStatement(expr);
                    string code = Render(expr, string.Empty, isStmt);
                    if (isStmt)
                    {
                        code += ";";
                    }
                    sb.AppendLine(code);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// A null node renders as an empty string, which lets optional children such as a missing
        /// step or marker pass through.
        /// </summary>
        string Render(TIpTreeNode node, string assignmentVar, bool isStatement)
        {
            if (node == null)
                return string.Empty;
            TDataType dataType = TDataType.dtNone;
            return Render(node, assignmentVar, isStatement, ref dataType);
        }

        /// <summary>
        /// Central dispatch on node type. The checks run in sequence, so a node matching several
        /// types takes the first branch. Region, using and end-of-formula nodes produce no code,
        /// and an unknown node type throws NotImplementedException. The statement branch calls
        /// RenderStatement without passing dataType on.
        /// </summary>
        string Render(TIpTreeNode node, string assignmentVar, bool isStatement, ref TDataType dataType)
        {
            if (node is TIpStmtTreeNode)
            {
                var stmtTreeNode = (TIpStmtTreeNode)node;
                return RenderStatement(stmtTreeNode);
            }
            else if (node is TIpConstTreeNode)
            {
                var constNode = (TIpConstTreeNode)node;
                return RenderConstNode(constNode, isStatement, ref dataType);
            }
            else if (node is TIpVarTreeNode)
            {
                var varNode = (TIpVarTreeNode)node;
                return RenderVariableNode(varNode, isStatement, ref dataType);
            }
            else if (node is TIpForLoopNodeVBA)
            {
                TIpForLoopNodeVBA forNode = (TIpForLoopNodeVBA)node;
                return RenderForLoop(forNode, assignmentVar, isStatement);
            }
            else if (node is TIpDoUntilVBANode)
            {
                TIpDoUntilVBANode doUntilNode = (TIpDoUntilVBANode)node;
                return RenderDoUntil(doUntilNode, assignmentVar, isStatement);
            }
            else if (node is TIpDoWhileVBANode)
            {
                TIpDoWhileVBANode doWhileNode = (TIpDoWhileVBANode)node;
                // One node type covers both loop shapes; the DoWhile flag picks the foot-tested
                // form, otherwise the head-tested while loop.
                if (doWhileNode.DoWhile)
                {
                    return RenderDoWhile(doWhileNode, assignmentVar, isStatement);
                }
                else
                {
                    return RenderWhile(doWhileNode, assignmentVar, isStatement);
                }

            }
            else if (node is TIpIfStatementNode)
            {
                TIpIfStatementNode ifNode = (TIpIfStatementNode)node;
                return RenderIfStatement(ifNode, assignmentVar, isStatement);
            }
            else if (node is TIpFuncTreeNode)
            {
                TIpFuncTreeNode funcNode = (TIpFuncTreeNode)node;
                return RenderFuncNode(funcNode, assignmentVar, isStatement, ref dataType);
            }
            else if (node is TIpIdentifierTreeNode)
            {
                TIpIdentifierTreeNode identifierNode = (TIpIdentifierTreeNode)node;
                return RenderIdentifierNode(identifierNode, assignmentVar, isStatement, ref dataType);
            }
            else if (node is TIpRegionNode)
            {
                TIpRegionNode regionNode = (TIpRegionNode)node;
                return "";
            }
            else if (node is TIpCallMethodNode)
            {
                TIpCallMethodNode userFuncNode = (TIpCallMethodNode)node;
                return RenderCallMethodNode(userFuncNode, assignmentVar, isStatement);
            }
            else if (node is TIpUserFuncTreeNode)
            {
                TIpUserFuncTreeNode userFuncNode = (TIpUserFuncTreeNode)node;
                return RenderUserFuncNode(userFuncNode, assignmentVar, isStatement, ref dataType);
            }
            else if (node is TIpUsingNode)
            {
                TIpUsingNode usingNode = (TIpUsingNode)node;
                return "";
            }
            else if (node is TIpGetArrayListNode)
            {
                TIpGetArrayListNode getArrayNode = (TIpGetArrayListNode)node;
                return RenderGetArrayNode(getArrayNode, assignmentVar, isStatement, ref dataType);
            }
            else if (node is TIpSetArrayListNode)
            {
                TIpSetArrayListNode setArrayNode = (TIpSetArrayListNode)node;
                return RenderSetArrayNode(setArrayNode, assignmentVar, isStatement);
            }
            else if (node is TIpExitForStatementNode)
            {
                TIpExitForStatementNode exitForNode = (TIpExitForStatementNode)node;
                return RenderExitNode(exitForNode, assignmentVar, isStatement);
            }
            else if (node is TIpEndFormula)
            {
                return "";
            }
            else if (node is TIpTPCFTreeNode)
            {
                TIpTPCFTreeNode fileNode = (TIpTPCFTreeNode)node;
                return RenderFileNode(fileNode, assignmentVar, isStatement, ref dataType);
            }
            else if (node is TIpReferenceTreeNode)
            {
                TIpReferenceTreeNode referenceNode = (TIpReferenceTreeNode)node;
                return RenderReferenceNode(referenceNode, assignmentVar, isStatement, ref dataType);
            }
            else if (node is TIpConditionTreeNode)
            {
                TIpConditionTreeNode conditionNode = (TIpConditionTreeNode)node;
                return RenderConditionNode(conditionNode, assignmentVar, isStatement);
            }
            else if (node is TIpOrTreeNode)
            {
                TIpOrTreeNode disjunctionNode = (TIpOrTreeNode)node;
                return RenderDisjunctionNode(disjunctionNode, assignmentVar, isStatement);
            }
            else if (node is TIpAndTreeNode)
            {
                TIpAndTreeNode conjunctionNode = (TIpAndTreeNode)node;
                return RenderConjunctionNode(conjunctionNode, assignmentVar, isStatement);
            }
            else if (node is TIpNotTreeNode)
            {
                TIpNotTreeNode notNode = (TIpNotTreeNode)node;
                return RenderNotNode(notNode, assignmentVar, isStatement);
            }
            else if (node is TIpTPCTreeNode)
            {
                TIpTPCTreeNode tpcNode = (TIpTPCTreeNode)node;
                return RenderHardwareNode(tpcNode, assignmentVar, isStatement);
            }
            else if (node is TIpForEachNode)
            {
                TIpForEachNode forEachNode = (TIpForEachNode)node;
                return RenderForEachLoop(forEachNode, assignmentVar, isStatement);
            }
            else
            {
                throw new NotImplementedException("Can not render this statement yet");
            }
        }
    }
}
