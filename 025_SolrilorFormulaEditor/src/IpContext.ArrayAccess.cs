using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.FormulaInterface;
using static Solrilor.FormulaEditor.Parser;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Represents the runtime context of the intermediate IP code, holding variables and 
    /// method informations. This a base class that can be further specialized for specific
    /// usages (i.e.: as part of decision tree evaluation).
    /// </summary>
    public partial class IpContext : MarshalByRefObject, IIpContext, IDisposable
    {
        /// <summary>
        /// Resolves one level of node.ArrayAccess per call and recurses until all levels are used;
        /// returns the value reached before the last level, with that last level's resolved indexes
        /// in the out parameter.
        /// </summary>
        public IpValue EvaluateArrayAccessVar(TIpArrayNode node, IpValue arrayAccessVar, int arrayAccessIndex, bool isSettingValue, out IpValue[] indexes)
        {
            var access = node.ArrayAccess[arrayAccessIndex];
            // Advanced before the checks below, which compare it against node.ArrayAccess.Count to
            // detect the last access level.
            arrayAccessIndex++;

            bool inBounds;

            if (arrayAccessVar.IsDictionary)
            {
                // Dictionary - only one index allowed
                if (access.Indexes.Count > 1)
                {
                    throw new EEvalError("Multiple indexes not allowed for dictionary", node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
                }
                // Indexes[0] is read unguarded, so an access is assumed to carry at least one
                // index.
                var ipVal = ResolveArrayIndex(access.Indexes[0]);
                indexes = new [] { ipVal };
            }
            else if (arrayAccessVar.IsTrace)
            {
                // Trace - only one index allowed.
                if (access.Indexes.Count > 1)
                {
                    throw new EEvalError("Multiple indexes not allowed for trace", node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
                }
                var ipVal = ResolveArrayIndex(access.Indexes[0]);
                indexes = new [] { ipVal };
            }
            else if (arrayAccessVar.IsList)
            {
                // List - only one index allowed, unless it is open (~)
                if (access.Indexes.Count > 1)
                {
                    throw new EEvalError("Multiple indexes not allowed for this type of variable", node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
                }

                // If open, don't evaluate index since we don't have one yet
                if (!access.Append)
                {
                    indexes = new IpValue[access.Indexes.Count];
                    for (int i = 0; i < access.Indexes.Count; i++)
                    {
                        indexes[i] = ResolveArrayIndex(access.Indexes[i]);
                    }
                }
                else
                {
                    // Null signals an append; the caller must treat null indexes as "add to end"
                    // rather than as an index.
                    indexes = null;
                }
            }
            else
            {
                // Possible multi-dimensional index
                indexes = new IpValue[access.Indexes.Count];
                for (int i = 0; i < access.Indexes.Count; i++)
                {
                    indexes[i] = ResolveArrayIndex(access.Indexes[i]);
                }
            }

            // Do not check bounds when setting dictionary values, as we don't get autoresize.
            bool doBoundsCheck = !((arrayAccessVar.IsDictionary & isSettingValue) && (arrayAccessIndex == node.ArrayAccess.Count));

            // Check if index bounds are OK. First time around "indexes" will not be null,
            // since that is allowed only for a single getting the value of a list.
            // It is after the first substitution, that indexes will be null.
            if ((indexes != null) && doBoundsCheck)
            {
                inBounds = arrayAccessVar.CheckArrayBounds(indexes);
                if (!inBounds)
                {
                    throw new EEvalError(Solrilor.FormulaEditor.FormulaEditor.ArrayOutOfBound, node.LineNr, node.NodeStart,
                        node.NodeLength, node.SourcePath);
                }
            }

            // At this point arrayAccessIndex has already been advanced, so this holds when the
            // access just resolved was the last one, e.g. Count 2 after the second call.
            if (arrayAccessIndex == node.ArrayAccess.Count)
            {
                // Last array index indexed.
                return arrayAccessVar;
            }

            // The array index has now been evaluated, and we can continue indexing.
            // Lists with ~-access must be last since we don't have evaluated indexes.
            if (indexes == null)
            {
                throw new ArgumentException("Append operator '()' must be at the end");
            }
            if (indexes.Length == 1)
            {
                // Evaluate one-dimensional index at current position
                return EvaluateArrayAccessVar(node, arrayAccessVar[indexes[0]], arrayAccessIndex, isSettingValue, out indexes);
            }
            // Multiple indexes - use multi-dimensional indexer property.
            return EvaluateArrayAccessVar(node, new IpValue(arrayAccessVar[indexes]), arrayAccessIndex, isSettingValue, out indexes);
        }
    }
}
