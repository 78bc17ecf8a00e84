using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Solrilor.ExcelOpenXML
{
    /// <summary>
    /// Represents one search range that has found a hit
    /// </summary>
    public class SearchRange
    {
        private string _cellReference;
        /// <summary>
        /// Never null, so callers can add matches without checking first.
        /// </summary>
        private List<Match> _matches = new List<Match>();

        /// <summary>
        /// Contstructor
        /// </summary>
        public SearchRange()
        {

        }

        /// <summary>
        /// Contstructor with cellreference
        /// </summary>
        public SearchRange(string cellReference)
        {
            _cellReference = cellReference;
        }

        /// <summary>
        /// Constructor with cellReference and a Match
        /// </summary>
        public SearchRange(Match match, string cellReference) : this(cellReference)
        {
            // A SearchRange made this way always holds at least one match.
            _matches.Add(match);
        }

        /// <summary>
        /// Gets all the matches in the cell
        /// </summary>
        public List<Match> Matches
        {
            get { return _matches; }
        }

        /// <summary>
        /// The cell's cell-reference
        /// </summary>
        public string CellReference
        {
            get { return _cellReference; }
        }
    }
}
