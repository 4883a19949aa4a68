using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tasks.Automation.Database;
using TestManager;
using Xunit;

namespace Tasks.Automation.Tests.Database
{
    // as InitializeContext is meant for: a context without a parameterless constructor
    public class ShopContext : ObjectContext
    {
        /// <summary>
        /// The only constructor takes a connection string, so the context cannot be built
        /// parameterless.
        /// </summary>
        public ShopContext(string connectionString) : base(connectionString) { }
    }

    /// <summary>
    /// Maps to the Product table; Id is the entity key that SaveChanges uses to find the row to
    /// update.
    /// </summary>
    public class Product : EntityObject
    {
        [EdmScalarProperty(EntityKeyProperty = true)]
        public long Id { get; set; }
        [EdmScalarProperty]
        public string Name { get; set; }
        [EdmScalarProperty]
        public double Price { get; set; }
    }

    /// <summary>
    /// Each test gets its own SQLite file, created with three rows in the constructor and deleted
    /// in Dispose.
    /// </summary>
    public class DatabaseActivitiesTests : IDisposable
    {
        const string Provider = "Mono.Data.Sqlite";
        readonly string dbFile = Path.Combine(Path.GetTempPath(), "db_" + Guid.NewGuid().ToString("N") + ".sqlite");
        string ConnectionString { get { return "Data Source=" + dbFile; } }

        public DatabaseActivitiesTests()
        {
            // Creating the table and inserting run as one query; only the three inserted rows
            // count toward RecordsAffected.
            var created = WorkflowRunner.Run(new ExecuteNonQuery(), new Dictionary<string, object>
            {
                { "Provider", Provider }, { "ConnectionString", ConnectionString },
                { "Query", "CREATE TABLE Product (Id INTEGER PRIMARY KEY, Name TEXT, Price REAL);" +
                           "INSERT INTO Product VALUES (1, 'pen', 1.5), (2, 'ink, blue', 4.25), (3, 'pad', 2);" }
            });
            Assert.Equal(3, created["RecordsAffected"]);
        }

        public void Dispose()
        {
            File.Delete(dbFile);
        }

        [Fact]
        public void ExecuteDataSetLoadsTheRows()
        {
            var outputs = WorkflowRunner.Run(new ExecuteDataSet(), new Dictionary<string, object>
            {
                { "Provider", Provider }, { "ConnectionString", ConnectionString }, { "Query", "SELECT Name, Price FROM Product ORDER BY Id" }
            });
            var table = (DataTable)outputs["OutDataTable"];
            // OutDataTable is the data set's first table itself, not a copy.
            Assert.Same(table, ((DataSet)outputs["OutDataSet"]).Tables[0]);
            Assert.Equal(new[] { "pen", "ink, blue", "pad" }, table.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
        }

        [Theory]
        [InlineData(true, "Id,Name,Price\n1,pen,1.5\n2,\"ink, blue\",4.25\n3,pad,2\n")]
        [InlineData(false, "1,pen,1.5\n2,\"ink, blue\",4.25\n3,pad,2\n")]
        public void LoadDataReaderWritesCsvThroughItsChild(bool includeHeaders, string expected)
        {
            string csv = dbFile + ".csv";
            // The reader reaches the child through a variable of the enclosing Sequence.
            var reader = new Variable<IDataReader>("reader");
            var load = new LoadDataReader
            {
                Provider = Provider, ConnectionString = ConnectionString, CommandTimeout = 30,
                Query = "SELECT Id, Name, Price FROM Product ORDER BY Id", OutDataReader = new OutArgument<IDataReader>(reader)
            };
            // The child runs while the reader is still open, before LoadDataReader closes it.
            load.Children.Add(new WriteReaderToCSV { DestinationFilePath = csv, InDataReader = new InArgument<IDataReader>(reader), IncludeHeaders = includeHeaders });

            WorkflowRunner.Run(new Sequence { Variables = { reader }, Activities = { load } });

            // The value containing a comma is quoted, and the REAL value 2 is written as "2".
            Assert.Equal(expected, File.ReadAllText(csv).Replace(Environment.NewLine, "\n"));
            File.Delete(csv);
        }

        [Fact]
        public void TwoRunsOfOneLoadDataReaderEachRunTheirChildrenAndCloseTheirReader()
        {
            var ran = new ConcurrentQueue<string>();
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var load = new LoadDataReader { Provider = Provider, ConnectionString = ConnectionString, CommandTimeout = 30, Query = "SELECT Id FROM Product" };
            // the first run waits in its first child while a second run of the same definition goes through
            load.Children.Add(new Step { DisplayName = "first", Ran = name => { ran.Enqueue(name); if (!started.IsSet) { started.Set(); release.Wait(); } } });
            load.Children.Add(new Step { DisplayName = "second", Ran = ran.Enqueue });

            var firstRun = Task.Run(() => WorkflowRunner.Run(load));
            started.Wait();
            // This run goes straight through while the first waits, because started is already
            // set.
            var secondRun = WorkflowRunner.Run(load);
            release.Set();
            var first = firstRun.Result;

            // Both children of the second run land between the first run's two children, so the
            // two runs do not share child state.
            Assert.Equal(new[] { "first", "first", "second", "second" }, ran);
            // Each run closes its own reader once its children finish.
            Assert.True(((IDataReader)first["OutDataReader"]).IsClosed);
            Assert.True(((IDataReader)secondRun["OutDataReader"]).IsClosed);
        }

        [Fact]
        public void CsvQuotesQuotesLineBreaksAndTheLastColumn()
        {
            string csv = dbFile + ".csv";
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Note");
            table.Rows.Add("say \"hi\"", "ink, blue");
            table.Rows.Add("two\nlines", "4\" nail");

            new WriteReaderToCSV().ToCsv(table.CreateDataReader(), csv, false, ",");

            // Fields holding a quote, separator or line break are quoted, with inner quotes
            // doubled; the last column is no exception.
            Assert.Equal("\"say \"\"hi\"\"\",\"ink, blue\"\n\"two\nlines\",\"4\"\" nail\"\n", File.ReadAllText(csv).Replace(Environment.NewLine, "\n"));
            File.Delete(csv);
        }

        [Fact]
        public void CsvLeavesOutExtensionDataWithoutHeaders()
        {
            string csv = dbFile + ".csv";
            var table = new DataTable();
            // A column named ExtensionData is left out of the output, and the unquoted int 4
            // follows the separator.
            table.Columns.Add("ExtensionData");
            table.Columns.Add("Name");
            table.Columns.Add("Qty", typeof(int));
            table.Rows.Add("x", "pen", 4);

            new WriteReaderToCSV().ToCsv(table.CreateDataReader(), csv, false, ";");

            Assert.Equal("pen;4", File.ReadAllText(csv).TrimEnd());
            File.Delete(csv);
        }

        [Fact]
        public void EntityChangesAreSavedThroughTheContextChain()
        {
            // An entity connection string whose store connection string is wrapped in single
            // quotes.
            var context = WorkflowRunner.Run(new InitializeContext<ShopContext>(), new Dictionary<string, object>
            {
                { "ConnectionString", "provider=" + Provider + ";provider connection string='" + ConnectionString + "'" }
            })["ObjectContext"];
            var loaded = WorkflowRunner.Run(new LoadEntity<ShopContext, Product>(), new Dictionary<string, object>
            {
                { "ObjectContext", context }, { "Query", "SELECT * FROM Product WHERE Price > {0} ORDER BY Id" }, { "Parameters", new object[] { 1.6 } }
            });
            var products = (List<Product>)loaded["OutEntitySet"];
            Assert.Equal(new[] { "ink, blue", "pad" }, products.Select(p => p.Name));
            Assert.Equal(products, (IEnumerable<Product>)loaded["OutEntitySetIEnumerable"]);

            // products[1] is pad (Id 3); the context tracks the change, so exactly one change is
            // saved.
            products[1].Price = 9.5;
            var saved = WorkflowRunner.Run(new SaveContextChanges<ShopContext>(), new Dictionary<string, object> { { "ObjectContext", context } });
            Assert.Equal(1, saved["ChangeCount"]);
            // The context is disposed before the prices are read back over a separate connection.
            WorkflowRunner.Run(new DisposeContext<ShopContext>(), new Dictionary<string, object> { { "ObjectContext", context } });

            var prices = WorkflowRunner.Run(new ExecuteDataSet(), new Dictionary<string, object>
            {
                { "Provider", Provider }, { "ConnectionString", ConnectionString }, { "Query", "SELECT Price FROM Product ORDER BY Id" }
            });
            Assert.Equal(new[] { 1.5, 4.25, 9.5 }, ((DataTable)prices["OutDataTable"]).Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r[0])));
        }

        /// <summary>
        /// Hands the static TestManager.Factory this test's instance, so TEST_RUN and
        /// TEST_RUN_RESULT use the in-memory database.
        /// </summary>
        class Factory : TestManager.TestManager.IFactory
        {
            public TestManager.TestManager Instance;
            public TestManager.TestManager GetInstance() { return Instance; }
        }

        [Fact]
        public void TestManagerSavesAndReadsRunResults()
        {
            using (var db = new TestManager.TestManager("Data Source=:memory:", Provider))
            {
                // Attaching a second in-memory database makes the schema name dbo available to SQL
                // run on this connection.
                db.Execute("ATTACH DATABASE ':memory:' AS dbo");
                db.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestManager.sql")));
                // Factory is static, so it is cleared in finally.
                TestManager.TestManager.Factory = new Factory { Instance = db };
                try
                {
                    new TEST_RUN { RUN_ID = 7, RUN_STATUS = "Running", RUN_TIME = new DateTime(2024, 5, 1, 10, 0, 0) }.Insert();
                    new TEST_RUN_RESULT { RUN_RESULTS_ID = 1, RUN_ID = 7, RUN_RESULTS = "step 1 passed" }.Insert();
                    new TEST_RUN_RESULT { RUN_RESULTS_ID = 2, RUN_ID = 7, RUN_RESULTS = "step 2 passed" }.Insert();

                    var loaded = TEST_RUN.SingleOrDefault(7);
                    loaded.RUN_STATUS = "Passed";
                    loaded.Update();
                    // Save on a RUN_ID that was never inserted throws InvalidOperationException.
                    Assert.Throws<InvalidOperationException>(() => new TEST_RUN { RUN_ID = 8 }.Save());

                    var reread = TEST_RUN.Single("WHERE RUN_ID=@0", 7);
                    Assert.Equal("Passed", reread.RUN_STATUS);
                    // RUN_TIME must survive the store unchanged.
                    Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), reread.RUN_TIME);
                    Assert.Equal(new[] { "step 1 passed", "step 2 passed" }, TEST_RUN_RESULT.Fetch("WHERE RUN_ID=@0 ORDER BY RUN_RESULTS_ID", 7).Select(r => r.RUN_RESULTS));
                }
                finally
                {
                    TestManager.TestManager.Factory = null;
                }
            }
        }
    }
}
