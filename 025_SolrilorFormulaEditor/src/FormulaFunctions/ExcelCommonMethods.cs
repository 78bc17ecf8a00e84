/*
 * Helpers for the Excel functions: AssignValuesToCollection writes a 2-D block of cell values into
 * the formula's assignment variable according to the variable's kind. CreateNewRange stretches a
 * whole-row or whole-column range so that it spans as many cells as an array variable has entries.
 */
using System;
using System.Collections.Generic;
using Solrilor.ExcelOpenXML;
using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
  public class ExcelCommonMethods
  {
    /// <summary> Weist der AssignmentVariable value zu.</summary>
    public static IpValue AssignValuesToCollection(IpValue AssignmentVar, object value)
    {
      // Wraps a single value as a 1×1 block so the array overload does the work.
      object[,] arr = new object[,] { { value } };
      return AssignValuesToCollection(AssignmentVar, arr);
    }

    /// <summary>
    /// Weist die gelesen Daten der AssignmentVariable zu.
    /// </summary>
    public static IpValue AssignValuesToCollection(IpValue AssignmentVar, object[,] multiDimArray)
    {
      // Dimension 0 is rows and dimension 1 is columns; all branches read row by row.
      int yDim = multiDimArray.GetLength(0);
      int xDim = multiDimArray.GetLength(1);
      int counter = 0;

      if (AssignmentVar == null)
        throw new ArgumentException("The assignment variable has to be a list, string or double array");

      // The list branch builds and returns a new list value. Doubles and strings keep their
      // values, and any other cell becomes NaN.
      if (AssignmentVar.IsList)
      {
        var list = new List<object>();
        for (int y = 0; y < yDim; y++)
        {
          for (int x = 0; x < xDim; x++)
          {
            object o = multiDimArray[y, x];
            if (o is double)
              list.Add((double)o);
            else if (o is string)
              list.Add((string)o);
            else
              list.Add(double.NaN);
          }
        }
        return new IpValue(list);
      }
      else if (AssignmentVar.IsDoubleArray)
      {
        var list = new List<double>();

        for (int y = 0; y < yDim; y++)
        {
          for (int x = 0; x < xDim; x++)
          {
            object currentObject = multiDimArray[y, x];

            // Writes in place from LowerBound on. Once the array is full, the break ends only the
            // current row, and each later row breaks at once. Example: a 2×3 block into a length-4
            // array fills three cells of row 0 and one of row 1.
            if (counter >= AssignmentVar.DoubleArray.Length) break;

            if (currentObject is double)
            {
              AssignmentVar.DoubleArray[counter + AssignmentVar.DoubleArray.LowerBound] = (double)currentObject;
            }
            else
            {
              AssignmentVar.DoubleArray[counter + AssignmentVar.DoubleArray.LowerBound] = Double.NaN;
            }

            counter++;
          }
        }

        // Sets NaN in the entries the block did not reach. Example: 2 cells into a length-5 array
        // leave indices 2 to 4 as NaN.
        for (int i = counter; i < AssignmentVar.Length; i++)
        {
          AssignmentVar.DoubleArray[i + AssignmentVar.DoubleArray.LowerBound] = Double.NaN;
        }

        return AssignmentVar;
      }
      else if (AssignmentVar.IsStringArray)
      {
        var list = new List<string>();

        for (int y = 0; y < yDim; y++)
        {
          for (int x = 0; x < xDim; x++)
          {
            object currentObject = multiDimArray[y, x];

            if (counter >= AssignmentVar.StringArray.Length) break;

            // A null cell becomes an empty string and any other cell its ToString text. Entries
            // past the block keep their old contents.
            AssignmentVar.StringArray[counter + AssignmentVar.StringArray.LowerBound] = (currentObject != null) ? currentObject.ToString() : string.Empty;

            counter++;
          }
        }
        return AssignmentVar;
      }
      else
      {
        throw new ArgumentException("The assignment variable has to be a list, string or double array");
      }
    }

    /// <summary>
    /// Erstellt einen neuen Bereich, falls zuwenig Zellen angegeben worden sind.
    /// </summary>
    public static ExcelRange CreateNewRange(IpValue AssignmentVar, ExcelRange range)
    {
      // For a column selection the end cell is in the start column, Length−1 rows further down;
      // for example, start column B, row 3 and length 5 give an end part of B7.
      if (range.IsColumnSelected)
      {
        if (AssignmentVar.IsArray)
        {
          long diff = AssignmentVar.Length - 1;
          string endAdr = range.FromCell + ":" + range.FromCell.Column + (range.FromCell.Row + diff).ToString();
          range = new ExcelRange(endAdr);
        }
      }
      else if (range.IsRowSelected)
      {
        // For a row selection the end column is the start column index plus Length−1, turned into
        // a letter name by GetColumnName, in the same row.
        if (AssignmentVar.IsArray)
        {
          long diff = AssignmentVar.Length - 1;
          int colIndex = range.FromCell.ColumnIndex + (int)diff;
          string columnName = ExcelUtils.GetColumnName(colIndex);
          string endAdr = range.FromCell + ":" + columnName + range.FromCell.Row.ToString();
          range = new ExcelRange(endAdr);
        }
      }

      // Other selections, and variables that are not arrays, come back unchanged.
      return range;
    }
  }
}
