/*
 * Pairs a formula string with its index, so a set of formulas can be stored as a list and turned
 * back into an index-keyed dictionary.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.DataSources
{
	[Serializable]
    public class ScalingFormulaDescription
	{
		public int FormulaIndex;
		public string Formula;

		public static List<ScalingFormulaDescription> ConvertDictionaryToList(Dictionary<int, string> dictionary)
		{
			List<DataSources.ScalingFormulaDescription> list = new List<ScalingFormulaDescription>();
			foreach (int index in dictionary.Keys)
			{
				ScalingFormulaDescription item = new ScalingFormulaDescription();
				item.FormulaIndex = index;
				item.Formula = dictionary[index];
				list.Add(item);
			}

			return list;
		}

		public static Dictionary<int, string> ConvertListToDictionary(List<ScalingFormulaDescription> list)
		{
			Dictionary<int, string> dictionary = new Dictionary<int, string>();
			foreach (ScalingFormulaDescription item in list)
			{
				// Dictionary.Add throws an ArgumentException when two items share a FormulaIndex,
				// so the list must hold each index once.
				dictionary.Add(item.FormulaIndex, item.Formula);
			}

			return dictionary;
		}
	}
}
