using Microsoft.Office.Interop.Excel;
using Solrilor.ExcelOpenXML;

namespace Solrilor.ExcelImporter
{
	public partial class Tpc5FileImporter
	{
		/// <summary>
		/// Writes the values in one block from the given cell on: down the column when
		/// isColumnSelected, else along the row. NaN leaves its cell empty.
		/// </summary>
		private void WriteExcelArray(Worksheet sheet, string cellName, bool isColumnSelected, double[] array)
		{
			if (array.Length == 0)
				return;
			object[,] values = isColumnSelected ? new object[array.Length, 1] : new object[1, array.Length];
			for (int i = 0; i < array.Length; i++)
			{
				object value = double.IsNaN(array[i]) ? null : array[i];
				if (isColumnSelected)
					values[i, 0] = value;
				else
					values[0, i] = value;
			}

			ExcelReference lastCell = new ExcelReference(cellName);
			if (isColumnSelected)
				lastCell.ChangeRow(array.Length - 1);
			else
				lastCell.ChangeColumn(array.Length - 1);
			sheet.get_Range(cellName, lastCell.ToString()).Value = values;
		}
	}
}
