// Stand-in for a Salesforce org (the service behind the Force.com Toolkit): its issued access tokens, its records by
// object name and its open query cursors, held in memory per instance url for the life of the process.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Salesforce.Common
{
    internal class Org
    {
        private static readonly Dictionary<string, Org> orgs = new Dictionary<string, Org>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> tokens = new HashSet<string>();
        private int lastId;

        internal readonly Dictionary<string, Dictionary<string, JObject>> Objects = new Dictionary<string, Dictionary<string, JObject>>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, List<JObject>> Cursors = new Dictionary<string, List<JObject>>();

        internal static Org For(string instanceUrl)
        {
            lock (orgs)
            {
                if (!orgs.TryGetValue(instanceUrl.TrimEnd('/'), out Org org))
                {
                    orgs[instanceUrl.TrimEnd('/')] = org = new Org();
                }
                return org;
            }
        }

        internal string IssueToken()
        {
            lock (this)
            {
                string token = Guid.NewGuid().ToString("N");
                // Tokens never expire here, unlike Salesforce sessions.
                tokens.Add(token);
                return token;
            }
        }

        internal void CheckToken(string token)
        {
            if (!tokens.Contains(token ?? string.Empty))
            {
                throw new ForceException("INVALID_SESSION_ID", "Session expired or invalid");
            }
        }

        internal string NextId()
        {
            // Ids come from one counter shared by all objects, without Salesforce's per-object key
            // prefix.
            return "00" + (++lastId).ToString("D13");
        }

        internal Dictionary<string, JObject> Records(string objectName)
        {
            if (!Objects.TryGetValue(objectName, out Dictionary<string, JObject> records))
            {
                Objects[objectName] = records = new Dictionary<string, JObject>();
            }
            return records;
        }

        internal JObject Record(string objectName, string id)
        {
            if (!Records(objectName).TryGetValue(id ?? string.Empty, out JObject record))
            {
                throw new ForceException("NOT_FOUND", $"The requested resource does not exist: {objectName}/{id}");
            }
            return record;
        }
    }
}
