// Stand-in for Microsoft.TeamFoundation.WorkItemTracking.WebApi (Azure DevOps client libraries): work items created from
// JSON patch operations on /fields/..., stored queries by path, and WIQL of the form
// SELECT [f], ... FROM WorkItems [WHERE [f] = 'v' AND [f] <> 'v' ...], run against the in-memory collection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.TeamFoundation.WorkItemTracking.WebApi.Models;
using Microsoft.VisualStudio.Services.WebApi;
using Microsoft.VisualStudio.Services.WebApi.Patch;
using Microsoft.VisualStudio.Services.WebApi.Patch.Json;

namespace Microsoft.TeamFoundation.WorkItemTracking.WebApi.Models
{
    public class WorkItemReference
    {
        public int Id { get; set; }
        public string Url { get; set; }
    }

    public class WorkItem
    {
        public int? Id { get; set; }
        public IDictionary<string, object> Fields { get; set; }
        public string Url { get; set; }
    }

    public class WorkItemQueryResult
    {
        public DateTime AsOf { get; set; }
        public IEnumerable<WorkItemReference> WorkItems { get; set; }
        /// <summary>Filled instead of WorkItems by tree and direct-links queries (FROM WorkItemLinks), which are not run here.</summary>
        public IEnumerable<WorkItemLink> WorkItemRelations { get; set; }
    }

    public class WorkItemLink
    {
        public string Rel { get; set; }
        public WorkItemReference Source { get; set; }
        public WorkItemReference Target { get; set; }
    }

    public class QueryHierarchyItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string Wiql { get; set; }
    }

    public class Wiql
    {
        public string Query { get; set; }
    }
}

namespace Microsoft.TeamFoundation.WorkItemTracking.WebApi
{
    public class WorkItemTrackingHttpClient : VssHttpClientBase
    {
        private static readonly Regex Select = new Regex(@"^\s*SELECT\s+.+?\s+FROM\s+WorkItems(?:\s+WHERE\s+(?<where>.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Clause = new Regex(@"^\s*\[(?<field>[^\]]+)\]\s*(?<op>=|<>)\s*'(?<value>(?:[^']|'')*)'\s*$");

        public Task<WorkItem> CreateWorkItemAsync(JsonPatchDocument document, string project, string type)
        {
            lock (Collection)
            {
                int id = Collection.NextId();
                // State always starts as New here; the service takes the first state from the
                // project's process.
                var fields = new Dictionary<string, object>
                {
                    ["System.Id"] = id, ["System.TeamProject"] = project, ["System.WorkItemType"] = type, ["System.State"] = "New"
                };
                foreach (JsonPatchOperation operation in document)
                {
                    // Relation paths such as /relations/- are refused here; the service accepts
                    // them when a work item is created.
                    if (operation.Path == null || !operation.Path.StartsWith("/fields/"))
                    {
                        throw new NotSupportedException($"Only /fields/ paths are kept here, not '{operation.Path}'.");
                    }
                    string field = operation.Path.Substring("/fields/".Length);
                    if (operation.Operation == Operation.Remove)
                    {
                        fields.Remove(field);
                    }
                    else
                    {
                        fields[field] = operation.Value;
                    }
                }
                var workItem = new WorkItem { Id = id, Fields = fields, Url = $"{Collection.Url}/_apis/wit/workItems/{id}" };
                Collection.WorkItems[id] = workItem;
                return Task.FromResult(workItem);
            }
        }

        /// <summary>Stores a query in the folder at path query.</summary>
        public Task<QueryHierarchyItem> CreateQueryAsync(QueryHierarchyItem postedQuery, string project, string query)
        {
            lock (Collection)
            {
                var item = new QueryHierarchyItem { Id = Guid.NewGuid(), Name = postedQuery.Name, Path = query + "/" + postedQuery.Name, Wiql = postedQuery.Wiql };
                // A query with the same name replaces the stored one here; the service refuses a
                // duplicate name.
                Collection.Queries[project + "/" + item.Path] = item;
                return Task.FromResult(item);
            }
        }

        public Task<QueryHierarchyItem> GetQueryAsync(string project, string query)
        {
            lock (Collection)
            {
                if (!Collection.Queries.TryGetValue(project + "/" + query, out QueryHierarchyItem item))
                {
                    throw new InvalidOperationException($"Query '{query}' does not exist in project {project}.");
                }
                return Task.FromResult(item);
            }
        }

        public Task<WorkItemQueryResult> QueryByIdAsync(Guid id)
        {
            QueryHierarchyItem item;
            lock (Collection)
            {
                item = Collection.Queries.Values.First(q => q.Id == id);
            }
            return QueryByWiqlAsync(new Wiql { Query = item.Wiql });
        }

        public Task<WorkItemQueryResult> QueryByWiqlAsync(Wiql wiql)
        {
            Match select = Select.Match(wiql.Query ?? string.Empty);
            if (!select.Success)
            {
                throw new NotSupportedException($"WIQL not understood here: {wiql.Query}");
            }
            var tests = new List<Func<WorkItem, bool>>();
            if (select.Groups["where"].Success)
            {
                foreach (string text in Regex.Split(select.Groups["where"].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
                {
                    Match clause = Clause.Match(text);
                    if (!clause.Success)
                    {
                        throw new NotSupportedException($"WIQL condition not understood here: {text}");
                    }
                    string field = clause.Groups["field"].Value;
                    // Names without a dot are taken as System fields here, so the display name of
                    // any other field finds nothing; the service resolves display names.
                    field = field.Contains(".") ? field : "System." + field.Replace(" ", string.Empty);
                    string value = clause.Groups["value"].Value.Replace("''", "'");
                    bool equal = clause.Groups["op"].Value == "=";
                    tests.Add(w => w.Fields.TryGetValue(field, out object v) && string.Equals(Convert.ToString(v), value, StringComparison.OrdinalIgnoreCase) == equal);
                }
            }
            lock (Collection)
            {
                return Task.FromResult(new WorkItemQueryResult
                {
                    AsOf = DateTime.UtcNow,
                    WorkItems = Collection.WorkItems.Values.Where(w => tests.All(t => t(w)))
                        .Select(w => new WorkItemReference { Id = w.Id.Value, Url = w.Url }).ToList()
                });
            }
        }

        /// <summary>The work items with the given fields (all when fields is null), at most 200 a request as the service allows;
        /// the history is not kept, so asOf reads now.</summary>
        public Task<List<WorkItem>> GetWorkItemsAsync(IEnumerable<int> ids, IEnumerable<string> fields = null, DateTime? asOf = null)
        {
            if (ids == null || !ids.Any())
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(ids));
            }
            if (ids.Count() > 200)
            {
                throw new InvalidOperationException($"VS403474: You requested {ids.Count()} work items which exceeds the limit of 200.");
            }
            lock (Collection)
            {
                return Task.FromResult(ids.Select(id => Collection.Find(Collection.WorkItems, id, "Work item")).Select(w => new WorkItem
                {
                    Id = w.Id, Url = w.Url,
                    Fields = w.Fields.Where(f => fields == null || fields.Contains(f.Key, StringComparer.OrdinalIgnoreCase)).ToDictionary(f => f.Key, f => f.Value)
                }).ToList());
            }
        }
    }
}
