/*
 * Splits a formula string into TToken objects with a character-driven state machine, one token per
 * Scan call. Scan reads from pos either forwards or, when RightToLeft is set, backwards from the
 * last character. It keeps the line counter in step with each '\n' it passes, and calls
 * ChangePosition whenever the character that ended a token belongs to the next one. '|' tokens are
 * always dropped, and whitespace and comments are dropped unless asked for. Each identifier
 * returned is then checked against keywords and references. MergedTokens collects scanned tokens
 * and reports their combined span and text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;
using Solrilor.DataSources;
using Solrilor.Interfaces.Application;
using Solrilor.Utils;

namespace Solrilor.FormulaEditor
{
    //
    //
    // Scanner
    //
    //

    /// <summary>
    /// Der Scanner liest aus der übergebenen Eingabe einzelne Tokens ein. Ein Token ist ein alphanumerisches Wort, ein Sonderzeichen
    /// (z.B. Komma) oder eine Ziffernfolge (Zahl).
    /// </summary>
    public class Scanner
    {

        /// <summary>
        /// Right to left, pos moves downwards and an index below 0 reads as end of text; left to
        /// right, an index past the last character does.
        /// </summary>
        private int pos;                  // Aktuelle Parse-Stelle innerhalb von <txt>
        /// <summary>
        /// 1-based line counter. It goes up on each '\n' read left to right and down on each '\n'
        /// read right to left; ChangePosition takes back the count of a '\n' it un-reads.
        /// </summary>
        private int line;
        readonly string txt;  // Eingabestring
        /// <summary>
        /// Once true it stays true: Scan only ever sets it, and only the constructor and the
        /// property setter put it back to false.
        /// </summary>
        bool _Assignment;                 // "=" wurde gescannt
        bool _RightToLeft;
        /// <summary>
        /// Set by ChangePosition in right-to-left mode so that the read loop skips its next
        /// position step once; left to right it is always cleared, because there ChangePosition
        /// moves pos back instead.
        /// </summary>
        bool _ChangeFlag = false;
        bool _DeactivateCommentar;        // ";" als Kommentar ausschalten
        bool _DeactivateBrkString;        // "[" und "]" werden nicht als String interpretiert
        bool _EnableLFToken;              // Scanner scannt auch Zeilenumbruch ("\n") als Token
        /// <summary>
        /// Letters gathered after '#' while Scan decides between #region and #endregion; set to
        /// null after each such token and recreated on the next letter.
        /// </summary>
        private StringBuilder _record = new StringBuilder();
        /// <summary>
        /// Matches lower-cased identifier text of the form ref followed by one or more digits, e.g.
        /// "Ref12", which becomes syReference without a ReferenceManager lookup.
        /// </summary>
        private Regex _refRegex = new Regex(@"^ref[0-9]+$");

        /// <summary>
        /// Konstruktor für den Scanner.
        /// </summary>
        public Scanner(String txt,          // Eingabestring, aus dem Tokens gelesen werden sollen
          int nSkipChars,      // Anzahl der Zeichen, die am Anfang des Eingabestrings übergangen werden
          int nSkipLines)
        {      // Auf diese Zeile gleich am Anfang des Eingabestrings starten
            this.txt = txt;
            this.pos = nSkipChars;
            // The line counter is not derived from nSkipChars: a caller that skips past one '\n'
            // must also pass nSkipLines 1, or every token line will be one too low.
            this.line = 1 + nSkipLines;
            this.Assignment = false;
            _RightToLeft = false;
            DeactivateCommentar = false;                                // Default erstmal auf false lasssen!!
            _EnableLFToken = false;
        }

        public Scanner(string txt, int nSkipChars, int nSkipLines, bool RightToLeft)
          : this(txt, nSkipChars, nSkipLines)
        {
            _RightToLeft = RightToLeft;
            // Right-to-left scanning starts at the last character and ignores nSkipChars; e.g. for
            // "a+b" the first Scan returns the identifier b.
            pos = RightToLeft ? txt.Length - 1 : nSkipChars;
        }

        public Scanner(string txt, int nSkipChars, int nSkipLines, bool RightToLeft, bool EnableCRToken)
          : this(txt, nSkipChars, nSkipLines, RightToLeft)
        {
            // The last argument turns on syLF tokens for '\n'; a '\r' is still scanned as
            // whitespace.
            _EnableLFToken = EnableCRToken;
        }

        public string Text
        {
            get { return txt; }
        }

        /// <summary>
        /// When true, ';' becomes a sySemicol token instead of starting a comment that runs to the
        /// line end.
        /// </summary>
        public bool DeactivateCommentar
        {
            get { return _DeactivateCommentar; }
            set { _DeactivateCommentar = value; }
        }

        /// <summary>
        /// When true, '[' becomes a single syLeftBrk token instead of opening a bracket string that
        /// ends at ']' or at the line end.
        /// </summary>
        public bool DeactivateBrkString
        {
            get { return _DeactivateBrkString; }
            set { _DeactivateBrkString = value; }
        }

        /// <summary>
        /// Scan sets this to true whenever it reads '=' and never clears it, so a caller that
        /// checks it per statement must reset it.
        /// </summary>
        public bool Assignment
        {
            get { return _Assignment; }
            set { _Assignment = value; }
        }

        /// <summary>
        /// When false, Scan drops comment tokens, and the line break that ends a comment is
        /// consumed with it; when true, comments are returned and the line break is left for the
        /// next Scan.
        /// </summary>
        public bool IncludeComment
        { get; set; }

        /// <summary>
        /// When false, runs of characters 1 to 32 are skipped instead of being returned as
        /// syWhiteSpace.
        /// </summary>
        public bool IncludeWhiteSpace
        { get; set; }

        /// <summary>
        /// Switching direction does not move pos: the next Scan reads from the same index in the
        /// new direction. A right-to-left scan pulls a past-the-end index back to the last
        /// character.
        /// </summary>
        public bool RightToLeft
        {
            get
            {
                return _RightToLeft;
            }
            set { _RightToLeft = value; }
        }

        /// <summary>
        /// Read-only; it can only be set through the five-argument constructor.
        /// </summary>
        public bool EnableLFToken
        {
            get
            {
                return _EnableLFToken;
            }
        }

        /// <summary>
        /// Moves the scan to any index and recomputes line by counting the '\n' before it, so token
        /// lines stay right after a jump.
        /// </summary>
        public void SetScanPosition(int pos)
        {
            this.pos = pos;
            line = GetLineFromPosition(pos);
        }

        int GetLineFromPosition(int pos)
        {
            int lineStartPos;
            return GetLineFromPosition(pos, out lineStartPos);
        }
        int GetLineFromPosition(int pos, out int lineStartPos)
        {
            int line = 1;
            lineStartPos = 0;     // Mit dem out Parameter wird die Stelle ermittelt, bis zu der alle bearbeittet wurden
            // um in der Anweisung dort weiter parsen zu können
            for (int len = 0; len < txt.Length; len++)
            {
                // The character at pos itself is not counted, so a pos that sits on a '\n' still
                // reports the line that this '\n' ends.
                if (len == pos) break;

                if (txt[len] == 10)
                {
                    line++;
                    lineStartPos = len + 1;
                }
            }
            return line;
        }

        /// <summary>
        /// Scannt ein Token aus dem Eingabestring und gibt es zurueck. Die Parse-Positionsvariable <pos> wird entsprechend
        /// der Laenge des gescannten Tokens erhoeht. Ist das Ende des Eingabestrings erreicht, wird immer ein Token
        /// vom Typ <syEndOfFile> zurueckgegeben.
        /// </summary>
        public TToken Scan()
        {
            bool isComplexNumber = false;
            // One token object serves every pass of the outer loop; skipped whitespace, comment
            // and '|' tokens just have their fields overwritten by the next pass.
            TToken token = new TToken(txt, this.RightToLeft);

            // Each pass scans one token; passes repeat while the token found is of a kind that is
            // filtered out.
            while (true)
            {
                int state = 0;
                token.Type = TTokenType.syNoToken;

                // Clamping happens only on the side where scanning starts. A right-to-left scan
                // begun past the end reads the last character, and running off the far side is
                // left to read as end of text.
                if (RightToLeft && pos >= txt.Length)
                    pos = txt.Length - 1;

                if (!RightToLeft && pos < 0)
                    pos = 0;

                token.Start = pos;

                while (token.Type == TTokenType.syNoToken)
                {
                    char kar;

                    // Out-of-range indexes read as (char)0, which state 0 turns into syEndOfFile
                    // and the other states treat as a terminator; a NUL character inside the text
                    // is read the same way.
                    if (RightToLeft)
                        kar = (pos < 0) ? (char)0 : txt[pos];
                    else
                        kar = (pos > txt.Length - 1) ? (char)0 : txt[pos];

                    // The line is adjusted as soon as a '\n' is read, before the state decides
                    // whether it belongs to the token; if the state hands it back, ChangePosition
                    // undoes the count.
                    if (kar == '\r' || kar == '\n')
                    {
                        if (kar == '\n')
                        {
                            if (!RightToLeft)
                                line++;
                            else
                                line--;
                        }
                    }

                    // State 0 picks a token kind from the first character. Single-character tokens
                    // finish at once; longer ones move to a state that consumes characters until
                    // one does not fit.
                    switch (state)
                    {
                        case 0:
                            if (kar == (char)0)
                            {
                                token.Type = TTokenType.syEndOfFile;
                            }
                            else if (EnableLFToken && kar == '\n')
                            {
                                token.Type = TTokenType.syLF;
                            }
                            else if ((kar >= 1) && (kar <= 32))
                            {
                                state = 1;
                            }
                            else if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 2;
                            }
                            else if ((kar == 'c') || (kar == 'C'))
                            {
                                state = 14;
                            }
                            else if (((kar >= 'a') && (kar <= 'z')) || ((kar >= 'A') && (kar <= 'Z')) || ((kar == '_')))
                            {  // Identifier . "x" für LaTEX-Variablen war bisher Reserved 
                                state = 8;
                            }
                            else if (kar == '"')
                            {  // Chn-Identifier
                                state = 13;
                            }
                            else if (kar == '(')
                            {
                                token.Type = TTokenType.syLeftPar;
                            }
                            else if (kar == ')')
                            {
                                token.Type = TTokenType.syRightPar;
                            }
                            else if (kar == '[')
                            {
                                // Bracket strings are recognised only while DeactivateBrkString is
                                // false.
                                if (!DeactivateBrkString)
                                    state = 9;
                                else
                                    token.Type = TTokenType.syLeftBrk;
                            }
                            else if (kar == ']')
                            {
                                token.Type = TTokenType.syRightBrk;
                            }
                            else if (kar == '{')
                            {
                                token.Type = TTokenType.syLeftCurlyBrk;
                            }
                            else if (kar == '}')
                            {
                                token.Type = TTokenType.syRightCurlyBrk;
                            }
                            else if (kar == ',')
                            {
                                token.Type = TTokenType.syComma;
                            }
                            else if (kar == ';')
                            {
                                if (!DeactivateCommentar)
                                    state = 12;         // Kommentar
                                else
                                    token.Type = TTokenType.sySemicol;
                            }
                            else if (kar == '=')
                            {
                                this.Assignment = true;
                                token.Type = TTokenType.syAssignment;
                            }
                            else if (kar == '+')
                            {
                                state = 0;             //erstmal ausgeschaltet state = 0
                                // '+' and '-' always stand alone, so a sign is never part of a
                                // number: "-3" scans as syMinus followed by syNumber.
                                token.Type = TTokenType.syPlus;
                            }
                            else if (kar == '-')
                            {
                                state = 0;             //erstmal ausgeschaltet state = 0
                                token.Type = TTokenType.syMinus;
                            }
                            else if (kar == '*')
                            {
                                token.Type = TTokenType.syMul;
                            }
                            else if (kar == '/')
                            {
                                token.Type = TTokenType.syDiv;
                            }
                            else if (kar == '%')
                            {
                                token.Type = TTokenType.syModulo;
                            }
                            else if (kar == '^')
                            {
                                token.Type = TTokenType.syPower;
                            }
                            else if (kar == '.')
                            {
                                token.Type = TTokenType.syPeriod;
                            }
                            else if (kar == ':')
                            {
                                token.Type = TTokenType.syColon;
                            }
                            else if (kar == '<')
                            {
                                token.Type = TTokenType.syLeftAngleBrk;
                            }
                            else if (kar == '>')
                            {
                                token.Type = TTokenType.syRightAngleBrk;
                            }
                            else if (kar == '|')
                            {
                                token.Type = TTokenType.sySplit;
                            }
                            else if (kar == '!')
                            {
                                token.Type = TTokenType.syExclamationMark;
                            }
                            else if (kar == '&')
                            {
                                token.Type = TTokenType.syAmp;
                            }
                            else if (kar == '@')
                            {
                                token.Type = TTokenType.syAtSign;
                            }
                            else if (kar == (char)39) // '
                            {
                                token.Type = TTokenType.syMarker;
                            }
                            else if (kar == '#')
                            {              // Erkennung von #region oder #endregion
                                state = 22;
                            }
                            else
                            {
                                // Any other character becomes a one-character syError token; it is
                                // consumed, so the next Scan continues after it.
                                token.Type = TTokenType.syError;
                            }
                            break;

                        case 1:
                            // The first character outside 1 to 32 ends the run and is handed back
                            // with ChangePosition, so it starts the next token.
                            if ((kar >= '\x01') && (kar <= '\x20'))
                            {
                                state = 1;
                            }
                            else
                            {
                                ChangePosition();
                                token.Type = TTokenType.syWhiteSpace;
                            }
                            break;

                        // Number states: 2 integer digits, 3 just after '.', 4 fraction digits, 5
                        // just after 'e'/'E', 6 after the exponent sign, 7 exponent digits.
                        // Example "1.5e-3i": 1→2, .→3, 5→4, e→5, -→6, 3→7, and the i ends a
                        // syComplexNumber that includes it. A trailing 'i' or 'j' is consumed; any
                        // other character that does not fit is handed back.
                        case 2:
                            if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 2;
                            }
                            else if (kar == '.')
                            {
                                state = 3;
                            }
                            else if (kar == 'e' || kar == 'E')
                            {
                                state = 5;
                            }
                            else if (kar == 'i' || kar == 'j')
                            {
                                token.Type = TTokenType.syComplexNumber;
                            }
                            else
                            {
                                ChangePosition();
                                token.Type = TTokenType.syNumber;
                            }
                            break;

                        // A '.' must be followed by a digit. "1." followed by anything else is
                        // syError, and that character is consumed into the error token.
                        case 3:
                            if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 4;
                            }
                            else
                            {
                                token.Type = TTokenType.syError;
                            }
                            break;

                        case 4:
                            if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 4;
                            }
                            else if (kar == 'e' || kar == 'E')
                            {
                                state = 5;
                            }
                            else if (kar == 'i' || kar == 'j')
                            {
                                token.Type = TTokenType.syComplexNumber;
                            }
                            else
                            {
                                ChangePosition();
                                token.Type = TTokenType.syNumber;
                            }
                            break;

                        // After 'e' only a digit or a single sign may follow; e.g. "2ex" gives
                        // syError with the x consumed.
                        case 5:
                            if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 7;
                            }
                            else if ((kar == '+') || (kar == '-'))
                            {
                                state = 6;
                            }
                            else
                            {
                                token.Type = TTokenType.syError;
                            }
                            break;

                        case 6:
                            if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 7;
                            }
                            else
                            {
                                token.Type = TTokenType.syError;
                            }
                            break;

                        case 7:
                            if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 7;
                            }
                            else if (kar == 'i' || kar == 'j')
                            {
                                token.Type = TTokenType.syComplexNumber;
                            }
                            else
                            {
                                ChangePosition();
                                token.Type = TTokenType.syNumber;
                            }
                            break;

                        // Letters, digits and '_' extend the identifier. A '$' ends it and belongs
                        // to it, so "x$" is a single token; any other character is handed back.
                        case 8:
                            if (((kar >= 'a') && (kar <= 'z')) || ((kar >= 'A') && (kar <= 'Z')) ||
                              (kar == '_') || ((kar >= '0') && (kar <= '9')))
                            {
                                isComplexNumber = false;
                                state = 8;
                            }
                            else if (kar == '$')
                            {
                                isComplexNumber = false;
                                token.Type = TTokenType.syIdent;
                            }
                            else
                            {                           // Feststellen, ob im ungünstigsten Fall 
                                ChangePosition();             // ein Komplexwert 1i erkannte wurde. 
                                if (isComplexNumber)
                                {                          // (Identifier nach Zahl kann Komplexwert sein)
                                    token.Type = TTokenType.syComplexNumber;
                                }
                                else
                                    token.Type = TTokenType.syIdent;
                            }
                            break;

                        case 9:
                            // A bracket string is one syString token that includes both brackets.
                            // A line end or end of text before ']' ends the string there, and the
                            // line break is left unconsumed.
                            if (kar == (char)0 || kar == 10 || kar == 13)
                            {
                                ChangePosition();
                                token.Type = TTokenType.syString;
                            }
                            else if (kar == ']')
                            {
                                token.Type = TTokenType.syString;
                            }
                            else
                            {
                                state = 9;
                            }
                            break;

                        case 12:                              // Kommentar
                            // The comment runs from ';' to the line end. The terminator is handed
                            // back only when IncludeComment is set. Otherwise the line break is
                            // consumed with the discarded comment, so no syLF token is produced
                            // for it even with EnableLFToken.
                            if (kar == (char)0 || kar == 10 || kar == 13)
                            {
                                if (this.IncludeComment)
                                {
                                    ChangePosition();
                                }
                                token.Type = TTokenType.syComment;
                            }
                            else
                            {
                                state = 12;
                            }
                            break;

                        case 13:                              // " Literale
                            // A quoted literal must close on the same line. Reaching a line end or
                            // end of text first gives syError, and the terminator is left
                            // unconsumed.
                            if (kar == (char)0 || kar == 10 || kar == 13)
                            {
                                ChangePosition();
                                token.Type = TTokenType.syError;
                            }
                            else if (kar == '"')
                            {
                                state = 24;                   // " String wurde gelesen, Auf C für Char-Test prüfen
                            }
                            else
                            {
                                state = 13;                   // sonstige Characters
                            }
                            break;

                        case 25:                              // " Literale
                            if (kar == (char)0 || kar == 10 || kar == 13)
                            {
                                ChangePosition();
                                token.Type = TTokenType.syError;
                            }
                            else
                            {
                                state = 13;
                            }
                            break;

                        case 24:                              // Char-String prüfung
                            // An uppercase 'C' right after the closing quote makes the literal a
                            // syChar token, e.g. "x"C. Any other character is handed back and the
                            // literal is a syString.
                            if (kar == (char)67)
                            {                    // vorher " "C
                                token.Type = TTokenType.syChar;
                            }
                            else
                            {                           // Kein " "C
                                token.Type = TTokenType.syString;
                                ChangePosition();
                            }
                            break;

                        // Only "c" has been read so far. A digit continues the syChn shape, a
                        // letter or '_' makes an ordinary identifier, and anything else ends the
                        // identifier "c" on its own.
                        case 14:
                            if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 15;
                            }
                            else if (((kar >= 'a') && (kar <= 'z')) || ((kar >= 'A') && (kar <= 'Z')) ||
                                      (kar == '_') || ((kar >= '0') && (kar <= '9')))
                            {
                                state = 8;
                            }
                            else
                            {
                                ChangePosition();
                                token.Type = TTokenType.syIdent;
                            }
                            break;

                        // After c and digits, a letter moves on to state 16 and '_' falls back to
                        // identifier scanning. Anything else ends an identifier such as "c12".
                        case 15:
                            if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 15;
                            }
                            else if ((kar >= 'a' && kar <= 'z') || (kar >= 'A' && kar <= 'Z'))
                            {
                                state = 16;
                            }
                            else if (((kar >= 'a') && (kar <= 'z')) || ((kar >= 'A') && (kar <= 'Z')) ||
                                      (kar == '_') || ((kar >= '0') && (kar <= '9')))
                            {
                                state = 8;
                            }
                            else
                            {
                                ChangePosition();
                                token.Type = TTokenType.syIdent;
                            }
                            break;

                        // After c, digits and a letter, a digit is required for syChn; e.g.
                        // "c12ab" becomes an ordinary identifier.
                        case 16:
                            if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 19;
                            }
                            else if (((kar >= 'a') && (kar <= 'z')) || ((kar >= 'A') && (kar <= 'Z')) ||
                                      (kar == '_') || ((kar >= '0') && (kar <= '9')))
                            {
                                state = 8;
                            }
                            else
                            {
                                ChangePosition();
                                token.Type = TTokenType.syIdent;
                            }
                            break;

                        // Letters, digits and '_' extend the token, and '.' starts an optional
                        // suffix. Example "c12a3.x": c→14, 1→15, 2→15, a→16, 3→19, .→20, x→21, and
                        // the next non-name character ends a syChn covering all seven characters.
                        case 19:
                            if (kar == '.')
                            {
                                state = 20;
                            }
                            else if (((kar >= 'a') && (kar <= 'z')) || ((kar >= 'A') && (kar <= 'Z')) ||
                                      (kar == '_') || ((kar >= '0') && (kar <= '9')))
                            {
                                state = 19;
                            }
                            else
                            {
                                ChangePosition();
                                token.Type = TTokenType.syChn;
                            }
                            break;

                        // A '.' must be followed by a letter, digit or '_'; otherwise the token is
                        // syError and the offending character is consumed.
                        case 20:
                            if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 21;
                            }
                            else if (((kar >= 'a') && (kar <= 'z')) || ((kar >= 'A') && (kar <= 'Z')) ||
                                      (kar == '_') || ((kar >= '0') && (kar <= '9')))
                            {
                                state = 21;
                            }
                            else
                            {
                                token.Type = TTokenType.syError;
                            }
                            break;

                        case 21:
                            if ((kar >= '0') && (kar <= '9'))
                            {
                                state = 21;
                            }
                            else if (((kar >= 'a') && (kar <= 'z')) || ((kar >= 'A') && (kar <= 'Z')) ||
                                      (kar == '_') || ((kar >= '0') && (kar <= '9')))
                            {
                                state = 21;
                            }
                            else
                            {
                                ChangePosition();
                                token.Type = TTokenType.syChn;
                            }
                            break;
                        case 22:                              // Erkennung von #region bzw. #endregion
                            // Repeated '#' are skipped and letters are collected, compared without
                            // regard to case. "#region" followed by a space moves to state 23, and
                            // "#region" followed directly by a line end is syError. "#endregion"
                            // ends at the first non-letter, which is handed back; any other word
                            // is syError.
                            if (kar == '#')
                            {
                                state = 22;
                            }
                            else
                                if ((kar >= 'a') && (kar <= 'z') || (kar >= 'A') && (kar <= 'Z'))
                            {
                                // _record is null after each finished region token, so it is
                                // recreated on the first letter.
                                if (_record == null)
                                    _record = new StringBuilder();
                                _record.Append(kar);
                                state = 22;
                            }
                            else if (Convert.ToString(_record).ToLower().Equals("region") && kar == ' ')
                            {
                                state = 23;
                            }
                            else if (Convert.ToString(_record).ToLower().Equals("endregion"))
                            {
                                ChangePosition();
                                token.Type = TTokenType.syEndRegion;
                                _record = null;
                            }
                            else
                            {
                                _record = null;
                                token.Type = TTokenType.syError;
                            }
                            break;
                        case 23:                                 // Regionenbezeichner scannen
                            // The region token covers "#region" and the rest of its line, stopping
                            // before the line break.
                            if (kar == (char)0 || kar == 10 || kar == 13)
                            {
                                ChangePosition();
                                token.Type = TTokenType.syRegion;
                                _record = null;
                            }
                            else
                            {
                                state = 23;
                            }
                            break;

                        default:
                            throw new System.InvalidOperationException();
                    }  // switch

                    // Left to right, pos always steps forward here, and ChangePosition has already
                    // moved it back one so that the handed-back character is read again. Right to
                    // left, ChangePosition leaves pos in place and sets _ChangeFlag, which cancels
                    // this one step instead.
                    if (!RightToLeft || !_ChangeFlag)
                        pos = (!RightToLeft) ? pos + 1 : pos - 1;
                    else
                        _ChangeFlag = false;

                }  // while token not found

                // Last is the index of the token's final character, one step behind pos. Example,
                // left to right on "ab+": a and b move pos to 2, '+' is handed back so pos stays
                // 2, and Last is 1. Right to left, Last is the leftmost index and is lower than
                // Start.
                token.Last = (!RightToLeft) ? pos - 1 : pos + 1;

                if (!IncludeWhiteSpace)
                {
                    if (token.Type == TTokenType.syWhiteSpace)
                        continue;
                }

                if (!IncludeComment)
                {
                    if (token.Type == TTokenType.syComment)
                        continue;
                }

                // '|' tokens are dropped whatever the Include settings are.
                if (token.Type == TTokenType.sySplit)
                    continue;

                break;
            }

            // Line is the counter after the token was read, normally the line of its last
            // character; left to right, a syLF token reports the line that follows its break.
            token.Line = line;

            // Runs after filtering, so only tokens actually returned are reclassified.
            CheckForReservedKeyword(token);

            return token;
        }


        /// <summary>
        /// Must be called while pos still points at the character just read, i.e. before the step
        /// at the end of the read loop, or a different character would be handed back.
        /// </summary>
        void ChangePosition()
        {
            // The '\n' un-read here is counted again when it is read next.
            if (pos >= 0 && pos < txt.Length && txt[pos] == '\n')
                line += (!RightToLeft) ? -1 : 1;
            pos = (!RightToLeft) ? pos - 1 : pos;
            _ChangeFlag = ((!RightToLeft)) ? false : true;
        }

        /// <summary>
        /// Reclassifies syIdent tokens only. A keyword match that ignores case sets the statement
        /// type and stops. Otherwise, text of the form ref plus digits, or any name that
        /// ReferenceManager finds, becomes syReference.
        /// </summary>
        private void CheckForReservedKeyword(TToken token)
        {
            if (token.Type == TTokenType.syIdent)
            {
                string value = token.Text.ToLower();

                switch (value)
                {
                    case "for":
                        token.Type = TTokenType.syForStmt;
                        return;

                    case "each":
                        token.Type = TTokenType.syEachStmt;
                        return;

                    case "in":
                        token.Type = TTokenType.syInStmt;
                        return;

                    case "parfor":
                        token.Type = TTokenType.syParForStmt;
                        return;

                    case "to":
                        token.Type = TTokenType.syToStmt;
                        return;

                    case "as":
                        token.Type = TTokenType.syAsStmt;
                        return;

                    case "step":
                        token.Type = TTokenType.syForStep;
                        return;

                    case "next":
                        token.Type = TTokenType.syNextStmt;
                        return;

                    case "exitloop":
                        token.Type = TTokenType.syExitLoopStmt;
                        return;

                    case "if":
                        token.Type = TTokenType.syIfStmt;
                        return;

                    case "then":
                        token.Type = TTokenType.syThenStmt;
                        return;

                    case "elseif":
                        token.Type = TTokenType.syElseIfStmt;
                        return;

                    case "else":
                        token.Type = TTokenType.syElseStmt;
                        return;

                    case "endif":
                        token.Type = TTokenType.syEndIfStmt;
                        return;

                    case "break":
                        token.Type = TTokenType.syBreakStmt;
                        return;

                    case "while":
                        token.Type = TTokenType.syWhileStmt;
                        return;

                    case "do":
                        token.Type = TTokenType.syDoStmt;
                        return;

                    case "until":
                        token.Type = TTokenType.syUntil;
                        return;
                    case "loop":
                        token.Type = TTokenType.syLoop;
                        return;

                    case "using":
                        token.Type = TTokenType.syUsing;
                        return;

                    case "function":
                        token.Type = TTokenType.syFunction;
                        return;

                    case "endfunction":
                        token.Type = TTokenType.syEndFunction;
                        return;

                    case "endformula":
                        token.Type = TTokenType.syEndFormula;
                        return;

                    case "lock":
                        token.Type = TTokenType.syLock;
                        return;

                    case "endlock":
                        token.Type = TTokenType.syEndLock;
                        return;

                    case "and":
                        token.Type = TTokenType.syAndStmt;
                        return;

                    case "or":
                        token.Type = TTokenType.syOrStmt;
                        return;

                    case "not":
                        token.Type = TTokenType.syNotStmt;
                        return;

                    case "const":
                        token.Type = TTokenType.syConstStmt;
                        return;

                    // The bare words region and endregion map to the same types as the '#' forms.
                    case "region":
                        token.Type = TTokenType.syRegion;
                        return;
                    case "endregion":
                        token.Type = TTokenType.syEndRegion;
                        return;

                    case "try":
                        token.Type = TTokenType.syTry;
                        return;
                    case "catch":
                        token.Type = TTokenType.syCatch;
                        return;
                    case "endtry":
                        token.Type = TTokenType.syEndTry;
                        return;
                }

                // The text is lower-cased first, so "REF7" matches as well.
                Match results = _refRegex.Match(token.Text.ToLower());
                if (results.Success)
                {
                    token.Type = TTokenType.syReference;
                    return;
                }

                // The lookup uses the text in its original case. Every identifier that is neither
                // a keyword nor refN costs one lookup in the shared ReferenceManager instance.
                IReferenceObject refItem = ReferenceManager.Instance.FindReference(token.Text);
                if (refItem != null)
                    token.Type = TTokenType.syReference;
            }
        }

    }

    //
    //
    // MergedTokens
    //
    //
    public class MergedTokens
    {
        /// <summary>
        /// _TokenStart is the Start of the first token added and _TokenEnd the End of the most
        /// recent one; both stay 0 while the list is empty.
        /// </summary>
        private int _TokenStart;
        private int _TokenEnd;

        public MergedTokens()
        {

        }

        /// <summary>
        /// The span is taken from the first and the latest token added, without checking order or
        /// gaps, so tokens should be added in text order.
        /// </summary>
        public void AddToken(TToken token)
        {
            if (list.Count == 0)
                _TokenStart = token.Start;

            _TokenEnd = token.End;

            list.Add(token);
        }

        [SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength", Justification = "<Ausstehend>")]
        public override string ToString()
        {
            // Token texts are joined with nothing between them, so whitespace appears only if
            // whitespace tokens were added; an empty list gives an empty string.
            StringBuilder sb = new StringBuilder();

            foreach (TToken token in list)
            {
                sb.Append(token.Text);
            }

            return sb.ToString();
        }
        List<TToken> list = new List<TToken>();

        public int TokenStart
        {
            get { return _TokenStart; }
        }

        public int TokenEnd
        {
            get { return _TokenEnd; }
        }
    }
}
