/*
 * Gathers regular expressions for channel identifiers, block specifications, formula identifiers,
 * time strings, addresses, spreadsheet references and markup. Each static pattern is built with
 * ExplicitCapture and IgnorePatternWhitespace, so only named groups capture and literal spaces in
 * the pattern text are ignored. CheckDragString applies its own channel pattern to a dragged
 * string and packs the pieces into a TpcChannelInfo, whose marker value of −1 means no marker.
 * FileSearchToRegexPattern turns wildcard search text into a pattern, and CombinePatterns joins
 * several compiled patterns into one alternation.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Solrilor.Utils
{
    public class RegexPatterns
    {
        /// <summary>
        /// Returns null for null or empty input, for text with no match, for a wildcard channel, or
        /// for a device index that fails to parse.
        /// </summary>
        public static TpcChannelInfo CheckDragString(string dragString)
        {
            if (string.IsNullOrEmpty(dragString))
            {
                return null;
            }

            // The pattern is not anchored, so the first matching run anywhere in the text is used.
            // It is case-sensitive, so the board letter must be uppercase. For example, "2B3:5"
            // gives devIx 2, chn B3 and markerIndex :5.
            var m = new Regex(@"(?<devIx>[0-8]+)(?<chn>[A-Z][0-9]+|\*)(?<markerIndex>:\d+)?");
            var result = m.Match(dragString);

            if (!result.Success)
            {
                return null;
            }

            //Разобрать ч_т_о_ пришло
            string chnInDragString = result.Groups[@"chn"].ToString();
            if (chnInDragString == @"*")
            {
                return null;
            }

            char brd = chnInDragString[0];
            // The digits after the board letter become a zero-based input, so B3 gives board 'B'
            // and input 2.
            int inp = int.Parse(chnInDragString.Substring(1, chnInDragString.Length - 1)) - 1;
            int dev;

            if (!int.TryParse(result.Groups[@"devIx"].ToString(), out dev))
            {
                return null;
            }

            int markerValue = - 1;
            // When the optional marker group did not match, its text is empty, TryParse fails and
            // the value stays −1; for ":5" the colon is stripped and 5 is kept.
            if (!int.TryParse(result.Groups[@"markerIndex"].ToString().Replace(":", ""), out markerValue))
                markerValue = -1;

            return new TpcChannelInfo(dev, brd, inp, markerValue);
        }
        //Used in FileSearcherCtrl to convert text box input to regex pattern
        public static string FileSearchToRegexPattern(string searchPattern)
        {
            StringBuilder sbNew = new StringBuilder(searchPattern);
            // Order matters. Dots are escaped first so the dots added by later replacements stay
            // wildcards, and ? is replaced before * because the * replacement itself contains a ?.
            // For example, "a*.txt" becomes "a.*?\.txt". Other regex metacharacters pass through
            // unchanged, and the result is not anchored.
            return sbNew.Replace(@".", @"\.").Replace(@"?", @".(1)?").Replace(@"*", @".*?").ToString();
        }

        public static Regex CombinePatterns(bool matchExactly, params Regex[] patterns)
        {
            StringBuilder sb = new StringBuilder();

            // With matchExactly the alternatives are grouped, so the anchors apply to every
            // alternative.
            if (matchExactly)
                sb.Append("^(?:");

            for (int i = 0; i < patterns.Length; i++)
            {
                // Only each pattern's text is reused; its own options are dropped, and the
                // combined regex gets ExplicitCapture, IgnoreCase and IgnorePatternWhitespace
                // instead.
                string pattern = patterns[i].ToString();
                sb.Append(pattern);
                if (i < patterns.Length - 1)
                   sb.Append("|");
            }

            if (matchExactly)
                sb.Append(")$");

            // With no patterns the result is an empty pattern that matches any input, or ^(?:)$,
            // which matches only an empty string, when matchExactly is set.
            return new Regex(sb.ToString(), RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
        }

        public static readonly Regex ChannelRange = new Regex(
@"^\s* (?<MathType>[@%])?  (?<dev>[0-9]+)  (?<brd>[A-Z])  (?<inp>[1-8])(\-(?<inp2>[1-8]))?
                                                       (\[     (?<blk>[0-9]+ (\-[0-9]+)? (: (None|(Skip|Average|Avg|MinMax)[0-9]+))? )    \])?  \s* $",
            RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Unanchored breakdown of a block text. "5-7:Skip2" yields blk 5, blk2 7, red Skip and
        /// fact 2, while "3:None" yields red None and no fact. Both alternatives write to the same
        /// red group.
        /// </summary>
        public static readonly Regex BlockSpecification = new Regex(
@"(?<blk>[0-9]+) 
                                                           (\- (?<blk2>[0-9]+)  )? 
                                                           (:   (   (?<red>None)
                                                           |   (?<red>(Skip|Average|Avg|MinMax))  (?<fact>[0-9]+)
                                                           ))? ",
            RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

        //\s*(?<expr>[a-zA-Z_][a-zA-Z_0-9]*)\s*$
        public static readonly Regex FormelExpression = new Regex(
@"^\s*  (?<expr>[a-zA-Z_][a-zA-Z_0-9]*)    \s* $",
            RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);


        /// <summary>
        /// RightToLeft makes the search start from the end of the input, so the right-most call is
        /// found first. The argument part excludes parentheses and ^, so it cannot hold a nested
        /// call. The closing parenthesis is optional, so an unfinished "sum(a, b" still matches.
        /// </summary>
        public static readonly Regex FunctionExpression = new Regex(
@"(?<functionname>[a-zA-Z][a-zA-Z_0-9]*) \s* \( [^(^)]* \)? ",
            RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.RightToLeft);

        /// <summary>
        /// Anchored channel reference: "%c1A2.x" gives MathType %, device 1, board A, input 2 and
        /// block x. Unlike ChannelRange, the input may be any number of digits.
        /// </summary>
        public static readonly Regex ChannelExpression = new Regex(
@"^(?<MathType>[@%])?[cC](?<device>\d+)(?<board>[A-Za-z])(?<input>\d+)(\.(?<block>[a-zA-Z0-9]+))?$",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

        //DataGridBase.GetTimeFromString
        public static Regex Time = new Regex(
@"^(?<sign>[-])? \s* (?<days>[0-9]+ \s* d)? \s* ( ((?<hours>[0-9]{2}) \s* : \s*(?<minutes>[0-9]{2}) \s* : \s* (?<seconds>[0-9]{2})) (?<fraction>.[0-9]+)? )?" +
            "$",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

        //DataGridBase.GetTimeFromStringInUnits
        public static Regex TimeUnits = new Regex(
@"^(?<sign>[-])? \s* (?<days>[0-9]+ \s* d)? \s* (?<hours>[0-9]+ \s* h)? \s* (?<minutes>[0-9]+ \s* min)? \s* (?<seconds>[0-9]+ \s* s)? \s*
                                               (?<milliseconds>[0-9]+ \s* ms)? \s* (?<microsec>[0-9]+ \s* us)? \s* (?<nanosec>[0-9]+ \s* ns)? \s* (?<picosec>[0-9]+ \s* ps)? " +
            "$",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

        //((?<domain>[a-zA-Z0-9][a-zA-Z0-9-]*[a-zA-Z0-9])[.](?<local>local)([:](?<port>[0-9]+))?)
        public static Regex BonjourLocalAddr = new Regex(
@"(?<domain>[a-zA-Z0-9][a-zA-Z0-9-]*[a-zA-Z0-9])[.](?<local>local)([:](?<port>[0-9]+))?",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

        public static Regex AddressWithPort = new Regex(
@"(?<pre>.*://)?(?<address>.*?):(?<port>\d+)",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

        // Remember to use @-prefix to avoid double backslashes
        // [@]? allows to include @ at the beginning of the identifier
        public static readonly string FormelIdentifierPattern = @"[@]?[@a-zA-Z][a-zA-Z_0-9]*";
        // cXxY where device: digits, board A-Z, input:0..8
        public static readonly string ChannelPattern = @"\b[c][\d]{1,}[A-Z]?[0-8]?\b";

        /// <summary>
        /// Both parts may be empty, so an empty string matches. "AB12" gives column AB and row 12,
        /// and "12" gives an empty column.
        /// </summary>
        public static Regex ExcelReference = new Regex(
@"^(?<column>[a-zA-Z]*)(?<row>[0-9]*)$",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

        /// <summary>
        /// The :row/:column form is tried before a second cell, so "A1:row" sets type. "A1:rows"
        /// fails that branch at $ and falls back to column2 rows with an empty row2. "A1:B2" fills
        /// column1, row1, column2 and row2.
        /// </summary>
        public static Regex ExcelRange = new Regex(
@"^(?<column1>[a-zA-Z]*)(?<row1>[0-9]*)([:](?<type>(row|column))|([:](?<column2>[a-zA-Z]*)(?<row2>[0-9]*)))?$",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

        // @"<img src=""(?<filepath>([^""]*))"" width=""(?<width>[0-9]*)"" height=""(?<height>[0-9]*)"">" <img src="ViewEditor2/2013-11-19_09-43-49.png" width="80" height="55">
        public static Regex TextImage = new Regex(
@"[<]\s*(img)\s*(src)\s*[=]\s*\""(?<filepath>([^\""]*))\""\s*(width)\s*[=]\s*\""(?<width>[0-9]*)\""\s*(height)\s*[=]\s*\""(?<height>[0-9]*)\""\s*[>]",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

        // @"<\s*[^<^>]+\s*>" < tag >
        public static Regex StartTag = new Regex(
@"<\s*[^<^>]+\s*>",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

        // @"<\s*[^<^>]+\s*/\s*>" < tag />
        public static Regex EndTag = new Regex(
@"<\s*[^<^>]+\s*/\s*>",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

        // @"<\s*[^<^>]+\s*>.+?</\s*[^<^>]+\s*>" < tag > text </ tag >
        public static Regex StartAndEndTag = new Regex(
@"<\s*[^<^>]+\s*>.+?</\s*[^<^>]+\s*>",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

        // @"&[#\w]*;"
        public static Regex XmlEscape = new Regex(
@"&[#\w]*;",
            RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// Holds a parsed channel reference. As CheckDragString builds it, InputNumber is already
    /// zero-based and MarkerMask is −1 when no marker was given.
    /// </summary>
    public class TpcChannelInfo
    {
        private int _deviceIndex;
        private char _boardAddress;
        private int _inputNumber;
        /// <summary>
        /// The −1 default stays when the three-argument constructor is used, so IsMarker is false.
        /// </summary>
        private int _markerMask = -1;

        public TpcChannelInfo(int deviceIndex, char boardAddress, int inputNumber)
        {
            _deviceIndex = deviceIndex;
            _boardAddress = boardAddress;
            _inputNumber = inputNumber;
        }

        public TpcChannelInfo(int deviceIndex, char boardAddress, int inputNumber, int markerMask)
            : this(deviceIndex, boardAddress, inputNumber)
        {
            _markerMask = markerMask;
        }
        public int DeviceIndex { get { return _deviceIndex; } }
        public char BoardAddress { get { return _boardAddress; } }
        public int InputNumber { get { return _inputNumber; } }
        public int MarkerMask { get { return _markerMask; } }
        public bool IsMarker { get { return MarkerMask != -1; } }
    }
}
