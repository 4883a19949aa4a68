// Stands in for SolrNet 0.4's Startup, ISolrOperations<T> and the Solr server behind it: each server URL has one
// in-memory index, kept for the process. Adds and deletes wait in a pending list until Commit (Rollback drops them);
// queries see committed documents only. A document's id is its [SolrUniqueKey] property.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using SolrNet.Commands.Parameters;

namespace SolrNet
{
    public interface ISolrOperations<T>
    {
        void AddRange(IEnumerable<T> docs, AddParameters parameters);
        void Commit();
        void Rollback();
        void Delete(IEnumerable<T> docs);
        void Delete(IEnumerable<string> ids);
        void Delete(ISolrQuery q);
        SolrQueryResults<T> Query(ISolrQuery query);
        SolrQueryResults<T> Query(ISolrQuery query, QueryOptions options);
    }

    public class SolrQueryResults<T> : List<T>
    {
    }

    public enum Order { ASC, DESC }

    public class SortOrder
    {
        public SortOrder(string fieldName, Order order) { FieldName = fieldName; Order = order; }
        public string FieldName { get; private set; }
        public Order Order { get; private set; }

        // "field" or "field asc|desc"
        public static SortOrder Parse(string s)
        {
            var parts = s.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new SortOrder(parts[0], parts.Length > 1 ? (Order)Enum.Parse(typeof(Order), parts[1], true) : Order.ASC);
        }
    }

    public static class Startup
    {
        class Container : IServiceLocator
        {
            public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();
            public TService GetInstance<TService>() { return (TService)Services[typeof(TService)]; }
        }

        static readonly Container container = new Container();
        static readonly Dictionary<string, SolrCore> cores = new Dictionary<string, SolrCore>();

        public static void InitContainer()
        {
            container.Services.Clear();
            ServiceLocator.SetLocatorProvider(() => container);
        }

        public static void Init<T>(string serverURL)
        {
            lock (cores)
            {
                SolrCore core;
                if (!cores.TryGetValue(serverURL.TrimEnd('/'), out core))
                    cores[serverURL.TrimEnd('/')] = core = new SolrCore();
                // Calling Init again for the same T swaps in a new server here, whereas SolrNet's
                // Startup throws because that type is already registered in its container.
                container.Services[typeof(ISolrOperations<T>)] = new SolrServer<T>(core);
            }
        }
    }

    class SolrCore
    {
        public readonly Dictionary<string, object> Committed = new Dictionary<string, object>();
        public readonly List<Action<Dictionary<string, object>>> Pending = new List<Action<Dictionary<string, object>>>();
    }

    class SolrServer<T> : ISolrOperations<T>
    {
        readonly SolrCore core;

        public SolrServer(SolrCore core) { this.core = core; }

        static string Id(object doc)
        {
            return Convert.ToString(Fields.UniqueKey(doc.GetType()).GetValue(doc), System.Globalization.CultureInfo.InvariantCulture);
        }

        void Enqueue(Action<Dictionary<string, object>> change)
        {
            lock (core)
                core.Pending.Add(change);
        }

        /// <summary>
        /// The parameters argument is ignored: CommitWithin never commits here, so added documents
        /// stay pending until Commit, whereas Solr commits them on its own within that many
        /// milliseconds. Overwrite is ignored too.
        /// </summary>
        public void AddRange(IEnumerable<T> docs, AddParameters parameters)
        {
            foreach (var doc in docs.ToList())
                Enqueue(index => index[Id(doc)] = doc);
        }

        public void Delete(IEnumerable<T> docs) { Delete(docs.Select(d => Id(d)).ToList()); }

        public void Delete(IEnumerable<string> ids)
        {
            foreach (var id in ids.ToList())
                Enqueue(index => index.Remove(id));
        }

        public void Delete(ISolrQuery q)
        {
            Enqueue(index => { foreach (var id in index.Where(d => ((AbstractSolrQuery)q).Matches(d.Value)).Select(d => d.Key).ToList()) index.Remove(id); });
        }

        public void Commit()
        {
            lock (core)
            {
                core.Pending.ForEach(change => change(core.Committed));
                core.Pending.Clear();
            }
        }

        public void Rollback()
        {
            lock (core)
                core.Pending.Clear();
        }

        public SolrQueryResults<T> Query(ISolrQuery query) { return Query(query, new QueryOptions()); }

        /// <summary>
        /// ExtraParams in options are never read here, whereas SolrNet sends each pair to Solr as a
        /// request parameter.
        /// </summary>
        public SolrQueryResults<T> Query(ISolrQuery query, QueryOptions options)
        {
            var queries = new[] { query }.Concat(options.FilterQueries ?? new ISolrQuery[0]).Cast<AbstractSolrQuery>().ToList();
            List<T> found;
            lock (core)
                found = core.Committed.Values.OfType<T>().Where(d => queries.All(q => q.Matches(d))).ToList();
            foreach (var sort in (options.OrderBy ?? new SortOrder[0]).Reverse())
            {
                Func<T, object> key = d => Fields.Values(d, sort.FieldName).FirstOrDefault();
                Comparison<object> compare = (a, b) => a == null ? (b == null ? 0 : -1) : b == null ? 1 : Fields.Compare(a, b);
                var sorted = sort.Order == Order.ASC ? found.OrderBy(key, Comparer<object>.Create(compare)) : found.OrderByDescending(key, Comparer<object>.Create(compare));
                found = sorted.ToList();
            }
            var results = new SolrQueryResults<T>();
            results.AddRange(options.Fields == null || options.Fields.Count == 0 || options.Fields.Contains("*") ? found : found.Select(d => Fields.Project(d, options.Fields)));
            return results;
        }
    }
}

namespace SolrNet.Commands.Parameters
{
    public class AddParameters
    {
        public int? CommitWithin { get; set; }
        public bool? Overwrite { get; set; }
    }

    public class QueryOptions
    {
        public ICollection<ISolrQuery> FilterQueries { get; set; }
        public ICollection<string> Fields { get; set; }
        public ICollection<SortOrder> OrderBy { get; set; }
        public IEnumerable<KeyValuePair<string, string>> ExtraParams { get; set; }
    }
}
