// Stand-in for Salesforce.Force.ForceClient (Force.com Toolkit for .NET 1.0): SOQL of the form
// SELECT f, ... FROM Object [WHERE Id = '...'] [LIMIT n] in batches of 200 linked by NextRecordsUrl, and record
// create, read, update and delete, against the in-memory org of the instance url.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Salesforce.Common;
using Salesforce.Common.Models;

namespace Salesforce.Force
{
    public class ForceClient
    {
        /// <summary>Records per query batch (Salesforce's smallest batch size).</summary>
        private const int BatchSize = 200;
        private static readonly Regex Soql = new Regex(@"^\s*SELECT\s+(?<fields>.+?)\s+FROM\s+(?<object>\w+)(?:\s+WHERE\s+Id\s*=\s*'(?<id>[^']*)')?(?:\s+LIMIT\s+(?<limit>\d+))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        private readonly Org org;
        private readonly string accessToken;
        private readonly string apiVersion;

        public ForceClient(string instanceUrl, string accessToken, string apiVersion)
        {
            org = Org.For(instanceUrl);
            this.accessToken = accessToken;
            this.apiVersion = apiVersion;
        }

        public Task<QueryResult<T>> QueryAsync<T>(string query)
        {
            Match soql = Soql.Match(query ?? string.Empty);
            if (!soql.Success)
            {
                throw new ForceException("MALFORMED_QUERY", $"SOQL not understood here: {query}");
            }
            // A listed field that the record lacks is just left out of the row here; Salesforce
            // rejects a query that names a field the object does not have.
            string[] fields = soql.Groups["fields"].Value.Split(',').Select(f => f.Trim()).ToArray();
            lock (org)
            {
                org.CheckToken(accessToken);
                var rows = org.Records(soql.Groups["object"].Value).Values
                    .Where(r => !soql.Groups["id"].Success || (string)r["Id"] == soql.Groups["id"].Value)
                    .Take(soql.Groups["limit"].Success ? int.Parse(soql.Groups["limit"].Value) : int.MaxValue)
                    .Select(r => new JObject(fields.Select(f => r.Property(f, StringComparison.OrdinalIgnoreCase)).Where(p => p != null)))
                    .ToList();
                string cursor = Guid.NewGuid().ToString("N");
                org.Cursors[cursor] = rows;
                return Task.FromResult(Batch<T>(cursor, 0));
            }
        }

        public Task<QueryResult<T>> QueryContinuationAsync<T>(string nextRecordsUrl)
        {
            string last = nextRecordsUrl.Substring(nextRecordsUrl.LastIndexOf('/') + 1);
            lock (org)
            {
                org.CheckToken(accessToken);
                return Task.FromResult(Batch<T>(last.Substring(0, last.LastIndexOf('-')), int.Parse(last.Substring(last.LastIndexOf('-') + 1))));
            }
        }

        private QueryResult<T> Batch<T>(string cursor, int offset)
        {
            if (!org.Cursors.TryGetValue(cursor, out List<JObject> rows))
            {
                throw new ForceException("INVALID_QUERY_LOCATOR", "invalid query locator");
            }
            // Salesforce returns up to 2000 records per batch by default; here each batch holds at
            // most 200.
            bool done = offset + BatchSize >= rows.Count;
            if (done)
            {
                org.Cursors.Remove(cursor);
            }
            return new QueryResult<T>
            {
                Records = rows.Skip(offset).Take(BatchSize).Select(r => r.ToObject<T>()).ToList(),
                NextRecordsUrl = done ? null : $"/services/data/{apiVersion}/query/{cursor}-{offset + BatchSize}"
            };
        }

        public Task<T> QueryByIdAsync<T>(string objectName, string recordId)
        {
            lock (org)
            {
                org.CheckToken(accessToken);
                return Task.FromResult(org.Record(objectName, recordId).ToObject<T>());
            }
        }

        /// <summary>Stores the record's non-null fields under a new id and returns the id.</summary>
        public Task<string> CreateAsync(string objectName, object record)
        {
            lock (org)
            {
                org.CheckToken(accessToken);
                JObject row = JObject.FromObject(record, Serializer);
                string id = org.NextId();
                row["Id"] = id;
                org.Records(objectName)[id] = row;
                return Task.FromResult(id);
            }
        }

        /// <summary>Sets the record's non-null fields on the stored record.</summary>
        public Task<SuccessResponse> UpdateAsync(string objectName, string recordId, object record)
        {
            lock (org)
            {
                org.CheckToken(accessToken);
                JObject row = org.Record(objectName, recordId);
                JObject changes = JObject.FromObject(record, Serializer);
                changes.Remove("Id");
                row.Merge(changes);
                return Task.FromResult(new SuccessResponse { Id = recordId, Success = true, Errors = string.Empty });
            }
        }

        public Task<bool> DeleteAsync(string objectName, string recordId)
        {
            lock (org)
            {
                org.CheckToken(accessToken);
                org.Record(objectName, recordId);
                return Task.FromResult(org.Records(objectName).Remove(recordId));
            }
        }
    }
}
