using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using Solrilor.FileImport.Ifc;
using Solrilor.Utils;


namespace Solrilor.FileImport.Ascii
{
    /// <summary>
    /// Picks the column separator and decimal mark from samples of the file, then hands the whole
    /// file to ParseAscii with those two characters.
    /// </summary>
    public class FileImportAscii :AbstractFileImport
    {
        public const string FileDescription = "Ascii File (*.asd)";
        public const string FileConvertExtension = "tpc5";

        private Separator _TabSeparator = new Separator('\t');
        private Separator _CommaSeparator = new Separator(',');
        private Separator _SemicolonSeparator = new Separator(';');
        private Separator _separator;

        private DecimalPoint _Point = new DecimalPoint('.');
        private DecimalPoint _Comma = new DecimalPoint(',');
        private DecimalPoint _DecimalPoint;//relevant decimalpoint

        private ParseAscii _parser;

        public FileImportAscii()
            : base(FileDescription, "asd", FileConvertExtension)
        {
            _parser = new ParseAscii(this);
        }

        /// <summary>
        /// The file is opened three times: once to vote on the separator, once to vote on the
        /// decimal mark (twice when it has ten lines or fewer), and once by the parser itself.
        /// </summary>
        public override void ImportData(string importFile, List<ImportChannelDescription> channels, IWorker worker)
        {
            StreamReader file = File.OpenText(importFile);

            // Counters live in fields, so they must be zeroed, or votes from an earlier import
            // would carry over.
            ResetSeparatorCounters();

            //Find Separator
            int lineCount = 0;
            String line = "";

            //Search for separator
            while (((line = file.ReadLine()) != null) && lineCount < 5)
            {
                // Each call returns the current leader, so after the loop _separator holds the
                // winner over all sampled lines.
                _separator = GuessSeparator(line);
                lineCount++;
            }

            file.Close();
            file = File.OpenText(importFile);

            //Find DecimalPoint in a certain line, because other line could contain base unit
            ResetDecimalPointCounters();
            lineCount = 0;
            line = "";

            // When the file is longer than ten lines, lines 1 to 10 are skipped so the decimal-mark
            // vote uses lines 11 to 15. This keeps header text such as units from being counted.
            DiscardLines(10, file);
            if (file.EndOfStream)
            {
                file.Close();
                file = File.OpenText(importFile);
            }

            while (((line = file.ReadLine()) != null) && lineCount < 5)
            {
                _DecimalPoint = GuessDecimalPoint(line);
                lineCount++;
            }

            file.Close();

            //Launch parse operation
            _parser.Parse(importFile, channels, _separator.SeparatorSign, _DecimalPoint.DecimalPointSign, worker);
        }

        /// <summary>
        /// A line counts for at most one separator, tested in the order tab, comma, semicolon. A
        /// line holding both a tab and a comma only counts for tab, so comma decimals in tab files
        /// do not outvote it.
        /// </summary>
        private Separator GuessSeparator(String line)
        {
            // Count separatorsigns in line
            if (line.Contains(_TabSeparator.SeparatorSign))
            {
                _TabSeparator.Counter++;
            }
            else if (line.Contains(_CommaSeparator.SeparatorSign))
            {
                _CommaSeparator.Counter++;
            }
            else if (line.Contains(_SemicolonSeparator.SeparatorSign))
            {
                _SemicolonSeparator.Counter++;
            }

            List<Separator> counterList = new List<Separator>();
            counterList.Add(_TabSeparator);
            counterList.Add(_CommaSeparator);
            counterList.Add(_SemicolonSeparator);
            // Sort is ascending by Counter, so the last element is the most frequent.
            counterList.Sort();

            return counterList[counterList.Count - 1];
        }

        /// <summary>
        /// As with separators, a line votes once, and '.' wins over ',' on the same line.
        /// </summary>
        private DecimalPoint GuessDecimalPoint(String line)
        {
            if (line.Contains(_Point.DecimalPointSign))
            {
                _Point.Counter++;
            }
            else if (line.Contains(_Comma.DecimalPointSign))
            {
                _Comma.Counter++;
            }

            List<DecimalPoint> counterList = new List<DecimalPoint>();
            counterList.Add(_Point);
            counterList.Add(_Comma);
            counterList.Sort();

            return counterList[counterList.Count - 1];
        }

        private void ResetSeparatorCounters()
        {
            _TabSeparator.Counter = 0;
            _CommaSeparator.Counter = 0;
            _SemicolonSeparator.Counter = 0;
        }

        private void ResetDecimalPointCounters()
        {
            _Point.Counter = 0;
            _Comma.Counter = 0;
        }

        private void DiscardLines(int count, StreamReader reader)
        {
            for (int i = 0; i < count; i++)
            {
                reader.ReadLine();
            }
        }
    }
}
