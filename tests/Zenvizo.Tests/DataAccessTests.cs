using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Xunit;
using Zenvizo.Data.SqlClient;

namespace Zenvizo.Tests
{
    /// <summary>
    /// ListFrom and DataHelper.LoadList fill this from columns of the same names, as the asserts
    /// read them back.
    /// </summary>
    public class Article
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public Guid Reference { get; set; }
    }

    public interface IArticles
    {
        /// <summary>
        /// Each Parameter attribute ties a method argument, by name, to an SQL parameter and its
        /// type; calling this runs the AddArticle procedure.
        /// </summary>
        [Command(Name = "AddArticle", CommandType = CommandTypes.StoredProcedure, CommandBehavior = Operations.ExecuteNonQuery)]
        [Parameter(Name = "id", Source = "@id", SourceType = SqlDbType.Int)]
        [Parameter(Name = "title", Source = "@title", SourceType = SqlDbType.NVarChar)]
        [Parameter(Name = "summary", Source = "@summary", SourceType = SqlDbType.NVarChar)]
        [Parameter(Name = "reference", Source = "@reference", SourceType = SqlDbType.UniqueIdentifier)]
        void Add(int id, string title, string summary, Guid reference);

        /// <summary>
        /// The window is 100 ids wide: ListFrom(101) reads Ids 101 to 200, so rows 201 and above
        /// from other tests stay out, and ListFrom(1000) finds none.
        /// </summary>
        [Command(Name = "SELECT Id, Title, Summary, Reference FROM Article WHERE Id BETWEEN @from AND @from + 99 ORDER BY Id", CommandType = CommandTypes.CommandText, CommandBehavior = Operations.MapList, ReturnType = typeof(Article))]
        [Parameter(Name = "from", Source = "@from", SourceType = SqlDbType.Int)]
        List<Article> ListFrom(int from);

        /// <summary>
        /// Id &lt; 200 keeps out rows 401, 402, 501 and 502, which other tests insert with a null
        /// Summary, so only row 102 of the first test counts.
        /// </summary>
        [Command(Name = "SELECT COUNT(*) FROM Article WHERE Summary IS NULL AND Id < 200", CommandType = CommandTypes.CommandText, CommandBehavior = Operations.MapScalar, ReturnType = typeof(int))]
        int CountWithoutSummary();

        /// <summary>
        /// Returns an open reader, which the caller must dispose.
        /// </summary>
        [Command(Name = "SELECT Title FROM Article ORDER BY Id", CommandType = CommandTypes.CommandText, CommandBehavior = Operations.ExecuteReader)]
        IDataReader Titles();

        [Command(Name = "SELECT Id, Title FROM Article WHERE Title = @title", CommandType = CommandTypes.CommandText, CommandBehavior = Operations.FillDataTable)]
        [Parameter(Name = "title", Source = "@title", SourceType = SqlDbType.NVarChar)]
        DataTable Find(string title);
    }

    public interface IArticleTitles
    {
        /// <summary>
        /// IArticleTitles and IArticleSummaries are built together through
        /// DataAccessBuilder.EnsureDataAccess in one test.
        /// </summary>
        [Command(Name = "UPDATE Article SET Title = @title WHERE Id = @id", CommandType = CommandTypes.CommandText, CommandBehavior = Operations.ExecuteNonQuery)]
        [Parameter(Name = "id", Source = "@id", SourceType = SqlDbType.Int)]
        [Parameter(Name = "title", Source = "@title", SourceType = SqlDbType.NVarChar)]
        void Rename(int id, string title);
    }

    public interface IArticleSummaries
    {
        [Command(Name = "SELECT Summary FROM Article WHERE Id = @id", CommandType = CommandTypes.CommandText, CommandBehavior = Operations.MapScalar, ReturnType = typeof(string))]
        [Parameter(Name = "id", Source = "@id", SourceType = SqlDbType.Int)]
        string Summary(int id);
    }

    public interface IArticleCounts
    {
        [Command(Name = "SELECT COUNT(*) FROM Article WHERE Id >= 500", CommandType = CommandTypes.CommandText, CommandBehavior = Operations.MapScalar, ReturnType = typeof(int))]
        int Count();

        [Command(Name = "SELECT COUNT(*) FROM Article WHERE Id >= 500 AND (@max IS NULL OR Id <= @max)", CommandType = CommandTypes.CommandText, CommandBehavior = Operations.MapScalar, ReturnType = typeof(int))]
        [Parameter(Name = "max", Source = "@max", SourceType = SqlDbType.Int)]
        int Count(int? max);
    }

    /// <summary>
    /// The argument value has no Parameter attribute, so building this interface fails.
    /// </summary>
    public interface IUndeclaredParameter
    {
        [Command(Name = "SELECT 1", CommandType = CommandTypes.CommandText, CommandBehavior = Operations.ExecuteNonQuery)]
        void Run(int value);
    }

    /// <summary>
    /// Run has no Command attribute, so building this interface fails.
    /// </summary>
    public interface IMissingCommand
    {
        void Run();
    }

    /// <summary>
    /// The SQL Server stand-in (stubs/SqlServerStandIn) on the port of the tests' connection
    /// string, with a new database holding the Article table and the AddArticle procedure.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private readonly Process process;

        public StandIn()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "SqlServerStandIn.exe 14333 " + Path.Combine(TestDomain.NewFolder(), "tests.db"));
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            process = Process.Start(start);
            process.StandardOutput.ReadLine();
            using (DataConnection connection = new DataConnection("StandIn"))
            {
                connection.OpenConnection();
                connection.CreateCommand("CREATE TABLE Article (Id INT PRIMARY KEY, Title NVARCHAR(100), Summary NVARCHAR(200), Reference UNIQUEIDENTIFIER)").ExecuteNonQuery();
                connection.CreateCommand("CREATE PROCEDURE AddArticle @id INT, @title NVARCHAR(100), @summary NVARCHAR(200), @reference UNIQUEIDENTIFIER AS " +
                    "INSERT INTO Article (Id, Title, Summary, Reference) VALUES (@id, @title, @summary, @reference)").ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Kills the process and waits for it to end; the database file stays in its test folder.
        /// </summary>
        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    public class DataAccessTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// Fixed GUIDs, so the asserts can compare values read back with the ones written.
        /// </summary>
        private static readonly Guid First = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
        private static readonly Guid Second = new Guid("7c9e6679-7425-40de-944b-e07fc1f90ae7");

        /// <summary>
        /// Taking the fixture here makes xUnit create StandIn before the first test of this class.
        /// </summary>
        public DataAccessTests(StandIn standIn)
        {
        }

        [Fact]
        public void InterfaceMethodsRunProceduresAndTextCommands()
        {
            using (DataContext<IArticles> context = new DataContext<IArticles>("StandIn"))
            {
                IArticles articles = context.Operations;
                articles.Add(101, "First", "One", First);
                articles.Add(102, "Second", null, Second);

                List<Article> list = articles.ListFrom(101);
                Assert.Equal(new[] { 101, 102 }, list.ConvertAll(a => a.Id));
                Assert.Equal("First", list[0].Title);
                Assert.Equal(Second, list[1].Reference);
                Assert.Null(list[1].Summary);
                // Only row 102 has a null Summary among Ids under 200.
                Assert.Equal(1, articles.CountWithoutSummary());
                using (IDataReader reader = articles.Titles())
                {
                    Assert.True(reader.Read());
                    // Compared in lower case, so the test doesn't depend on the case in which the
                    // name comes back.
                    Assert.Equal("title", reader.GetName(0).ToLower());
                }
                DataTable found = articles.Find("Second");
                Assert.Equal(102L, Convert.ToInt64(found.Rows[0]["Id"]));
                Assert.Empty(context.Operations.ListFrom(1000));
            }
        }

        [Fact]
        public void EnsureDataAccessBuildsSeveralInterfacesAtOnce()
        {
            // Both interfaces are built in one call before any context asks for them.
            DataAccessBuilder.EnsureDataAccess(new[] { typeof(IArticleTitles), typeof(IArticleSummaries) });
            using (DataContext<IArticles> context = new DataContext<IArticles>("StandIn"))
                context.Operations.Add(201, "Draft", "Kept", Guid.Empty);
            using (DataContext<IArticleTitles> titles = new DataContext<IArticleTitles>("StandIn"))
            using (DataContext<IArticleSummaries> summaries = new DataContext<IArticleSummaries>("StandIn"))
            {
                // Built together, in one assembly.
                Assert.Same(titles.Operations.GetType().Assembly, summaries.Operations.GetType().Assembly);
                titles.Operations.Rename(201, "Renamed");
                // Rename changes only Title, so the Summary written by Add is unchanged.
                Assert.Equal("Kept", summaries.Operations.Summary(201));
                // No row has Id -1, so the scalar comes back as null for a string result.
                Assert.Null(summaries.Operations.Summary(-1));
            }
            using (DataContext<IArticles> context = new DataContext<IArticles>("StandIn"))
                Assert.Equal("Renamed", context.Operations.ListFrom(201)[0].Title);
        }

        [Fact]
        public void OverloadsAndNullableParametersAreImplemented()
        {
            using (DataContext<IArticles> context = new DataContext<IArticles>("StandIn"))
            {
                context.Operations.Add(501, "One", null, Guid.Empty);
                context.Operations.Add(502, "Two", null, Guid.Empty);
            }
            using (DataContext<IArticleCounts> counts = new DataContext<IArticleCounts>("StandIn"))
            {
                // Counts Ids of 500 and up: 501 and 502 give 2, a max of 501 leaves 1, and a null
                // max counts both again.
                Assert.Equal(2, counts.Operations.Count());
                Assert.Equal(1, counts.Operations.Count(501));
                Assert.Equal(2, counts.Operations.Count(null));
            }
        }

        [Fact]
        public void BuilderRefusesWhatItCannotImplement()
        {
            // Article is a class, not an interface, so no implementation is built for it.
            Assert.Throws<InvalidOperationException>(() => new DataContext<Article>("StandIn"));
            Assert.Contains("Parameter attribute was not found (parameter : value; method : Run", Assert.ThrowsAny<Exception>(() => new DataContext<IUndeclaredParameter>("StandIn")).Message);
            Assert.Contains("The method Run must have a Command attribute.", Assert.ThrowsAny<Exception>(() => new DataContext<IMissingCommand>("StandIn")).Message);
        }

        [Fact]
        public void FailingStatementComesBackAsSqlException()
        {
            using (DataContext<IArticles> context = new DataContext<IArticles>("StandIn"))
            {
                context.Operations.Add(301, "Once", "x", Guid.Empty);
                // The second insert repeats primary key 301, so the statement fails and the client
                // raises SqlException.
                Assert.Throws<SqlException>(() => context.Operations.Add(301, "Twice", "x", Guid.Empty));
            }
        }

        [Fact]
        public void DataHelperRunsCommandsOfTheConnection()
        {
            using (DataConnection connection = new DataConnection("StandIn"))
            {
                connection.OpenConnection();
                // Summary is left out, so rows 401 and 402 get a null Summary, which the GetGuid
                // check further down relies on.
                SqlCommand insert = connection.CreateCommand("INSERT INTO Article (Id, Title, Reference) VALUES (@id, @title, @reference)");
                // Mapped parameters take their values from the named DataTable column of each row
                // when the adapter runs the command.
                DataHelper.AddMappedParameter(insert, "@id", SqlDbType.Int, "Id");
                DataHelper.AddMappedParameter(insert, "@title", SqlDbType.NVarChar, "Title");
                DataHelper.AddMappedParameter(insert, "@reference", SqlDbType.UniqueIdentifier, "Reference");
                DataTable rows = new DataTable();
                rows.Columns.Add("Id", typeof(int));
                rows.Columns.Add("Title", typeof(string));
                rows.Columns.Add("Reference", typeof(Guid));
                rows.Rows.Add(401, "Mapped", First);
                rows.Rows.Add(402, "Mapped", Second);
                using (SqlDataAdapter adapter = new SqlDataAdapter())
                {
                    adapter.InsertCommand = insert;
                    // Update runs InsertCommand once per added row and returns 2, one per row.
                    Assert.Equal(2, adapter.Update(rows));
                }

                SqlCommand byReference = connection.CreateCommand("SELECT Reference FROM Article WHERE Id >= 401 AND Reference = @reference");
                DataHelper.AddParameter(byReference, "@reference", SqlDbType.UniqueIdentifier, Second);
                Assert.Equal(Second, DataHelper.GetGuid(byReference));
                // No row matches, and GetGuid gives Guid.Empty.
                Assert.Equal(Guid.Empty, DataHelper.GetGuid(connection.CreateCommand("SELECT Reference FROM Article WHERE Id = -1")));
                // Row 401 has a null Summary, and GetGuid gives Guid.Empty for it too.
                Assert.Equal(Guid.Empty, DataHelper.GetGuid(connection.CreateCommand("SELECT Summary FROM Article WHERE Id = 401")));

                // ToStringList turns the two GUIDs into the text placed inside IN ( ), so the
                // query matches rows 401 and 402 only.
                string mapped = "SELECT Id, Title, Reference FROM Article WHERE Reference IN (" + DataHelper.ToStringList(new List<Guid> { First, Second }) + ") AND Id >= 401 ORDER BY Id";
                // The same query trimmed to the Reference column, since GetGuidList reads GUIDs
                // from the result; they come back in Id order.
                Assert.Equal(new List<Guid> { First, Second }, DataHelper.GetGuidList(connection.CreateCommand(mapped.Replace("Id, Title, Reference", "Reference"))));
                Assert.Equal(2, DataHelper.GetDataTable(connection.CreateCommand(mapped)).Rows.Count);
                // Index 1 is row 402, since the query orders by Id.
                Assert.Equal("Mapped", DataHelper.GetDataRows(connection.CreateCommand(mapped))[1]["Title"]);
                Assert.Equal(402, DataHelper.LoadList<Article>(connection.CreateCommand(mapped))[1].Id);
                // Load maps only the first row, 401, whose Reference is First.
                Assert.Equal(First, DataHelper.Load<Article>(connection.CreateCommand(mapped)).Reference);
            }
        }
    }
}
