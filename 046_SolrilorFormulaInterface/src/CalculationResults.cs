/*
 * Bundles the outcome of one calculation: an optional error, the named result values, and the
 * source path they came from. Each overload sets its values once, and every property is read-only
 * to callers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solrilor.FormulaInterface
{
    public class CalculationResults
    {
        /// <summary>
        /// Stays "" when the overload that was called takes no sourcePath. A null passed into a
        /// sourcePath overload is stored as null.
        /// </summary>
        public string SourcePath
        {
            get;
            private set;
        } = "";

        public CalculationResults(CalculationError error, IReadOnlyDictionary<string, IpValue> results)
        {
            Error = error;
            Results = results;
        }


        public CalculationResults(CalculationError error, IReadOnlyDictionary<string, IpValue> results, string sourcePath)
        {
            Error = error;
            Results = results;
            SourcePath = sourcePath;
        }

        /// <summary>
        /// A mutable Dictionary is wrapped in a ReadOnlyDictionary view, so callers can't change it
        /// through Results. Later changes made to the original dictionary still show through the
        /// view. A null dictionary leaves Results null.
        /// </summary>
        public CalculationResults(CalculationError error, Dictionary<string, IpValue> results)
        {
            Error = error;
            if (results != null)
            {
                Results = new ReadOnlyDictionary<string, IpValue>(results);
            }
        }

        public CalculationResults(CalculationError error, Dictionary<string, IpValue> results, string sourcePath)
        {
            Error = error;
            if (results != null)
            {
                Results = new ReadOnlyDictionary<string, IpValue>(results);
            }
            SourcePath = sourcePath;
        }

        public CalculationError Error { get; private set; }

        public IReadOnlyDictionary<string, IpValue> Results { get; private set; }
    }
}
