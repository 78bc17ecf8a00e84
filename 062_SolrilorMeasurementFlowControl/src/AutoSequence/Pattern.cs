/*
 * Builds parsers by combining pattern objects and runs them over a string through a shared Context
 * that holds the subject, the current position, an end limit and a flat stack of captures.
 * Operators on Pattern assemble the grammar: & chains sequences, | makes ordered choices, unary +
 * and ! make look-aheads, the indexer makes repetitions, and strings convert to literals. Parse
 * creates the Context and calls TryMatch on the root pattern, which calls its children in turn,
 * then returns the captures left on the stack, or null if the root fails. Each pattern class here
 * leaves the position where it found it when it fails, so alternatives and repetitions can retry
 * from the same place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Solrilor.MeasurementFlowControl.AutoSequence
{
    /// <summary>
    /// Decides whether one character is accepted by a CharSet.
    /// </summary>
    public delegate bool CharSetTest(char ch);

    /// <summary>
    /// Base of every pattern; subclasses implement TryMatch, and the operators below combine
    /// instances into larger patterns.
    /// </summary>
    public abstract class Pattern
    {
        private string name;

        /// <summary>
        /// On success this must advance context.Position past the matched text and return true; on
        /// failure it returns false with the position unchanged.
        /// </summary>
        protected internal abstract bool TryMatch(Context context);

        public string Name
        {
            // A null name reads as an empty string.
            get => name ?? "";
            set => name = value;
        }

        public static Sequence operator &(Pattern patt1, Pattern patt2)
        {
            // Flattens chains: a left-hand Sequence has its parts copied into a new one, so (a &
            // b) & c yields one Sequence [a, b, c] and leaves a & b unchanged.
            Sequence sequence = patt1 is Sequence ? new Sequence(((Sequence) patt1).patterns) : new Sequence(patt1);
            if (patt2 is Sequence)
                sequence.patterns.AddRange(((Sequence) patt2).patterns);
            else
                sequence.patterns.Add(patt2);
            return sequence;
        }

        public static OrderedChoice operator |(Pattern patt1, Pattern patt2)
        {
            // Flattens like &, so (a | b) | c becomes one choice [a, b, c], tried in that order.
            OrderedChoice orderedChoice = patt1 is OrderedChoice
                ? new OrderedChoice(((OrderedChoice) patt1).patterns)
                : new OrderedChoice(patt1);
            if (patt2 is OrderedChoice)
                orderedChoice.patterns.AddRange(((OrderedChoice) patt2).patterns);
            else
                orderedChoice.patterns.Add(patt2);
            return orderedChoice;
        }

        public static Pattern operator +(Pattern p)
        {
            // Positive look-ahead: succeeds where p would match but consumes nothing.
            return new LookAhead(true, p);
        }

        public static Pattern operator !(Pattern p)
        {
            // Negative look-ahead: succeeds only where p does not match, consuming nothing.
            return new LookAhead(false, p);
        }

        public Pattern this[char n]
        {
            get
            {
                // p['*'] means zero or more, p['+'] one or more and p['?'] zero or one; any other
                // character throws.
                switch (n)
                {
                    case '*':
                        return new Repetition(this, 0);
                    case '+':
                        return new Repetition(this, 1);
                    case '?':
                        return new Repetition(this, 0, 1);
                    default:
                        throw new ArgumentOutOfRangeException("n", "Must be '*', '+' or '?'");
                }
            }
        }

        public static implicit operator Pattern(string s)
        {
            // Lets "a" & p work inside grammar expressions; a null or empty string throws in the
            // Literal constructor.
            return new Literal(s);
        }

        public Pattern C()
        {
            return new Capturing(this);
        }

        public Pattern S(string subst)
        {
            // Captures the matched text but gives it the fixed value subst, ignoring the capture
            // passed to the function.
            return new Capturing(this, a => subst);
        }

        public Pattern C(CaptureValueFunction func)
        {
            return new Capturing(this, func);
        }

        public Capture[] Parse(string subject)
        {
            return this.Parse(subject, 0, subject.Length);
        }

        /// <summary>
        /// position and length set the Context's start and end limit; the match need not reach that
        /// limit, so trailing text is allowed.
        /// </summary>
        public Capture[] Parse(string subject, int position, int length)
        {
            Context context = new Context(subject, position, length);
            // On success every capture left on the stack is removed and returned; failure gives
            // null, not an empty array.
            return this.TryMatch(context) ? context.Captures.RemoveLastN(context.Captures.Count) : null;
        }
    }

    /// <summary>
    /// Matches exactly n characters of any content; Any() matches one.
    /// </summary>
    public class Any : Pattern
    {
        private readonly int n;

        public Any() : this(1)
        {
        }

        public Any(int n)
        {
            this.n = n;
        }

        protected internal override bool TryMatch(Context context)
        {
            // At position 8 with an end limit of 10, Any(3) fails and Any(2) succeeds.
            if (context.Position + this.n > context.Length)
                return false;
            context.Position += this.n;
            return true;
        }
    }

    public class Literal : Pattern
    {
        private readonly string str;
        /// <summary>
        /// Off by default; when set, TryMatch takes the ignore-case branch.
        /// </summary>
        private bool caseInsensitive;

        public Literal(string s)
        {
            // The char constructor needs no such check because its string always has length 1.
            if (string.IsNullOrEmpty(s)) throw new ArgumentException("String must not be empty", nameof(s));
            this.str = s;
        }

        public Literal(char ch)
        {
            this.str = new string(ch, 1);
        }

        public bool CaseInsensitive
        {
            get => this.caseInsensitive;
            set => this.caseInsensitive = value;
        }

        protected internal override bool TryMatch(Context context)
        {
            string subject = context.Subject;
            int length = this.str.Length;
            // Checked first, so neither branch reads past the end limit.
            if (context.Position + length > context.Length)
                return false;
            if (this.caseInsensitive)
            {
                // Uses the invariant culture, so the result does not depend on the current thread
                // culture.
                bool flag =
                    string.Compare(subject.Substring(context.Position, length), this.str, true,
                        CultureInfo.InvariantCulture) == 0;
                if (flag)
                    context.Position += length;
                return flag;
            }
            // Compares char by char on a local index; Position is written only after every
            // character has matched, so a mismatch leaves it untouched.
            int index1 = context.Position;
            int index2 = 0;
            while (index2 < length)
            {
                if (subject[index1] != this.str[index2])
                    return false;
                ++index2;
                ++index1;
            }
            context.Position = index1;
            return true;
        }
    }

    /// <summary>
    /// Matches one character accepted by its test and advances by one.
    /// </summary>
    public class CharSet : Pattern
    {
        private readonly CharSetTest test;

        public CharSet(char charMin, char charMax)
        {
            // Inclusive range: CharSet('0', '9') accepts '0', '9' and every character between
            // them.
            this.test = ch => charMin <= ch && ch <= charMax;
        }

        public CharSet(string set)
        {
            // Membership test: CharSet("+-") accepts '+' or '-'.
            this.test = ch => set.IndexOf(ch) >= 0;
        }

        public CharSet(CharSetTest ch)
        {
            this.test = ch;
        }

        protected internal override bool TryMatch(Context context)
        {
            string subject = context.Subject;
            // At or past the end limit no character is read, and the match fails.
            if (context.Position >= context.Length || !test(subject[context.Position])) return false;
            context.Position++;
            return true;
        }
    }

    public class Sequence : Pattern
    {
        /// <summary>
        /// The Patterns property returns this same list, so edits through either change what this
        /// instance matches.
        /// </summary>
        public readonly List<Pattern> patterns = new List<Pattern>();

        public Sequence(params Pattern[] patterns)
            : this((IEnumerable<Pattern>) patterns)
        {
        }

        public Sequence(IEnumerable<Pattern> patterns)
        {
            this.patterns.AddRange(patterns);
        }

        public IList<Pattern> Patterns
        {
            get { return this.patterns; }
        }

        protected internal override bool TryMatch(Context context)
        {
            // Saved before the first part, so a failure in any later part rolls back the parts
            // already matched; an empty Sequence succeeds without consuming.
            CtxSaved saved = context.Save();
            foreach (Pattern patt in this.patterns)
            {
                if (!patt.TryMatch(context))
                {
                    context.Restore(saved);
                    return false;
                }
            }
            return true;
        }
    }

    public class OrderedChoice : Pattern
    {
        public readonly List<Pattern> patterns = new List<Pattern>();

        public OrderedChoice(params Pattern[] patterns)
            : this((IEnumerable<Pattern>) patterns)
        {
        }

        public OrderedChoice(IEnumerable<Pattern> patterns)
        {
            this.patterns.AddRange(patterns);
        }

        public IList<Pattern> Patterns
        {
            get => this.patterns;
        }

        protected internal override bool TryMatch(Context context)
        {
            // The first alternative that matches wins, and later ones are never tried even if the
            // surrounding grammar then fails. No restore is needed because a failed alternative
            // has already left the context unchanged. With no alternatives the choice fails.
            foreach (Pattern pattern in this.patterns)
            {
                if (pattern.TryMatch(context))
                    return true;
            }
            return false;
        }
    }

    public class Repetition : Pattern
    {
        /// <summary>
        /// Means no upper bound: index counts up from 0, so it never equals -1 and the loop runs
        /// until the pattern fails.
        /// </summary>
        public const int inf = -1;
        private readonly Pattern pattern;
        private readonly int nMin;
        private readonly int nMax;

        public Repetition(Pattern pattern, int nMin) : this(pattern, nMin, -1)
        {
        }

        public Repetition(Pattern pattern, int nMin, int nMax)
        {
            this.pattern = pattern;
            this.nMax = nMax;
            this.nMin = nMin;
        }

        public Pattern Pattern
        {
            get { return this.pattern; }
        }

        public int NMin
        {
            get { return this.nMin; }
        }

        public int NMax
        {
            get { return this.nMax; }
        }

        protected internal override bool TryMatch(Context context)
        {
            CtxSaved saved = context.Save();
            int index;
            // The first nMin matches are mandatory; if any is missing, the whole repetition rolls
            // back and fails.
            for (index = 0; index < this.nMin; ++index)
            {
                if (!this.pattern.TryMatch(context))
                {
                    context.Restore(saved);
                    return false;
                }
            }
            // Further matches are greedy and never given back; with nMin 0 and nMax 1 the loop
            // stops after one success. With no upper bound, the inner pattern must consume input
            // on each success, or this loop does not end.
            while (index != this.nMax && this.pattern.TryMatch(context))
                ++index;
            return true;
        }
    }

    public class LookAhead : Pattern
    {
        private readonly bool positive;
        private readonly Pattern pattern;

        public LookAhead(bool positive, Pattern pattern)
        {
            this.positive = positive;
            this.pattern = pattern;
        }

        protected internal override bool TryMatch(Context context)
        {
            CtxSaved saved = context.Save();
            bool flag = this.pattern.TryMatch(context);
            // Restores only after a successful inner match, since a failed one has already left
            // the context unchanged, so nothing is consumed either way; !"x" fails at "xy" and
            // succeeds at "ab".
            if (flag) context.Restore(saved);
            return flag == this.positive;
        }

        public bool Positive
        {
            get { return this.positive; }
        }

        public Pattern Pattern
        {
            get { return this.pattern; }
        }
    }

    /// <summary>
    /// Lets a grammar use a rule before defining it, which is how recursive rules are built: create
    /// the Forward, use it inside other patterns, then assign Pattern.
    /// </summary>
    public class Forward : Pattern
    {
        private Pattern r;

        public Forward()
        {
        }

        public Forward(string name)
        {
            this.Name = name;
        }

        protected internal override bool TryMatch(Context context)
        {
            // Matching before Pattern is assigned throws, and the message names the rule.
            if (this.r == null)
                throw new InvalidOperationException("Ref not fixed: " + this.Name);
            return this.r.TryMatch(context);
        }

        public Pattern Pattern
        {
            get { return this.r; }
            set { this.r = value; }
        }
    }

    /// <summary>
    /// Computes a capture's value; Capturing hands its function to each Capture it creates.
    /// </summary>
    public delegate object CaptureValueFunction(Capture capture);

    public class Capturing : Pattern
    {
        public const int inf = -1;
        private readonly CaptureValueFunction func;
        private readonly Pattern pattern;

        public Capturing(Pattern pattern) : this(pattern, null)
        {
        }

        public Capturing(Pattern pattern, CaptureValueFunction func)
        {
            this.pattern = pattern;
            this.func = func;
        }

        protected internal override bool TryMatch(Context context)
        {
            int position = context.Position;
            // The start position and stack depth are recorded, so the text and captures from the
            // inner match can be told apart from earlier ones.
            int count = context.Captures.Count;
            bool positive = this.pattern.TryMatch(context);
            if (positive)
            {
                int newLength = context.Position - position;
                // Captures pushed by the inner match are popped and nested under the new one,
                // turning the flat stack into a tree: 3 captures plus 2 inner ones leave 4 on the
                // stack.
                int count1 = context.Captures.Count - count;
                Capture capture = count1 != 0
                    ? new Capture(context.Subject, position, newLength, this.func,
                        context.Captures.RemoveLastN(count1))
                    : new Capture(context.Subject, position, newLength, this.func);
                context.Captures.Add(capture);
            }
            return positive;
        }

        public CaptureValueFunction Func
        {
            get => this.func;
        }

        public Pattern Pattern
        {
            get => this.pattern;
        }
    }
}
