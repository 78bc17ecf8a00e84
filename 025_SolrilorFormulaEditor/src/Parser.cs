/*
 * Parses formula source text into a tree of TIp nodes by recursive descent over the Token,
 * Lookahead and NextSymbol members inherited from AbstractParser. Parse0 reads the same text in
 * three passes: the first registers function headers, using files and constants, the second parses
 * function bodies in their own scopes, and the third parses the top-level statement list.
 * Expressions descend from ParseExpr through ParseTerm, ParseXX and ParseFactor, and conditions
 * descend from ParseOrCondition down to comparisons. Variables, FuncList, CallStack, ErrorStack
 * and the scopes build up across the passes and are reset only by InitializeParsing. Syntax
 * problems are thrown as ESyntaxError; with CheckErrors set they are collected and the failing
 * statement is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Solrilor.DataSources;
using Solrilor.FormulaInterface;
using Solrilor.Plots;
using Solrilor.Utils;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Every parse method reads and moves the shared Token, and the results build up in the
    /// instance's lists, so one instance parses one text at a time. For that reason
    /// ParseUsingStatement starts a separate Parser for each included file. Every Error call
    /// throws, so any statement placed after an Error call in a branch runs only when the check
    /// passed.
    /// </summary>
    public class Parser : AbstractParser
    {
        /// <summary>
        /// Compared with Equals against the result of Path.GetExtension, which is an ordinal,
        /// case-sensitive comparison. Only a lower-case .dll extension takes the plug-in assembly
        /// route in ParseUsingStatement; every other extension is loaded as formula text.
        /// </summary>
        private const string FileExtensionDll_Dot = ".dll";

        #region Variables

        /// <summary>
        /// Base directory that ParseUsingStatement combines with relative using paths, including
        /// the archive part of a zip path.
        /// </summary>
        private string _workingDirectory;
        /// <summary>
        /// Static, so it is shared by every Parser instance. Files whose loading reported
        /// bCancelEncryption are listed here and are not loaded again by later using statements.
        /// InitializeParsing clears it, and that includes the InitializeParsing call of a nested
        /// parser that reads an included file.
        /// </summary>
        private static List<string> _cancelEncryption = new List<string>();
        /// <summary>
        /// Scope for top-level symbols: assignment targets, loop variables, constants and the names
        /// passed in as knownVariables. InitializeParsing clears it, and CheckSymbolName,
        /// AddConstVar and CheckForValidName read constants from it directly.
        /// </summary>
        private readonly GlobalScope<TIpTreeNode> _globalScope = new GlobalScope<TIpTreeNode>("globalParserScope");
        /// <summary>
        /// Scope that DefineSymbol and ResolveSymbol use. ParseUserSpecificFunction switches it to
        /// a new FunctionScope for a function body and sets it back to the global scope afterwards.
        /// </summary>
        private IScope<TIpTreeNode> _currentScope;
        /// <summary>
        /// One entry per parsed function body, each holding the StartBlock and EndBlock offsets of
        /// its text.
        /// </summary>
        private readonly List<FunctionScope<TIpTreeNode>> _functionScopes = new List<FunctionScope<TIpTreeNode>>();
        /// <summary>
        /// Registry of user functions known by name and argument count. It is filled from function
        /// headers, included formula files and plug-in assemblies, and AddCallMethod keeps at most
        /// one entry per case-insensitive name and arity. ParseFunction resolves calls against it.
        /// </summary>
        private readonly List<TIpCallMethodNode> _callStack = new List<TIpCallMethodNode>();
        /// <summary>
        /// String literal nodes in order of appearance, collected from plain strings, FILE
        /// arguments and using file names.
        /// </summary>
        private readonly List<TIpIdentifierTreeNode> _stringList = new List<TIpIdentifierTreeNode>();
        /// <summary>
        /// Errors recorded while CheckErrors is set, plus those merged in from nested parsers of
        /// included files. AddErrorToStack drops an entry whose number, line and text match one
        /// already listed.
        /// </summary>
        private readonly List<ESyntaxError> _errorStack = new List<ESyntaxError>();
        /// <summary>
        /// Every variable-like node created during the parse, duplicates included: variable reads,
        /// assignments, array writes, loop variables, constants and function parameters.
        /// CopyParserData turns it into a dictionary keyed by name.
        /// </summary>
        private List<TIpTreeNode> _variables = new List<TIpTreeNode>();
        /// <summary>
        /// Call sites of user functions, one node per call.
        /// </summary>
        private List<TIpUserFuncTreeNode> _userFuncs = new List<TIpUserFuncTreeNode>();
        /// <summary>
        /// Nodes for built-in function calls and for the operator nodes built in ParseExpr,
        /// ParseTerm and ParseXX.
        /// </summary>
        private List<TIpFuncTreeNode> _funcList = new List<TIpFuncTreeNode>();
        /// <summary>
        /// Maps a lower-cased included file path to the runtime version found when the file was
        /// loaded, so each file is read and parsed once per parse. It is passed on to nested
        /// parsers, so a file already being included is not opened again. The constructor replaces
        /// this instance with one that uses the default comparer, which is why every lookup
        /// lower-cases the key first.
        /// </summary>
        private readonly Dictionary<String, String> _usingPaths = new Dictionary<String, String>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Position correction table read by CorrPos; ClearPosCorr leaves it with the single entry
        /// (0, 0).
        /// </summary>
        private List<Parser.PosCorr> _posCorr;
        private bool _nextFlag;
        private bool _previousFlag;
        /// <summary>
        /// Result of the current Parse0 call. Error, ParseStmt, ParseStmtList and the function
        /// header code write into it, and InitializeParsing replaces it.
        /// </summary>
        private TExprParseResult _parserResult;
        private List<TTokenType> _synchronizingTokens = new List<TTokenType>()
        {
            TTokenType.syComma,
            TTokenType.syLF,
            TTokenType.syLeftPar,
            TTokenType.syRightPar,
            TTokenType.sySemicol,
            TTokenType.syEndOfFile,
            TTokenType.syForStmt,
            TTokenType.syDoStmt,
            TTokenType.syWhileStmt,
            TTokenType.syIdent // Workaround to ignore errors if next statement is in a new line
        };
        /// <summary>
        /// Reports which functions are enabled and what argument ranges they take. When null, those
        /// checks are skipped and ParseFunction treats every name as a non-built-in with no
        /// argument limits.
        /// </summary>
        private TraceMath _traceMath;
        /// <summary>
        /// Supplies the culture that Parse0 applies to the current thread; may be null.
        /// </summary>
        private IExternDisplayElements _externDisplayElements;
        /// <summary>
        /// Backing field of IncludeComment.
        /// </summary>
        private bool _includeComment;
        #endregion

        #region Constructors

        /// <summary>
        /// Starts with the global scope as current scope and CheckErrors off, so the first syntax
        /// error ends the whole Parse0 call instead of being collected.
        /// </summary>
        public Parser(string formulaId, string workingDirectory, TraceMath traceMath, IExternDisplayElements externDisplayElements)
        {
            FormulaId = formulaId;
            WorkingDirectory = workingDirectory;
            _traceMath = traceMath;
            _usingPaths = new Dictionary<String, String>();
            CurrentScope = _globalScope;
            CheckErrors = false;
            _externDisplayElements = externDisplayElements;
        }

        /// <summary>
        /// Same as the four-argument constructor but lets CheckErrors be set. ParseUsingStatement
        /// passes true for included files so that their errors are gathered in ErrorStack.
        /// </summary>
        public Parser(string formulaId, string workingDirectory, TraceMath traceMath, IExternDisplayElements externDisplayElements, bool checkErrors)
            : this(formulaId, workingDirectory, traceMath, externDisplayElements)
        {
            CheckErrors = checkErrors;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Line of the token that began the statement ParseStmt is working on. Error skips the
        /// remaining tokens of this line, so parsing resumes on the next line. Starts at -1, before
        /// any statement is parsed.
        /// </summary>
        public int StartLineOfParsing { get; private set; } = -1;

        public string FormulaId { get; private set; }

        public string WorkingDirectory
        {
            get { return _workingDirectory; }
            set { _workingDirectory = value; }
        }

        /// <summary>
        /// When set, an EndFormula token is parsed as a statement and parsing continues. Otherwise
        /// ParseStmtList stops at it and treats it like the end of the text.
        /// </summary>
        public bool IgnoreEndFormula { get; set; }
        /// <summary>
        /// When set, CheckSymbolName accepts any name, so undefined variables and block names no
        /// longer raise ErrUndefinedName.
        /// </summary>
        public bool IgnoreCheckingSymbolName { get; set; }

        /// <summary>
        /// Copied to the Scanner in each pass of Parse0. It also lets ParseStmtList accept comment
        /// tokens as statements, which ParseDeclaration turns into TIpCommentNode entries.
        /// </summary>
        public bool IncludeComment
        {
            get { return _includeComment; }
            set { _includeComment = value; }
        }

        public List<FunctionScope<TIpTreeNode>> FunctionScopes
        {
            get { return _functionScopes; }
        }

        public GlobalScope<TIpTreeNode> GlobalScope
        {
            get { return _globalScope; }
        }

        public IScope<TIpTreeNode> CurrentScope
        {
            get { return _currentScope; }
            private set { _currentScope = value; }
        }

        /// <summary>
        /// The setter swaps the list object; InitializeParsing clears whichever list is set at that
        /// moment.
        /// </summary>
        public List<TIpTreeNode> Variables
        {
            get { return _variables; }
            set { _variables = value; }
        }
        public List<TIpUserFuncTreeNode> UserFuncs
        {
            get { return _userFuncs; }
            set { _userFuncs = value; }
        }

        public List<TIpIdentifierTreeNode> StringList
        {
            get { return _stringList; }
        }
        public List<TIpFuncTreeNode> FuncList
        {
            get { return _funcList; }
        }
        public List<ESyntaxError> ErrorStack
        {
            get { return _errorStack; }
        }
        public TExprParseResult ParseResult
        {
            get { return _parserResult; }
        }

        public static List<string> CancelEncryption
        {
            get { return _cancelEncryption; }
        }

        public List<TIpCallMethodNode> CallStack
        {
            get { return _callStack; }
        }

        /// <summary>
        /// When true, errors are recorded in ErrorStack and the failing statement is skipped by
        /// ParseBlock, ParseStmtList and ParseStmt. When false, the first ESyntaxError reaches
        /// Parse0 and ends parsing.
        /// </summary>
        public bool CheckErrors { get; private set; }
        #endregion

        /// <summary>
        /// Gives the text span covered by a statement list, from NodeStart of the first node to
        /// NodeEnd of the last. Both values stay -1 for an empty list, and the loop branches pass
        /// them on as the block range in that case.
        /// </summary>
        public void GetBlockRange(List<TIpTreeNode> list, out int start, out int end)
        {
            start = -1;
            end = -1;
            if (list.Count > 0)
            {
                start = list[0].NodeStart;
                end = list[list.Count - 1].NodeEnd;
            }
        }

        #region Helpers

        /// <summary>
        /// Splits a channel token into device, board, input and an optional block suffix using the
        /// ChannelExpression pattern, and builds the matching ChannelInfo. Returns null when the
        /// text does not match or when a number overflows Int32.
        /// </summary>
        private ChannelInfo StrToChannel(TToken token)
        {
            String s = token.ToString();

            // @Chn1\Bipolar\A2
            Match m = Solrilor.Utils.RegexPatterns.ChannelExpression.Match(s);
            if (!m.Success)
            {
                return null;
            }

            String device = m.Groups["device"].Value;
            String board = m.Groups["board"].Value;
            String input = m.Groups["input"].Value;
            String suffix = m.Groups["block"].Value;
            try
            {
                Int32? blockNr = null;
                String blockName = null;
                Boolean isNrBlocks = false;
                Boolean isSampleFreq = false;
                // The suffix selects one of four forms. A number becomes the block index, for
                // example 12 gives blockNr 12. NrBls and SampleFrq, compared case-insensitively by
                // lowering both sides, set the block-count or sample-frequency flag. Any other
                // text is a block name and must be a defined symbol.
                if (!string.IsNullOrEmpty(suffix))
                {
                    Int32 tempBlockNr;
                    Boolean isInt = Int32.TryParse(suffix, out tempBlockNr);
                    if (isInt)
                    {
                        blockNr = tempBlockNr;
                    }
                    else if (suffix.ToLower().Equals("NrBls".ToLower()))
                    {
                        isNrBlocks = true;
                    }
                    else if (suffix.ToLower().Equals("SampleFrq".ToLower()))
                    {
                        isSampleFreq = true;
                    }
                    else
                    {
                        // CheckSymbolName throws ErrUndefinedName when the block name is not
                        // defined, unless IgnoreCheckingSymbolName is set.
                        blockName = suffix;
                        CheckSymbolName(blockName, token);
                    }
                }
                // A block name takes precedence over the two flags. With no suffix at all, blockNr
                // stays null and the last constructor receives null as block number.
                if (!string.IsNullOrEmpty(blockName))
                {
                    // Only the first character of the board group is passed on. Int32.Parse on
                    // device and input throws OverflowException for values beyond Int32, and the
                    // catch below turns that into null.
                    return new ChannelInfo(Int32.Parse(device), board[0], Int32.Parse(input), blockName, -1);
                }
                else if (isNrBlocks)
                {
                    return new ChannelInfo(Int32.Parse(device), board[0], Int32.Parse(input), true, false, -1);
                }
                else if (isSampleFreq)
                {
                    return new ChannelInfo(Int32.Parse(device), board[0], Int32.Parse(input), false, true, -1);
                }
                else
                {
                     return new ChannelInfo(Int32.Parse(device), board[0], Int32.Parse(input), blockNr, -1);
                }
            }
            catch (OverflowException)
            {
                // Only overflow is caught; any other exception from the parsing reaches the
                // caller.
                return null;
            }
        }

        /// <summary>
        /// Resets the table to one entry that maps every position to itself.
        /// </summary>
        private void ClearPosCorr()
        {
            _posCorr = new List<PosCorr>();
            _posCorr.Add(new PosCorr(0, 0));
        }

        /// <summary>
        /// Finds the last entry whose Pos is not above pos and adds its Offset. With the single (0,
        /// 0) entry, pos 17 stops the loop at i = 1, steps back to 0 and returns 17 + 0. A negative
        /// pos stops the loop at i = 0, the step back makes the index -1, and the list indexer
        /// throws.
        /// </summary>
        private int CorrPos(int pos)
        {
            int i = 0;

            while (i < _posCorr.Count && _posCorr[i].Pos <= pos) { i++; }
            i--;
            return pos + _posCorr[i].Offset;
        }

        #endregion

        #region Exception

        /// <summary>
        /// Shortcut without additional text; like the overload below, it always throws.
        /// </summary>
        private void Error(SyntaxErrors nr, TToken tk)
        {
            Error(nr, null, tk);
        }

        /// <summary>
        /// Builds an ESyntaxError at the token's position and always throws it, so no caller
        /// continues past an Error call.
        /// </summary>
        private void Error(SyntaxErrors nr, String additionalTxt, TToken tk)
        {
            // Marks the result as failed even when CheckErrors lets the exception be caught lower
            // down. The specific error number is copied over this value only when the exception
            // reaches Parse0.
            _parserResult.ErrNr = SyntaxErrors.ErrSyntax;

            Int32 pos = CorrPos(tk.Start);
            Int32 len = tk.Length;
            Int32 line = tk.Line;

            // Wird das Ende erreicht, wird für die Positionsbestimmung eins abgezogen, 
            // damit die Markierung hinten angezeigt wird. 
            // (Das muss hier gemacht werden, damit nicht das Semikolon markiert wird.)
            if (tk.Type == TTokenType.syEndOfFile) { pos--; }

            // The error keeps the token's line and length together with SourcePath, so errors from
            // included files point at their own source.
            var ese = new ESyntaxError(nr, additionalTxt, pos, len, line, SourcePath);

            // Skipping the rest of the statement's line gives the code that catches the exception
            // a fresh line to resume from. Tokens on later lines are untouched, and at the end of
            // the text nothing is skipped.
            while (Token.Type != TTokenType.syEndOfFile && Token.Line == StartLineOfParsing)
            {
                // Ueberliest alle uebrigen Symbole in dieser Zeile
                NextSymbol();
            }

            // With CheckErrors set, the error is also stored for the editor; both branches throw
            // the same object.
            if (CheckErrors)
            {
                AddErrorToStack(ese);
                throw ese;
            }

            throw ese;
        }

        /// <summary>
        /// Deduplicates by number, line and text. The same message on the same line, for example
        /// from a statement parsed in more than one pass, is therefore listed only once.
        /// </summary>
        private void AddErrorToStack(ESyntaxError error)
        {
            var findError = ErrorStack.Find(item =>
                item.ErrNr == error.ErrNr &&
                item.ErrLine == error.ErrLine &&
                item.ErrText.Equals(error.ErrText)
            );
            if (findError == null)
            {
                ErrorStack.Add(error);
            }
        }

        /// <summary>
        /// Generic syntax error at the current token; throws.
        /// </summary>
        private void StxError()
        {
            Error(SyntaxErrors.ErrSyntax, Token);
        }
        #endregion

        #region Expression Parser
        #region ParseFactor
        /// <summary>
        /// Parses one operand: a signed factor, a channel, a FILE access, a function call or
        /// variable, a string, character, number or complex literal, a parenthesised expression, a
        /// reference or an inline If. Each branch records funcCurrentStart and lenght so the node
        /// gets its source span. A parenthesis group after any operand turns it into an array
        /// access node. ParseExpr usually consumes leading signs first, so the sign branch handles
        /// signs that follow another operator, as in a * -b.
        /// </summary>
        private TIpTreeNode ParseFactor()
        {
            Double constValue;
            String funcIdent;
            String unitStrDefine;
            TTokenType sign;
            TToken debugToken;
            ChannelInfo chan;
            Int32 funcCurrentStart;
            Int32 lenght;
            TIpTreeNode result = null;

            funcCurrentStart = 0;
            lenght = 0;
            // Signs recurse, so -(-x) builds two negation nodes, while a plus sign returns the
            // operand unchanged.
            if (Token.Type == TTokenType.syPlus || Token.Type == TTokenType.syMinus)
            {
                TToken opToken = Token.Clone();
                sign = Token.Type;
                funcCurrentStart = Token.Start;
                lenght = Token.Last - Token.Start + 1;
                NextSymbol();
                TIpTreeNode expr = ParseFactor();
                if (sign == TTokenType.syPlus)
                {
                    result = expr;
                }
                else
                {
                    // Für das generieren eines negativen funktionsnodes wird ein Negativer Token benötigt
                    result = new TIpFuncTreeNode(SourcePath, opToken, "-", expr);
                }
                // The span runs from the sign to the end of the operand. For -x at offset 4 with x
                // at 5 and length 1, lenght is 5 - 4 + 1 = 2.
                lenght = expr.NodeStart - funcCurrentStart + expr.NodeLength;
            }
            else if (Token.Type == TTokenType.syAtSign)
            {
                // An at sign must be followed by a channel token. The node's token is rebuilt so
                // that it spans from the at sign to the end of the channel text.
                TToken tokenTPC = Token.Clone();
                funcCurrentStart = Token.Start;
                NextSymbol();
                TToken t2 = Token.Clone();
                chan = StrToChannel(Token);
                // Error throws, so chan is never null below this check.
                if (chan == null)
                {
                    Error(SyntaxErrors.ErrChannelNotActive, Token);
                }
                Int32 start = tokenTPC.Start;
                Int32 last = t2.Last;
                tokenTPC = new TToken(Scanner.Text);
                tokenTPC.Start = start;
                tokenTPC.Last = last;
                chan.CalculationType = CalculationType.MeasuringChannel;
                result = new TIpTPCTreeNode(SourcePath, tokenTPC, chan);
                NextSymbol();
                lenght = t2.End - funcCurrentStart;
            }
            else if (Token.Type == TTokenType.syChn)
            {
                // A channel token written without the at sign. A marker expression that follows it
                // extends the node span.
                TToken tokenTPC = Token.Clone();
                funcCurrentStart = Token.Start;
                lenght = Token.Last - Token.Start + 1;
                chan = StrToChannel(Token);

                if (chan == null)
                {
                    Error(SyntaxErrors.ErrChannelNotActive, Token.ToString(), Token);
                }
                else
                {
                    NextSymbol();
                    TIpTreeNode marker = ParseMarker(funcCurrentStart, ref lenght);
                    result = new TIpTPCTreeNode(SourcePath, tokenTPC, chan, marker);
                }
            }
            else if (Token.Type == TTokenType.syIdent)
            {
                // An identifier is either the FILE access form or goes to ParseFunction, which
                // decides between built-in function, user function call, array read and variable.
                funcIdent = Token.ToString();
                funcCurrentStart = Token.Start;
                lenght = Token.Last - Token.Start + 1;
                Int32 arrayIndexFile = 0;
                TIpTreeNode arrayIndexFuncFile = null;
                TIpTreeNode arrayVar = null;
                // FILE(source, expr [, ident]), with an optional period-index and a marker. The
                // source is a quoted file name, a variable or a reference, and an identifier after
                // the second comma is recorded as an extra variable. The keyword is matched
                // case-insensitively through ToUpperInvariant.
                if (funcIdent.ToUpperInvariant() == "FILE")
                {
                    TToken opFID = Token.Clone();
                    NextSymbol();
                    if (Token.Type != TTokenType.syLeftPar)
                    {
                        StxError();
                    }

                    Boolean sref = false;
                    String filename = null;
                    TIpTreeNode tIpFuncTreeNode = null;
                    NextSymbol();
                    if (Token.Type == TTokenType.syString)
                    {
                        filename = Token.ToString();
                        // The quotes are part of the token text and are cut off here: a quoted
                        // token of 10 characters yields the 8 characters between the quotes.
                        filename = filename.Substring(1, filename.Length - 2);
                        tIpFuncTreeNode = new TIpIdentifierTreeNode(SourcePath, Token.Clone(), filename);
                        tIpFuncTreeNode.SetPos(Token.Start, Token.Length);
                        StringList.Add((TIpIdentifierTreeNode) tIpFuncTreeNode);
                    }
                    else if (Token.Type == TTokenType.syIdent)
                    {
                        CheckSymbolName(Token.Text, Token);
                        tIpFuncTreeNode = new TIpVarTreeNode(SourcePath, Token.Clone());
                        Variables.Add(tIpFuncTreeNode);
                        tIpFuncTreeNode.SetPos(Token.Start, Token.Length);
                    }
                    else if (Token.Type == TTokenType.syReference)
                    {
                        filename = Token.Text;
                        sref = true;
                    }
                    else
                    {
                        StxError();
                    }

                    NextSymbol();
                    // The comma and the second argument are required, so FILE(x) alone is a syntax
                    // error.
                    if (Token.Type == TTokenType.syComma)
                    {
                        NextSymbol();
                        arrayVar = ParseExpr();
                    }
                    else
                    {
                        StxError();
                    }

                    TIpVarTreeNode sarrayVar = null;
                    // A third argument is taken only when it is a single identifier directly after
                    // the comma.
                    if ((Token.Type == TTokenType.syComma && Lookahead(2).Type == TTokenType.syIdent))
                    {
                        NextSymbol();
                        sarrayVar = new TIpVarTreeNode(SourcePath, Token.Clone());
                        Variables.Add(sarrayVar);
                        NextSymbol();
                    }

                    // The closing parenthesis must follow the arguments; its end sets the span
                    // before any index or marker.
                    RightParanthese(false);
                    lenght = Token.Last - funcCurrentStart + 1;
                    NextSymbol();

                    // A period after the closing parenthesis introduces an index expression;
                    // otherwise the index defaults to the constant 0.
                    Boolean dotsyntax = false;
                    if (Token.Type == TTokenType.syPeriod)
                    {
                        NextSymbol();
                        arrayIndexFuncFile = ParseExpr();
                        lenght = arrayIndexFuncFile.NodeEnd - funcCurrentStart;
                        dotsyntax = true;
                    }

                    if (arrayIndexFuncFile == null)
                    {
                        arrayIndexFuncFile = new TIpConstTreeNode(SourcePath, 0.0);
                    }

                    // Three constructors, chosen by the kind of source: a reference, a quoted file
                    // name, or a variable node.
                    if (sref)
                    {
                        result = new TIpTPCFTreeNode(SourcePath, opFID, filename, arrayIndexFile, arrayVar, arrayIndexFuncFile, dotsyntax, sarrayVar, sref);
                    }
                    else
                    {
                        if (filename != null)
                        {
                            result = new TIpTPCFTreeNode(SourcePath, opFID, filename, arrayIndexFile, arrayVar,
                                arrayIndexFuncFile, dotsyntax, sarrayVar);
                        }
                        else
                        {
                            result = new TIpTPCFTreeNode(SourcePath, opFID, tIpFuncTreeNode, arrayIndexFile, arrayVar,
                                arrayIndexFuncFile, dotsyntax, sarrayVar);
                        }
                    }

                    // The marker is parsed last, so the marker expression can extend lenght past
                    // the index.
                    TIpTreeNode markerFunc = ParseMarker(funcCurrentStart, ref lenght);
                    (result as TIpTPCFTreeNode).FMarkerNode = markerFunc;
                }
                else
                {
                    result = ParseFunction(funcIdent, Token, false);

                    if (result != null)
                    {
                        lenght = result.NodeEnd - funcCurrentStart;
                    }
                }
            }
            else if (Token.Type == TTokenType.syString)
            {
                funcCurrentStart = Token.Start;
                lenght = Token.Last - Token.Start + 1;
                // The quotes are removed before the node is built, and the node is also listed in
                // StringList.
                string s = Token.Text.Substring(1, Token.Text.Length - 2);
                result = new TIpIdentifierTreeNode(SourcePath, Token.Clone(), s);
                StringList.Add((TIpIdentifierTreeNode) result);
                NextSymbol();
            }
            else if (Token.Type == TTokenType.syChar)
            {
                funcCurrentStart = Token.Start;
                lenght = Token.Last - Token.Start + 1;
                string s = Token.Text.Substring(1, Token.Text.Length - 3); // Striping backslash and right ticks
                // Regex.Unescape turns escape sequences such as \n or \t into the characters they
                // stand for. The node is flagged as a character literal.
                s = Regex.Unescape(s);
                result = new TIpIdentifierTreeNode(SourcePath, Token.Clone(), s, true);
                NextSymbol();
            }
            else if (Token.Type == TTokenType.syNumber)
            {
                constValue = 0.0;
                // Numbers are read with invariant culture and thousands separators allowed, so
                // 1,000.5 parses as 1000.5 whatever the thread culture is. Text that does not
                // parse raises a syntax error.
                if (!Double.TryParse(Token.ToString(), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out constValue))
                {
                    StxError();
                }
                funcCurrentStart = Token.Start;
                lenght = Token.Last - Token.Start + 1;
                result = new TIpConstTreeNode(SourcePath, Token.Clone(), constValue);
                NextSymbol();
            }
            else if (Token.Type == TTokenType.syComplexNumber)
            {
                // ParseComplexNumber sets the span itself; the token is consumed here.
                result = ParseComplexNumber(out funcCurrentStart, out lenght);
                NextSymbol();
            }
            else if (Token.Type == TTokenType.syLeftPar)
            {
                // Parenthesised sub-expression; the span includes both parentheses.
                funcCurrentStart = Token.Start;
                NextSymbol();
                result = ParseExpr();
                RightParanthese(false);
                lenght = Token.Last - funcCurrentStart + 1;
                NextSymbol();
            }
            else if (Token.Type == TTokenType.syReference)
            {
                // A reference, optionally followed by a period and an index given as an identifier
                // or a number, then an optional marker.
                funcCurrentStart = Token.Start;
                lenght = Token.Last - funcCurrentStart + 1;
                int arrayIndex = 0;
                TIpTreeNode marker = null;
                TIpTreeNode arrayIndexNode = null;
                TToken tR = Token.Clone();
                Boolean dotsyntax = false;

                // Lookahead(2) is the token after the reference, so the period test happens before
                // anything is consumed.
                if (Lookahead(2).Type == TTokenType.syPeriod)
                {
                    NextSymbol();
                    NextSymbol();
                    dotsyntax = true;
                    TToken tPeriod = Token.Clone();
                    if (Token.Type == TTokenType.syIdent)
                    {
                        arrayIndexNode = new TIpVarTreeNode(SourcePath, Token.Clone());
                        Variables.Add(arrayIndexNode);
                    }
                    else if (Token.Type == TTokenType.syNumber)
                    {
                        // The cast truncates, so an index written as 2.9 becomes 2.
                        arrayIndex = (Int32) Double.Parse(Token.Text, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    lenght = tPeriod.End - funcCurrentStart;
                }
                NextSymbol();
                marker = ParseMarker(funcCurrentStart, ref lenght);
                if (arrayIndexNode == null)
                {
                    result = new TIpReferenceTreeNode(null, tR, tR.Text, arrayIndex, dotsyntax, marker);
                }
                else
                {
                    result = new TIpReferenceTreeNode(null, tR, tR.Text, arrayIndexNode, marker);
                }
            }
            else if (Token.Type == TTokenType.syIfStmt)
            {
                // Inline If(condition, then, else). LeftParanthese(true) steps onto the
                // parenthesis, and then a condition and two expressions separated by commas
                // follow; all three parts are required.
                TToken tHelper1 = Token.Clone();
                funcCurrentStart = Token.Start;
                lenght = Token.Last - funcCurrentStart + 1;
                LeftParanthese(true);
                NextSymbol();
                TIpTreeNode left = ParseCondition();
                Comma(false);
                NextSymbol();
                TIpTreeNode then = ParseExpr();
                Comma(false);
                NextSymbol();
                TIpTreeNode elze = ParseExpr();
                RightParanthese(false);
                NextSymbol();
                result = new TIpIfTernaryOperator(SourcePath, tHelper1, left, then, elze);
            }
            else
            {
                // No operand form matched; throws.
                StxError();
            }

            TToken right;
            // Any operand followed by parentheses, such as a string or a call result, becomes an
            // array read over that operand.
            TIpTreeNode arrayFuncNode = GetArrayAccess(Token, result, out right);
            if (arrayFuncNode != null)
            {
                result = arrayFuncNode;
                lenght = right.End - funcCurrentStart;
            }

            if (result != null)
            {
                result.SetPos(funcCurrentStart, lenght);
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Parses an optional marker expression after an operand and sets len to the end of the
        /// marker token, measured from pos. Returns null and leaves len unchanged when no marker
        /// token follows.
        /// </summary>
        private TIpTreeNode ParseMarker(Int32 pos, ref Int32 len)
        {
            TIpTreeNode marker = null;
            if (Token.Type == TTokenType.syMarker)
            {
                NextSymbol();
                marker = ParseExpr();
                len = marker.Token.End - pos;
            }

            return marker;
        }

        /// <summary>
        /// Every i and j is removed from the token text, and the rest is read as the imaginary
        /// coefficient. 2.5j gives 2.5; a bare i or j leaves the empty string, which is replaced by
        /// 1. A coefficient that does not parse raises ErrUndefinedName with the stripped text.
        /// </summary>
        private TIpConstComplexTreeNode ParseComplexNumber(out Int32 pos, out Int32 len)
        {
            // j, i = imaginaere Zahl 
            Double cmplValue = 0.0;
            String s = Token.ToString();
            s = s.Replace("i", "");
            s = s.Replace("j", "");
            if (string.IsNullOrEmpty(s))
            {
                s = "1";
            }
            if (!Double.TryParse(s, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out cmplValue))
            {
                Error(SyntaxErrors.ErrUndefinedName, s, Token);
            }

            pos = Token.Start;
            len = Token.Last - Token.Start + 1;
            TIpConstComplexTreeNode result = new TIpConstComplexTreeNode(SourcePath, Token.Clone(), cmplValue);
            result.SetPos(pos, len);

            return result;
        }

        /// <summary>
        /// Resolves an identifier token. Followed by a parenthesis, it is a user function call
        /// (name found in CallStack), an array read, an array write when SetOrAppendArray is set,
        /// or a built-in call whose argument count is checked against the range from _traceMath.
        /// Without a parenthesis, it is a parameterless built-in, a defined variable or the
        /// imaginary unit. The name token is consumed here, and Token is left on the first token
        /// after the construct.
        /// </summary>
        private TIpTreeNode ParseFunction(String name, TToken token, Boolean SetOrAppendArray)
        {
            Int32 narg = 0;
            Int32 minArgs = -1;
            Int32 maxArgs = -1;
            Int32 funcCurrentStart;
            Int32 length;
            TIpTreeNode result = null;

            funcCurrentStart = token.Start;
            length = token.Last - token.Start + 1;

            Boolean allowMoreArgs = false;

            // A function disabled in _traceMath is rejected, with a separate error number under
            // the version type checked against ApplicationVersion. Error throws, so the second
            // call is reached only for other version types.
            if (_traceMath != null)
            {
                if (!_traceMath.IsFunctionEnabled(name))
                {
                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                    {
                        Error(SyntaxErrors.ErrNotSupportedInLE, name, token);
                    }

                    Error(SyntaxErrors.ErrNotSupportedFunction, name, token);
                }
                // A negative maxArgs, which is also what remains when _traceMath is null, sends
                // the name to the user function, array and variable handling below.
                _traceMath.GetFuncArgRange(name, out minArgs, out maxArgs, out allowMoreArgs);
            }

            // The name token is kept before it is consumed, because later nodes need the
            // identifier while Token moves on.
            TToken nextIdent = token.Clone();
            NextSymbol();

            if (Token.Type == TTokenType.syLeftPar)
            {
                if (maxArgs < 0)
                {
                    bool isDefined = false;

                    // User functions are matched by name ignoring case; FindAll returns an empty
                    // list, never null, when nothing matches.
                    List<TIpCallMethodNode> callMethodsWithSameName = CallStack.FindAll(item => item.Name.ToLower().Equals(name.ToLower()));
                    if (callMethodsWithSameName != null && callMethodsWithSameName.Count > 0)
                    {
                        // only use sorted list exprs as parameters
                        List<TIpTreeNode> exprs = new List<TIpTreeNode>();
                        NextSymbol();
                        // maxArgs is negative in this branch, so only an immediate closing
                        // parenthesis stops a first argument from being read.
                        if (maxArgs != 0 && Token.Type != TTokenType.syRightPar)
                        {
                            narg = 1;
                            exprs.Add(ParseExpr());
                        }
                        while (Token.Type == TTokenType.syComma)
                        {
                            NextSymbol();
                            exprs.Add(ParseExpr());
                            narg++;
                        }

                        // find TIpCallMethodNode matching the amount of args
                        TIpCallMethodNode cmNode = null;
                        // The last overload whose argument count equals narg wins. With a single
                        // overload, the checks below tell too few from too many; with several,
                        // only ErrWrongArgumentAmount is given. For example, f(a, b) against a
                        // single f(x) gives ErrTooManyArgs.
                        foreach (TIpCallMethodNode node in callMethodsWithSameName)
                        {
                            if (node.NArgs == narg)
                            {
                                cmNode = node;
                            }
                        }

                        // Check number of arguments
                        if (cmNode == null)
                        {
                            if (callMethodsWithSameName.Count > 1)
                            {
                                Error(SyntaxErrors.ErrWrongArgumentAmount, Token);
                            }
                            else if (callMethodsWithSameName.Count > 0)
                            {
                                TIpCallMethodNode defaultCMNode = callMethodsWithSameName[0];
                                if (narg < defaultCMNode.NArgs)
                                {
                                    Error(SyntaxErrors.ErrTooFewArgs, Token);
                                }
                                else if (narg > defaultCMNode.NArgs)
                                {
                                    Error(SyntaxErrors.ErrTooManyArgs, Token);
                                }
                            }
                        }

                        // Steps past the closing parenthesis that ended the argument loop.
                        NextSymbol();
                        result = new TIpUserFuncTreeNode(SourcePath, nextIdent, name, exprs, ref cmNode);

                        UserFuncs.Add((TIpUserFuncTreeNode) result);
                        isDefined = true;
                    }

                    // Not a known user function: the name must be a defined symbol, and the
                    // parentheses hold array indices.
                    if (!isDefined)
                    {
                        CheckSymbolName(name, nextIdent);
                        // In expression context GetArrayAccess reads the parenthesis groups; a
                        // null result throws ErrExpectedLeftParanthese.
                        if (!SetOrAppendArray)
                        {
                            TIpVarTreeNode variableNode = new TIpVarTreeNode(SourcePath, nextIdent);
                            TToken rightParanthese;
                            result = GetArrayAccess(nextIdent, variableNode, out rightParanthese);

                            if (rightParanthese != null)
                            {
                                length = rightParanthese.End - funcCurrentStart;
                            }

                            if (result == null)
                            {
                                Error(SyntaxErrors.ErrExpectedLeftParanthese, Token.Clone());
                            }
                        }
                        else
                        {
                            // Statement context: one or more index groups followed by an
                            // assignment, as in m(1, 2) = x. An empty group is stored as
                            // ArrayAccess(true).
                            if (Token.Type == TTokenType.syLeftPar)
                            {
                                List<ArrayAccess> arrayAccess = new List<ArrayAccess>();
                                while (Token.Type == TTokenType.syLeftPar)
                                {
                                    NextSymbol();
                                    // Only a group that starts with an identifier, number or
                                    // string is read as index expressions; a group that starts
                                    // with any other token fails in RightParanthese.
                                    if (Token.Type == TTokenType.syIdent ||
                                        Token.Type == TTokenType.syNumber ||
                                        Token.Type == TTokenType.syString)
                                    {
                                        List<TIpTreeNode> temp = new List<TIpTreeNode>();
                                        while (Token.Type != TTokenType.syRightPar)
                                        {
                                            TIpTreeNode node = ParseExpr();
                                            temp.Add(node);
                                            if (Token.Type == TTokenType.syComma)
                                            {
                                                NextSymbol();
                                            }
                                        }

                                        arrayAccess.Add(new ArrayAccess(temp));
                                    }
                                    else if (Token.Type == TTokenType.syRightPar)
                                    {
                                        arrayAccess.Add(new ArrayAccess(true));
                                    }

                                    RightParanthese(false);
                                    NextSymbol();
                                }

                                // The assignment sign is required after the index groups.
                                Assignment(false);
                                NextSymbol();
                                TIpTreeNode assignad = ParseExpr();
                                if (assignad != null)
                                {
                                    length = assignad.NodeEnd - funcCurrentStart;
                                }

                                result = new TIpSetArrayListNode(SourcePath, nextIdent, arrayAccess, assignad);
                                Variables.Add(result);
                            }
                            else
                            {
                                Error(SyntaxErrors.ErrExpectedLeftParanthese, Token.Clone());
                            }
                        }
                    }
                }
                else
                {
                    // Built-in with arguments. Lookahead(2) looks at the token after the first
                    // argument token, so the two special forms below are recognised only when the
                    // first argument is a single token.
                    NextSymbol();
                    List<TIpTreeNode> parameter = new List<TIpTreeNode>();
                    if (Lookahead(2).Type == TTokenType.syToStmt)
                    {
                        // Instead of an expression follows an ToStmt, this results to the use of the function arraywithbounds.
                        name = "ARRAYWITHBOUNDS";
                        // name(a To b) As T is rewritten to the built-in ARRAYWITHBOUNDS. Its
                        // parameters are the start, the end and the element type, which is parsed
                        // as a further function or variable name; the span ends at that type.
                        TIpTreeNode startNode = ParseExpr();
                        parameter.Add(startNode);
                        ToLimit(false);
                        NextSymbol();
                        TIpTreeNode toNode = ParseExpr();
                        parameter.Add(toNode);
                        RightParanthese(false);
                        As(true);
                        NextSymbol();
                        TIpTreeNode asIdent = ParseFunction(Token.Text, Token,false);
                        parameter.Add(asIdent);
                        if (asIdent != null)
                        {
                            length = asIdent.NodeEnd - funcCurrentStart;
                        }
                        result = new TIpFuncTreeNode(SourcePath, token, name, parameter);
                        FuncList.Add((TIpFuncTreeNode) result);
                    }
                    else if (Lookahead(2).Type == TTokenType.syColon)
                    {
                        // Instead of an expression follows a TIpRangeOperatorNode, this results to the use of the function arraywithcolon.
                        name = "ARRAYWITHCOLON";
                        // name(a : b) is rewritten to the built-in ARRAYWITHCOLON with start and
                        // end as parameters.
                        TIpTreeNode startNode = ParseExpr();
                        parameter.Add(startNode);
                        Colon(false);
                        NextSymbol();
                        TIpTreeNode endNode = ParseExpr();
                        parameter.Add(endNode);
                        RightParanthese(false);
                        TToken right = Token.Clone();
                        length = right.End - funcCurrentStart;
                        NextSymbol();
                        result = new TIpFuncTreeNode(SourcePath, token, name, parameter);
                        FuncList.Add((TIpFuncTreeNode) result);
                    }
                    else
                    {
                        // General argument list. With maxArgs 0, a non-empty list still fails at
                        // RightParanthese, because the first expression is never read.
                        if (maxArgs != 0 && Token.Type != TTokenType.syRightPar)
                        {
                            narg = 1;
                            parameter.Add(ParseExpr());
                        }

                        while (Token.Type == TTokenType.syComma)
                        {
                            // The limit is checked before each extra argument, so with maxArgs 2
                            // the second comma raises ErrTooManyArgs unless allowMoreArgs is set.
                            if (narg == maxArgs && !allowMoreArgs)
                            {
                                Error(SyntaxErrors.ErrTooManyArgs, Token);
                            }
                            NextSymbol();
                            parameter.Add(ParseExpr());
                            narg++;
                        }

                        RightParanthese(false);
                        TToken right = Token.Clone();
                        // minArgs is checked only after the closing parenthesis, with the error
                        // placed on that token.
                        if (narg < minArgs)
                        {
                            Error(SyntaxErrors.ErrTooFewArgs, Token);
                        }
                        // ARRAYMULTIDIMENSIONAL always gets a header as its first parameter: the
                        // type after As when present, otherwise the constant 0. The else branch
                        // consumes the closing parenthesis, while the As branch moves past it
                        // through As(true).
                        if (name.Equals("ARRAYMULTIDIMENSIONAL", StringComparison.OrdinalIgnoreCase))
                        {
                            TIpTreeNode header = null;
                            if (Lookahead(2).Type == TTokenType.syAsStmt)
                            {
                                As(true);
                                NextSymbol();
                                header = ParseFunction(Token.Text, Token, false);
                                parameter.Insert(0, header);
                            }
                            else
                            {
                                header = new TIpConstTreeNode(SourcePath, Token.Clone(), 0.0);
                                parameter.Insert(0, header);
                                NextSymbol();
                            }
                        }
                        else
                        {
                            NextSymbol();
                        }
                        length = right.End - funcCurrentStart;
                        TIpFuncTreeNode resultTemp = new TIpFuncTreeNode(SourcePath, token, name, parameter);
                        result = resultTemp;
                        FuncList.Add((TIpFuncTreeNode) result);
                    }
                }
            }
            else if (minArgs > 0)
            {
                // A function that needs arguments was written without parentheses.
                Error(SyntaxErrors.ErrTooFewArgs, Token);
            }
            else if (maxArgs >= 0)
            {
                // A known built-in that takes no arguments, used without parentheses; its node
                // gets no parameters.
                result = new TIpFuncTreeNode(SourcePath, token, name, null);
                FuncList.Add((TIpFuncTreeNode) result);
            }
            else if (CheckSymbolName(name, null, false))
            {
                // A defined symbol is a variable read. The check does not throw, so that the
                // imaginary unit can be tried next.
                result = new TIpVarTreeNode(SourcePath, name, token);
                Variables.Add(result);
            }
            else
            {
                // A lone i or j, in either case, is the imaginary unit with coefficient 1; any
                // other unknown name throws ErrUndefinedName.
                Boolean isComplex = name.ToLower().Equals("j") || name.ToLower().Equals("i");
                if (!isComplex)
                {
                    Error(SyntaxErrors.ErrUndefinedName, name, nextIdent);
                }
                else
                {
                    length = token.End - funcCurrentStart;
                    result = new TIpConstComplexTreeNode(SourcePath, token.Clone(), 1);
                }
            }

            if (result != null)
            {
                result.SetPos(funcCurrentStart, length);
            }

            return result;
        }

        /// <summary>
        /// Checks if the next Tokens represent an ArrayAccess.
        /// </summary>
        /// <param name="name">Supposed ArrayName</param>
        /// <param name="funcNode">Funct or variable with same name as ArrayAccess</param>
        /// <param name="rightParanthese">Last Element of ArrayAccess</param>
        /// <returns></returns>
        private TIpGetArrayListNode GetArrayAccess(TToken name, TIpTreeNode funcNode, out TToken rightParanthese)
        {
            // Reads consecutive parenthesis groups, so a(1, 2)(3) yields two ArrayAccess entries,
            // holding [1, 2] and [3]. An empty group yields ArrayAccess(true). When no parenthesis
            // follows, the method returns null and rightParanthese stays null.
            rightParanthese = null;

            if (Token.Type == TTokenType.syLeftPar)
            {
                List<ArrayAccess> arrayAccess = new List<ArrayAccess>();
                while (Token.Type == TTokenType.syLeftPar)
                {
                    NextSymbol();
                    if (Token.Type != TTokenType.syRightPar)
                    {
                        List<TIpTreeNode> exprs = new List<TIpTreeNode>();
                        // Commas between indices are optional in this loop; reading stops only at
                        // a closing parenthesis.
                        while (Token.Type != TTokenType.syRightPar)
                        {
                            TIpTreeNode expr = ParseExpr();
                            exprs.Add(expr);
                            if (Token.Type == TTokenType.syComma)
                            {
                                NextSymbol();
                            }
                        }

                        arrayAccess.Add(new ArrayAccess(exprs));
                    }
                    else if (Token.Type == TTokenType.syRightPar)
                    {
                        arrayAccess.Add(new ArrayAccess(true));
                    }

                    RightParanthese(false);
                    rightParanthese = Token.Clone();
                    NextSymbol();
                }

                return new TIpGetArrayListNode(SourcePath, name, funcNode, arrayAccess);
            }

            return null;
        }

        private Boolean CheckSymbolName(String name, TToken token)
        {
            return CheckSymbolName(name, token, true);
        }

        /// <summary>
        /// Tells whether a name can be used: it is defined in the current scope, or it is a
        /// constant in the global scope. With throwError set, an undefined name throws
        /// ErrUndefinedName at token; otherwise false is returned. IgnoreCheckingSymbolName makes
        /// every name valid.
        /// </summary>
        private Boolean CheckSymbolName(String name, TToken token, Boolean throwError)
        {
            if (IgnoreCheckingSymbolName)
            {
                return true;
            }

            Boolean isNotDefined = CurrentScope.ResolveSymbol(name) == null;

            if (isNotDefined)
            {
                // local scopes have no access to global variables
                TIpTreeNode var = GlobalScope.ResolveSymbol(name);
                // Only constant statements from the global scope count here; a plain global
                // variable does not.
                if (var is TIpStmtTreeNode)
                {
                    TIpStmtTreeNode globalVar = (TIpStmtTreeNode)var;
                    if (globalVar.IsConstant)
                    {
                        isNotDefined = false;
                    }
                }
            }

            if (isNotDefined && throwError)
            {
                Error(SyntaxErrors.ErrUndefinedName, name, token);
            }
            return !isNotDefined;
        }

        /// <summary>
        /// Case-insensitive lookup of the first statement with that name in the current result;
        /// null if there is none.
        /// </summary>
        private TIpTreeNode GetNodeType(string name)
        {
            return _parserResult.GetTreeNodeType(name);
        }
        #region ParseXX
        /// <summary>
        /// Power level. The right operand is parsed by a recursive call, so exponentiation groups
        /// to the right and 2^3^2 becomes 2^(3^2). Each operator node is added to FuncList and
        /// spans from the left operand to the end of the right one: 2^3 at offset 0 gives 2 - 0 + 1
        /// = 3 characters.
        /// </summary>
        private TIpTreeNode ParseXX()
        {
            TIpTreeNode treeNode = ParseFactor();
            if (treeNode != null)
            {
                String funcIdent;
                TIpTreeNode nodeHelper2;
                Int32 funcCurrentStart = treeNode.NodeStart;
                Int32 funcCurrentLength = treeNode.NodeLength;
                while (Token.Type == TTokenType.syPower)
                {
                    TToken opToken = Token.Clone();
                    funcIdent = Token.ToString();
                    NextSymbol();
                    nodeHelper2 = ParseXX();
                    funcCurrentLength = nodeHelper2.NodeStart - treeNode.NodeStart + nodeHelper2.NodeLength;
                    treeNode = new TIpFuncTreeNode(SourcePath, opToken, funcIdent, treeNode, nodeHelper2);
                    FuncList.Add((TIpFuncTreeNode) treeNode);
                    treeNode.SetPos(funcCurrentStart, funcCurrentLength);
                }
            }

            return treeNode;
        }
        #endregion

        /// <summary>
        /// Multiplicative level over ParseXX for *, / and %, grouping to the left, so a / b * c
        /// becomes (a / b) * c. p1 stays at the start of the first operand, so each new node spans
        /// the whole chain read so far.
        /// </summary>
        private TIpTreeNode ParseTerm()
        {
            TIpTreeNode treeNode1 = ParseXX();

            if (treeNode1 != null)
            {
                String s;
                TIpTreeNode treeNode2;
                Int32 p1 = treeNode1.NodeStart;
                Int32 p2 = treeNode1.NodeLength;

                while (Token.Type == TTokenType.syMul || Token.Type == TTokenType.syDiv || Token.Type == TTokenType.syModulo)
                {
                    TToken opToken = Token.Clone();
                    s = Token.ToString();
                    NextSymbol();
                    treeNode2 = ParseXX();
                    p2 = treeNode2.NodeStart - treeNode1.NodeStart + treeNode2.NodeLength;
                    treeNode1 = new TIpFuncTreeNode(SourcePath, opToken, s, treeNode1, treeNode2);
                    FuncList.Add((TIpFuncTreeNode)treeNode1);
                    treeNode1.SetPos(p1, p2);
                }
            }

            return treeNode1;
        }

        /// <summary>
        /// Handles statement forms that start with a keyword or with an identifier followed
        /// directly by a parenthesis. These are loops, If blocks, Exit, Break, array writes and
        /// user calls, function definitions, using, Const, regions, Lock, EndFormula, Try and
        /// comments. When none applies it returns null without consuming anything, and ParseStmt
        /// and ParseExpression then parse an assignment or an expression instead.
        /// </summary>
        private TIpTreeNode ParseDeclaration()
        {
            TIpTreeNode result = null;
            int nodeStart = 0;
            int nodeEnd = 0;

            nodeStart = Token.Start;
            // nodeEnd is used as a length throughout; branches that finish a construct replace it
            // with the end offset minus nodeStart.
            nodeEnd = Token.Length;

            // For v = start To max [Step delta] ... Next. Like the other loop and block keywords,
            // it is rejected under the version type checked against ApplicationVersion.
            if (Token.Type == TTokenType.syForStmt)
            {
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                {
                    Error(SyntaxErrors.ErrNotSupportedInLE, Token.Clone());
                }

                TToken forToken = Token.Clone();

                // For Each goes to ParseForeach, which consumes the tokens from the For token on.
                if (Lookahead(2).Type == TTokenType.syEachStmt)
                {
                    Int32 length;
                    result = ParseForeach(forToken, false, nodeStart, out length);
                    nodeEnd = length;
                }
                else
                {
                    NextSymbol();
                    TIpAssignmentTreeNode idinit = ParseAssignment();
                    // The loop variable is defined before the limit and the body are parsed, so
                    // both can use it without failing CheckSymbolName.
                    CurrentScope.DefineSymbol(idinit.LeftVariableNode.Name, idinit);
                    ToLimit(false);
                    NextSymbol();
                    TIpTreeNode maxval = ParseExpr();
                    TIpTreeNode delta = null;
                    if (Token.Type == TTokenType.syForStep)
                    {
                        NextSymbol();
                        delta = ParseExpr();
                    }

                    // Blockkopf fertig, jetzt lesen der Statementliste
                    TToken header = Token.Clone(); ;
                    // CheckEndTokens compares token types only, so a bare token with just its Type
                    // set serves as the Next marker for the block end.
                    TToken next = new TToken("");
                    next.Type = TTokenType.syNextStmt;
                    List<TToken> nextArray = new List<TToken>();
                    nextArray.Add(next);
                    List<TIpTreeNode> Block = ParseBlock(nextArray, null);

                    // The body must end with Next. Its end offset closes the node, and the body
                    // range runs from the token after the header to just before Next.
                    Next(false);
                    TToken nextToken = Token.Clone();
                    nodeEnd = nextToken.End - nodeStart;
                    NextSymbol();

                    int blockStart = header.Start;
                    int blockEnd = nextToken.Start - 1;
                    if (delta != null)
                    {
                        // Satz <For> mit Step
                        TIpForLoopNodeVBA temp = new TIpForLoopNodeVBA(SourcePath, forToken, idinit, maxval, delta, Block, forToken.Start, nextToken.End, blockStart, blockEnd);
                        // The collapsed header text runs from For to the end of the Step
                        // expression, or to the end of the limit expression when no Step is given.
                        temp.HeaderCollapsed = this.Scanner.Text.Substring(forToken.Start, delta.NodeStart + delta.NodeLength - forToken.Start);
                        result = temp;
                    }
                    else
                    {
                        // Satz <For>
                        TIpForLoopNodeVBA temp = new TIpForLoopNodeVBA(SourcePath, forToken, idinit, maxval, Block, forToken.Start, nextToken.End, blockStart, blockEnd);
                        temp.HeaderCollapsed = this.Scanner.Text.Substring(forToken.Start, maxval.NodeStart + maxval.NodeLength - forToken.Start);
                        result = temp;
                    }
                }
            }
            else if (Token.Type == TTokenType.syParForStmt)
            {
                // Parallel For: the same header as For but without Step. Its block range comes
                // from the statements themselves and is -1 for an empty body.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                {
                    Error(SyntaxErrors.ErrNotSupportedInLE, Token.Clone());
                }

                TToken parForToken = Token.Clone();

                if (Lookahead(2).Type == TTokenType.syEachStmt)
                {
                    Int32 length;
                    result = ParseForeach(parForToken, true, nodeStart, out length);
                    nodeEnd = length;
                }
                else
                {
                    NextSymbol();
                    TIpAssignmentTreeNode idinit = ParseAssignment();
                    // As with For, the loop variable is defined before the limit and the body are
                    // parsed.
                    CurrentScope.DefineSymbol(idinit.LeftVariableNode.Name, idinit);
                    ToLimit(false);
                    NextSymbol();
                    TIpTreeNode maxval = ParseExpr();

                    // Blockkopf fertig, jetzt lesen der Statementliste

                    TToken next = new TToken("");
                    next.Type = TTokenType.syNextStmt;
                    List<TToken> nextArray = new List<TToken>();
                    nextArray.Add(next);
                    List<TIpTreeNode> Block = ParseBlock(nextArray, null);

                    Int32 startBlock = -1;
                    Int32 endBlock = -1;
                    GetBlockRange(Block, out startBlock, out endBlock);

                    if (Token.Type != TTokenType.syNextStmt)
                    {
                        Error(SyntaxErrors.ErrExpectedNext, Token);
                    }
                    TToken nextToken = Token.Clone();
                    nodeEnd = nextToken.End - nodeStart;
                    NextSymbol();

                    TIpForLoopNodeVBA temp = new TIpForLoopNodeVBA(SourcePath, parForToken, idinit, maxval, Block, parForToken.Start, nextToken.End, startBlock, endBlock, true);
                    temp.HeaderCollapsed = this.Scanner.Text.Substring(parForToken.Start, maxval.NodeStart + maxval.NodeLength - parForToken.Start);
                    result = temp;
                }
            }
            else if (Token.Type == TTokenType.syDoStmt)
            {
                // Three Do forms: Do Until c ... Loop, Do While c ... Loop, and Do ... Loop While
                // c; the last is marked with true as post-tested. All three end their body at a
                // Loop token.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                {
                    Error(SyntaxErrors.ErrNotSupportedInLE, Token.Clone());
                }

                TToken doToken = Token.Clone();

                TIpTreeNode expr;
                // Until(true) and While(true) step onto the keyword, and NextSymbol then moves on
                // to the condition.
                if (Lookahead(2).Type == TTokenType.syUntil)
                {
                    TToken loop = new TToken("");
                    loop.Type = TTokenType.syLoop;
                    List<TToken> A = new List<TToken>();
                    A.Add(loop);

                    Until(true);
                    NextSymbol();
                    expr = ParseCondition();
                    List<TIpTreeNode> Block = ParseBlock(A, null);

                    Int32 startBlock = -1;
                    Int32 endBlock = -1;
                    GetBlockRange(Block, out startBlock, out endBlock);

                    TToken loopEnd = Token.Clone();
                    nodeEnd = loopEnd.End - nodeStart;
                    // Loop is checked without advancing; the NextSymbol after the node is built
                    // passes it.
                    Loop(false);
                    TIpDoUntilVBANode temp = new TIpDoUntilVBANode(SourcePath, doToken, expr, Block, doToken.Start, loopEnd.End, startBlock, endBlock);
                    // The collapsed text keeps the Do header up to the end of the condition and
                    // appends the Loop keyword after [...].
                    temp.HeaderCollapsed = this.Scanner.Text.Substring(doToken.Start, expr.NodeStart - doToken.Start + expr.NodeLength) + " [...] " + loopEnd.Text;
                    result = temp;
                    NextSymbol();
                }
                else if (Lookahead(2).Type == TTokenType.syWhileStmt)
                {
                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                    {
                        Error(SyntaxErrors.ErrNotSupportedInLE, Token.Clone());
                    }

                    TToken loop = new TToken("");
                    loop.Type = TTokenType.syLoop;
                    List<TToken> A = new List<TToken>();
                    A.Add(loop);
                    While(true);
                    NextSymbol();
                    expr = ParseCondition();
                    List<TIpTreeNode> Block = ParseBlock(A, null);

                    Int32 startBlock = -1;
                    Int32 endBlock = -1;
                    GetBlockRange(Block, out startBlock, out endBlock);

                    TToken loopEnd = Token.Clone();
                    nodeEnd = loopEnd.End - nodeStart;
                    Loop(false);
                    TIpDoWhileVBANode temp = new TIpDoWhileVBANode(SourcePath, doToken, expr, Block, false, doToken.Start, loopEnd.End, startBlock, endBlock);
                    temp.HeaderCollapsed = this.Scanner.Text.Substring(doToken.Start, expr.NodeStart - doToken.Start + expr.NodeLength) + " [...] " + loopEnd.Text;
                    result = temp;
                    NextSymbol();
                }
                else
                {
                    // Post-tested form. The condition after Loop While ends the node, so nodeEnd
                    // and the node end come from the condition, not from the Loop token.
                    // ParseCondition has already consumed the condition, so no further NextSymbol
                    // follows.
                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                    {
                        Error(SyntaxErrors.ErrNotSupportedInLE, Token.Clone());
                    }

                    TToken loop = new TToken("");
                    loop.Type = TTokenType.syLoop;
                    List<TToken> A = new List<TToken>();
                    A.Add(loop);
                    NextSymbol();
                    List<TIpTreeNode> Block = ParseBlock(A, null);

                    Int32 startBlock = -1;
                    Int32 endBlock = -1;
                    GetBlockRange(Block, out startBlock, out endBlock);

                    TToken loopEnd = Token.Clone();
                    Loop(false);

                    While(true);
                    NextSymbol();
                    expr = ParseCondition();

                    if (expr != null)
                    {
                        nodeEnd = expr.NodeEnd - nodeStart;
                    }

                    TIpDoWhileVBANode temp = new TIpDoWhileVBANode(SourcePath, doToken, expr, Block, true, doToken.Start, expr.NodeStart + expr.NodeLength, startBlock, endBlock);
                    temp.HeaderCollapsed = doToken.Text + " [...] " + this.Scanner.Text.Substring(loopEnd.Start, expr.NodeStart - loopEnd.Start + expr.NodeLength);
                    result = temp;

                }
            }
            else if (Token.Type == TTokenType.syIfStmt)
            {
                // If c Then ... {ElseIf c Then ...} [Else ...] EndIf. Every branch body stops at
                // ElseIf, Else or EndIf, because the same end list is reused. An ElseIf after the
                // Else block therefore meets EndIfVBA and raises ErrExpectedEndIf.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                {
                    Error(SyntaxErrors.ErrNotSupportedInLE, Token.Clone());
                }

                TToken ifToken = Token.Clone();

                // erste Bedingung
                NextSymbol();
                TIpTreeNode expr = ParseCondition();

                // The token after the condition is kept for the collapsed header text, which ends
                // at Then.
                TToken tiflast = Token.Clone();
                ThenVBA(false);

                TToken elseIf = new TToken("");
                elseIf.Type = TTokenType.syElseIfStmt;

                TToken elze = new TToken("");
                elze.Type = TTokenType.syElseStmt;

                TToken endif = new TToken("");
                endif.Type = TTokenType.syEndIfStmt;

                List<TToken> A = new List<TToken>();
                A.Add(elseIf);
                A.Add(elze);
                A.Add(endif);

                NextSymbol();
                List<TIpTreeNode> Block = ParseBlock(A, null);

                TIpIfStatementNode tifnode = new TIpIfStatementNode(SourcePath, ifToken, expr, Block);
                tifnode.StartBlock = ifToken.Start;

                while (Token.Type == TTokenType.syElseIfStmt)
                {
                    // folgende Bedingungen
                    Int32 tmpStart;
                    Int32 tmpEnd;
                    TToken elseIfToken = Token.Clone();
                    tmpStart = elseIfToken.Start;
                    NextSymbol();
                    TIpTreeNode exprSE = ParseCondition();
                    ThenVBA(false);
                    TToken elseLast = Token.Clone();
                    NextSymbol();
                    List<TIpTreeNode> BlockSE = ParseBlock(A, null);

                    // An ElseIf spans to the end of its last statement, or to the end of its Then
                    // token when its body is empty.
                    if (BlockSE.Count > 0)
                    {
                        Int32 min;
                        Int32 max;
                        GetBlockRange(BlockSE, out min, out max);
                        tmpEnd = max - tmpStart;
                    }
                    else
                    {
                        tmpEnd = elseLast.End - tmpStart;
                    }

                    TIpElseIfStatementNode elseIfNode = new TIpElseIfStatementNode(SourcePath, elseIfToken, exprSE, BlockSE);
                    elseIfNode.SetPos(tmpStart, tmpEnd);
                    tifnode.AddElseIfNode(elseIfNode);
                }

                if (Token.Type == TTokenType.syElseStmt)
                {
                    Int32 tmpStart;
                    TToken elseToken = Token.Clone();
                    tmpStart = elseToken.Start;
                    NextSymbol();
                    List<TIpTreeNode> BlockSE = ParseBlock(A, null);

                    TIpElseStatementNode elseNode = new TIpElseStatementNode(SourcePath, elseToken, BlockSE);
                    // The Else span is provisional; it is completed below once the EndIf token is
                    // known.
                    elseNode.SetPos(tmpStart, -1);
                    tifnode.AddElseNode(elseNode);
                }

                TToken right = Token.Clone();
                nodeEnd = right.End - nodeStart;

                TIpElseStatementNode elseNodec = tifnode.ElseNode;
                if (elseNodec != null)
                {
                    elseNodec.SetPos(elseNodec.NodeStart, right.End - elseNodec.NodeStart);
                }

                // EndIf is required, and its end offset closes the whole If node.
                EndIfVBA(false);
                tifnode.EndBlock = right.End;
                tifnode.HeaderCollapsed = this.Scanner.Text.Substring(ifToken.Start, tiflast.Start - ifToken.Start + tiflast.Length) + " [...] " + right.Text;
                result = tifnode;
                NextSymbol();
            }
            else if (Token.Type == TTokenType.syExitLoopStmt)
            {
                // Exit statement for loops, stored as a single-token node.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                {
                    Error(SyntaxErrors.ErrNotSupportedInLE, Token.Clone());
                }

                TToken break2right = Token.Clone();
                nodeEnd = break2right.End - nodeStart;
                result = new TIpExitForStatementNode(SourcePath, Token.Clone());
                NextSymbol();
            }
            else if (Token.Type == TTokenType.syBreakStmt)
            {
                // Break, stored as a single-token node.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                {
                    Error(SyntaxErrors.ErrNotSupportedInLE, Token.Clone());
                }

                TToken breakToken = Token.Clone();
                nodeEnd = breakToken.End - nodeStart;
                result = new TIpBreakStatementNode(SourcePath, Token.Clone());
                NextSymbol();
            }
            else if (Token.Type == TTokenType.syIdent && Lookahead(2).Type == TTokenType.syLeftPar)
            {
                // At statement start, an identifier followed directly by a parenthesis goes to
                // ParseFunction in array-write mode. It is then either a user function call or an
                // indexed assignment such as v(3) = 1.
                String name = Token.Text;
                result = ParseFunction(name, Token, true);
                if (result != null)
                {
                    nodeStart = result.NodeStart;
                    nodeEnd = result.NodeLength;
                }
            }
            else if (Token.Type == TTokenType.syFunction)
            {
                // Function definition. ParseUserSpecificFunction leaves Token on EndFunction,
                // which the NextSymbol below passes.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                {
                    Error(SyntaxErrors.ErrNotSupportedInLE, Token.Clone());
                }

                result = ParseUserSpecificFunction();
                if (result != null)
                {
                    nodeStart = result.NodeStart;
                    nodeEnd = result.NodeLength;
                }

                NextSymbol();
            }
            else if (Token.Type == TTokenType.syUsing)
            {
                // Using statement; ParseUsingStatement consumes tokens up to and including the
                // file name.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                {
                    Error(SyntaxErrors.ErrNotSupportedInLE, Token.Clone());
                }

                result = ParseUsingStatement();
                if (result != null)
                {
                    nodeStart = result.NodeStart;
                    nodeEnd = result.NodeLength;
                }
            }
            else if (Token.Type == TTokenType.syConstStmt)
            {
                // Const declaration; ParseConstantVariable also registers the node in the global
                // scope.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                {
                    Error(SyntaxErrors.ErrNotSupportedInLE, Token.Clone());
                }

                result = ParseConstantVariable();
                if (result != null)
                {
                    nodeStart = result.NodeStart;
                    nodeEnd = result.NodeLength;
                }
            }
            else if (Token.Type == TTokenType.syRegion)
            {
                // Region block up to EndRegion. The name is the token text with #region removed
                // and trimmed. When the text ends before EndRegion, the region ends at its own
                // start token.
                TToken tStart = Token.Clone();
                string tText = tStart.Text;
                string regionName = tText.Replace("#region", "").Trim();
                TToken endRegion = new TToken("");
                endRegion.Type = TTokenType.syEndRegion;
                List<TToken> A = new List<TToken>();
                A.Add(endRegion);

                NextSymbol();
                List<TIpTreeNode> Block = ParseBlock(A, null);

                TToken tEnd = null;
                if (Token.Type == TTokenType.syEndRegion)
                {
                    tEnd = Token.Clone();
                }
                else
                {
                    tEnd = tStart.Clone();
                }
                nodeEnd = tEnd.End - nodeStart;

                TIpRegionNode regionNode = new TIpRegionNode(SourcePath, regionName, tStart, Block);
                regionNode.StartBlock = tStart.Start;
                regionNode.EndBlock = tEnd.End;
                // The collapsed text shows only the region name.
                regionNode.HeaderCollapsed = regionName + " [...]";
                result = regionNode;

                NextSymbol();
            }
            else if (Token.Type == TTokenType.syLock)
            {
                // Lock ... EndLock; the block range lies between the two keyword tokens.
                TToken tStart = Token.Clone();

                TToken endLock = new TToken("");
                endLock.Type = TTokenType.syEndLock;
                List<TToken> A = new List<TToken>();
                A.Add(endLock);

                NextSymbol();
                List<TIpTreeNode> Block = ParseBlock(A, null);

                TToken tEnd = Token.Clone();
                nodeEnd = tEnd.End - nodeStart;

                int blockStart = tStart.End + 1;
                int blockEnd = tEnd.Start - 1;
                TIpLockTreeNode lockNode = new TIpLockTreeNode(SourcePath, tStart, tStart.Start, tEnd.End, blockStart, blockEnd, Block);
                lockNode.HeaderCollapsed = "Lock [...]";
                result = lockNode;

                NextSymbol();
            }
            else if (Token.Type == TTokenType.syEndFormula)
            {
                // ParseStmtList sends EndFormula here only when IgnoreEndFormula is set; inside
                // blocks, ParseBlock passes it here in any case.
                TToken token = Token.Clone();
                nodeEnd = token.End - nodeStart;

                result = new TIpEndFormula(SourcePath, token);
                NextSymbol();
            }
            else if (Token.Type == TTokenType.syTry)
            {
                // Try ... [Catch [name] ...] EndTry. The optional catch variable is defined in the
                // current scope, so the catch body can use it.
                TToken tStart = Token.Clone();
                TToken catchToken = new TToken("");
                catchToken.Type = TTokenType.syCatch;
                TToken endToken = new TToken("");
                endToken.Type = TTokenType.syEndTry;
                List<TToken> A = new List<TToken>();
                A.Add(catchToken);
                A.Add(endToken);

                NextSymbol();
                List<TIpTreeNode> Block1 = ParseBlock(A, null);

                TIpCatchNode catchNode = null;
                if (Token.Type == TTokenType.syCatch)
                {
                    Int32 tempStart;
                    Int32 tempEnd;
                    TToken catchStmt = Token.Clone();
                    tempStart = catchStmt.Start;
                    NextSymbol();
                    TIpVarTreeNode exception = null;
                    if (Token.Type == TTokenType.syIdent)
                    {
                        TToken identToken = Token.Clone();
                        exception = new TIpVarTreeNode(SourcePath, identToken);
                        CurrentScope.DefineSymbol(identToken.Text, exception);
                        NextSymbol();
                    }

                    // The catch body also ends at Catch or EndTry. It spans to its last statement,
                    // or to the end of the Catch keyword when the body is empty.
                    List<TIpTreeNode> Block2 = ParseBlock(A, null);
                    if (Block2.Count > 0)
                    {
                        Int32 min;
                        Int32 max;
                        GetBlockRange(Block2, out min, out max);
                        tempEnd = max - tempStart;
                    }
                    else
                    {
                        tempEnd = catchStmt.End - tempStart;
                    }

                    catchNode = new TIpCatchNode(SourcePath, catchStmt, Block2, exception);
                    catchNode.SetPos(tempStart, tempEnd);
                }

                TIpTryNode tryNode = new TIpTryNode(SourcePath, tStart, Block1, catchNode);

                // EndTry is required even when there is no Catch.
                if (Token.Type != TTokenType.syEndTry)
                {
                    Error(SyntaxErrors.ErrExpectedEndTry, Token.Clone());
                }

                TToken tEnd = Token.Clone();
                nodeEnd = tEnd.End - nodeStart;

                NextSymbol();
                tryNode.EndBlock = tEnd.End;
                tryNode.HeaderCollapsed = tStart.Text + " [...] " + tEnd.Text;
                result = tryNode;
            }
            else if (Token.Type == TTokenType.syComment)
            {
                TToken tempToken = Token.Clone();
                TIpCommentNode tempNode = new TIpCommentNode(SourcePath, tempToken);
                NextSymbol();
                result = tempNode;
                if (result != null)
                {
                    nodeStart = result.NodeStart;
                    nodeEnd = result.NodeLength;
                }
            }

            // nodeEnd is passed as the length argument of SetPos.
            if (result != null)
            {
                result.SetPos(nodeStart, nodeEnd);
            }

            return result;
        }

        /// <summary>
        /// For Each v In expr ... Next. Identifier(true) steps onto the loop variable, which is
        /// registered as a variable and defined in the current scope before the body is parsed.
        /// In(true) checks the In keyword, and ParseExpression(true) reads the collection, which
        /// may itself be a declaration form. length returns the span from pos to the end of Next.
        /// </summary>
        private TIpForEachNode ParseForeach(TToken foreachToken, Boolean isParallel, Int32 pos, out Int32 length)
        {
            NextSymbol();
            Identifier(true);
            TIpVarTreeNode varNode = new TIpVarTreeNode(SourcePath, Token.Clone());
            Variables.Add(varNode);
            CurrentScope.DefineSymbol(varNode.Name, varNode);
            In(true);
            TIpTreeNode expr = ParseExpression(true);
            TToken header = Token.Clone();

            TToken next = new TToken("");
            next.Type = TTokenType.syNextStmt;
            List<TToken> nextArray = new List<TToken>();
            nextArray.Add(next);
            List<TIpTreeNode> Block = ParseBlock(nextArray, null);

            Next(false);
            TToken nextToken = Token.Clone();
            length = nextToken.End - pos;
            NextSymbol();

            int blockStart = header.Start;
            int blockEnd = nextToken.Start - 1;
            return new TIpForEachNode(SourcePath, foreachToken, foreachToken.Start, nextToken.End, blockStart, blockEnd, varNode, expr, Block, isParallel);
        }

        /// <summary>
        /// Merges what a nested parser learned about functions: its CallStack entries, and any
        /// statement whose expression is a call method node, the latter tagged with the included
        /// file path. AddCallMethod skips entries whose name and arity are already known.
        /// </summary>
        private void ExtractCallMethods(string filepath, Parser parser, TExprParseResult results)
        {
            foreach (TIpCallMethodNode node in parser.CallStack)
            {
                AddCallMethod(node);
            }

            foreach (Stmt statement in results.Statements)
            {
                if (statement.Expr is TIpCallMethodNode)
                {
                    var n = (TIpCallMethodNode)statement.Expr;
                    n.Filepath = filepath;
                    AddCallMethod((TIpCallMethodNode)statement.Expr);
                }
            }
        }

        /// <summary>
        /// Copies every top-level statement node of an included file into this result's statements.
        /// Constants among them are registered in the global scope through AddConstVar, so
        /// constants from a used file are visible to this formula.
        /// </summary>
        private void ExtractConstantVariables(TExprParseResult results)
        {
            foreach (Stmt statement in results.Statements)
            {
                if (statement.Expr is TIpStmtTreeNode)
                {
                    var n = (TIpStmtTreeNode)statement.Expr;
                    _parserResult.Statements.Add(new Stmt(n.Name, n));
                    if (n.IsConstant)
                    {
                        AddConstVar(n);
                    }
                }
            }
        }

        /// <summary>
        /// Const name ["unit"] = expr. CheckForValidName rejects built-in function names,
        /// references and constants declared on another line, and the assignment with an expression
        /// is required. The same Const line is parsed in the first pass of Parse0 and again in the
        /// statement pass. AddConstVar and CheckForValidName compare line numbers, so the second
        /// visit to the same line passes.
        /// </summary>
        private TIpTreeNode ParseConstantVariable()
        {
            String unitStr = "";
            Int32 nodeLength, nodeStart;

            TToken tv = Token.Clone();
            nodeStart = tv.Start;
            NextSymbol();

            TToken id = Token.Clone();

            CheckForValidName(id);

            NextSymbol();
            // An optional quoted unit directly after the name is stored without its quotes.
            if (Token.Type == TTokenType.syString)
            {
                StringBuilder unit = new StringBuilder();
                unit.Append(Token.Text.Substring(1, Token.Length - 2));
                unitStr = unit.ToString();
                NextSymbol();
            }

            if (Token.Type != TTokenType.syAssignment)
            {
                Error(SyntaxErrors.ErrExpectedAssignment, Token);
            }

            NextSymbol();

            TIpTreeNode expr0 = ParseExpr();
            nodeLength = expr0.NodeEnd - nodeStart;
            TIpStmtTreeNode exprOk = new TIpStmtTreeNode(SourcePath, id, id.Text, unitStr, expr0, true);

            AddConstVar(exprOk);
            exprOk.SetPos(nodeStart, nodeLength);
            Variables.Add(exprOk);
            return exprOk;
        }

        /// <summary>
        /// A constant already in the global scope is accepted again only from the same line, and
        /// never from a local scope; in that case nothing is redefined. A new constant may be
        /// defined only while the current scope is the global scope.
        /// </summary>
        private void AddConstVar(TIpStmtTreeNode node)
        {
            TIpStmtTreeNode foundNode = GlobalScope.ResolveSymbol(node.Name) as TIpStmtTreeNode;
            if (foundNode != null)
            {
                if (foundNode.LineNr != node.LineNr)
                {
                    Error(SyntaxErrors.ErrConstVarAlreadyDefined, foundNode.Token);
                }
                
                // only let edit the value in a single line
                if (CurrentScope != GlobalScope)
                {
                    Error(SyntaxErrors.ErrCannotDefineConstVarInLocalScope, node.Token);
                }

                return;
            }
            
            if (CurrentScope != GlobalScope)
            {
                Error(SyntaxErrors.ErrCannotDefineConstVarInLocalScope, node.Token);
            }
            CurrentScope.DefineSymbol(node.Name, node);
        }

        /// <summary>
        /// Parses Function name(p1, p2, ...) and registers a TIpCallMethodNode for it in CallStack.
        /// Each parameter is defined in the current scope as an empty node. When FakeStatements is
        /// given, a placeholder Stmt without an expression is also added to the result's statements
        /// so the parameter names exist during body parsing; the caller removes them afterwards.
        /// Token is left on the token after the closing parenthesis.
        /// </summary>
        private TIpTreeNode ParseUserSpecificFunctionHeader(List<Stmt> FakeStatements)
        {
            TIpTreeNode result = null;
            TToken function = Token.Clone();

            Identifier(true);
            TToken ident = Token.Clone();

            LeftParanthese(true);

            List<string> args = new List<string>();

            NextSymbol();
            // Parameters are identifiers separated by commas; the loop ends at the first
            // identifier that is not followed by a comma.
            while (Token.Type == TTokenType.syIdent)
            {
                CheckForValidName(Token);
                args.Add(Token.Text);
                TIpTreeNodeEmpty newScopeVariable = new TIpTreeNodeEmpty(SourcePath, Token.Clone());
                // Parameters go into whatever scope is current: the function's own scope during
                // ParseUserSpecificFunction, and the global scope in the first pass of Parse0.
                CurrentScope.DefineSymbol(Token.Text, newScopeVariable);
                Variables.Add(newScopeVariable);

                if (FakeStatements != null)
                {
                    Stmt fakeStatement = new Parser.Stmt(Token.Text, null);
                    _parserResult.Statements.Add(fakeStatement);
                    FakeStatements.Add(fakeStatement);
                }

                if (Lookahead(2).Type != TTokenType.syComma)
                {
                    break;
                }
                NextSymbol();
                NextSymbol();
            }

            // With parameters, Token is still on the last name, so it steps forward first; with
            // none, it already sits on the closing parenthesis.
            RightParanthese(args.Count > 0);

            TIpCallMethodNode callMethodNode =
                new TIpCallMethodNode(SourcePath, ident, args, null);
            // The collapsed header is the source text from the Function keyword to the end of the
            // closing parenthesis.
            callMethodNode.HeaderCollapsed = Scanner.Text.Substring(function.Start, Token.End - function.Start);
            result = callMethodNode;
            // AddCallMethod keeps an earlier header with the same name and arity, so a header seen
            // again in a later pass adds no second entry.
            AddCallMethod((TIpCallMethodNode)result);
            NextSymbol();

            return result;
        }

        /// <summary>
        /// Parses a whole function definition. It opens a FunctionScope whose parent is the current
        /// scope, reads the header, then reads the body up to EndFunction. The body is attached to
        /// the earliest header node in CallStack with that name and arity, so that node's Block is
        /// replaced each time the definition is parsed. Afterwards the placeholder parameter
        /// statements are removed, the scope is stored and the current scope becomes the global
        /// scope.
        /// </summary>
        private TIpTreeNode ParseUserSpecificFunction()
        {
            Int32 nodeStart; Int32 nodeEnd;

            // start of function scope
            FunctionScope<TIpTreeNode> scope = new FunctionScope<TIpTreeNode>("userSpecificFuncScope", CurrentScope);
            CurrentScope = scope;
            scope.StartBlock = Token.Start;
            // parsing header

            TToken function = Token.Clone();
            nodeStart = function.Start;

            List<Stmt> FakeStatements = new List<Stmt>();
            TIpCallMethodNode tempNode = (TIpCallMethodNode)ParseUserSpecificFunctionHeader(FakeStatements);

            // get CallMethod UserSpecificFunction created or found in the ParseUserSpecificFunctionHeader
            tempNode = (TIpCallMethodNode)GetCallMethod(tempNode.Name, tempNode.NArgs);
            tempNode.StartBlock = function.Start;
            if (tempNode == null)
            {
                return null;
            }
            TToken endToken = new TToken("");
            endToken.Type = TTokenType.syEndFunction;
            List<TToken> A = new List<TToken>();
            A.Add(endToken);
            
            // Body statements are collected into FakeStatements as well, so ParseStmt treats them
            // as local and keeps them out of the result's Variables list.
            List<TIpTreeNode> Block = ParseBlock(A, FakeStatements);
            if (Token.Type != TTokenType.syEndFunction)
            {
                StxError();
            }

            TToken endClone = Token.Clone();
            nodeEnd = endClone.End - nodeStart;
            tempNode.EndBlock = endClone.End;
            scope.EndBlock = endClone.End;
            // remove all fake statements
            foreach (Stmt fakeStatement in FakeStatements)
            {
                _parserResult.Statements.Remove(fakeStatement);
            }

            tempNode.Block = Block;

            _functionScopes.Add(scope);
            // The scope is set back to the global scope, not to the parent that was passed to
            // FunctionScope.
            CurrentScope = GlobalScope;

            tempNode.SetPos(nodeStart, nodeEnd);
            return tempNode;
        }
        /// <summary>
        /// Using "file": resolves the path and, the first time a file is seen, loads it. A plug-in
        /// assembly has its functions added as CallStack entries; formula text is parsed by a
        /// nested Parser whose functions, constants and errors are merged in. Returns a
        /// TIpUsingNode carrying the runtime version found, and leaves Token after the file name.
        /// </summary>
        private TIpTreeNode ParseUsingStatement()
        {
            Int32 nodeStart = 0;
            Int32 nodeLength = 0; // reach from 'using' to filename
            TIpTreeNode result = null;

            TToken uToken = Token.Clone();

            nodeStart = uToken.Start;

            String(true);
            TToken uToken2 = Token.Clone();
            nodeLength = uToken2.End - nodeStart;
            // The file name is the string token without its surrounding quotes.
            String filename = uToken2.Text.Substring(1, Token.Text.Length - 2);
            TIpIdentifierTreeNode strNode = new TIpIdentifierTreeNode(SourcePath, uToken2, filename);
            StringList.Add(strNode);

            try
            {
                // EnvironmentPathManager translates the name first. A zip path is then split into
                // archive path and inner file, and a relative archive or file path is resolved
                // against WorkingDirectory.
                filename = EnvironmentPathManager.Instance.Translate(filename);
                String path;
                String internalFilepath;
                Solrilor.Utils.Compression.ZipHelper.ExtractZipPathFromString(filename, out path, out internalFilepath);
                if (!string.IsNullOrEmpty(internalFilepath))
                {
                    if (!System.IO.Path.IsPathRooted(path))
                    {
                        path = System.IO.Path.Combine(WorkingDirectory, path);
                    }
                }
                else if (!System.IO.Path.IsPathRooted(filename))
                {
                    filename = System.IO.Path.Combine(WorkingDirectory, filename);
                }

                String version = "";
                // Keys are lower-cased, so the same file written in another case is loaded once,
                // and later uses reuse the stored version.
                if (!_usingPaths.ContainsKey(filename.ToLower()))
                {
                    // For a path inside an archive, the extension is taken from the inner file.
                    String ext = System.IO.Path.GetExtension(string.IsNullOrEmpty(internalFilepath) ? filename : internalFilepath);
                    String attachment = "";


                    if (FileExtensionDll_Dot.Equals(ext))
                    {
                        // We are not able to determine the attached source code from any dll files that have been used in a formula
                        // So we will create a Call method node with filepath to get the source code. The source code will be get with the FormulaUtils.LoadFile() method while opening the dll
                        try
                        {
                            AppDomainSetup setup = new AppDomainSetup();
                            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;

                            // The assembly is inspected in a new AppDomain named after the file.
                            // PeekDataFromInstances calls the lambda for the IMathFunction
                            // instances and returns what it gives back.
                            var d = AppDomain.CreateDomain(filename, null, setup);
                            List<object> resultObjects = Solrilor.Utils.Plugin.Plugin<IMathFunction>.PeekDataFromInstances(
                                string.IsNullOrEmpty(internalFilepath) ? filename : path, 
                                internalFilepath, 
                                d, 
                                (IMathFunction func) =>
                                {
                                    // Each returned list starts with a one-element row holding the
                                    // runtime version from RuntimeVersionAttribute, formatted with
                                    // two components such as 2.1, or an empty string. Each further
                                    // row carries nine description fields of one function, in a
                                    // fixed order that the reading loop below depends on.
                                    AppDomain currentDomain = AppDomain.CurrentDomain;
                                    List<Object[]> listResult = new List<object[]>();

                                    Assembly assembly = Assembly.GetAssembly(func.GetType());
                                    object[] customAttrRuntimeVersion = assembly.GetCustomAttributes(typeof(RuntimeVersionAttribute), false);
                                    listResult.Add(new object[] { "" });
                                    if (customAttrRuntimeVersion != null && customAttrRuntimeVersion.Length > 0)
                                    {
                                        var runtimeVersionAttr = customAttrRuntimeVersion.OfType<RuntimeVersionAttribute>().SingleOrDefault();
                                        if (runtimeVersionAttr != null)
                                        {
                                            listResult[0][0] = runtimeVersionAttr.Version.ToString(2);
                                        }
                                    }

                                    for (int f = 0; f < func.Functions.Count; f++)
                                    {
                                        var temp = func.Functions[f];
                                        object[] cmNodeData = new object[]{
                                            temp.SyntaxName,
                                            temp.ListEntry,
                                            temp.ClickText,
                                            temp.Parameters,
                                            temp.ResultType,
                                            temp.RegTabs,
                                            temp.Comment,
                                            temp.InsightWindowEntry,
                                            temp.GroupType
                                        };
                                        listResult.Add(cmNodeData);
                                    }

                                    return listResult;
                                });

                            if (resultObjects != null)
                            {
                                // The version is taken from the first row of the first list only.
                                version = ((List<object[]>)resultObjects[0])[0][0].ToString();
                                foreach (List<object[]> list in resultObjects)
                                {
                                    // Row 0 is the version row, so function rows start at index 1;
                                    // the casts must follow the field order built in the lambda.
                                    for (int i = 1; i < list.Count; i++)
                                    {
                                        object[] cmNodeData = list[i];
                                        TIpCallMethodNode cmNode = new TIpCallMethodNode(SourcePath, uToken2, (string)cmNodeData[0], (string)cmNodeData[1], (string)cmNodeData[2], (string)cmNodeData[3], (Solrilor.FormulaInterface.TDataType)cmNodeData[4], new List<String>((string[])cmNodeData[5]), (string)cmNodeData[6], (string)cmNodeData[7], (string)cmNodeData[8]);
                                        cmNode.Filepath = filename;
                                        AddCallMethod(cmNode);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // nichts
                        }
                    }
                    else
                    {
                        // Formula files go through FormulaUtils.LoadFile unless an earlier load of
                        // the same path set bCancelEncryption. Such paths are listed in
                        // CancelEncryption and are not loaded again, which leaves attachment
                        // empty.
                        bool bCancelEncryption = false;
                        if (!CancelEncryption.Contains(filename))
                        {
                            FormulaAttachement fmlAtt = FormulaUtils.LoadFile(string.IsNullOrEmpty(internalFilepath) ? filename : path, internalFilepath, false, out bCancelEncryption, _traceMath);

                            if (fmlAtt != null)
                            {
                                attachment = fmlAtt.Attachement;
                                version = fmlAtt.RuntimeVersion;
                            }
                        }

                        if (bCancelEncryption)
                        {
                            CancelEncryption.Add(filename);
                        }
                    }

                    // The path is recorded before the nested parse, so a file that uses itself,
                    // directly or through other files, is not loaded again by the nested parser.
                    _usingPaths.Add(filename.ToLower(), version);
                    
                    // The nested parser runs with CheckErrors on, no known variables and no known
                    // functions. Its errors, functions and constants are then merged into this
                    // parser.
                    Parser parser = new Parser(FormulaId, WorkingDirectory, _traceMath, _externDisplayElements, true);
                    var result0 = parser.Parse0(filename, attachment, new List<string>(), new List<TIpCallMethodNode>(), _usingPaths);
                    ErrorStack.AddRange(parser.ErrorStack);
                    ExtractCallMethods(filename, parser, result0);
                    ExtractConstantVariables(result0);
                }
                else
                {
                    version = _usingPaths[filename.ToLower()];
                }

                // For a file already seen, only this node is created, with the version recorded
                // when the file was first loaded.
                result = new TIpUsingNode(SourcePath, uToken, uToken2, filename, version);

                NextSymbol();
            }
            catch (System.IO.FileNotFoundException ex0)
            {
                // Error throws, so every catch branch ends the statement with an error; a missing
                // file reports the file name taken from the exception.
                Error(SyntaxErrors.ErrFileNotFound, ex0.FileName, Token);
            }
            catch (System.IO.DirectoryNotFoundException ex1)
            {
                // A missing directory reports the path that GetPath extracts from the exception
                // message.
                Error(SyntaxErrors.ErrDirectoryNotFound, GetPath(ex1), Token);
            }
            catch (Exception)
            {
                // Any other exception during resolution or loading becomes a generic syntax error
                // at the current token.
                StxError();
            }

            return result;
        }

        /// <summary>
        /// Returns the second run of characters that contains no single quote, which is the quoted
        /// path when the message has the form text 'path' text. For a message without quotes,
        /// Matches has one entry, index 1 throws, and null is returned.
        /// </summary>
        public string GetPath(System.IO.DirectoryNotFoundException dnfe)
        {
            try
            {
                Regex r = new Regex("[^']+");
                return r.Matches(dnfe.Message)[1].Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds a function unless one with the same case-insensitive name and the same argument
        /// count is already registered; different arities of one name are kept side by side. Null
        /// is ignored.
        /// </summary>
        private void AddCallMethod(TIpCallMethodNode node)
        {
            if (node == null)
            {
                return;
            }

            var nodes = CallStack.FindAll(item => item.Name.ToLower().Equals(node.Name.ToLower()));
            if (nodes == null || nodes.Count == 0)
            {
                CallStack.Add(node);
                return;
            }

            bool isDefined = false;
            foreach(var n in nodes)
            {
                if (n.NArgs == node.NArgs)
                {
                    isDefined = true;
                }
            }
            if (!isDefined)
            {
                CallStack.Add(node);
            }
        }

        /// <summary>
        /// Returns the first registered function with that case-insensitive name and exactly that
        /// argument count, or null.
        /// </summary>
        private TIpTreeNode GetCallMethod(string name, int NArgs)
        {
            List<TIpCallMethodNode> nodes = CallStack.FindAll(item => item.Name.ToLower().Equals(name.ToLower()));
            foreach(TIpCallMethodNode node in nodes)
            {
                if (node.NArgs == NArgs)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// True for the four-token pattern name ( index ) where the index is a single identifier or
        /// number, as in v(3). It only looks ahead and consumes nothing.
        /// </summary>
        private Boolean TestTokenTypeArray()
        {
            if (Token.Type == TTokenType.syIdent && Lookahead(2).Type == TTokenType.syLeftPar)
            {
                if (Lookahead(3).Type == TTokenType.syIdent || Lookahead(3).Type == TTokenType.syNumber)
                {
                    return Lookahead(4).Type == TTokenType.syRightPar;
                }
            }

            return false;
        }

        /// <summary>
        /// These four checks look at Token and the token after it for &amp;&amp;, ||, == and !=
        /// respectively, and consume nothing.
        /// </summary>
        private bool TestTokenTypeConjunction()
        {
            return Token.Type == TTokenType.syAmp && Lookahead(2).Type == TTokenType.syAmp;
        }

        private bool TestTokenTypeDisjunction()
        {
            return Token.Type == TTokenType.sySplit && Lookahead(2).Type == TTokenType.sySplit;
        }

        private bool TestTokenTypeEqual()
        {
            return Token.Type == TTokenType.syAssignment && Lookahead(2).Type == TTokenType.syAssignment;
        }

        private bool TestTokenTypeNotEqual()
        {
            return Token.Type == TTokenType.syExclamationMark && Lookahead(2).Type == TTokenType.syAssignment;
        }

        /// <summary>
        /// Expectation helpers: each one optionally advances with NextSymbol, then throws the
        /// matching error when Token is not the expected keyword or symbol. The matched token
        /// itself is not consumed, so callers move past it.
        /// </summary>
        private void As(Boolean nextSym)
        {
            if (nextSym)
                NextSymbol();

            if (Token.Type != TTokenType.syAsStmt)
                Error(SyntaxErrors.ErrExpectedAs, Token);
        }

        private void Loop(Boolean nextSym)
        {
            if (nextSym) { NextSymbol(); }

            if (Token.Type != TTokenType.syLoop)
            {
                Error(SyntaxErrors.ErrExpectedLoop, Token);
            }
        }

        private void Until(Boolean nextSym)
        {
            if (nextSym) { NextSymbol(); }

            if (Token.Type != TTokenType.syUntil)
            {
                Error(SyntaxErrors.ErrExpectedUntil, Token);
            }
        }

        private void While(Boolean nextSym)
        {
            if (nextSym) { NextSymbol(); }

            if (Token.Type != TTokenType.syWhileStmt)
            {
                Error(SyntaxErrors.ErrExpectedWhile, Token);
            }
        }

        private void Comma(Boolean nextSym)
        {
            if (nextSym) { NextSymbol(); }

            if (Token.Type != TTokenType.syComma)
            {
                Error(SyntaxErrors.ErrExpectedComma, Token);
            }
        }

        private void LeftParanthese(Boolean nextSym)
        {
            if (nextSym) { NextSymbol(); }

            if (Token.Type != TTokenType.syLeftPar)
            {
                Error(SyntaxErrors.ErrExpectedLeftParanthese, Token);
            }
        }


        private void RightParanthese(Boolean nextSym)
        {
            if (nextSym) { NextSymbol(); }

            if (Token.Type != TTokenType.syRightPar)
            {
                Error(SyntaxErrors.ErrExpectedRightParanthese, Token);
            }
        }

        /// <summary>
        /// Unlike most helpers, this one always advances before checking.
        /// </summary>
        private void LeftCurlyBracket()
        {
            NextSymbol();

            if (Token.Type != TTokenType.syLeftCurlyBrk)
            {
                StxError();
            }
        }

        /// <summary>
        /// Checks first and then consumes the closing brace.
        /// </summary>
        private void RightCurlyBracket()
        {
            if (Token.Type != TTokenType.syRightCurlyBrk)
            {
                StxError();
            }

            NextSymbol();
        }

        private void LeftBracket()
        {
            NextSymbol();

            if (Token.Type != TTokenType.syLeftBrk)
            {
                Error(SyntaxErrors.ErrExpectedLeftBracket, Token);
            }
        }

        private void RightBracket()
        {
            NextSymbol();

            if (Token.Type != TTokenType.syRightBrk)
            {
                Error(SyntaxErrors.ErrExpectedRightBracket, Token);
            }
        }

        private void Assignment(Boolean nextSym)
        {
            if (nextSym) { NextSymbol(); }

            if (Token.Type != TTokenType.syAssignment)
            {
                Error(SyntaxErrors.ErrExpectedAssignment, Token);
            }
        }

        private void ToLimit(Boolean nextSym)
        {
            if (nextSym) { NextSymbol(); }

            if (Token.Type != TTokenType.syToStmt)
            {
                Error(SyntaxErrors.ErrExpectedTo, Token);
            }
        }

        private void Colon(Boolean nextSym)
        {
            if (nextSym) { NextSymbol(); }

            if (Token.Type != TTokenType.syColon)
            {
                Error(SyntaxErrors.ErrExpectedColon, Token);
            }
        }

        /// <summary>
        /// Always advances, then requires Step; a mismatch reports the generic syntax error.
        /// </summary>
        private void Step()
        {
            NextSymbol();

            if (Token.Type != TTokenType.syForStep)
            {
                Error(SyntaxErrors.ErrSyntax, Token);
            }
        }

        private void ThenVBA(Boolean nextSym)
        {
            if (nextSym) { NextSymbol(); }

            if (Token.Type != TTokenType.syThenStmt)
            {
                Error(SyntaxErrors.ErrExpectedThen, Token);
            }
        }

        private void EndIfVBA(Boolean nextSymbol)
        {
            if (nextSymbol) { NextSymbol(); }

            if (Token.Type != TTokenType.syEndIfStmt)
            {
                Error(SyntaxErrors.ErrExpectedEndIf, Token);
            }
        }

        private void Identifier(Boolean nextSymbol)
        {
            if (nextSymbol) { NextSymbol(); }

            if (Token.Type != TTokenType.syIdent)
            {
                StxError();
            }
        }

        private void String(Boolean nextSymbol)
        {
            // This method shares its name with the String type. Calls such as String(true) resolve
            // to it, while declarations such as String path still name the type.
            if (nextSymbol) { NextSymbol(); }

            if (Token.Type != TTokenType.syString)
            {
                Error(SyntaxErrors.ErrExpectedString, Token);
            }
        }

        private void Number(Boolean nextSymbol)
        {
            if (nextSymbol) { NextSymbol(); }

            if (Token.Type != TTokenType.syNumber)
            {
                Error(SyntaxErrors.ErrExpectedNumber, Token);
            }
        }

        private void In(Boolean nextSymbol)
        {
            if (nextSymbol) { NextSymbol(); }

            if (Token.Type != TTokenType.syInStmt)
            {
                Error(SyntaxErrors.ErrExpectedIn, Token);
            }
        }

        private void Next(Boolean nextSymbol)
        {
            if (nextSymbol) { NextSymbol(); }

            if (Token.Type != TTokenType.syNextStmt)
            {
                Error(SyntaxErrors.ErrExpectedNext, Token);
            }
        }

        /// <summary>
        /// Parses statements until Token has one of the types in BlockEndToken or the text ends,
        /// and returns the non-null statement nodes; the end token is left for the caller to check.
        /// A non-null LocalScopeStatements marks the statements as local for ParseStmt and receives
        /// a Stmt for each one. With CheckErrors, a failed statement is dropped and parsing
        /// continues where Error left Token; otherwise the exception leaves the block.
        /// </summary>
        private List<TIpTreeNode> ParseBlock(List<TToken> BlockEndToken, List<Stmt> LocalScopeStatements)
        {
            List<TIpTreeNode> li = new List<TIpTreeNode>();
            // Schusstoken ist immer syEndOfFile, deshalb dieser 2. Test.
            while (!CheckEndTokens(BlockEndToken) && Token.Type != TTokenType.syEndOfFile)
            {
                try
                {
                    String name, unit;
                    TIpTreeNode expr;
                    ParseStmt(out name, out unit, out expr, LocalScopeStatements != null);
                    Stmt s = new Stmt(name, expr);
                    if (LocalScopeStatements != null)
                    {
                        LocalScopeStatements.Add(s);
                    }
                    if (expr != null)
                    {
                        li.Add(expr);
                    }
                }
                catch (ESyntaxError ese)
                {
                    if (!CheckErrors)
                    {
                        throw ese;
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// Matches on token type only; a null list never matches.
        /// </summary>
        private Boolean CheckEndTokens(List<TToken> EndTokens)
        {
            if (EndTokens != null)
            {
                foreach(TToken end in EndTokens)
                {
                    if (Token.Type == end.Type)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads ident [= expr] for a For header and always registers the variable. Without =, the
        /// initial value is null. The node is built with the assignment token when one is present,
        /// otherwise with the identifier token. Any other start raises ErrExpectedVariable.
        /// </summary>
        private TIpAssignmentTreeNode ParseAssignment()
        {
            TIpAssignmentTreeNode result = null;
            if (Token.Type == TTokenType.syIdent)
            {
                TIpVarTreeNode var = new TIpVarTreeNode(SourcePath, Token.Clone());
                TIpTreeNode ass = null;
                TToken varToken = null;
                if (Lookahead(2).Type == TTokenType.syAssignment)
                {
                    NextSymbol();
                    varToken = Token.Clone();
                    NextSymbol();
                    ass = ParseExpr();
                }
                else
                {
                    varToken = Token.Clone();
                    NextSymbol();
                }
                
                Variables.Add(var);

                result = new TIpAssignmentTreeNode(SourcePath, varToken, var, ass);
            }
            else
            {
                Error(SyntaxErrors.ErrExpectedVariable, Token);
            }
            return result;
        }

        /// <summary>
        /// Parses a standalone condition text. It resets all state, defines each known variable in
        /// the global scope and creates a scanner for the text.
        /// </summary>
        public TIpTreeNode ParseCondition(String text, List<string> knownVariables)
        {
            InitializeParsing(null, null);
            foreach (string s in knownVariables)
            {
                CurrentScope.DefineSymbol(s, new TIpIdentifierTreeNode("", new TToken(text, false), s));
            }

            Scanner = new Scanner(text, 0, 0, false, false);

            // Filling the lookahead buffer, one NextSymbol per slot, leaves Token on the first
            // token of the text.
            for (int i = 0; i < LookaheadBuffer.Length; i++)
                NextSymbol();

            return ParseCondition();
        }

        /// <summary>
        /// Condition grammar, from lowest to highest precedence: Or, And, Not, then a comparison or
        /// a parenthesised condition.
        /// </summary>
        private TIpTreeNode ParseCondition()
        {
            return ParseOrCondition();
        }

        /// <summary>
        /// Or groups to the left, so a Or b Or c becomes (a Or b) Or c.
        /// </summary>
        private TIpTreeNode ParseOrCondition()
        {
            TIpTreeNode nodeNext1;
            TToken or;
            nodeNext1 = ParseAndCondition();
            while (Token.Type == TTokenType.syOrStmt)
            {
                or = Token.Clone();
                NextSymbol();

                TIpTreeNode nodeNext2 = ParseAndCondition();

                nodeNext1 = new TIpOrTreeNode(SourcePath, or, nodeNext1, nodeNext2);
                nodeNext1.SetPos(nodeNext1.NodeStart, nodeNext2.NodeStart - nodeNext1.NodeStart + nodeNext2.NodeLength);
            }
            return nodeNext1;
        }

        /// <summary>
        /// And binds tighter than Or, so a Or b And c becomes a Or (b And c).
        /// </summary>
        private TIpTreeNode ParseAndCondition()
        {
            TIpTreeNode nodeNext1;
            TToken and;
            nodeNext1 = ParseNotCondition();

            while (Token.Type == TTokenType.syAndStmt)
            {
                and = Token.Clone();
                NextSymbol();
                TIpTreeNode nodeNext2 = ParseNotCondition();

                nodeNext1 = new TIpAndTreeNode(SourcePath, and, nodeNext1, nodeNext2);
                nodeNext1.SetPos(nodeNext1.NodeStart, nodeNext2.NodeStart - nodeNext1.NodeStart + nodeNext2.NodeLength);
            }

            return nodeNext1;
        }

        /// <summary>
        /// A leading Not wraps the conditional expression that follows it.
        /// </summary>
        private TIpTreeNode ParseNotCondition()
        {
            TToken not;
            TIpTreeNode nodeNext1 = null;
            while (Token.Type == TTokenType.syNotStmt)
            {
                not = Token.Clone();
                NextSymbol();
                nodeNext1 = ParseConditionalExpressions();
                nodeNext1 = new TIpNotTreeNode(SourcePath, not, nodeNext1);
            }
            if (nodeNext1 == null)
            {
                nodeNext1 = ParseConditionalExpressions();
            }
            return nodeNext1;
        }

        /// <summary>
        /// A left parenthesis here always opens a nested condition, not an arithmetic operand.
        /// Otherwise an expression, a comparison operator and a second expression are required. The
        /// operators &lt;&gt;, &lt;= and &gt;= are made of two tokens: they are cloned with the
        /// combined type, the inner NextSymbol consumes the first token and the NextSymbol after
        /// the chain consumes the second. A single = becomes the equality operator.
        /// </summary>
        private TIpTreeNode ParseConditionalExpressions()
        {
            TIpTreeNode nodeNext1 = null;
            if (Token.Type == TTokenType.syLeftPar)
            {
                NextSymbol();
                nodeNext1 = ParseCondition();
                RightParanthese(false);
                NextSymbol();
            }
            else
            {
                TIpTreeNode left = ParseExpr();
                TToken op = null;

                // Split in 3 else if blocks. ((Token1, Lookahead2), (Token2, Lookahead2))
                if (Token.Type == TTokenType.syLeftAngleBrk && Lookahead(2).Type == TTokenType.syRightAngleBrk)
                {
                    op = Token.Clone(TTokenType.syNotEqual, 1);
                    NextSymbol();
                }
                else if (Token.Type == TTokenType.syLeftAngleBrk && Lookahead(2).Type == TTokenType.syAssignment)
                {
                    op = Token.Clone(TTokenType.syLesserOrEqual, 1);
                    NextSymbol();
                }
                else if (Token.Type == TTokenType.syRightAngleBrk && Lookahead(2).Type == TTokenType.syAssignment)
                {
                    op = Token.Clone(TTokenType.syGreaterOrEqual, 1);
                    NextSymbol();
                }
                else if (Token.Type == TTokenType.syLeftAngleBrk)
                {
                    op = Token.Clone();
                }
                else if (Token.Type == TTokenType.syRightAngleBrk)
                {
                    op = Token.Clone();
                }
                else if (Token.Type == TTokenType.syAssignment)
                {
                    op = Token.Clone(TTokenType.syEqual);
                }

                else
                {
                    Error(SyntaxErrors.ErrSyntax, Token);
                }
                NextSymbol();
                TIpTreeNode nodeNext2 = ParseExpr();
                if (nodeNext2 == null)
                {
                    Error(SyntaxErrors.ErrSyntax, Token);
                }

                // The comparison node spans from the start of the left operand to the end of the
                // right one.
                nodeNext1 = new TIpConditionTreeNode(SourcePath, op, left, nodeNext2, true);
                nodeNext1.SetPos(left.NodeStart, nodeNext2.NodeStart - left.NodeStart + nodeNext2.NodeLength);
            }
            return nodeNext1;
        }

        /// <summary>
        /// KonvertMultiplePlusMinusOperandsToOne. 
        /// Dir Bedeutung. In der Mathematik gilt: (+)(+) = +, (+)(-) = -, (-)(-) = +, but each in tripples.
        /// Aber in der Mathematik gilt dann auch: 5 + --1 = 5 + -(-1) = 5 + 1 = 6
        /// z.B. "-+-" have the result "+"
        /// </summary>
        /// <param name="operands">"-+-" or "+-+" or "+--" etc.</param>
        /// <returns></returns>
        private string ConvertMultiplePlusMinusOperandsToOne(String operands)
        {
            // Multiplies a sign factor: each minus flips it and each plus keeps it. So -- gives +1
            // and returns the empty string, while +-+ gives -1 and returns a minus. Any other
            // character throws NotSupportedException. The empty result tells the caller to build
            // no node.
            int minusCounter = 1;
            char[] operatorChars = operands.ToCharArray();
            foreach(char operatorChar in operatorChars)
            {
                if (operatorChar == '-')
                {
                    minusCounter *= -1;
                }
                else if (operatorChar == '+')
                {
                    minusCounter *= 1;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }

            if (minusCounter >= 0)
            {
                return "";
            }
            else
            {
                return "-";
            }
        }

        /// <summary>
        /// Additive level. Leading signs are collected and reduced to one, which then negates the
        /// whole first term: -a*b is -(a*b), and -2^2 is -(2^2) = -4. Further + and - operators
        /// group to the left over ParseTerm; each node is added to FuncList and spans from the
        /// first term to the end of the latest one.
        /// </summary>
        private TIpTreeNode ParseExpr()
        {
            StringBuilder operands = new StringBuilder();

            TToken oper0 = null;
            while (Token.Type == TTokenType.syPlus || Token.Type == TTokenType.syMinus)
            {
                TToken oper = Token.Clone();
                if (oper0 == null) oper0 = oper;
                NextSymbol();
                operands.Append(oper.ToString());
            }

            TIpTreeNode tin1 = ParseTerm();
            if (tin1 != null)
            {
                Int32 p1 = tin1.NodeStart;
                Int32 p2 = tin1.NodeLength;
                // A leading plus, or an even number of minus signs, adds no node at all.
                if (operands.Length > 0)
                {
                    String oper0s = ConvertMultiplePlusMinusOperandsToOne(operands.ToString());

                    if (!string.IsNullOrEmpty(oper0s))
                    {
                        tin1 = new TIpFuncTreeNode(SourcePath, oper0, oper0s, tin1);
                    }
                }
                while (Token.Type == TTokenType.syPlus || Token.Type == TTokenType.syMinus)
                {
                    TToken oper = Token.Clone();

                    String oper1 = Token.ToString();
                    p2 = Token.Last - Token.Start + 1;
                    NextSymbol();
                    TIpTreeNode tin2 = ParseTerm();

                    tin1 = new TIpFuncTreeNode(SourcePath, oper, oper1, tin1, tin2);
                    FuncList.Add((TIpFuncTreeNode) tin1);
                    if (tin2 != null)
                    {
                        p2 = tin2.NodeEnd - p1;
                        tin1.SetPos(p1, p2);
                    }
                }
            }
            return tin1;
        }

        private void CheckForValidName(TToken tokenName)
        {
            CheckForValidName(tokenName, true);
        }

        /// <summary>
        /// Rejects names that cannot be assignment or declaration targets: a function disabled in
        /// _traceMath, any name for which _traceMath gives a maxArgs of 0 or more, a global
        /// constant declared on a different line, and a reference token when checkIfReferenceName
        /// is set. Every rejection throws.
        /// </summary>
        private void CheckForValidName(TToken tokenName, Boolean checkIfReferenceName)
        {
            var varName = tokenName.Text;
            if (_traceMath != null)
            {
                if (!_traceMath.IsFunctionEnabled(varName))
                {
                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.LabExpert)
                    {
                        Error(SyntaxErrors.ErrNotSupportedInLE, varName, Token.Clone());
                    }
                    Error(SyntaxErrors.ErrNotSupportedFunction, varName, Token.Clone());
                }

                int min, max;
                bool nolimit;
                _traceMath.GetFuncArgRange(varName, out min, out max, out nolimit);
                if (max >= 0)
                {
                    Error(SyntaxErrors.ErrInvalidName, varName, tokenName);
                }
            }

            var temp = GlobalScope.ResolveSymbol(varName);
            if (temp is TIpStmtTreeNode)
            {
                var stmt = (TIpStmtTreeNode)temp;
                // The same line is allowed, so a Const statement parsed in more than one pass does
                // not clash with itself.
                if (stmt.IsConstant && stmt.LineNr != tokenName.Line)
                {
                    Error(SyntaxErrors.ErrCannotChangeConstVar, tokenName);
                }
            }

            if (checkIfReferenceName && tokenName.Type == TTokenType.syReference)
            {
                Error(SyntaxErrors.ErrInvalidName, varName, tokenName);
            }
        }

        /// <summary>
        /// Tries the statement forms first and falls back to an arithmetic expression, so a For
        /// Each collection may be written as either.
        /// </summary>
        private TIpTreeNode ParseExpression(Boolean nextSymbol)
        {
            if (nextSymbol)
                NextSymbol();

            var result = ParseDeclaration();

            if (result == null)
            {
                result = ParseExpr();
            }
            return result;
        }

        /// <summary>
        /// Parses one statement. Keyword forms and identifier-plus-parenthesis forms go to
        /// ParseDeclaration. Otherwise it reads name ["unit"] op expr, where op is = or one of +=,
        /// -=, *=, /=, ^=, %=, wraps the expression in a TIpStmtTreeNode and defines the name in
        /// the current scope. name is always the text of the statement's first token, so keyword
        /// statements carry their keyword as name.
        /// </summary>
        private void ParseStmt(out String name, out String unitStr, out TIpTreeNode expr, Boolean IsLocal)
        {
            expr = null;
            Int32 pos, len;

            TToken ident = Token.Clone();
            name = Token.ToString();

            unitStr = "";
            pos = ident.Start;
            len = ident.Length;

            // Error uses this line to skip the rest of a failing statement.
            StartLineOfParsing = Token.Line;

            // A null result means no keyword form applied and nothing was consumed, so Token is
            // still the assignment target.
            expr = ParseDeclaration();
            if (expr != null)
            {
                return;
            }

            // Do not check if the variable name is reference name.
            // Because they are check in parse Expression
            CheckForValidName(ident, false);

             // ident ist ein Identifier

            NextSymbol();
            // Here the target has passed CheckForValidName and has been consumed, so Token is an
            // optional unit string or the operator.
            if (Token.Type == TTokenType.syString)
            {
                StringBuilder unit = new StringBuilder();
                // Die Einheit wird ohne Anfuehrungszeichen gespeichert
                unit.Append(Token.Text.Substring(1, Token.Length - 2));
                unitStr = unit.ToString();
                NextSymbol();
            }

            String op = "=";
            // Compound operators are two tokens, the operator and =, found by looking ahead; for x
            // += 1 both tokens are consumed and op becomes +=.
            if (Token.Type == TTokenType.syAssignment)
            {
                NextSymbol();
                op = "=";
            }
            else if (Token.Type == TTokenType.syPlus && Lookahead(2).Type == TTokenType.syAssignment)
            {
                NextSymbol();
                NextSymbol();
                op = "+=";
            }
            else if (Token.Type == TTokenType.syMinus && Lookahead(2).Type == TTokenType.syAssignment)
            {
                NextSymbol();
                NextSymbol();
                op = "-=";
            }
            else if (Token.Type == TTokenType.syMul && Lookahead(2).Type == TTokenType.syAssignment)
            {
                NextSymbol();
                NextSymbol();
                op = "*=";
            }
            else if (Token.Type == TTokenType.syDiv && Lookahead(2).Type == TTokenType.syAssignment)
            {
                NextSymbol();
                NextSymbol();
                op = "/=";
            }
            else if (Token.Type == TTokenType.syPower && Lookahead(2).Type == TTokenType.syAssignment)
            {
                NextSymbol();
                NextSymbol();
                op = "^=";
            }
            else if (Token.Type == TTokenType.syModulo && Lookahead(2).Type == TTokenType.syAssignment)
            {
                NextSymbol();
                NextSymbol();
                op = "%=";
            }
            else
            {
                // Error throws, so the statement ends here without a node when no assignment
                // operator follows.
                Error(SyntaxErrors.ErrExpectedAssignment, Token);
                expr = null;
                return;
            }

            try
            {
                expr = ParseExpr();
            }
            catch (ESyntaxError ce)
            {
                // With CheckErrors set, a broken right side is replaced by a TIpFakeErrorTreeNode,
                // so the target is still defined and later uses of it raise no undefined-name
                // error.
                if (CheckErrors == false) throw ce;
                expr = new TIpFakeErrorTreeNode(SourcePath, Token.Clone());
            }

            if (expr != null)
            {
                len = expr.NodeEnd - pos;
                Stmt newStatement = new Stmt(name, expr);

                // search for statement with same name
                String nameRef = name;
                // Only the first statement for each exact-case name goes into Variables, and
                // statements inside function bodies are kept out of it.
                Predicate<Stmt> pr = item => item.Name.Equals(nameRef);
                if (_parserResult.Variables.Find(pr) == null && !IsLocal)
                {
                    _parserResult.Variables.Add(newStatement);
                }

                expr = new TIpStmtTreeNode(SourcePath, ident, name, unitStr, expr, op);
                // The name is defined only after the right side has been parsed. So x = x + 1 as
                // the first use of x fails the check on the right-hand x, unless
                // IgnoreCheckingSymbolName is set.
                CurrentScope.DefineSymbol(nameRef, expr);

                // The span runs from the target identifier to the end of the expression.
                expr.SetPos(pos, len);
                Variables.Add(expr);
            }
        }

        /// <summary>
        /// Top-level statement loop of the last pass. It runs while Token can start a statement and
        /// stores each one in the result's Statements; comments and EndFormula are admitted only
        /// under their flags. Afterwards only the end of the text or an EndFormula may follow, and
        /// anything else is a syntax error.
        /// </summary>
        private void ParseStmtList()
        {
            while (Token.Type == TTokenType.syIdent ||
                Token.Type == TTokenType.syForStmt ||
                Token.Type == TTokenType.syIfStmt ||
                Token.Type == TTokenType.syBreakStmt ||
                Token.Type == TTokenType.syExitLoopStmt ||
                Token.Type == TTokenType.syWhileStmt ||

                Token.Type == TTokenType.syDoStmt ||
                Token.Type == TTokenType.syString ||
                Token.Type == TTokenType.syUsing ||
                Token.Type == TTokenType.syFunction ||

                Token.Type == TTokenType.syConstStmt ||
                Token.Type == TTokenType.syComplexNumber||
                Token.Type == TTokenType.syParForStmt ||
                Token.Type == TTokenType.syReference ||
                Token.Type == TTokenType.syRegion ||
                Token.Type == TTokenType.syLock ||
                Token.Type == TTokenType.syTry ||
                (IncludeComment && Token.Type == TTokenType.syComment) ||
                (IgnoreEndFormula && Token.Type == TTokenType.syEndFormula))
            {
                try
                {
                    String name, unit;
                    TIpTreeNode expr;
                    ParseStmt(out name, out unit, out expr, false);
                    _parserResult.Statements.Add(new Stmt(name, expr));
                }
                catch (ESyntaxError ce)
                {
                    // With CheckErrors set, the failed statement is not added and the loop
                    // continues at the token where Error left off.
                    if (!CheckErrors) { throw ce; }
                }
            }

            if (Token.Type != TTokenType.syEndOfFile && Token.Type != TTokenType.syEndFormula)
            {
                StxError();
            }
        }

        #region Preprocessing

        private String Preprocess(String s, out Int32 nSkipchars, out Int32 nSkipLines)
        {
            // Returns the text unchanged with nothing skipped and resets the correction table, so
            // CorrPos leaves positions as they are.
            nSkipchars = 0;
            nSkipLines = 0;
            ClearPosCorr();
            return s;
        }

        #endregion

        /// <summary>
        /// Prüft den Text auf CRLF.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static String CheckForCRLF(String text)
        {
            if (text == null)
            {
                return text;
            }

            // Every carriage return is removed and each line is appended with AppendLine, so line
            // ends become Environment.NewLine and the result always ends with one: a\r\nb becomes
            // a, newline, b, newline. A lone carriage return used as a line break disappears and
            // joins the two lines. Null is returned as is.
            text = text.Replace("\r", "");
            string[] parts = text.Split('\n');
            
            StringBuilder b = new StringBuilder();
            foreach(string s in parts)
            {
                b.AppendLine(s);
            }
            return b.ToString();
        }

        private void InitializeParsing(String sourcePath, Dictionary<String,String> usingPaths)
        {
            // Resets per-parse state. Lists, scopes, errors and the call registry are cleared, the
            // given using paths are copied in, the current scope is set to the global scope, and a
            // new result with ErrNo is created.
            SourcePath = sourcePath;
            StringList.Clear();
            Variables.Clear();
            ErrorStack.Clear();
            CallStack.Clear();
            _usingPaths.Clear();
            if (usingPaths != null)
            {
                foreach (var key in usingPaths.Keys)
                {
                    _usingPaths.Add(key, usingPaths[key]);
                }
            }

            GlobalScope.ClearSymbols();
            CurrentScope = GlobalScope;

            _parserResult = new TExprParseResult();
            _parserResult.ErrNr = SyntaxErrors.ErrNo;
            _parserResult.Statements.Clear();
            _functionScopes.Clear();
            _userFuncs.Clear();
            _funcList.Clear();
            // Clears the static list that every other Parser instance shares.
            CancelEncryption.Clear();

            ClearPosCorr();
        }

        /// <summary>
        /// Convenience overloads that fill in no known variables, an empty call stack and empty
        /// using paths.
        /// </summary>
        public TExprParseResult Parse0(String sourcePath, String text)
        {
            return Parse0(sourcePath, text, new List<string>());
        }

        public TExprParseResult Parse0(String sourcePath, String text, List<string> knownVariables)
        {
            return Parse0(sourcePath, text, knownVariables, new List<TIpCallMethodNode>());
        }

        public TExprParseResult Parse0(String sourcePath, String text, List<string> knownVariables, List<TIpCallMethodNode> callStack)
        {
            return Parse0(sourcePath, text, knownVariables, callStack, new Dictionary<string, string>());
        }

        /// <summary>
        /// Haupteinstiegspunkt des Parsers: 
        /// 
        /// </summary>
        /// 
        /// <param name="sourcePath">Archivpfad zur Zusatzinformation für Fehlermeldungen</param>
        /// <param name="text">Text der zu parsenden Formel</param>
        /// <param name="knownVariables">Bekannte Variablen</param>
        /// <param name="callStack">Bekannte Funktionen</param>
        /// <param name="usingPaths">Bekannte using Pfade</param>
        /// 
        /// <returns>
        /// ParseResult
        /// </returns>
        public TExprParseResult Parse0(String sourcePath, String text, List<string> knownVariables, List<TIpCallMethodNode> callStack, Dictionary<String,String> usingPaths)
        {
            // Applies the culture of the external display elements to both culture settings of the
            // current thread, and they stay in effect after this call. Number parsing in this
            // class passes InvariantCulture explicitly and is not affected.
            if (_externDisplayElements != null)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = _externDisplayElements.GetCurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = _externDisplayElements.GetCurrentCulture;
            }
            InitializeParsing(sourcePath, usingPaths);
            // Known variables are defined in the global scope before any pass, so statements can
            // refer to them.
            foreach (string s in knownVariables)
            {
                CurrentScope.DefineSymbol(s, new TIpIdentifierTreeNode("", new TToken(text, false), s));
            }

            // Externally known functions are added as given, without AddCallMethod's duplicate
            // check.
            CallStack.AddRange(callStack);

            // Inhalt der Formel wird praeprozessiert
            String formula = Preprocess(text, out int nSkipchars, out int nSkipLines);

            try
            {
                // First pass: walks every token and parses only function headers, using statements
                // and constants. Calls, used files and constants are therefore known before any
                // body or statement refers to them.
                Scanner = new Scanner(formula, nSkipchars, nSkipLines, false, false);
                Scanner.IncludeComment = IncludeComment;
                // Filling the lookahead buffer, one NextSymbol per slot, leaves Token on the first
                // token of the text.
                for (int i = 0; i < LookaheadBuffer.Length; i++)
                    NextSymbol();
                while (Token.Type != TTokenType.syEndOfFile)
                {
                    if (Token.Type == TTokenType.syFunction)
                    {
                        ParseUserSpecificFunctionHeader(null);
                    }
                    else if (Token.Type == TTokenType.syUsing)
                    {
                        ParseUsingStatement();
                    }
                    else if (Token.Type == TTokenType.syConstStmt)
                    {
                        ParseConstantVariable();
                    }
                    else
                    {
                        NextSymbol();
                    }
                }

                // workaround, weil unbekannt ist, wie der Buffer und der Scanner sich verhalten
                Scanner = new Scanner(formula, nSkipchars, nSkipLines, false, false);
                // Second pass over a fresh scanner: parses function bodies in their own scopes and
                // meets using statements again. By then _usingPaths already holds every file from
                // the first pass.
                Scanner.IncludeComment = IncludeComment;
                for (int i = 0; i < LookaheadBuffer.Length; i++)
                    NextSymbol();
                while (Token.Type != TTokenType.syEndOfFile)
                {
                    if (Token.Type == TTokenType.syFunction)
                    {
                        ParseUserSpecificFunction();
                    }
                    else if (Token.Type == TTokenType.syUsing)
                    {
                        ParseUsingStatement();
                    }
                    else
                    {
                        NextSymbol();
                    }
                }


                

                // workaround, weil unbekannt ist, wie der Buffer und der Scanner sich verhalten
                formula = Preprocess(text, out nSkipchars, out nSkipLines);
                // Third pass: the statement list. Function definitions, using statements and
                // constants are met once more through ParseDeclaration. The duplicate checks on
                // call methods, using paths and constant lines keep them from being added twice or
                // rejected as redefinitions.
                Scanner = new Scanner(formula, nSkipchars, nSkipLines, false, false);
                Scanner.IncludeComment = IncludeComment;
                for (int i = 0; i < LookaheadBuffer.Length; i++)
                    NextSymbol();
                ParseStmtList();
            }
            catch (Parser.ESyntaxError ce)
            {
                // An ESyntaxError that ParseBlock, ParseStmtList and ParseStmt do not catch, which
                // is any error when CheckErrors is off, ends parsing. Its details are copied into
                // the result, which keeps the statements parsed so far.
                _parserResult.ErrNr = ce.ErrNr;
                _parserResult.ErrPos = ce.ErrPos;
                _parserResult.ErrDateTime = DateTime.Now;
                _parserResult.ErrLine = ce.ErrLine;
                _parserResult.ErrLen = ce.ErrLen;
                _parserResult.ErrText = ce.ErrText;
                _parserResult.SourcePath = sourcePath;
            }
            catch (Exception)
            {
                // Any other exception discards the partial result and returns a fresh one marked
                // ErrGeneric.
                _parserResult = new TExprParseResult();
                _parserResult.ErrNr = Parser.SyntaxErrors.ErrGeneric;
                _parserResult.SourcePath = sourcePath;
            }
            return _parserResult;
        }
        #endregion

        /// <summary>
        /// Copies the saved data to a new ParserResult object.
        /// This data is part of the FormulaEditor object and helps to maintain the used ressources in a expression/formula efficently.
        /// Also it helps to solve some dependences, to get info about a parsed formula.
        /// </summary>
        /// <returns></returns>
        public ParserResult CopyParserData()
        {
            // The lists are copied into new list objects but share their nodes with this parser;
            // Result is the same TExprParseResult object.
            ParserResult result = new ParserResult();
            result.FormulaId = this.FormulaId;
            result.CallStack = new List<TIpCallMethodNode>(CallStack);
            result.ErrorStack = new List<Parser.ESyntaxError>(ErrorStack);
            result.FunctionScopes = new List<FunctionScope<TIpTreeNode>>(FunctionScopes);
            
            // transform list to dictionary
            Dictionary<string, TIpTreeNode> globalAndLocalScope = new Dictionary<string, TIpTreeNode>();
            // Keying by name lets a later node overwrite an earlier one, so the dictionary holds
            // the last node created for each name.
            for (int i = 0; i < Variables.Count; i++)
            {
                globalAndLocalScope[Variables[i].Name] = Variables[i];
            }
            result.GlobalAndLocalScope = globalAndLocalScope;

            // clone global scope
            result.GlobalScope = new Dictionary<string, TIpTreeNode>();
            foreach (var key in GlobalScope.Symbols.Keys)
            {
                result.GlobalScope.Add(key, GlobalScope.Symbols[key]);
            }

            result.Result = ParseResult;
            result.StringList = new List<TIpIdentifierTreeNode>(StringList);
            result.FuncList = new List<TIpFuncTreeNode>(FuncList);
            result.Variables = new List<TIpTreeNode>(Variables);
            result.UserFuncs = new List<TIpUserFuncTreeNode>(UserFuncs);
            return result;
        }

        #region TExprParseResult
        /// <summary>
        /// Holds the results of a parsing a formula.
        /// </summary>
        public class TExprParseResult
        {
            #region Variables
            /// <summary>
            /// Top-level statements in source order, named after their first token. During function
            /// parsing, placeholder parameter entries are added here and removed again.
            /// </summary>
            private readonly List<Stmt> _statements = new List<Stmt>();
            /// <summary>
            /// First assignment for each name, at top level and in blocks outside function bodies,
            /// in order of appearance.
            /// </summary>
            private readonly List<Stmt> _variables = new List<Stmt>();

            private SyntaxErrors _errNr;
            private int _errPos;
            private int _errLine;
            private int _errLen;
            private string _errText;
            private string _sourcePath;
            #endregion

            #region Properties
            public SyntaxErrors ErrNr
            {
                get { return _errNr; }
                internal set { _errNr = value; }
            }

            public int ErrPos
            {
                get { return _errPos; }
                internal set { _errPos = value; }
            }

            public DateTime ErrDateTime { get; internal set; }

            public int ErrLine
            {
                get { return _errLine; }
                internal set { _errLine = value; }
            }

            public int ErrLen
            {
                get { return _errLen; }
                internal set {_errLen = value; }
            }

            public string ErrText
            {
                get { return _errText; }
                internal set { _errText = value; }
            }

            public string SourcePath
            {
                get { return _sourcePath; }
                internal set { _sourcePath = value; }
            }

            public List<Stmt> Statements
            {
                get { return _statements; }
            }

            public List<Stmt> Variables
            {
                get { return _variables; }
            }
            #endregion

            #region Methods
            /// <summary>
            /// string.Compare with ignoreCase true, so X and x match; the first statement with that
            /// name in source order wins.
            /// </summary>
            public TIpTreeNode GetTreeNodeType(string name)
            {
                foreach (var stmt in _statements)
                {
                    if (string.Compare(name, stmt.Name, true) == 0)
                    {
                        return stmt.Expr;
                    }
                }
                return null;
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// Table entry: from Pos onward, positions are shifted by Offset.
        /// </summary>
        private struct PosCorr
        {
            public readonly Int32 Pos;
            public readonly Int32 Offset;

            public PosCorr(Int32 pos, Int32 offset)
            {
                Pos = pos;
                Offset = offset;
            }
        }

        #region Exception types
        #region SyntaxErrors
        /// <summary>
        /// Error numbers used by ESyntaxError and by the result's ErrNr; ErrNo (0) means no error,
        /// and ErrNrToStr gives the message text for each value it handles.
        /// </summary>
        public enum SyntaxErrors
        {
            ErrNo = 0,
            ErrSyntax = 1,
            ErrUndefinedName = 2,
            ErrDuplicateName = 3,
            ErrInvalidName = 4,
            ErrUnknownFunc = 5,
            ErrTooManyArgs = 6,
            ErrTooFewArgs = 7,
            ErrInvalidChannel = 8,
            ErrGeneric = 10,
            ErrExpectedAssignment = 11,
            ErrExpectedLeftCurlyBracket = 12,
            ErrExpectedRightCurlyBracket = 13,
            ErrExpectedLeftParanthese = 14,
            ErrExpectedRightParanthese = 15,
            ErrExpectedString = 16,
            ErrExpectedNumber = 17,
            ErrExpectedTo = 18,
            ErrExpectedThen = 19,
            ErrExpectedNext = 20,
            ErrExpectedEndIf = 21,
            ErrExpectedLeftBracket = 22,
            ErrExpectedRightBracket = 23,
            ErrExpectedWhile = 24,
            ErrExpectedLoop = 25,
            ErrExpectedUntil = 26,
            ErrExpectedAs = 27,
            ErrWrongArgumentAmount = 28,
            ErrConstVarAlreadyDefined = 29,
            ErrCannotChangeConstVar = 30,
            ErrExpectedColon = 31,
            ErrExpectedIn = 32,
            ErrExpectedVariable = 33,
            ErrExpectedComma = 34,
            ErrExpectedEndTry = 35,
            // all erros from now will not be showed as syntax erros in the formula editor
            // instead it gets threw in eval step to show them as exceptions ++
            ErrCannotDefineConstVarInLocalScope = 40,
            ErrIntegrateNr = 101,
            ErrDifferentiateNr = 102,
            ErrIncompatibleArgs = 103,
            ErrFileNotFound = 104,
            ErrFileInvalidIndex = 105,
            ErrChannelNotActive = 106,
            ErrOnlyScalarValuesAllowed = 107,
            ErrDirectoryNotFound = 108,
            ErrNotSupportedFunction = 109,
            ErrNotSupportedInLE = 150
        }
        #endregion

        #region ESyntaxError
        /// <summary>
        /// Standardfehlerklasse bei nicht  spezifizierten Syntaxfehlern
        /// </summary>
        public class ESyntaxError : Exception
        {
            private readonly SyntaxErrors _errNr;
            private readonly Int32 _errPos;
            private readonly Int32 _errLen;
            private readonly Int32 _errLine;
            private readonly String _errText;
            private readonly String _sourcePath;

            /// <summary>
            /// Free-text error: the number is always ErrGeneric and the message is the given text.
            /// </summary>
            public ESyntaxError(String txt, Int32 pos, Int32 len, Int32 line, String sourcePath)
                : base("Syntax Error: " + txt)
            {
                ErrDateTime = DateTime.Now;
                _errNr = Parser.SyntaxErrors.ErrGeneric;
                _errPos = pos;
                _errLen = len;
                _errLine = line;
                _errText = txt;
                _sourcePath = sourcePath;
            }

            /// <summary>
            /// Numbered error. ErrText is the message for nr, followed by -&gt; and the additional
            /// text when one is given. The exception message holds only the numeric value, for
            /// example Syntax Error: 15 for ErrExpectedRightParanthese.
            /// </summary>
            public ESyntaxError(Parser.SyntaxErrors nr, String txt, Int32 pos, Int32 len, Int32 line, String sourcePath)
                : base("Syntax Error: " + ((Int32)nr).ToString())
            {
                ErrDateTime = DateTime.Now;
                _errNr = nr;
                _errPos = pos;
                _errLen = len;
                _errLine = line;
                _errText = string.IsNullOrEmpty(txt) ? ErrNrToStr(nr) : ErrNrToStr(nr) + " -> " + txt;
                _sourcePath = sourcePath;
            }

            /// <summary>
            /// Maps an error number to its text from the FormulaEditor properties; ErrNo maps to
            /// the empty string. ErrIntegrateNr, ErrDifferentiateNr, ErrIncompatibleArgs and
            /// ErrFileInvalidIndex have no case, so they make this method, and with it the numbered
            /// constructor, throw ArgumentOutOfRangeException.
            /// </summary>
            private static String ErrNrToStr(Parser.SyntaxErrors nr)
            {
                switch (nr)
                {
                    case Parser.SyntaxErrors.ErrNo:
                        return "";
                    
                    case Parser.SyntaxErrors.ErrSyntax:
                        return FormulaEditor.SyntaxError;
                    
                    case Parser.SyntaxErrors.ErrUndefinedName:
                        return FormulaEditor.UndefinedName;
                    
                    case Parser.SyntaxErrors.ErrDuplicateName:
                        return FormulaEditor.DuplicateName;
                    
                    case Parser.SyntaxErrors.ErrInvalidName:
                        return FormulaEditor.InvalidName;
                    
                    case Parser.SyntaxErrors.ErrUnknownFunc:
                        return FormulaEditor.UnknownFunction;
                    
                    case Parser.SyntaxErrors.ErrTooManyArgs:
                        return FormulaEditor.TooManyArguments;
                    
                    case Parser.SyntaxErrors.ErrTooFewArgs:
                        return FormulaEditor.TooFewArguments;
                    
                    case Parser.SyntaxErrors.ErrInvalidChannel:
                        return FormulaEditor.InvalidChannel;
                    
                    case Parser.SyntaxErrors.ErrGeneric:
                        return FormulaEditor.Error;
                    
                    case Parser.SyntaxErrors.ErrChannelNotActive:
                        return FormulaEditor.ChannelNotActive;
                    
                    case Parser.SyntaxErrors.ErrOnlyScalarValuesAllowed:
                        return FormulaEditor.OnlyScalarValuesAllowed;
                    
                    case Parser.SyntaxErrors.ErrFileNotFound:
                        return FormulaEditor.FileNotFound;
                   
                    case Parser.SyntaxErrors.ErrDirectoryNotFound:
                        return FormulaEditor.DirectoryNotFound;
                    
                    case Parser.SyntaxErrors.ErrExpectedAssignment:
                        return FormulaEditor.ExpectedAssignment;
                    
                    case Parser.SyntaxErrors.ErrExpectedLeftParanthese:
                        return FormulaEditor.ExpectedLeftParanthese;
                    
                    case Parser.SyntaxErrors.ErrExpectedRightParanthese:
                        return FormulaEditor.ExpectedRightParanthese;
                    
                    case Parser.SyntaxErrors.ErrExpectedLeftCurlyBracket:
                        return FormulaEditor.ExpectedLeftCurlyBracket;
                    
                    case Parser.SyntaxErrors.ErrExpectedRightCurlyBracket:
                        return FormulaEditor.ExpectedRightCurlyBracket;
                    
                    case Parser.SyntaxErrors.ErrExpectedLeftBracket:
                        return FormulaEditor.ExpectedLeftBracket;
                    
                    case Parser.SyntaxErrors.ErrExpectedRightBracket:
                        return FormulaEditor.ExpectedRightBracket;
                    
                    case Parser.SyntaxErrors.ErrExpectedString:
                        return FormulaEditor.ExpectedString;
                    
                    case Parser.SyntaxErrors.ErrExpectedNumber:
                        return FormulaEditor.ExpectedNumber;
                    
                    case Parser.SyntaxErrors.ErrExpectedTo:
                        return FormulaEditor.ExpectedTo;
                    
                    case Parser.SyntaxErrors.ErrExpectedThen:
                        return FormulaEditor.ExpectedThen;
                    
                    case Parser.SyntaxErrors.ErrExpectedEndIf:
                        return FormulaEditor.ExpectedEndIf;
                    
                    case Parser.SyntaxErrors.ErrExpectedNext:
                        return FormulaEditor.ExpectedNext;
                    
                    case Parser.SyntaxErrors.ErrExpectedWhile:
                        return FormulaEditor.ExpectedWhile;
                    
                    case Parser.SyntaxErrors.ErrExpectedLoop:
                        return FormulaEditor.ExpectedLoop;
                    
                    case Parser.SyntaxErrors.ErrExpectedUntil:
                        return FormulaEditor.ExpectedUntil;
                    
                    case Parser.SyntaxErrors.ErrExpectedAs:
                        return FormulaEditor.ExpectedAs;
                    
                    case Parser.SyntaxErrors.ErrExpectedColon:
                        return FormulaEditor.ExpectedColon;
                    
                    case Parser.SyntaxErrors.ErrExpectedIn:
                        return FormulaEditor.ExpectedIn;
                    
                    case Parser.SyntaxErrors.ErrExpectedVariable:
                        return FormulaEditor.ExpectedVariable;
                    
                    case Parser.SyntaxErrors.ErrExpectedComma:
                        return FormulaEditor.ExpectedComma;
                    
                    case Parser.SyntaxErrors.ErrExpectedEndTry:
                        return FormulaEditor.ExpectedEndTry;
                    
                    case Parser.SyntaxErrors.ErrWrongArgumentAmount:
                        return FormulaEditor.WrongArgumentAmount;
                    
                    case Parser.SyntaxErrors.ErrConstVarAlreadyDefined:
                        return FormulaEditor.ConstVarAlreadyDefined;
                    
                    case Parser.SyntaxErrors.ErrCannotChangeConstVar:
                        return FormulaEditor.CannotChangeConstVar;
                    
                    case Parser.SyntaxErrors.ErrCannotDefineConstVarInLocalScope:
                        return FormulaEditor.CannotDefineConstVarInLocalScope;
                    
                    case Parser.SyntaxErrors.ErrNotSupportedFunction:
                        return FormulaEditor.NotSupportedFunction;
                    
                    case Parser.SyntaxErrors.ErrNotSupportedInLE:
                        return FormulaEditor.NotSupportedInLE;

                    default:
                        throw new ArgumentOutOfRangeException("nr");
                }
            }

            public DateTime ErrDateTime { get; private set; }

            public SyntaxErrors ErrNr
            {
                get { return _errNr; }
            }

            public Int32 ErrPos
            {
                get { return _errPos; }
            }

            public Int32 ErrLen
            {
                get { return _errLen; }
            }

            public Int32 ErrLine
            {
                get { return _errLine; }
            }

            public String ErrText
            {
                get { return _errText; }
            }

            public String SourcePath
            {
                get { return _sourcePath; }
            }
        }
        #endregion

        #region EEvalError
        /// <summary>
        /// Error raised while a parsed formula is evaluated, carrying line, position, length and
        /// source file. ErrNr is always ErrGeneric, and the creation time is recorded.
        /// </summary>
        public class EEvalError : Exception
        {
            #region Variables
            private Parser.SyntaxErrors errNr;
            private Int32 errPos;
            private Int32 errLen;
            private String errTxt;
            private String _sourcePath = null; // source all filepath where the error has occuerd
            #endregion

            #region Constructor
            public EEvalError(String txt, Int32 lineNr, Int32 pos, Int32 len, String sourcePath) : this(txt, lineNr, pos, len, sourcePath, null)
            {
            }

            public EEvalError(String txt, Int32 lineNr, Int32 pos, Int32 len, String sourcePath, Exception innerException) : base(txt, innerException)
            {
                errNr = Parser.SyntaxErrors.ErrGeneric;
                LineNr = lineNr;
                errPos = pos;
                errLen = len;
                errTxt = txt;
                _sourcePath = sourcePath;
                DateTime = System.DateTime.Now;
            }
            #endregion

            #region Properties
            public SyntaxErrors ErrNr
            {
                get { return errNr; }
            }

            public Int32 LineNr { get; private set; }

            public Int32 ErrPos
            {
                get { return errPos; }
            }

            public Int32 ErrLen
            {
                get { return errLen; }
            }

            public String ErrTxt
            {
                get { return errTxt; }
            }

            public String SourcePath
            {
                get { return _sourcePath; }
            }

            public System.DateTime DateTime { get; private set; }
            #endregion
        }
        #endregion
        #endregion

        #region Stmt
        /// <summary>
        /// Pairs a statement name with its node. Expr is null for the placeholder parameter entries
        /// created by ParseUserSpecificFunctionHeader.
        /// </summary>
        public class Stmt
        {
            private readonly String _name;
            private readonly TIpTreeNode _expr;

            public Stmt(String name, TIpTreeNode expr)
            {
                _name = name;
                _expr = expr;
            }

            public String Name
            {
                get { return _name; }
            }

            public TIpTreeNode Expr
            {
                get { return _expr; }
            }
        }
        #endregion
    }
}
