/*
 * Converts between a sequence argument's list value and the comma-separated text used to store it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Solrilor.MeasurementFlowControl
{
    public static class ConstraintHelper
    {
        public static string GetValue(SequenceArgument argument)
        {
            // Not to be translated since this value will always be the same!
            if (argument.Constraint is ChannelConstraint || argument.Constraint is IfElseConstraint)
            {
                StringBuilder res = new StringBuilder();
                // Joins without a trailing comma: ["A", "B", "C"] becomes "A,B,C", and an empty
                // list becomes an empty string.
                for (int i = 0; i < argument.StringList.Count; i++)
                {
                    res.Append(argument.StringList[i]);
                    if (i < argument.StringList.Count - 1)
                        res.Append(",");
                }
                return res.ToString();
            }
            else
            {
                return argument.Value.ToString();
            }
        }

        public static List<string> GetStringList(string value)
        {
            // Empty pieces are kept: "A,,B" gives ["A", "", "B"]. An item that itself contains a
            // comma comes back as two items.
            var split = value.Split(new char[] { ',' });
            var lst = new List < string >();
            foreach (var s in split)
            {
                lst.Add(s);
            }
            return lst;
        }
    }
}
