// Stand-in for the Jet engine's Excel 8.0 driver (part of the OLE DB stand-in, see OleDb.cs): reads an .xls
// workbook with ExcelDataReader and runs the queries the add-in sends as Jet runs them. [Sheet$A2:L40] names
// a sheet and a cell range; with HDR=YES the range's first row gives the column names (a '.' reads as '#',
// an empty name is F1, F2, ...); rows past the sheet's last row are not returned.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
	internal class JetExcel
	{
		private Dictionary<string, List<object[]>> mSheets = new Dictionary<string, List<object[]>>(StringComparer.OrdinalIgnoreCase);
		private bool mHeader;

		public JetExcel(string path, bool header)
		{
			mHeader = header;
			using (Stream stream = File.OpenRead(path))
			using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
			{
				do
				{
					List<object[]> rows = new List<object[]>();
					while (reader.Read())
					{
						object[] cells = new object[reader.FieldCount];
						for (int i = 0; i < cells.Length; i++)
							cells[i] = reader.GetValue(i);
						rows.Add(cells);
					}
					mSheets[reader.Name] = rows;
				} while (reader.NextResult());
			}
		}

		private static readonly Regex Select = new Regex(
			@"^\s*SELECT\s+(?<what>COUNT\(\*\)|\*)\s+FROM\s+\[(?<sheet>[^\]]+?)\$(?<c1>[A-Z]+)?(?<r1>\d+)?(:(?<c2>[A-Z]+)(?<r2>\d+))?\]" +
			@"(\s+WHERE\s+(?<col>[\w#]+)\s+IS\s+NOT\s+NULL)?\s*$", RegexOptions.IgnoreCase);

		private static int ColumnIndex(string letters, int none)
		{
			if (letters == "")
				return none;
			int index = 0;
			foreach (char c in letters.ToUpperInvariant())
				index = index * 26 + (c - 'A' + 1);
			return index - 1;
		}

		/// <summary>SELECT * gives the range as a table; SELECT COUNT(*) a one-cell table holding an Int32.</summary>
		public DataTable Query(string sql)
		{
			Match m = Select.Match(sql);
			if (!m.Success)
				throw new OleDbException("Syntax error in query: " + sql, null);
			List<object[]> sheet;
			if (!mSheets.TryGetValue(m.Groups["sheet"].Value, out sheet))
				throw new OleDbException("'" + m.Groups["sheet"].Value + "$' is not a valid name.", null);

			int width = 0;
			foreach (object[] cells in sheet)
				width = Math.Max(width, cells.Length);
			int firstRow = m.Groups["r1"].Success ? int.Parse(m.Groups["r1"].Value) - 1 : 0;
			int lastRow = Math.Min(m.Groups["r2"].Success ? int.Parse(m.Groups["r2"].Value) : sheet.Count, sheet.Count) - 1;
			int firstCol = ColumnIndex(m.Groups["c1"].Value, 0);
			int lastCol = ColumnIndex(m.Groups["c2"].Value, width - 1);

			DataTable table = new DataTable();
			for (int col = firstCol; col <= lastCol; col++)
			{
				object name = mHeader && firstRow <= lastRow ? Cell(sheet, firstRow, col) : null;
				string colName = name == null ? "F" + (col - firstCol + 1) : name.ToString().Replace('.', '#');
				table.Columns.Add(colName, ColumnType(sheet, mHeader ? firstRow + 1 : firstRow, lastRow, col));
			}
			for (int row = mHeader ? firstRow + 1 : firstRow; row <= lastRow; row++)
			{
				object[] values = new object[table.Columns.Count];
				for (int col = firstCol; col <= lastCol; col++)
				{
					object value = Cell(sheet, row, col);
					values[col - firstCol] = value == null ? DBNull.Value
						: Convert.ChangeType(value, table.Columns[col - firstCol].DataType);
				}
				table.Rows.Add(values);
			}

			if (m.Groups["what"].Value == "*")
				return table;
			if (m.Groups["col"].Success && !table.Columns.Contains(m.Groups["col"].Value))
				throw new OleDbException("No value given for one or more required parameters.", null);
			int count = 0;
			foreach (DataRow row in table.Rows)
			{
				if (!m.Groups["col"].Success || row[m.Groups["col"].Value] != DBNull.Value)
					count++;
			}
			DataTable result = new DataTable();
			result.Columns.Add("Expr1000", typeof(int));
			result.Rows.Add(count);
			return result;
		}

		private static object Cell(List<object[]> sheet, int row, int col)
		{
			return col < sheet[row].Length ? sheet[row][col] : null;
		}

		/// <summary>The type of a column's values, or text where they are mixed.</summary>
		private static Type ColumnType(List<object[]> sheet, int firstRow, int lastRow, int col)
		{
			Type type = null;
			for (int row = firstRow; row <= lastRow; row++)
			{
				object value = Cell(sheet, row, col);
				if (value != null)
					type = type == null || type == value.GetType() ? value.GetType() : typeof(string);
			}
			return type ?? typeof(string);
		}
	}
}
