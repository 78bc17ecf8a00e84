/*
 * Represents one line of the auto-sequence text format as a command, its raw parameter text and a
 * list of parsed arguments, and parses such lines with a grammar built from pattern combinators.
 * ParseCmd runs the grammar. The first capture carries the command value, and the second, when
 * present, supplies Par as its text and Args from the values of its direct sub-captures. TryParse,
 * Parse and ParseFromString differ only in how they report a line that does not match. Equality
 * and hashing use the command and Par and ignore Args.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Solrilor.Mathematic;

namespace Solrilor.MeasurementFlowControl.AutoSequence
{
    /// <summary>
    /// Records a command of the TAS. The command records consists of the command enumeration (cf. <see cref="TAutoSeqCmd"/>), the parameter string and a list of parsed args.
    /// </summary>
    public class TASRec : IEquatable<TASRec>
    {
        private TAutoSeqCmd command;
        private string par;
        private List<object> args = new List<object>();

        /// <summary>
        /// An empty command record.
        /// </summary>
        public static readonly TASRec Empty = new TASRec(TAutoSeqCmd.AutoSequenceEmpty);

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="cmd">The actual command</param>
        public TASRec(TAutoSeqCmd cmd)
        {
            command = cmd;
            par = "";
        }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="cmd">The actual command</param>
        /// <param name="par">The unparsed parameter string</param>
        /// <param name="args">The parsed args</param>
        public TASRec(TAutoSeqCmd cmd, string par, IEnumerable<object> args)
        {
            command = cmd;
            this.par = par;
            this.args.AddRange(args);
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public TAutoSeqCmd Command
        {
            get { return command; }
        }

        /// <summary>
        /// Gets the unparsed parameters.
        /// </summary>
        public string Par
        {
            get { return par; }
        }

        /// <summary>
        /// Gets a list with the parsed arguments.
        /// </summary>
        public IList<object> Args
        {
            get { return args; }
        }

        public override int GetHashCode()
        {
            return command.GetHashCode() ^ par.GetHashCode();
        }

        public bool Equals(TASRec other)
        {
            if (this == (object)other) return true;
            if ((object)other == null) return false;
            if (command != other.command) return false;
            if (par != other.par) return false;
            return true;
        }

        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            return Equals(obj as TASRec);
        }

        public static bool operator ==(TASRec lhs, TASRec rhs)
        {
            if (((object)lhs) == null) return ((object)rhs) == null;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(TASRec lhs, TASRec rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Converts this record to the command string.
        /// </summary>
        /// <returns>A string representing the command record.</returns>
        public override string ToString()
        {
            // A comment is written in its semicolon form. Every other command is written as its
            // keyword text, a space and the raw parameter, so a command without parameters ends in
            // a space.
            if (command == TAutoSeqCmd.AutoSequenceComment)
                return ";" + par;
            else
                return AutoSeq0.AutoSequenceCmdStr[(int)command] + " " + par;
        }

        /// <summary>
        /// Parses the given string in TAS-format.
        /// </summary>
        /// <param name="s">String in TAS-format as on...</param>
        /// <param name="r">A command record. In case of an error this is empty.</param>
        /// <returns><c>true</c> if the string could be parsed, otherwise <c>false</c>.</returns>
        public static bool TryParse(string s, out TASRec r)
        {
            // ParseCmd returns null when the grammar does not match the line.
            r = ParseCmd(s);
            if (r != null)
                return true;
            else
            {
                r = TASRec.Empty;
                return false;
            }
        }

        /// <summary>
        /// Like TryParse but fails loudly with an exception.
        /// </summary>
        /// <param name="s">String in TAS-format as on...</param>
        /// <returns>A command record.</returns>
        /// <exception cref="FormatException">Thrown in case of a parsing error.</exception>
        public static TASRec Parse(string s)
        {
            TASRec r;
            if (!TASRec.TryParse(s, out r))
                throw new FormatException();
            return r;
        }

        /// <summary>
        /// Convenience method for getting a command record.
        /// 
        /// </summary>
        /// <param name="s">String in TAS-format as on...</param>
        /// <returns>The command record or <see cref="Empty"/> if the string could not be...</returns>
        public static TASRec ParseFromString(string s)
        {
            TASRec r;
            return TASRec.TryParse(s, out r) ? r : TASRec.Empty;
        }

        /// <summary>
        /// eps is used below only to attach values such as the command through a capture; spc is
        /// used for optional runs of whitespace.
        /// </summary>
        private static readonly Pattern any = new Any(1);
        private static readonly Pattern eps = new Any(0);
        private static readonly Pattern space = new CharSet(c => Char.IsWhiteSpace(c));
        private static readonly Pattern spc = TASRec.space['*'];

        /// <summary>
        /// Built on first access and reused for every later parse.
        /// </summary>
        public static Pattern CmdParser
        {
            get
            {
                if (cmdParser == null)
                    cmdParser = GetParser();
                return cmdParser;
            }
        }

        /// <summary>
        /// Each word of the command's keyword text is matched case-insensitively, with optional
        /// whitespace around and between words. A final empty capture, whose value is the command
        /// itself, becomes the first capture that ParseCmd reads.
        /// </summary>
        private static Pattern Cmd(TAutoSeqCmd command)
        {
            string orig = AutoSeq0.AutoSequenceCmdStr[(int)command];
            string[] parts = orig.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<Pattern> ss = new List<Pattern>();
            ss.Add(spc);
            foreach (string s in parts)
            {
                Literal lit = new Literal(s);
                lit.CaseInsensitive = true;
                ss.Add(lit);
                ss.Add(spc);
            }
            ss.Add(eps.C(c => command));
            return new Sequence(ss);
        }

        private static Pattern L(string s)
        {
            Literal l = new Literal(s);
            l.CaseInsensitive = true;
            return l;
        }

        /// <summary>
        /// The capture wrapped around p becomes the second capture: its text is Par and its nested
        /// captures become Args.
        /// </summary>
        private static Pattern _Args(Pattern p)
        {
            return TASRec.spc & p.C();
        }

        private static Pattern GetParser()
        {
            //captures
            Pattern voidcap = eps.C(c => null);
            //basic patterns
            Pattern dgt = new CharSet('0', '9');
            Pattern quote = new CharSet("\"");
            Pattern comma = new CharSet(",");
            Pattern quotedString = quote & ((!quote & any) | (quote & quote).S("\""))['*'].C(Capture.Substitute) & quote; //"Hello ""world"""
            // string0 is a bare token with no comma or whitespace. string1 may contain inner
            // spaces but stops at a comma or at trailing whitespace before the end of the line.
            Pattern string0 = (!(comma | space) & any)['+'].C();
            Pattern string1 = (!(comma | (TASRec.spc & !any)) & any)['+'].C();
            Pattern argString0 = quote & (!quote & any).S("\"")['*'].C() & quote | (!(comma | space) & any)['+'].C();
            Pattern int0 = dgt['+'].C(GetInt);
            // Numbers take no sign, and a decimal point needs digits on both sides, as in 2.5.
            Pattern double0 = (dgt['+'] & ("." & dgt['+'])['?']).C(GetNum);
            //arguments
            Pattern ref0 = TASRec.L("Ref") & TASRec.spc & int0;
            Pattern loadSet0 = TASRec.Cmd(TAutoSeqCmd.AutoSequenceLoadSet) & TASRec._Args(argString0);
            Pattern loadLayout0 = TASRec.Cmd(TAutoSeqCmd.AutoSequenceLoadLayout) & TASRec._Args(argString0);
            Pattern loadFormula0 = TASRec.Cmd(TAutoSeqCmd.AutoSequenceLoadFormula) & TASRec._Args(argString0);
            Pattern startRec0 = TASRec.Cmd(TAutoSeqCmd.AutoSequenceStartRec) & TASRec._Args((argString0 & (("," & TASRec.spc) & ref0)['?'])['?']);
            Pattern waitEOR = TASRec.Cmd(TAutoSeqCmd.AutoSequenceWaitOnEOR);
            Pattern waitEndOfCalc = TASRec.Cmd(TAutoSeqCmd.AutoSequenceWaitOnEndOfCalc);
            Pattern stopRec = TASRec.Cmd(TAutoSeqCmd.AutoSequenceStopRec);
            Pattern trigger = TASRec.Cmd(TAutoSeqCmd.AutoSequenceTrigger);
            Pattern pause = TASRec.Cmd(TAutoSeqCmd.AutoSequencePause) & TASRec._Args((TASRec.any)['*'].C());
            Pattern delay = TASRec.Cmd(TAutoSeqCmd.AutoSequenceDelay) & TASRec._Args(double0);
            Pattern enableExtStart = TASRec.Cmd(TAutoSeqCmd.AutoSequenceEnableExtStart);
            Pattern disableExtStart = TASRec.Cmd(TAutoSeqCmd.AutoSequenceDisableExtStart);
            // A Print with no argument still matches through voidcap.
            Pattern print = TASRec.Cmd(TAutoSeqCmd.AutoSequencePrint) & TASRec._Args(string1 | voidcap);
            Pattern calculate = TASRec.Cmd(TAutoSeqCmd.AutoSequenceCalculate);
            // Comment is the only command not built with Cmd. It accepts a semicolon or the word
            // Comment and keeps the rest of the line as one capture, which becomes Par.
            Pattern comment = TASRec.spc & (";" | TASRec.L("Comment") & TASRec.space['?']) & eps.C(c => TAutoSeqCmd.AutoSequenceComment) & any['*'].C();
            Pattern quit = TASRec.Cmd(TAutoSeqCmd.AutoSequenceQuit);
            Pattern beep = TASRec.Cmd(TAutoSeqCmd.AutoSequenceBeep);
            // Yields the executable, then one capture spanning all following words, then an
            // optional comma and timeout. This is the Args order the converter reads.
            Pattern callProg = TASRec.Cmd(TAutoSeqCmd.AutoSequenceCallProg) & TASRec._Args((quotedString | string0) & TASRec.spc & (TASRec.spc & (quotedString | string0))['*'].C() & TASRec.spc & ((comma & TASRec.spc) & double0)['?']);
            // FOREVER is given the value -1, so Args holds an int in both forms.
            Pattern repeat = TASRec.Cmd(TAutoSeqCmd.AutoSequenceRepeat) & TASRec._Args((TASRec.L("FOREVER").C(c => -1)) | int0);
            Pattern cmdNext = TASRec.Cmd(TAutoSeqCmd.AutoSequenceNext);
            Pattern autocal = TASRec.Cmd(TAutoSeqCmd.AutoSequenceAutocal);
            Pattern readoutIndicator = new CharSet("@");
            Pattern vectorChannelIndicator = new CharSet("%");
            Pattern alpha = new CharSet('A', 'Z') | new CharSet('a', 'z');
            Pattern sumarize = (":" & (TASRec.L("None") | (TASRec.L("Skip") | TASRec.L("Average") | TASRec.L("Avg") | TASRec.L("MinMax")) & dgt['+']));
            // A channel is an optional @ or % marker, digits, one letter, one digit and an
            // optional dash and digit. A bracketed range such as [1-10:Avg5] may follow, with an
            // optional summary of None, or of Skip, Average, Avg or MinMax followed by a count.
            Pattern channelrange = "[" & dgt['+'] & ("-" & dgt['+'])['?'] & sumarize['?'] & "]";
            Pattern channel = (readoutIndicator | vectorChannelIndicator)['?'] & dgt['+'] & alpha & dgt & ("-" & dgt)['?'];
            Pattern firstChar = (new CharSet('A', 'Z') | new CharSet('a', 'z')) | new CharSet("_");
            Pattern nextChars = firstChar | dgt;
            Pattern ident = firstChar & nextChars['*'];
            // identOrChannel tries a channel first and falls back to an identifier starting with a
            // letter or underscore.
            Pattern identOrChannel = (channel & channelrange['?'] | ident).C();
            // Save takes a file argument and one or more comma-separated channels or identifiers,
            // each in its own capture.
            Pattern Save = TASRec.Cmd(TAutoSeqCmd.AutoSequenceSave) & TASRec._Args(argString0.C() & ((TASRec.spc & ",") & TASRec.spc & identOrChannel)['+']);
            Pattern SaveTps5 = TASRec.Cmd(TAutoSeqCmd.AutoSequenceSaveTps5) & TASRec._Args((argString0.C() & ((comma & TASRec.spc) & string1)) & ((TASRec.spc & comma) & TASRec.spc & identOrChannel)['+']);
            Pattern StorePlotWin = TASRec.Cmd(TAutoSeqCmd.AutoSequenceStorePlotWin) & TASRec._Args((argString0.C() & ((TASRec.spc & ",") & TASRec.spc & string1)['+']));
            Pattern StoreSnapshot = TASRec.Cmd(TAutoSeqCmd.AutoSequenceStoreSnapshot) & TASRec._Args((argString0.C() & (TASRec.spc & ",") & TASRec.spc & string1));
            Pattern formatFilter = (TASRec.L("Fres") & TASRec.spc) & int0;
            // A readout line names an item, then a file argument, then Line or Col with a count,
            // then an optional Fres filter, in that order.
            Pattern Readout = TASRec.Cmd(TAutoSeqCmd.AutoSequenceReadouts) & TASRec._Args(((((((((((string1 & TASRec.spc) & ",") & TASRec.spc) & argString0) & TASRec.spc) & ",") & TASRec.spc) & (TASRec.L("Line") | TASRec.L("Col")).C()) & TASRec.spc) & int0) & (("," & TASRec.spc) & formatFilter)['?']);
            // The command alternatives are tried in this order. After the matched command only
            // whitespace may follow, so a line with trailing text fails to parse.
            return ((((((((((((((((((((((((((loadSet0 | loadLayout0) | loadFormula0) | startRec0) | waitEOR) | waitEndOfCalc) | stopRec) | trigger) | pause) | delay) | enableExtStart) | disableExtStart) | Save) | print) | calculate) | comment) | quit) | beep) | callProg) | repeat) | cmdNext) | autocal) | Readout) | StorePlotWin) | SaveTps5) | StoreSnapshot) & TASRec.spc) & !TASRec.any;
        }

        private static TASRec ParseCmd(string cmdStr)
        {
            Capture[] caps = CmdParser.Parse(cmdStr);
            if (caps == null)
                return null;
            var cmd = (TAutoSeqCmd)caps[0].Value;
            string p = "";
            List<object> args = new List<object>();
            // Commands without arguments leave both Par and Args empty.
            if (caps.Length > 1)
            {
                p = caps[1].Text;
                foreach (var arg in caps[1].SubCaps)
                    args.Add(arg.Value);
            }
            return new TASRec(cmd, p, args);
        }

        private static Pattern cmdParser = null;

        /** custom captures: */
        private static object GetNum(Capture c)
        {
            // Uses the invariant culture, so a dot is the decimal separator; a FormatException
            // yields 0.
            try { return double.Parse(c, CultureInfo.InvariantCulture); }
            catch (FormatException) { return 0; }
        }

        private static object GetInt(Capture c)
        {
            // Parses the captured text through its implicit string conversion; a FormatException
            // yields 0.
            try { return int.Parse(c); }
            catch (FormatException) { return 0; }
        }
    }
}
