/*
 * Writes a DataTable to a delimited text file, replacing any existing file: an optional header
 * line of column names, then one line per row. The delimiter, quote and line-end characters all
 * come from CsvSettings.
 */
using System;
using System.IO;
using System.Text;
using System.Data;

namespace Zenvizo.Data.CSV
{
    public static class CsvBuilder
    {
        public static void CreateCsvFile(DataTable dt, string filepath)
        {
            // Defaults: write headers, drop trailing null cells, and quote no columns.
            CreateCsvFile(dt, filepath, true, true, null);
        }

		public static void CreateCsvFile(DataTable dt, string filepath, bool writeHeaders, bool ignoreRightNullValues, string[] quotedFields)
		{
			StringBuilder builder = null;
			using (StreamWriter writer = new StreamWriter(filepath, false, Encoding.Default))
			{
				if (writeHeaders)
				{
					builder = new StringBuilder();
					foreach (DataColumn column in dt.Columns)
					{
						builder.AppendFormat("{0}{1}", column.ColumnName, CsvSettings.CellToken);
					}
					// TrimEnd strips the delimiter left after the last column name.
					writer.Write(builder.ToString().TrimEnd(new char[] { CsvSettings.CellToken }) + CsvSettings.EndOfLineToken);
				}
				foreach (DataRow row in dt.Rows)
				{
					int ignoreRightNullValuesCount = 0;
					if (ignoreRightNullValues)
					{
						// Counts DBNull cells from the right end up to the first non-null one, and
						// those cells are left off the line. For example, [a, DBNull, DBNull]
						// gives a count of 2 and the line "a".
						for (int i = row.ItemArray.Length - 1; i >= 0; --i)
						{
							object item = row.ItemArray[i];
							if (item is DBNull)
							{
								ignoreRightNullValuesCount = ignoreRightNullValuesCount + 1;
							}
							else
							{
								break;
							}
						}
					}
					builder = new StringBuilder();
					for (int i = 0; i < row.ItemArray.Length - ignoreRightNullValuesCount; ++i)
					{
						object obj = row.ItemArray[i];
                        string value = null;
						if (obj is DBNull)
						{
							// A null cell still writes its delimiter, so later columns keep their
							// positions.
							builder.Append(CsvSettings.CellToken.ToString());
						}
						else
						{
                            value = row.ItemArray[i].ToString();
                            string format = "{0}" + CsvSettings.CellToken.ToString();
                            if (quotedFields != null)
                            {
                                foreach (string field in quotedFields)
                                {
                                    // Column names are matched to quotedFields without regard to
                                    // case, and a match wraps the value in StringToken.
                                    if ((dt.Columns[i].ColumnName.ToUpper()) == (field.ToUpper()))
                                        format = CsvSettings.StringToken.ToString() + "{0}" + CsvSettings.StringToken.ToString() + CsvSettings.CellToken.ToString();
                                }
                            }
                            // Quotes are doubled only in quoted columns, by the CSV quoting rule.
                            if (format[0] == CsvSettings.StringToken)
                                value = value.Replace(CsvSettings.StringToken.ToString(), CsvSettings.StringToken.ToString() + CsvSettings.StringToken.ToString());
                            builder.AppendFormat(format, value);
						}
					}
					// Each cell added a trailing delimiter, and removing the last character drops
					// it. A row with every cell skipped stays empty and is written as a bare line
					// end.
					if (builder.Length > 0) builder.Remove(builder.Length - 1, 1);
					writer.Write(builder.ToString() + CsvSettings.EndOfLineToken);
				}
			}
		}
    }
}
