/*
 * These tests check CsvBuilder.CreateCsvFile, which writes a DataTable to a semicolon-separated
 * file with CRLF line ends. Only the columns named in the last argument are quoted, matched
 * without regard to case, and quotes inside them are doubled.
 */
using System;
using System.Data;
using System.IO;
using Xunit;
using Zenvizo.Data.CSV;

namespace Zenvizo.Tests
{
    public class CsvTests
    {
        [Fact]
        public void CsvFileHasHeaderQuotedFieldsAndNoTrailingNulls()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Title", typeof(string));
            table.Columns.Add("Note", typeof(string));
            table.Rows.Add(1, "Say \"hi\"", "a;b");
            table.Rows.Add(2, DBNull.Value, DBNull.Value);
            table.Rows.Add(DBNull.Value, DBNull.Value, "last");
            string path = Path.Combine(TestDomain.NewFolder(), "export.csv");

            // "title" and "NOTE" match Title and Note despite their case. With both flags true the
            // file gets a header, row 2 stops after "2", and row 3 keeps its leading empty fields
            // as ";;".
            CsvBuilder.CreateCsvFile(table, path, true, true, new[] { "title", "NOTE" });

            Assert.Equal("Id;Title;Note\r\n1;\"Say \"\"hi\"\"\";\"a;b\"\r\n2\r\n;;\"last\"\r\n", File.ReadAllText(path));
        }

        [Fact]
        public void QuotesAreDoubledOnlyInQuotedColumns()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Quoted", typeof(string));
            table.Columns.Add("Plain", typeof(string));
            table.Rows.Add("5\" disk", "5\" disk");
            string path = Path.Combine(TestDomain.NewFolder(), "export.csv");

            CsvBuilder.CreateCsvFile(table, path, false, false, new[] { "Quoted" });

            // With both flags false there is no header line, and the quote in the Plain column is
            // written as it is.
            Assert.Equal("\"5\"\" disk\";5\" disk\r\n", File.ReadAllText(path));
        }
    }
}
