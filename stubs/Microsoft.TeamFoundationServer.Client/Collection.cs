// Stand-in for an Azure DevOps collection (the service behind the client libraries): its work items, stored queries,
// test plans, suites, points, runs and results, held in memory per collection url for the life of the process.
using System;
using System.Collections.Generic;
using Microsoft.TeamFoundation.TestManagement.WebApi;
using Microsoft.TeamFoundation.WorkItemTracking.WebApi.Models;

namespace Microsoft.VisualStudio.Services.WebApi
{
    internal class Collection
    {
        private static readonly Dictionary<string, Collection> collections = new Dictionary<string, Collection>(StringComparer.OrdinalIgnoreCase);
        private int lastId;

        internal readonly string Url;
        internal readonly Dictionary<int, WorkItem> WorkItems = new Dictionary<int, WorkItem>();
        internal readonly Dictionary<string, QueryHierarchyItem> Queries = new Dictionary<string, QueryHierarchyItem>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<int, TestPlan> Plans = new Dictionary<int, TestPlan>();
        internal readonly Dictionary<int, TestSuite> Suites = new Dictionary<int, TestSuite>();
        internal readonly Dictionary<int, TestPoint> Points = new Dictionary<int, TestPoint>();
        internal readonly Dictionary<int, TestRun> Runs = new Dictionary<int, TestRun>();

        private Collection(string url)
        {
            Url = url;
        }

        internal static Collection For(Uri url)
        {
            string key = url.AbsoluteUri.TrimEnd('/');
            lock (collections)
            {
                if (!collections.TryGetValue(key, out Collection collection))
                {
                    collections[key] = collection = new Collection(key);
                }
                return collection;
            }
        }

        /// <summary>Ids are unique within the collection, whatever they number.</summary>
        internal int NextId()
        {
            return ++lastId;
        }

        internal static T Find<T>(Dictionary<int, T> items, int id, string what)
        {
            if (!items.TryGetValue(id, out T item))
            {
                throw new InvalidOperationException($"{what} {id} does not exist.");
            }
            return item;
        }
    }
}
