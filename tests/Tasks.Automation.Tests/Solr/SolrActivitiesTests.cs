using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using SolrNet;
using SolrNet.Attributes;
using Tasks.Automation.Solr;
using Xunit;

namespace Tasks.Automation.Tests.Solr
{
    /// <summary>
    /// Store holds "latitude,longitude" as text. Book 3 has none, which the has-value and distance
    /// queries rely on.
    /// </summary>
    public class Book
    {
        [SolrUniqueKey("id")]
        public string Id { get; set; }
        [SolrField("title")]
        public string Title { get; set; }
        [SolrField("genre")]
        public string Genre { get; set; }
        [SolrField("price")]
        public double Price { get; set; }
        [SolrField("store")]
        public string Store { get; set; }
    }

    public class SolrActivitiesTests
    {
        readonly ISolrOperations<Book> solr;

        static readonly Book[] Books =
        {
            new Book { Id = "1", Title = "The Hobbit", Genre = "fantasy", Price = 8.5, Store = "51.5074,-0.1278" },
            new Book { Id = "2", Title = "Dune", Genre = "scifi", Price = 12, Store = "48.8566,2.3522" },
            new Book { Id = "3", Title = "The Silmarillion", Genre = "fantasy", Price = 15 },
            new Book { Id = "4", Title = "Neuromancer", Genre = "cyberpunk", Price = 9.99, Store = "51.75,-1.25" }
        };

        public SolrActivitiesTests()
        {
            // Each test gets a core URL with a new GUID, so documents from one test never show up
            // in another.
            solr = (ISolrOperations<Book>)WorkflowRunner.Run(new InitiateSolr<Book>(), new Dictionary<string, object>
            {
                { "ServerURL", "http://localhost:8983/solr/books_" + Guid.NewGuid().ToString("N") }
            })["Solr"];
        }

        /// <summary>
        /// The names and values alternate. Solr is always supplied from the test instance.
        /// </summary>
        IDictionary<string, object> Run(Activity activity, params object[] namesAndValues)
        {
            var inputs = new Dictionary<string, object> { { "Solr", solr } };
            for (int i = 0; i < namesAndValues.Length; i += 2)
                inputs[(string)namesAndValues[i]] = namesAndValues[i + 1];
            return WorkflowRunner.Run(activity, inputs);
        }

        void AddAndCommit(params Book[] books)
        {
            Run(new Add<Book>(), "Objects", books);
            Run(new Commit<Book>());
        }

        string Find(ISolrQuery query)
        {
            var results = (SolrQueryResults<Book>)Run(new ExecuteQuery<Book>(), "Query", query)["Results"];
            // The ids are sorted, so the result does not depend on Solr's ranking. No hits gives
            // "".
            return string.Join(",", results.Select(b => b.Id).OrderBy(id => id));
        }

        static ISolrQuery Build(Activity builder, params object[] namesAndValues)
        {
            var inputs = new Dictionary<string, object>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                inputs[(string)namesAndValues[i]] = namesAndValues[i + 1];
            return (ISolrQuery)WorkflowRunner.Run(builder, inputs)["OutQuery"];
        }

        [Fact]
        public void AddedDocumentsAreFoundAfterCommitAndRolledBackOtherwise()
        {
            Run(new Add<Book>(), "Objects", Books.Take(3).ToArray());
            // Added documents stay invisible until a commit.
            Assert.Equal("", Find(SolrQuery.All));
            Run(new Commit<Book>());
            Assert.Equal("1,2,3", Find(SolrQuery.All));

            Run(new Add<Book>(), "Objects", Books.Skip(3).ToArray());
            // The rollback drops the uncommitted book 4, so the commit that follows adds nothing.
            Run(new Rollback<Book>());
            Run(new Commit<Book>());
            Assert.Equal("1,2,3", Find(SolrQuery.All));
        }

        [Fact]
        public void BuiltQueriesSelectTheMatchingDocuments()
        {
            AddAndCommit(Books);

            // Only The Hobbit is fantasy at 10 or less (8.5). The Silmarillion costs 15.
            Assert.Equal("1", Find(Build(new Query<Book>(), "QueryText", "genre:fantasy AND price:[* TO 10]")));
            // Unquoted, "The *" is a wildcard. Quoted, it is a literal phrase that no title
            // contains.
            Assert.Equal("1,3", Find(Build(new QueryByField(), "FieldName", "title", "FieldValue", "The *", "IsQuoted", false)));
            Assert.Equal("", Find(Build(new QueryByField(), "FieldName", "title", "FieldValue", "The *", "IsQuoted", true)));
            Assert.Equal("2,3", Find(Build(new QueryByRange<double>(), "FieldName", "price", "From", 10.0, "To", 20.0)));
            Assert.Equal("2,4", Find(Build(new QueryByListOfValues(), "FieldName", "genre", "CommaSeparatedValues", "scifi,cyberpunk")));
            Assert.Equal("1,2,4", Find(Build(new QueryHasValue(), "FieldName", "store")));
            // From (51.5, -0.5), London is about 26 km away, the third store about 59 km and Paris
            // far beyond. So 100 km finds 1 and 4, and 30 km finds only 1.
            Assert.Equal("1,4", Find(Build(new QueryByDistance(), "FieldName", "store", "Latitude", 51.5, "Longitude", -0.5, "Distance", 100, "Accuracy", CalculationAccuracy.Radius)));
            Assert.Equal("1", Find(Build(new QueryByDistance(), "FieldName", "store", "Latitude", 51.5, "Longitude", -0.5, "Distance", 30, "Accuracy", CalculationAccuracy.BoundingBox)));

            var fantasy = Build(new QueryByField(), "FieldName", "genre", "FieldValue", "fantasy");
            var cheap = Build(new QueryByRange<double>(), "FieldName", "price", "From", 0.0, "To", 10.0);
            Func<string, ISolrQuery> join = op => (ISolrQuery)WorkflowRunner.Run(new JoinSolrQuery(), new Dictionary<string, object>
            {
                { "LeftQuery", fantasy }, { "RightQuery", cheap }, { "Operator", op }
            })["ResultQuery"];
            // The operator is accepted in any case. "-" keeps fantasy books that are not cheap,
            // which leaves only 3.
            Assert.Equal("1", Find(join("and")));
            Assert.Equal("1,3,4", Find(join("OR")));
            Assert.Equal("3", Find(join("-")));
        }

        [Fact]
        public void FilterQueriesSelectFieldsAndSort()
        {
            AddAndCommit(Books);

            // Price at least 9 and not scifi leaves books 3 (15) and 4 (9.99), sorted by price
            // descending.
            var results = (SolrQueryResults<Book>)Run(new ExecuteFilterQueries<Book>(),
                "Queries", new[] { new SolrQuery("price:[9 TO *]"), new SolrQuery("-genre:scifi") },
                "CommaSeparatedFields", "id,title", "CommaSeparatedSortOrders", "price desc")["Results"];

            Assert.Equal(new[] { "The Silmarillion", "Neuromancer" }, results.Select(b => b.Title));
            // Only id and title are fetched, so Genre stays null.
            Assert.All(results, b => Assert.Null(b.Genre));
        }

        [Fact]
        public void DeletesTakeEffectOnCommit()
        {
            AddAndCommit(Books);

            Run(new Delete<Book>(), "Objects", new[] { Books[0] });
            Run(new DeleteById<Book>(), "IDs", new[] { "2" });
            // Both kinds of delete wait for a commit before they take effect.
            Assert.Equal("1,2,3,4", Find(SolrQuery.All));
            Run(new Commit<Book>());
            Assert.Equal("3,4", Find(SolrQuery.All));

            // The Silmarillion matches on genre and Neuromancer on the title wildcard, which
            // empties the core.
            Run(new DeleteByQuery<Book>(), "SolrQuery", new SolrQuery("genre:fantasy OR title:Neuro*"));
            Run(new Commit<Book>());
            Assert.Equal("", Find(SolrQuery.All));
        }
    }
}
