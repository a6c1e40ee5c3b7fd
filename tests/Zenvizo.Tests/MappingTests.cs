/*
 * Checks ObjectLoader, which builds objects from a DataTable, a DataRow or an IDataReader by
 * matching columns to properties and converting each value to the property's type. Plain classes
 * match columns by property name. [BoundClass] types map only properties marked [BoundProperty],
 * optionally under another column name or with a default for null cells. A
 * BoundPropertyInfosCollection passed in limits and renames the mapping the same way from outside,
 * and base types such as int and string take the first column instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;
using Zenvizo.Data.Mapping;

namespace Zenvizo.Tests
{
    public enum Status { Draft, Published }

    public class Page
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public Guid Key { get; set; }
        public Status Status { get; set; }
        public int? Rank { get; set; }
    }

    [BoundClass]
    public class BoundPage
    {
        [BoundProperty(DataColumnName = "page_title")]
        public string Title { get; set; }
        [BoundProperty]
        public int Id { get; set; }
        public string NotBound { get; set; }
    }

    [BoundClass]
    public class BoundArticle
    {
        /// <summary>
        /// For a null cell, Summary takes "n/a" and Price takes 9.99, which is given as a double
        /// but is expected back as the decimal 9.99m.
        /// </summary>
        [BoundProperty(DataColumnName = "summary", UseCustomDefaultValue = true, CustomDefaultValue = "n/a")]
        public string Summary { get; set; }
        [BoundProperty(UseCustomDefaultValue = true, CustomDefaultValue = 9.99)]
        public decimal Price { get; set; }
    }

    public class Revision
    {
        public Status? Status { get; set; }
    }

    public class MappingTests
    {
        /// <summary>
        /// A fixed key, so the string stored in the Key column can be compared with the Guid that
        /// the loader parses from it.
        /// </summary>
        private static readonly Guid Key = new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff");

        /// <summary>
        /// Two rows whose column types differ from Page's property types: Key and Status are
        /// strings, Rank is a long, and the second row has null Title and Rank.
        /// </summary>
        private static DataTable Pages()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Title", typeof(string));
            table.Columns.Add("Key", typeof(string));
            table.Columns.Add("Status", typeof(string));
            table.Columns.Add("Rank", typeof(long));
            table.Rows.Add(1, "Home", Key.ToString(), "Published", 3L);
            table.Rows.Add(2, null, Key.ToString(), "Draft", DBNull.Value);
            return table;
        }

        [Fact]
        public void LoadListConvertsEachColumnToItsPropertyType()
        {
            List<Page> pages = ObjectLoader.LoadList<Page>(Pages());

            Assert.Equal(2, pages.Count);
            Assert.Equal(1, pages[0].Id);
            Assert.Equal("Home", pages[0].Title);
            Assert.Equal(Key, pages[0].Key);
            Assert.Equal(Status.Published, pages[0].Status);
            // The long 3L is narrowed into the int? Rank property, while a DBNull cell leaves
            // Title and Rank null.
            Assert.Equal(3, pages[0].Rank);
            Assert.Null(pages[1].Title);
            Assert.Null(pages[1].Rank);
        }

        [Fact]
        public void ReaderAndRowGiveTheSameObjects()
        {
            using (IDataReader reader = Pages().CreateDataReader())
            {
                List<Page> pages = ObjectLoader.LoadList<Page>(reader);
                Assert.Equal(new[] { "Home", null }, pages.ConvertAll(p => p.Title));
                Assert.Equal(Status.Draft, pages[1].Status);
            }
            // Load on a single DataRow parses the Key string the same way the list loaders do.
            Assert.Equal(Key, ObjectLoader.Load<Page>(Pages().Rows[0]).Key);
        }

        [Fact]
        public void BoundClassMapsOnlyMarkedPropertiesToTheirColumns()
        {
            DataTable table = new DataTable();
            table.Columns.Add("page_title", typeof(string));
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("NotBound", typeof(string));
            table.Rows.Add("Contact", 7, "ignored");

            BoundPage page = ObjectLoader.Load<BoundPage>(table.Rows[0]);
            Assert.Equal("Contact", page.Title);
            Assert.Equal(7, page.Id);
            // NotBound has a matching column but no [BoundProperty], so it stays at its default.
            Assert.Null(page.NotBound);
        }

        [Fact]
        public void PropertyInfosGoThroughTheirColumnsAndDefaults()
        {
            BoundPropertyInfosCollection infos = new BoundPropertyInfosCollection();
            // Maps property Title from column Status, so the first page's Title reads "Published".
            infos.Add(new BoundPropertyInfos("Title", "Status"));
            // Rank uses its own column with a default of 42 for null cells, so row 1 gives 3 and
            // row 2's DBNull gives 42. Id is not listed, so it stays 0 even though an Id column
            // exists.
            infos.Add(new BoundPropertyInfos("Rank", true, 42));

            List<Page> pages = ObjectLoader.LoadList<Page>(Pages(), infos);
            Assert.Equal("Published", pages[0].Title);
            Assert.Equal(3, pages[0].Rank);
            Assert.Equal(42, pages[1].Rank);
            Assert.Equal(0, pages[0].Id);
        }

        [Fact]
        public void NullCellsFromAReaderGiveWhatTheRowGives()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Rank", typeof(long));
            table.Rows.Add(DBNull.Value, DBNull.Value);
            BoundPropertyInfosCollection infos = new BoundPropertyInfosCollection();
            infos.Add(new BoundPropertyInfos("Id"));
            infos.Add(new BoundPropertyInfos("Rank", true, 42));

            // A reader over a row of nulls gives default(int), which is 0, for int and null for
            // string, the same as a DataRow gives.
            Assert.Equal(new List<int> { 0 }, ObjectLoader.LoadList<int>(table.CreateDataReader()));
            Assert.Equal(new List<string> { null }, ObjectLoader.LoadList<string>(table.CreateDataReader()));
            Page page = ObjectLoader.LoadList<Page>(table.CreateDataReader(), null, infos)[0];
            Assert.Equal(0, page.Id);
            Assert.Equal(42, page.Rank);
        }

        [Fact]
        public void BoundPropertiesTakeTheirCustomDefaultsForNullCells()
        {
            DataTable table = new DataTable();
            table.Columns.Add("summary", typeof(string));
            table.Columns.Add("Price", typeof(decimal));
            table.Rows.Add(DBNull.Value, DBNull.Value);

            BoundArticle fromRow = ObjectLoader.Load<BoundArticle>(table.Rows[0]);
            BoundArticle fromReader = ObjectLoader.LoadList<BoundArticle>(table.CreateDataReader())[0];
            Assert.Equal(new object[] { "n/a", 9.99m, "n/a", 9.99m }, new object[] { fromRow.Summary, fromRow.Price, fromReader.Summary, fromReader.Price });
        }

        [Fact]
        public void NumbersMapOntoNullableEnums()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Status", typeof(int));
            table.Rows.Add(1);
            BoundPropertyInfosCollection infos = new BoundPropertyInfosCollection();
            infos.Add(new BoundPropertyInfos("Status"));

            // The int cell 1 becomes Status.Published, the second enum member, both for a plain
            // class read by name and through an infos collection.
            Assert.Equal(Status.Published, ObjectLoader.Load<Revision>(table.Rows[0]).Status);
            Assert.Equal(Status.Published, ObjectLoader.LoadList<Revision>(table, infos)[0].Status);
        }

        [Fact]
        public void BaseTypesTakeTheFirstColumn()
        {
            // Id is the first column in Pages, so int takes the values 1 and 2.
            Assert.Equal(new List<int> { 1, 2 }, ObjectLoader.LoadList<int>(Pages()));
            DataTable nulls = new DataTable();
            nulls.Columns.Add("Value", typeof(string));
            nulls.Rows.Add(DBNull.Value);
            Assert.Null(ObjectLoader.Load<string>(nulls.Rows[0]));
        }

        [Fact]
        public void ItemDataBoundSeesEachLoadedItemWithItsRow()
        {
            List<string> seen = new List<string>();
            // The handler gets each item as it is loaded, together with its source row, and here
            // reads that row's Status column.
            ObjectLoader.LoadList<Page>(Pages(), (sender, e) => seen.Add(((Page)e.Item).Id + ":" + e.DataRowSource["Status"]));
            Assert.Equal(new[] { "1:Published", "2:Draft" }, seen);
        }
    }
}
