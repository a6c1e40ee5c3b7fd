using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Zenvizo.Data.CSV
{
    public sealed class CsvReader
    {
        // Local variables
        private string directory;
        private string tablename;
        private List<string> lines;
        private int currentLine;
        private bool isClosed;
        private List<string> currentRowContent = null;

        private int rowCount;

        private int columnCount;



        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="directory">Directory of the csv file</param>
        /// <param name="tablename">Name of the table</param>
        public CsvReader(string directory, string tablename)
        {
            // Trailing backslashes are trimmed because the file path is built as directory + "\\"
            // + tablename + ".csv".
            this.directory = directory.TrimEnd('\\');
            this.tablename = tablename;
            this.isClosed = true;
        }

        /// <summary>
        /// Execute the data reader to retrieve all the data from the
        /// csv file.
        /// </summary>
        public void ExecuteReader()
        {
            // Get the conntection to the csv file.
            string connString = string.Format(
                               "Driver={{Microsoft Text Driver (*.txt; *.csv)}};Dbq={0};Extensions=asc,csv,tab,txt;",
                               directory);

            // Create a connection to the csv file.
            OdbcCommand cmd = new OdbcCommand();
            cmd.Connection = new OdbcConnection(connString);
            cmd.Connection.Open();

            // Set the current query string and
            // count the number of lines.
            cmd.CommandText = string.Format("SELECT COUNT(*) AS RES FROM [{0}.csv]", tablename.Replace("]", string.Empty));
            // The row count comes from the driver and is kept apart from the line buffer;
            // RecordsAffected reports this count, not the number of buffered lines.
            rowCount = int.Parse(cmd.ExecuteScalar().ToString());

            // Count the number of columns
            DataTable columns = cmd.Connection.GetSchema("Columns");
            var row = columns.Select(string.Format("TABLE_NAME = '{0}.csv'", tablename.Replace("'", "''")));
            // The column count is the number of schema rows for this file, and Read pads shorter
            // rows up to it.
            columnCount = row.Length;


            // Close the connection.
            cmd.Connection.Close();

            // Read all the lines.
            lines = new List<string>();
            string line = null;
            // Encoding.Default is the system ANSI code page, so the file must be written in it.
            using (StreamReader stReader = new StreamReader(directory + "\\" + tablename + ".csv", Encoding.Default))
            {
                while ((line = stReader.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            }

            // Define some default valus.
            isClosed = false;
            // Read starts at the first buffered line, which includes any header line.
            currentLine = 0;
        }

        /// <summary>
        /// Get a value indicating whether the reader contains rows.
        /// </summary>
        public bool HasRows
        {
            // Counts raw lines, including any header line.
            get { return lines.Count > 0; }
        }

        /// <summary>
        /// Get the number of records affected by the reader.
        /// </summary>
        public int RecordsAffected
        {
            get { return rowCount; }
        }

        /// <summary>
        /// Gets the number of fields in the current row.
        /// </summary>
        public int FieldCount
        {
            get { return columnCount; }
        }

        /// <summary>
        /// Gets a value indicating wether the reader is closed or not.
        /// </summary>
        public bool IsClosed
        {
            get { return isClosed; }
        }

        /// <summary>
        /// Returns the current row values.
        /// </summary>
        public string[] CurrentRow
        {
            get
            {
                // After Read returns false this holds an empty list, so an empty array is returned
                // rather than an exception.
                if (currentRowContent == null)
                    throw new InvalidOperationException("Vous devez effectuer un Read() pour lire une ligne avant de pouvoir accéder à cette propriétée.");

                return currentRowContent.ToArray();
            }
        }

        /// <summary>
        /// Load the next line available in the buffer.
        /// </summary>
        public bool Read()
        {
            currentRowContent = new List<string>();

            // Make sure you still have lines to read in the buffer.
            if (currentLine >= lines.Count)
                return false;

            // Fields are split on ';' and an unquoted empty field becomes null. A quoted field is
            // rejoined across separators with ';' and across lines with "\r\n", e.g. "a;b";c
            // splits into "a, b" and c, then rejoins to a;b.
            string[] curLn = lines[currentLine].Split(CsvSettings.CellToken);
            for (int i = 0; i < curLn.Length; i++)
            {
                string currentColumn = curLn[i];
                if (!currentColumn.StartsWith("\""))
                {
                    if (currentColumn == string.Empty)
                        currentRowContent.Add(null);
                    else
                        currentRowContent.Add(currentColumn);
                }
                else
                {
                    // Searching for the last index of '"' in the multi-line data.
                    string lastIn = currentColumn.Substring(1);
                    // Keeps joining while the text after the opening quote ends in an even number
                    // of quotes: none, or only doubled, escaped ones.
                    while ((lastIn.Length - lastIn.TrimEnd(CsvSettings.StringToken).Length) % 2 == 0)
                    {
                        string toAdd;

                        i++;
                        if (i == curLn.Length)
                        {
                            // A quoted field that runs past the line end continues on the next
                            // buffered line. That line is consumed too, so Read resumes after it.
                            currentLine++;
                            i = 0;
                            curLn = lines[currentLine].Split(CsvSettings.CellToken);
                            toAdd = CsvSettings.EndOfLineToken + curLn[i];
                        }
                        else
                        {
                            if (i > 0)
                                toAdd = CsvSettings.CellToken + curLn[i];
                            else
                                toAdd = curLn[i];
                        }

                        currentColumn += toAdd;
                        lastIn = toAdd;
                    }

                    // Strips the outer quotes and unescapes doubled ones, e.g. "say ""hi"""
                    // becomes say "hi".
                    currentColumn = currentColumn.Substring(1, currentColumn.Length - 2).Replace("\"\"", "\"");
                    currentRowContent.Add(currentColumn);
                }
            }

            // Rows with fewer fields than the schema are padded with nulls; longer rows are kept
            // whole.
            while(currentRowContent.Count < FieldCount)
                currentRowContent.Add(null);

            // Indicate the line has been read.
            currentLine++;

            return true;
        }



        /// <summary>
        /// This method ensure the reader is closed.
        /// </summary>
        public void Close()
        {
            // Only sets the flag; the buffered lines stay loaded.
            isClosed = true;
        }
    }
}
