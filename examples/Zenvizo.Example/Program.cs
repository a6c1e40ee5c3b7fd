/*
 * Command-line demo taking an optional log path. Article is the target type of the mapping, and
 * its property names and types match the two columns that Main builds.
 */
using System;
using System.Data;
using System.IO;
using Zenvizo.Data.Mapping;
using Zenvizo.UnifiedLoggingService;

// Writes a few events through LogFile, then maps a DataTable through ObjectLoader.
public class Article
{
    /// <summary>
    /// Named and typed like the "Id" (int) and "Title" (string) columns of the table in Main.
    /// </summary>
    public int Id { get; set; }
    public string Title { get; set; }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // Without an argument, the log is written to "example.log" in the working directory.
        string path = args.Length > 0 ? args[0] : "example.log";
        LogFile log = new LogFile(path);
        log.AddEvent("example", EventLevel.InformationLow, "started");
        log.AddEvent("example", EventLevel.Warning, "mapping a table");
        log.Flush();
        // Reading only when the file exists avoids the FileNotFoundException that File.ReadAllText
        // would throw if nothing was written to path.
        if (File.Exists(path))
            Console.Write("{0}:\n{1}", path, File.ReadAllText(path));

        DataTable table = new DataTable();
        table.Columns.Add("Id", typeof(int));
        table.Columns.Add("Title", typeof(string));
        table.Rows.Add(1, "Welcome");
        table.Rows.Add(2, "News");
        foreach (Article article in ObjectLoader.LoadList<Article>(table))
            Console.WriteLine("Article {0}: {1}", article.Id, article.Title);
    }
}
