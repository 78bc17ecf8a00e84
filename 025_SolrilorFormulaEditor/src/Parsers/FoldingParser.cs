/*
 * Scans formula text token by token to find foldable blocks and returns one BlockNode per matched
 * opener and closer. Each node holds the opener's start, the closer's end and a header text shown
 * when the block is collapsed. Region markers have their own stack, so they may cross code blocks;
 * all other kinds share one stack, so a closer pairs with the most recent open block of any kind.
 * Nodes are added when they close, so inner blocks come before outer ones, and blocks never closed
 * are dropped.
 */
using ICSharpCode.AvalonEdit.Document;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.FormulaEditor.Parsers
{
    public class FoldingParser : AbstractParser
    {
        /// <summary>
        /// Placeholder put into collapsed headers in place of the hidden body.
        /// </summary>
        private const String BlockCode = @"[...]";

        /// <summary>
        /// Open region nodes waiting for their end marker.
        /// </summary>
        private Stack<TIpBlockTreeNode> _regions = new Stack<TIpBlockTreeNode>();
        private Stack<TIpBlockTreeNode> _others = new Stack<TIpBlockTreeNode>();

        /// <summary>
        /// Tokens that end the search for an if statement's then keyword. Meeting one, including
        /// end of file, leaves it as the current token for the next call.
        /// </summary>
        TTokenType[] _tokenTypes = new[]
        {
            TTokenType.syRegion, TTokenType.syEndRegion, TTokenType.syDoStmt, TTokenType.syLoop, TTokenType.syIfStmt, TTokenType.syEndIfStmt
            , TTokenType.syForStmt, TTokenType.syNextStmt, TTokenType.syFunction, TTokenType.syEndFunction, TTokenType.syEndOfFile
        };

        public FoldingParser()
        {
        }

        public List<TIpBlockTreeNode> Parse(string text)
        {
            // Each call resets the scanner and both stacks, so nothing carries over from an
            // earlier parse.
            Scanner = new Scanner(text, 0, 0);
            _regions.Clear();
            _others.Clear();
            // Calls NextSymbol once per lookahead slot before the first token is inspected.
            for (int i = 0; i < LookaheadBuffer.Length; i++)
            {
                NextSymbol();
            }

            List<TIpBlockTreeNode> blockNodes = new List<TIpBlockTreeNode>();
            // Each ParseBlocks call advances at least one token, either in its finally block or,
            // when that step is skipped, inside the if or function branch, so this loop reaches
            // end of file.
            while (Token.Type != TTokenType.syEndOfFile)
            {
                ParseBlocks(text, blockNodes);
            }

            return blockNodes;
        }

        /// <summary>
        /// Handles the current token. An opener pushes a new node; a closer pops the latest node
        /// from its stack, sets its end and adds it to the list. Any other token is skipped.
        /// </summary>
        private void ParseBlocks(string text, List<TIpBlockTreeNode> collectBlockNodes)
        {
            // Set to false when a branch has already moved onto a token that still needs handling,
            // so the finally block does not step past it.
            bool skipSymbol = true;
            try
            {
                if (Token.Type == TTokenType.syRegion)
                {
                    // Push
                    TToken token = Token.Clone();
                    string tokenText = token.Text;
                    // The header is the marker text without its keyword, so "#region Setup" gives
                    // "Setup".
                    string regionName = tokenText.Replace("#region", "").Trim();
                    BlockNode node = new BlockNode(null, token, token.Start, -1, -1, -1, null);
                    node.HeaderCollapsed = regionName;
                    _regions.Push(node);
                }
                else if (Token.Type == TTokenType.syEndRegion)
                {
                    // Pop
                    TToken token = Token.Clone();
                    // With no open region, Pop throws; the catch below ignores it and the token is
                    // skipped.
                    TIpBlockTreeNode block = _regions.Pop();
                    block.EndBlock = token.End;
                    collectBlockNodes.Add(block);
                }
                else if (Token.Type == TTokenType.syDoStmt)
                {
                    // Push
                    TToken token = Token.Clone();
                    BlockNode node = new BlockNode(null, token, token.Start, -1, -1, -1, null);
                    // Check if until or while
                    if (Lookahead(2).Type == TTokenType.syUntil)
                    {
                        node.HeaderCollapsed = "do-until " + BlockCode;
                        _others.Push(node);
                    }
                    else if (Lookahead(2).Type == TTokenType.syWhileStmt)
                    {
                        node.HeaderCollapsed = "do-while " + BlockCode;
                        _others.Push(node);
                    }
                    else
                    {
                        node.HeaderCollapsed = "do-loop-while " + BlockCode;
                        _others.Push(node);
                    }
                }
                else if (Token.Type == TTokenType.syLoop)
                {
                    // Pop
                    TIpBlockTreeNode block = _others.Pop();
                    block.EndBlock = Token.End;
                    collectBlockNodes.Add(block);
                }
                else if (Token.Type == TTokenType.syIfStmt && Lookahead(2).Type != TTokenType.syLeftPar)
                {
                    // Push
                    TToken token = Token.Clone();
                    BlockNode node = new BlockNode(null, token, token.Start, -1, -1, -1, null);
                    // Reads forward to then or endif. A listed block token breaks out first with
                    // skipSymbol cleared, so that token is handled on the next call; endif is in
                    // the list too.
                    while (Token.Type != TTokenType.syThenStmt && Token.Type != TTokenType.syEndIfStmt)
                    {
                        this.NextSymbol();
                        if (_tokenTypes.Contains(Token.Type))
                        {
                            skipSymbol = false;
                            break;
                        }
                    }

                    string ifStmt = null;
                    // When then is found it stays current, and the finally block steps past it.
                    if (Token.Type == TTokenType.syThenStmt)
                    {
                        TToken thenToken = Token.Clone();
                        int start = token.End;
                        int end = thenToken.Start;
                        // The header uses the raw text between the end of the if token and the
                        // start of then. For example, "if x > 0 then" gives "x > 0" after
                        // trimming.
                        ifStmt = Substring(text, start, end);
                    }

                    if (!string.IsNullOrEmpty(ifStmt))
                    {
                        ifStmt = ifStmt.Trim();
                        node.HeaderCollapsed = "if " + ifStmt + " then " + BlockCode + " endif";
                    }
                    else
                    {
                        node.HeaderCollapsed = "if-statement " + BlockCode;
                    }
                    _others.Push(node);
                }
                else if (Token.Type == TTokenType.syEndIfStmt)
                {
                    // Pop
                    TIpBlockTreeNode block = _others.Pop();
                    block.EndBlock = Token.End;
                    collectBlockNodes.Add(block);
                }
                else if (Token.Type == TTokenType.syForStmt)
                {
                    // Check if For-Loop or For-Each-Loop
                    // Push
                    TToken token = Token.Clone();
                    BlockNode node = new BlockNode(null, token, token.Start, -1, -1, -1, null);
                    // An each token after for selects the for-each header.
                    if (Lookahead(2).Type == TTokenType.syEachStmt)
                    {
                        node.HeaderCollapsed = "for-each " + BlockCode;
                    }
                    else
                    {
                        node.HeaderCollapsed = "for-statement " + BlockCode;
                    }
                    _others.Push(node);
                }
                else if (Token.Type == TTokenType.syParForStmt)
                {
                    // Check if ParFor-Loop or ParFor-Each-Loop
                    // Push
                    TToken token = Token.Clone();
                    BlockNode node = new BlockNode(null, token, token.Start, -1, -1, -1, null);
                    if (Lookahead(2).Type == TTokenType.syEachStmt)
                    {
                        node.HeaderCollapsed = "parfor-each " + BlockCode;
                    }
                    else
                    {
                        node.HeaderCollapsed = "parfor-statement " + BlockCode;
                    }
                    _others.Push(node);
                }
                else if (Token.Type == TTokenType.syNextStmt)
                {
                    // Pop
                    TIpBlockTreeNode block = _others.Pop();
                    block.EndBlock = Token.End;
                    collectBlockNodes.Add(block);
                }
                else if (Token.Type == TTokenType.syLock)
                {
                    // Push
                    TToken token = Token.Clone();
                    BlockNode node = new BlockNode(null, token, token.Start, -1, -1, -1, null);
                    node.HeaderCollapsed = "Lock " + BlockCode;
                    _others.Push(node);
                }
                else if (Token.Type == TTokenType.syEndLock)
                {
                    // Pop
                    TIpBlockTreeNode block = _others.Pop();
                    block.EndBlock = Token.End;
                    collectBlockNodes.Add(block);
                }
                else if (Token.Type == TTokenType.syTry)
                {
                    // Push
                    TToken token = Token.Clone();
                    BlockNode node = new BlockNode(null, token, token.Start, -1, -1, -1, null);
                    node.HeaderCollapsed = "Try " + BlockCode + " EndTry";
                    _others.Push(node);
                }
                else if (Token.Type == TTokenType.syEndTry)
                {
                    // Pop
                    TIpBlockTreeNode block = _others.Pop();
                    block.EndBlock = Token.End;
                    collectBlockNodes.Add(block);
                }
                else if (Token.Type == TTokenType.syFunction)
                {
                    // Push
                    TToken token = Token.Clone();
                    BlockNode node = new BlockNode(null, token, token.Start, -1, -1, -1, null);
                    // Moves to the token after the keyword to read the function name.
                    this.NextSymbol();

                    // Function Ident
                    string ident = null;
                    if (Token.Type == TTokenType.syIdent)
                    {
                        ident = Token.Text;
                    }
                    else
                    {
                        // With no name, the current token is not consumed, so the next call
                        // handles it even if it opens or closes a block.
                        skipSymbol = false;
                    }

                    if (!string.IsNullOrEmpty(ident))
                    {
                        node.HeaderCollapsed = "Function " + ident + "() " + BlockCode;
                    }
                    else
                    {
                        node.HeaderCollapsed = "Function() " + BlockCode;
                    }
                    _others.Push(node);
                }
                else if (Token.Type == TTokenType.syEndFunction)
                {
                    // Pop
                    TIpBlockTreeNode block = _others.Pop();
                    block.EndBlock = Token.End;
                    collectBlockNodes.Add(block);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (skipSymbol)
                {
                    NextSymbol();
                }
            }
        }

        /// <summary>
        /// Returns the text from start up to, but not including, end. Empty comes back when either
        /// bound is outside the text or end is before start. For example, start 2 and end 7 give
        /// five characters.
        /// </summary>
        private string Substring(string text, int start, int end)
        {
            if (start < 0 || start >= text.Length)
            {
                return "";
            }

            if (end < 0 || end < start || end >= text.Length)
            {
                return "";
            }

            return text.Substring(start, end - start);
        }
    }
}
