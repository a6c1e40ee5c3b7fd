/*
 * Holds the cell separator, string quote and line-end tokens for CSV text.
 */
namespace Zenvizo.Data.CSV
{
    static class CsvSettings
    {
        public const char CellToken = ';';
        public const char StringToken = '"';
        public const string EndOfLineToken = "\r\n";
    }
}
